// Stand-in for 2D Toolkit (tk2d sprites, animators, attach points, text meshes, batcher), written from the calls in src/.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine { public enum TextAnchor { UpperLeft, MiddleCenter, LowerLeft } }

public class tk2dSpriteCollectionData : UnityEngine.Object
{
	public string[] spriteNames = new string[0];

	public int GetSpriteIdByName(string name)
	{
		int id = Array.IndexOf(spriteNames, name);
		if (id < 0) { Debug.LogError("tk2d: no sprite '" + name + "' in collection " + this.name); return 0; }
		return id;
	}
}

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection; // null: the sprite's own collection
	public int spriteId;
	public string eventInfo = ""; // non-empty: the frame fires an animation event
	public string[] attachPoints; // names of the attach points shown on this frame
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once }
	public string name;
	public float fps = 30;
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public WrapMode wrapMode;

	public tk2dSpriteAnimationFrame GetFrame(int frame) { return frames[frame]; }
}

public class tk2dSpriteAnimation : UnityEngine.Object
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public int GetClipIdByName(string name) { return Array.FindIndex(clips, c => c.name == name); }
	public tk2dSpriteAnimationClip GetClipByName(string name) { return Array.Find(clips, c => c.name == name); }
}

// The clock shared by tk2dSpriteAnimator and tk2dAnimatedSprite: frames advance at the clip's fps.
class tk2dClipPlayer
{
	public readonly Component owner;
	public tk2dSpriteAnimationClip clip;
	public bool playing, paused;
	float time;
	int step, ver;
	readonly Action<tk2dSpriteAnimationFrame, int> onFrame;
	readonly Action<tk2dSpriteAnimationClip> onDone;

	public tk2dClipPlayer(Component owner, Action<tk2dSpriteAnimationFrame, int> onFrame, Action<tk2dSpriteAnimationClip> onDone)
	{
		this.owner = owner; this.onFrame = onFrame; this.onDone = onDone;
	}

	// start is in frames; playing the clip that is already playing goes on where it is unless restart.
	public void Play(tk2dSpriteAnimationClip c, float start, bool restart)
	{
		if (c == null || (!restart && c == clip && playing)) return;
		clip = c; paused = false; ver++;
		int n = c.frames == null ? 0 : c.frames.Length;
		playing = n > 0;
		if (!playing) return;
		time = c.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop ? start % n : Math.Min(start, n - 1);
		step = (int)time - 1;
		Advance(0);
	}

	public void Stop() { playing = false; ver++; }

	public void Advance(float dt)
	{
		if (!playing || paused) return;
		var c = clip;
		int n = c.frames.Length, v = ver;
		time += dt * c.fps;
		while (step < (int)(time + 1e-3f)) // the tolerance keeps float sums of dt from falling just short of a frame
		{
			if (++step >= n)
			{
				if (c.wrapMode != tk2dSpriteAnimationClip.WrapMode.Loop) { playing = false; onDone(c); return; }
				step -= n; time -= n;
			}
				onFrame(c.frames[step], step);
			if (v != ver) return;
		}
	}

	// Shows a frame: its sprite on the sprite, its attach points on the object's tk2dSpriteAttachPoint.
	public static void Show(Component owner, tk2dSpriteAnimationFrame f)
	{
		var s = owner.GetComponent<tk2dBaseSprite>();
		if (s != null) s.SetSprite(f.spriteCollection != null ? f.spriteCollection : s.collection, f.spriteId);
		var ap = owner.GetComponent<tk2dSpriteAttachPoint>();
		if (ap != null) ap.UpdateAttachPoints(f.attachPoints);
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData collection;
	public int spriteId;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public tk2dSpriteCollectionData Collection { get { return collection; } }

	/// <summary>
	/// Only the two fields change here; tk2d's SetSprite also rebuilds the sprite's mesh and
	/// material.
	/// </summary>
	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId) { collection = newCollection; spriteId = newSpriteId; }

	public virtual void Awake() { AddMesh(gameObject); }

