using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Pairs one moving object with its normal material (oMat) and its glitch copy (gMat).
/// </summary>
[Serializable]
public class roomDynamic
{
	public GameObject go;
	public Material oMat;
	public Material gMat;

	public roomDynamic()
	{
	}
}

[Serializable]
public class glitchedRoom : MonoBehaviour
{
	private bool oldGlitchMode;
	public Material staticsOriginalMat;
	public Material staticsGlitchMat;
	public Vector4 matrixClipBox;
	public Transform[] roomAssets;
	public roomDynamic[] roomDynamics;
	
	public glitchedRoom()
	{
	}

	public virtual void OnDrawGizmos()
	{
		float roomsSize;
		// Requires the parent to carry a matrixManager; a room placed elsewhere throws while
		// drawing gizmos.
		roomsSize = ((matrixManager)(object)transform.parent.GetComponent(typeof(matrixManager))).roomsSize;
		Gizmos.color = new Color(1f, 0f, 1f, 0.2f);
		Gizmos.DrawWireCube(transform.position + Vector3.forward, new Vector3(roomsSize, roomsSize, 1f));
		Gizmos.DrawCube(transform.position + Vector3.forward, new Vector3(roomsSize, roomsSize, 1f));
	}
	
	public virtual void Awake()
	{
		if (!levelManager.glitchMode)
		{
			// Rooms without a renderer keep no statics materials, and Update ignores them
			// entirely.
			if (renderer)
			{
				staticsOriginalMat = renderer.sharedMaterial;
				// Each room takes its own copy of the loaded material, so each keeps its own texture.
				staticsGlitchMat = new Material(Resources.Load("Materials/BoxSoftClip-Statics") as Material);
				Texture texture;
				texture = staticsOriginalMat.GetTexture("_MainTex");
				staticsGlitchMat.SetTexture("_MainTex", texture);
			}
		}
		else if (renderer)
		{
			// oMat is applied here, not gMat, so dynamics start in their normal look even while
			// statics are glitched.
			renderer.sharedMaterial = staticsGlitchMat;
			roomDynamic[] array;
			int num;
			int num2 = 0;
			array = roomDynamics;
			for (num = ((Array)array).Length; num2 < num; num2++)
			{
				if (array[num2].go.renderer)
				{
					array[num2].go.renderer.material = array[num2].oMat;
				}
			}
		}
	}
	
	public virtual IEnumerator Start()
	{
		Transform[] array;
		int num;
		int num2;
		if (levelManager.glitchMode)
		{
			num2 = 0;
			array = roomAssets;
			for (num = ((Array)array).Length; num2 < num; num2++)
			{
				if (array[num2].name.Contains("laser"))
				{
					array[num2].SendMessage("Activate");
					array[num2].SendMessage("Run");
				}
			}
		}
		// Read before the wait so CatchDynamics builds its clip box from the parent's matrixBox.
		matrixClipBox = ((matrixManager)(object)transform.parent.GetComponent(typeof(matrixManager))).matrixBox;
		// The copy misses the clip box that matrixManager sets on the loaded material.
		if (staticsGlitchMat) staticsGlitchMat.SetVector("_ClipBox", new Vector4(matrixClipBox.x, matrixClipBox.y, matrixClipBox.z - 1, matrixClipBox.w - 1));
		// CatchDynamics waits three seconds after Start before gathering children.
		yield return new WaitForSeconds(3f);
		CatchDynamics();
	}

	public virtual void CatchDynamics()
	{
		Component[] array;
		int num;
		if (!levelManager.glitchMode)
		{
			UnityScript.Lang.Array list;
			list = new UnityScript.Lang.Array();
			UnityScript.Lang.Array list2;
			list2 = new UnityScript.Lang.Array();
			UnityScript.Lang.Array list3;
			list3 = new UnityScript.Lang.Array();
			int num3;
			int num5 = 0;
			array = gameObject.GetComponentsInChildren(typeof(Transform));
			for (num = ((Array)array).Length; num5 < num; num5++)
			{
				// The && binds tighter than ||, so any child named laser, mine or Ladder is taken
				// even if it is null-checked out or its name contains room.
				if (array[num5] && !array[num5].name.Contains("room") && array[num5].name.Contains("enemy") || (array[num5].name.Contains("laser") || array[num5].name.Contains("mine") || array[num5].name.Contains("Ladder")))
				{
					// Only direct children become roomAssets, but any matching descendant with a
					// renderer becomes a dynamic.
					if (array[num5].transform.parent == transform)
					{
						list.Add(array[num5]);
					}
					if (array[num5].gameObject.renderer)
					{
						list2.Add(array[num5].gameObject);
						list3.Add(array[num5].renderer.sharedMaterial);
					}
				}
			}
			roomAssets = (Transform[])list.ToBuiltin(typeof(Transform));
			roomDynamics = new roomDynamic[list2.Count];
			for (num3 = 0; num3 < list2.Count; num3++)
			{
				roomDynamics[num3] = new roomDynamic();
				roomDynamics[num3].go = list2[num3] as GameObject;
				roomDynamics[num3].oMat = list3[num3] as Material;
				if (roomDynamics[num3].oMat)
				{
					// Each dynamic gets its own material copy, so clip box and shader changes
					// leave oMat untouched.
					roomDynamics[num3].gMat = new Material(roomDynamics[num3].oMat);
					roomDynamics[num3].gMat.name = roomDynamics[num3].oMat.name + "glitch";
					if (roomDynamics[num3].go.name == "laserStatic" || roomDynamics[num3].go.name == "laserMoving" || roomDynamics[num3].go.name == "laserRotating")
					{
						roomDynamics[num3].gMat.shader = Shader.Find("Interference/laserDistortSoftClipBox");
					}
					else
					{
						roomDynamics[num3].gMat.shader = Shader.Find("tk2d/BlendVertexColorSoftClipBox");
					}
					// Shrinks the clip box's z and w by one unit; for example a matrixBox of (0,
					// 0, 10, 10) gives (0, 0, 9, 9).
					roomDynamics[num3].gMat.SetVector("_ClipBox", new Vector4(matrixClipBox.x, matrixClipBox.y, matrixClipBox.z - 1, matrixClipBox.w - 1));
				}
			}
		}
	}

