/*
 * Swaps a room's materials between normal and glitch versions as the global glitch mode changes.
 * Awake keeps the room's material and builds a glitch copy of it. Three seconds into Start,
 * CatchDynamics collects enemy, laser, mine and ladder children and gives each a glitch material
 * clipped to the parent matrixManager's box. Update swaps both sets of materials when glitch mode
 * flips, and CheckBatching folds all child sprites into a static batch.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Pairs an object with its original material and the glitch copy CatchDynamics builds for it.
/// </summary>
[Serializable]
public class roomDynamic
{
	public GameObject go;
	public Material oMat;
	public Material gMat;
}

[Serializable]
public class glitchedRoom : MonoBehaviour
{
	/// <summary>
	/// Holds the last glitch mode Update acted on; because it starts false, the first switch into
	/// glitch mode triggers a swap.
	/// </summary>
	private bool oldGlitchMode;
	public Material staticsOriginalMat;
	public Material staticsGlitchMat;
	public Vector4 matrixClipBox;
	public Transform[] roomAssets;
	public roomDynamic[] roomDynamics;
	
	public virtual void OnDrawGizmos()
	{
		float roomsSize = ((matrixManager)transform.parent.GetComponent(typeof(matrixManager))).roomsSize;
		Gizmos.color = new Color(1f, 0f, 1f, 0.2f);
		Gizmos.DrawWireCube(transform.position + Vector3.forward, new Vector3(roomsSize, roomsSize, 1f));
		Gizmos.DrawCube(transform.position + Vector3.forward, new Vector3(roomsSize, roomsSize, 1f));
	}
	
	public virtual void Awake()
	{
		// Outside glitch mode both materials are prepared; in glitch mode the serialized glitch
		// material and dynamics are applied.
		if (!levelManager.glitchMode)
		{
			if (renderer)
			{
				staticsOriginalMat = renderer.sharedMaterial;
				// Each room takes its own copy of the loaded material, so each keeps its own texture.
				staticsGlitchMat = new Material(Resources.Load("Materials/BoxSoftClip-Statics") as Material);
				staticsGlitchMat.SetTexture("_MainTex", staticsOriginalMat.GetTexture("_MainTex"));
			}
		}
		else if (renderer)
		{
			renderer.sharedMaterial = staticsGlitchMat;
			foreach (roomDynamic dynamic in roomDynamics)
			{
				if (dynamic.go.renderer)
				{
					dynamic.go.renderer.material = dynamic.oMat;
				}
			}
		}
	}
	
	public virtual IEnumerator Start()
	{
		if (levelManager.glitchMode)
		{
			foreach (Transform asset in roomAssets)
			{
				if (asset.name.Contains("laser"))
				{
					asset.SendMessage("Activate");
					asset.SendMessage("Run");
				}
			}
		}
		// CatchDynamics, three seconds later, reuses this box for every glitch material it builds.
		matrixClipBox = ((matrixManager)transform.parent.GetComponent(typeof(matrixManager))).matrixBox;
		// The copy misses the clip box that matrixManager sets on the loaded material.
		if (staticsGlitchMat) staticsGlitchMat.SetVector("_ClipBox", new Vector4(matrixClipBox.x, matrixClipBox.y, matrixClipBox.z - 1, matrixClipBox.w - 1));
		yield return new WaitForSeconds(3f);
		CatchDynamics();
	}

	public virtual void CatchDynamics()
	{
		if (!levelManager.glitchMode)
		{
			UnityScript.Lang.Array assets = new UnityScript.Lang.Array();
			UnityScript.Lang.Array dynamicObjects = new UnityScript.Lang.Array();
			UnityScript.Lang.Array dynamicMaterials = new UnityScript.Lang.Array();
			foreach (Component child in gameObject.GetComponentsInChildren(typeof(Transform)))
			{
				// && binds tighter than ||, so a name with laser, mine or Ladder passes alone,
				// while an enemy passes only if its name lacks room.
				if (child && !child.name.Contains("room") && child.name.Contains("enemy") || (child.name.Contains("laser") || child.name.Contains("mine") || child.name.Contains("Ladder")))
				{
					// Only direct children count as room assets, but a renderer at any depth
					// becomes a dynamic.
					if (child.transform.parent == transform)
					{
						assets.Add(child);
					}
					if (child.gameObject.renderer)
					{
						dynamicObjects.Add(child.gameObject);
						dynamicMaterials.Add(child.renderer.sharedMaterial);
					}
				}
			}
			roomAssets = (Transform[])assets.ToBuiltin(typeof(Transform));
			roomDynamics = new roomDynamic[dynamicObjects.Count];
			for (int i = 0; i < dynamicObjects.Count; i++)
			{
				roomDynamics[i] = new roomDynamic();
				roomDynamics[i].go = dynamicObjects[i] as GameObject;
				roomDynamics[i].oMat = dynamicMaterials[i] as Material;
				if (roomDynamics[i].oMat)
				{
					roomDynamics[i].gMat = new Material(roomDynamics[i].oMat);
					roomDynamics[i].gMat.name = roomDynamics[i].oMat.name + "glitch";
					// Only these exact names get the laser shader; any other dynamic, even one
					// whose name merely contains laser, gets the tk2d shader.
					if (roomDynamics[i].go.name == "laserStatic" || roomDynamics[i].go.name == "laserMoving" || roomDynamics[i].go.name == "laserRotating")
					{
						roomDynamics[i].gMat.shader = Shader.Find("Interference/laserDistortSoftClipBox");
					}
					else
					{
						roomDynamics[i].gMat.shader = Shader.Find("tk2d/BlendVertexColorSoftClipBox");
					}
					// Same inset as the static copy: a box (0, 0, 10, 8) becomes (0, 0, 9, 7).
					roomDynamics[i].gMat.SetVector("_ClipBox", new Vector4(matrixClipBox.x, matrixClipBox.y, matrixClipBox.z - 1, matrixClipBox.w - 1));
				}
			}
		}
	}

	public virtual void CleanRoom()
	{
		// Emptied first so that, in glitch mode where CatchDynamics does nothing, the room ends
		// with no assets or dynamics.
		roomAssets = new Transform[0];
		roomDynamics = new roomDynamic[0];
		CatchDynamics();
	}

	public virtual void Update()
	{
		// Acts only when glitch mode differs from the last handled value, so materials are not
		// reassigned every frame.
		if (renderer && levelManager.glitchMode != oldGlitchMode)
		{
			// Glitch materials go on only in the matrix the virtual cursor is in; every other case
			// restores the originals.
			if (levelManager.glitchMode && virtualCursorManager.currentMatrix == transform.parent.gameObject)
			{
				renderer.sharedMaterial = staticsGlitchMat;
				foreach (roomDynamic dynamic in roomDynamics)
				{
					if (dynamic.go.renderer)
					{
						dynamic.go.renderer.material = dynamic.gMat;
					}
				}
			}
			else
			{
				renderer.sharedMaterial = staticsOriginalMat;
				foreach (roomDynamic dynamic in roomDynamics)
				{
					if (dynamic.go.renderer)
					{
						dynamic.go.renderer.material = dynamic.oMat;
					}
				}
			}
			oldGlitchMode = levelManager.glitchMode;
		}
	}
	
	public virtual void CheckBatching()
	{
		tk2dStaticSpriteBatcher batcher = gameObject.GetComponent(typeof(tk2dStaticSpriteBatcher)) as tk2dStaticSpriteBatcher;
		int childCount = 0;
		// The first pass counts every descendant except the room itself to size the batch array;
		// the second pass walks the same set in the same order.
		foreach (Component child in transform.GetComponentsInChildren(typeof(Transform)))
		{
			if (child.gameObject != gameObject)
			{
				childCount++;
			}
		}
		if (childCount == 0)
		{
			return;
		}
		batcher.batchedSprites = new tk2dBatchedSprite[childCount];
		int index = 0;
		foreach (Component child in transform.GetComponentsInChildren(typeof(Transform)))
		{
			if (child.gameObject != gameObject)
			{
				tk2dSprite sprite = child.gameObject.GetComponent(typeof(tk2dSprite)) as tk2dSprite;
				tk2dBatchedSprite batchedSprite = new tk2dBatchedSprite();
				batchedSprite.spriteCollection = sprite.Collection;
				batchedSprite.spriteId = sprite.spriteId;
				batchedSprite.color = sprite.color;
				batchedSprite.name = sprite.name;
				batchedSprite.position = child.transform.localPosition;
				batchedSprite.rotation = child.transform.localRotation;
				batchedSprite.baseScale = sprite.scale;
				batcher.batchedSprites[index] = batchedSprite;
				Destroy(child.gameObject);
				index++;
			}
		}
		batcher.UpdateMatrices();
		batcher.Build();
		Debug.LogWarning("Warning, " + gameObject.name + " of " + transform.parent.name + " has been batched at runtime!");
	}
}