	public static void AddMesh(GameObject go)
	{
		if (go.GetComponent<MeshFilter>() == null) go.AddComponent<MeshFilter>();
		if (go.GetComponent<MeshRenderer>() == null) go.AddComponent<MeshRenderer>();
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { }

public class tk2dTiledSprite : tk2dBaseSprite
{
	public Vector2 dimensions;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation library;
	public int defaultClipId;
	public bool playAutomatically;
	[NonSerialized] public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	[NonSerialized] public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;
	tk2dClipPlayer p;

	tk2dClipPlayer P
	{
		get
		{
			if (p == null || p.owner != this)
				p = new tk2dClipPlayer(this, (f, i) =>
				{
					tk2dClipPlayer.Show(this, f);
					if (!string.IsNullOrEmpty(f.eventInfo) && AnimationEventTriggered != null) AnimationEventTriggered(this, p.clip, i);
				}, c => { if (AnimationCompleted != null) AnimationCompleted(this, c); });
			return p;
		}
	}

	public tk2dSpriteAnimation Library { set { library = value; } }
	public tk2dSpriteAnimationClip DefaultClip { get { return library != null && defaultClipId >= 0 && defaultClipId < library.clips.Length ? library.clips[defaultClipId] : null; } }
	public tk2dSpriteAnimationClip CurrentClip { get { return P.clip; } }
	public tk2dBaseSprite Sprite { get { return GetComponent<tk2dBaseSprite>(); } }

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		var c = library != null ? library.GetClipByName(name) : null;
		if (c == null) Debug.LogError("tk2d: no clip '" + name + "' in the library of " + gameObject.name);
		return c;
	}

	public void Play() { P.Play(CurrentClip ?? DefaultClip, 0, false); }
	public void Play(string name) { P.Play(GetClipByName(name), 0, false); }
	public void PlayFrom(float clipStartTime) { var c = CurrentClip ?? DefaultClip; if (c != null) P.Play(c, clipStartTime * c.fps, true); }
	public void PlayFrom(string name, float clipStartTime) { var c = GetClipByName(name); if (c != null) P.Play(c, clipStartTime * c.fps, true); }
	public void PlayFromFrame(int frame) { P.Play(CurrentClip ?? DefaultClip, frame, true); }
	public void Stop() { P.Stop(); }
	public void Pause() { P.paused = true; }
	public void Resume() { P.paused = false; }
	public bool IsPlaying(string name) { return P.playing && P.clip.name == name; }

	public virtual void Awake() { if (playAutomatically) Play(); }
	public virtual void Start() { if (playAutomatically && P.clip == null) Play(); }
	public virtual void Update() { if (!tk2dAnimatedSprite.g_paused) P.Advance(Time.deltaTime); }
}

public class tk2dAnimatedSprite : tk2dSprite
{
	public static bool g_paused;
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, int clipId);
	public delegate void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum);
	public tk2dSpriteAnimation library;
	public int clipId;
	public bool playAutomatically;
	[NonSerialized] public AnimationCompleteDelegate animationCompleteDelegate;
	[NonSerialized] public AnimationEventDelegate animationEventDelegate;
	tk2dClipPlayer p;

	tk2dClipPlayer P
	{
		get
		{
			if (p == null || p.owner != this)
				p = new tk2dClipPlayer(this, (f, i) =>
				{
					tk2dClipPlayer.Show(this, f);
					if (!string.IsNullOrEmpty(f.eventInfo) && animationEventDelegate != null) animationEventDelegate(this, p.clip, f, i);
				}, c => { if (animationCompleteDelegate != null) animationCompleteDelegate(this, Array.IndexOf(library.clips, c)); });
			return p;
		}
	}

	public tk2dSpriteAnimation Library { set { library = value; } }
	public tk2dSpriteAnimationClip CurrentClip { get { return P.clip; } }
	public bool Playing { get { return P.playing; } }

	public int GetClipIdByName(string name) { return library != null ? library.GetClipIdByName(name) : -1; }

	public void Play() { P.Play(P.clip ?? (library != null && clipId >= 0 && clipId < library.clips.Length ? library.clips[clipId] : null), 0, false); }
	public void Play(string name)
	{
		int id = GetClipIdByName(name);
		if (id < 0) { Debug.LogError("tk2d: no clip '" + name + "' in the library of " + gameObject.name); return; }
		clipId = id;
		P.Play(library.clips[id], 0, false);
	}
	public void Stop() { P.Stop(); }
	public void Pause() { P.paused = true; }
	public void Resume() { P.paused = false; }
	public bool IsPlaying(string name) { return P.playing && P.clip.name == name; }

	public override void Awake() { base.Awake(); if (playAutomatically) Play(); }
	public virtual void Start() { if (playAutomatically && P.clip == null) Play(); }
	public virtual void Update() { if (!g_paused) P.Advance(Time.deltaTime); }
}