	public virtual void CleanRoom()
	{
		// Emptied first so, when glitch mode is on and CatchDynamics does nothing, no stale
		// entries remain.
		roomAssets = new Transform[0];
		roomDynamics = new roomDynamic[0];
		CatchDynamics();
	}

	public virtual void Update()
	{
		// Materials swap only on a change of glitch mode, not every frame.
		if (renderer && levelManager.glitchMode != oldGlitchMode)
		{
			// Glitch materials apply only to rooms whose parent is the current matrix; others keep
			// or return to normal materials.
			if (levelManager.glitchMode && virtualCursorManager.currentMatrix == transform.parent.gameObject)
			{
				renderer.sharedMaterial = staticsGlitchMat;
				roomDynamic[] array;
				int num;
				int num2 = 0;
				array = roomDynamics;
				for (num = ((Array)array).Length; num2 < num; num2++)
				{
					if (array[num2].go.renderer)
					{
						array[num2].go.renderer.material = array[num2].gMat;
					}
				}
			}
			else
			{
				renderer.sharedMaterial = staticsOriginalMat;
				roomDynamic[] array2;
				int num3;
				int num4 = 0;
				array2 = roomDynamics;
				for (num3 = ((Array)array2).Length; num4 < num3; num4++)
				{
					if (array2[num4].go.renderer)
					{
						array2[num4].go.renderer.material = array2[num4].oMat;
					}
				}
			}
			oldGlitchMode = levelManager.glitchMode;
		}
	}
	
	public virtual void CheckBatching()
	{
		tk2dStaticSpriteBatcher batcher;
		batcher = gameObject.GetComponent(typeof(tk2dStaticSpriteBatcher)) as tk2dStaticSpriteBatcher;
		int childCount;
		childCount = 0;
		int num;
		int num2 = 0;
		Component[] array;
		// Includes nested descendants, and each counted child must hold a tk2dSprite or the second
		// pass throws.
		array = transform.GetComponentsInChildren(typeof(Transform));
		num = ((Array)array).Length;
		for (; num2 < num; num2++)
		{
			if (array[num2].gameObject != gameObject)
			{
				childCount++;
			}
		}
		// With no children, the batcher is left as it was.
		if (childCount == 0)
		{
			return;
		}
		batcher.batchedSprites = new tk2dBatchedSprite[childCount];
		int index;
		index = 0;
		int num3;
		int num4 = 0;
		Component[] array2;
		array2 = transform.GetComponentsInChildren(typeof(Transform));
		num3 = ((Array)array2).Length;
		for (; num4 < num3; num4++)
		{
			if (array2[num4].gameObject != gameObject)
			{
				tk2dSprite sprite;
				sprite = array2[num4].gameObject.GetComponent(typeof(tk2dSprite)) as tk2dSprite;
				tk2dBatchedSprite batchedSprite;
				batchedSprite = new tk2dBatchedSprite();
				batchedSprite.spriteCollection = sprite.Collection;
				batchedSprite.spriteId = sprite.spriteId;
				batchedSprite.color = sprite.color;
				batchedSprite.name = sprite.name;
				batchedSprite.position = array2[num4].transform.localPosition;
				batchedSprite.rotation = array2[num4].transform.localRotation;
				batchedSprite.baseScale = sprite.scale;
				batcher.batchedSprites[index] = batchedSprite;
				// Source objects are destroyed as they are copied, so this runs only once per
				// room's children.
				Destroy(array2[num4].gameObject);
				index++;
			}
		}
		batcher.UpdateMatrices();
		batcher.Build();
		Debug.LogWarning("Warning, " + gameObject.name + " of " + transform.parent.name + " has been batched at runtime!");
	}
}