// Keeps each attach point (a child transform) active only on the animation frames that list its name,
// and puts it where the frame says ("name=x,y,angle": local position and z angle in degrees).
public class tk2dSpriteAttachPoint : MonoBehaviour
{
	public List<Transform> attachPoints = new List<Transform>();
	public bool deactivateUnusedAttachPoints;

	public void UpdateAttachPoints(string[] names)
	{
		foreach (var t in attachPoints)
		{
			if (t == null) continue;
			string p = names == null ? null : Array.Find(names, n => n.Split('=')[0] == t.name);
			if (deactivateUnusedAttachPoints) t.gameObject.active = p != null;
			if (p == null || !p.Contains("=")) continue;
			var v = Array.ConvertAll(p.Split('=')[1].Split(','), f => float.Parse(f, System.Globalization.CultureInfo.InvariantCulture));
			t.localPosition = new Vector3(v[0], v[1], 0f);
			t.localEulerAngles = new Vector3(0f, 0f, v[2]);
		}
	}
}

public class tk2dFontData : UnityEngine.Object
{
	public float lineHeight = 12;
	public float charWidth = 6; // average advance, in the units of wordWrapWidth
}

public class tk2dTextMesh : MonoBehaviour
{
	public tk2dFontData font;
	public string text = "";
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public TextAnchor anchor = TextAnchor.LowerLeft;
	public bool formatting;
	public int wordWrapWidth;
	public int maxChars = 255;
	public float LineSpacing;

	public virtual void Awake() { tk2dBaseSprite.AddMesh(gameObject); }

	// Nothing is drawn: the settings stay as they are set.
	public void Commit() { }
}

[Serializable]
public class tk2dBatchedSprite
{
	public string name;
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public Color color = Color.white;
	public Vector3 position;
	public Quaternion rotation = Quaternion.identity;
	public Vector3 baseScale = Vector3.one;
	public Matrix4x4 relativeMatrix;
}

// Builds one mesh of unit quads, one per batched sprite placed by its matrix, into the object's MeshFilter.
public class tk2dStaticSpriteBatcher : MonoBehaviour
{
	public tk2dBatchedSprite[] batchedSprites = new tk2dBatchedSprite[0];

	public void UpdateMatrices()
	{
		foreach (var b in batchedSprites) b.relativeMatrix = Matrix4x4.TRS(b.position, b.rotation, b.baseScale);
	}

	/// <summary>
	/// Every sprite becomes a unit square with no UVs, and its collection and spriteId are ignored,
	/// unlike tk2d's batcher, which builds each sprite's own geometry and UVs.
	/// </summary>
	public void Build()
	{
		UpdateMatrices();
		int n = batchedSprites.Length;
		var v = new Vector3[n * 4];
		var c = new Color[n * 4];
		var tri = new int[n * 6];
		for (int i = 0; i < n; i++)
		{
			var b = batchedSprites[i];
			for (int k = 0; k < 4; k++)
			{
				v[i * 4 + k] = b.relativeMatrix.MultiplyPoint3x4(new Vector3((k & 1) - 0.5f, (k >> 1) - 0.5f, 0));
				c[i * 4 + k] = b.color;
			}
			int[] q = { 0, 2, 1, 2, 3, 1 };
			for (int k = 0; k < 6; k++) tri[i * 6 + k] = i * 4 + q[k];
		}
		tk2dBaseSprite.AddMesh(gameObject);
		var mesh = new Mesh();
		mesh.name = gameObject.name + "-batch";
		mesh.vertices = v;
		mesh.colors = c;
		mesh.triangles = tri;
		GetComponent<MeshFilter>().mesh = mesh;
	}
}
