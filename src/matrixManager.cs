using System;
using System.Collections;
using UnityEngine;
using System.Collections;
using System.IO;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

/// <summary>
/// Slides a row or column of child rooms tagged "room" on a grid whose cell (c, r) is centred at
/// position + (c, r) * roomsSize, and saves and restores room positions to
/// Assets/Matrices/&lt;object name&gt;.txt.
/// </summary>
[Serializable]
public class matrixManager : MonoBehaviour
{
	public bool hasRooms;

	public GameObject[] roomsArray;

	private bool interaction;

	private string blockerRoomName;

	public float roomsSize;

	public int numberOfCols;

	public int numberOfRows;

	public Vector4 matrixBox;

	private Transform thisTransform;

	private bool inMovement;

	private bool hMove;

	private bool vMove;

	private Vector2 startMovePos;

	private Vector2 currentMovePos;

	private Transform[] allRooms;

	private Transform[] alignedRooms;

	private Transform player;

	private bool finishing;

	private Transform matrixGarbage;

	private bool oldGlitchMode;

	private Camera mainCamera;

	private Material staticsGlitchMat;

	private Material dynamicsGlitchMat;

	private MeshFilter meshFilter;

	private Mesh bgMesh;

	private Mesh rMesh;

	private Material rMat;

	private float repoTimer;

	private Color clearColor;

	private Color connectColor;

	private Color connectBoldColor;

	public matrixManager()
	{
		// All three colours share one RGB and differ only in alpha: 0 hidden, 0.1 shown, 0.4 in
		// glitch mode.
		clearColor = new Color(0.2f, 0.3f, 0.7f, 0f);
		connectColor = new Color(0.2f, 0.3f, 0.7f, 0.1f);
		connectBoldColor = new Color(0.2f, 0.3f, 0.7f, 0.4f);
	}

	public virtual void OnDrawGizmos()
	{
		// Rooms are centred on grid points, so the bottom-left corner of the grid sits half a room
		// below and left of the transform.
		Vector3 vector = base.transform.position - new Vector3(roomsSize / 2f, roomsSize / 2f, 0f);
		float num = (float)numberOfCols * roomsSize;
		float num2 = (float)numberOfRows * roomsSize;
		Vector3 center = vector + new Vector3(num / 2f, num2 / 2f, 0f);
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireCube(center, new Vector3(num, num2, 4f));
		Gizmos.DrawSphere(vector, 0.25f);
		Gizmos.color = new Color(1f, 0f, 1f, 0.1f);
		for (int i = 0; i < numberOfCols; i++)
		{
			for (int j = 0; j < numberOfRows; j++)
			{
				Vector3 center2 = base.transform.position + new Vector3(roomsSize * (float)i, roomsSize * (float)j, 0f);
				Gizmos.DrawWireCube(center2, new Vector3(roomsSize, roomsSize, 1f));
			}
		}
	}

	public virtual void Awake()
	{
		thisTransform = base.transform;
		renderer.sharedMaterial.SetColor("_Color", clearColor);
		staticsGlitchMat = Resources.Load("Materials/BoxSoftClip-Statics") as Material;
		dynamicsGlitchMat = Resources.Load("Materials/BoxSoftClip-Dynamics") as Material;
		GameObject gameObject = new GameObject(base.gameObject.name + "-matrixGarbage");
		matrixGarbage = gameObject.transform;
		matrixGarbage.position = new Vector3(-100f, -100f, 0f);
		Array array = new Array();
		UnityEngine.Object[] componentsInChildren = thisTransform.GetComponentsInChildren(typeof(Transform));
		int i = 0;
		for (int length = componentsInChildren.Length; i < length; i++)
		{
			if (((Transform)componentsInChildren[i]).tag == "room")
			{
				array.Add(componentsInChildren[i]);
			}
		}
		allRooms = array.ToBuiltin(typeof(Transform)) as Transform[];
		// matrixBox holds centre x, y, then half width and half height plus a 2-unit margin.
		// Example: 4 columns of size 10 give a half width of 20, stored as 22.
		Vector3 vector = thisTransform.position - new Vector3(roomsSize / 2f, roomsSize / 2f, 0f);
		float num = (float)numberOfCols * roomsSize * 0.5f;
		float num2 = (float)numberOfRows * roomsSize * 0.5f;
		Vector3 vector2 = vector + new Vector3(num, num2, 0f);
		matrixBox = new Vector4(vector2.x, vector2.y, num + 2f, num2 + 2f);
		meshFilter = GetComponent(typeof(MeshFilter)) as MeshFilter;
		// This must run after allRooms is built and before any swipe, so the saved layout is in
		// place first.
		LoadMatrixChanges();
		StartCoroutine_Auto(CreateBackgroundHighlight());
		CreateRoomMesh();
	}

	public virtual IEnumerator Start()
	{
		// The player stays null for the first half second, and TouchStart reads it.
		yield return new WaitForSeconds(0.5f);
		player = ((Component)playerscript.hitBox).transform;
		yield return new WaitForSeconds(1f);
		mainCamera = Camera.main;
	}

	public virtual void CreateRoomMesh()
	{
		rMesh = new Mesh();
		rMat = Resources.Load("Materials/matrixRooms") as Material;
		// The mesh is a square frame: an outer square (0-3) and an inner square (4-7) inset by
		// 0.05, joined by 8 triangles.
		Vector3[] vertices = new Vector3[8];
		int[] triangles = new int[24];
		float num = 0.05f;
		vertices[0] = new Vector3((0f - roomsSize) / 2f, (0f - roomsSize) / 2f, 0f);
		vertices[1] = new Vector3((0f - roomsSize) / 2f, roomsSize / 2f, 0f);
		vertices[2] = new Vector3(roomsSize / 2f, roomsSize / 2f, 0f);
		vertices[3] = new Vector3(roomsSize / 2f, (0f - roomsSize) / 2f, 0f);
		vertices[4] = new Vector3((0f - roomsSize) / 2f + num, (0f - roomsSize) / 2f + num, 0f);
		vertices[5] = new Vector3((0f - roomsSize) / 2f + num, roomsSize / 2f - num, 0f);
		vertices[6] = new Vector3(roomsSize / 2f - num, roomsSize / 2f - num, 0f);
		vertices[7] = new Vector3(roomsSize / 2f - num, (0f - roomsSize) / 2f + num, 0f);
		triangles = new int[24]
		{
			0, 4, 5, 5, 0, 1, 1, 5, 6, 6,
			1, 2, 6, 2, 3, 3, 6, 7, 7, 3,
			0, 0, 4, 7
		};
		rMesh.vertices = vertices;
		rMesh.triangles = triangles;
	}

	public virtual IEnumerator CreateBackgroundHighlight()
	{
		// A random delay spreads the mesh building of several grids across different frames.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.6f));
		// The offset has no transform position because mesh vertices are local to this object.
		Vector3 vector = -new Vector3(roomsSize / 2f, roomsSize / 2f, 0f);
		float num = (float)numberOfCols * roomsSize;
		float num2 = (float)numberOfRows * roomsSize;
		Mesh mesh = new Mesh();
		mesh.Clear();
		float z = 1.5f;
		Mesh mesh2 = new Mesh();
		mesh2.Clear();
		// Vertices 0-3 lie 2 units outside the grid edge and 4-7 on the edge. The first two
		// triangles also fill the grid itself.
		Vector3 vector2 = vector + new Vector3(-2f, -2f, z);
		Vector3 vector3 = vector + new Vector3(-2f, num2 + 2f, z);
		Vector3 vector4 = vector + new Vector3(num + 2f, num2 + 2f, z);
		Vector3 vector5 = vector + new Vector3(num + 2f, -2f, z);
		Vector3 vector6 = vector + new Vector3(0f, 0f, z);
		Vector3 vector7 = vector + new Vector3(0f, num2, z);
		Vector3 vector8 = vector + new Vector3(num, num2, z);
		Vector3 vector9 = vector + new Vector3(num, 0f, z);
		mesh2.vertices = new Vector3[8] { vector2, vector3, vector4, vector5, vector6, vector7, vector8, vector9 };
		mesh2.triangles = new int[30]
		{
			4, 5, 6, 6, 7, 4, 0, 1, 4, 4,
			1, 5, 5, 1, 2, 5, 2, 6, 6, 2,
			3, 6, 3, 7, 7, 3, 0, 7, 0, 4
		};
		Color32[] array = new Color32[mesh2.vertices.Length];
		int j = 0;
		while (j < array.Length)
		{
			array[j] = (Color32)new Color(1f, 1f, 1f, 0f);
			j++;
		}
		// Inner vertices get alpha 0.5 and outer ones 0, so the border fades out beyond the grid.
		int k = 4;
		while (k < 8)
		{
			array[k] = (Color32)new Color(1f, 1f, 1f, 0.5f);
			k++;
		}
		mesh2.colors32 = array;
		yield return null;
		// The mesh is only stored here and is shown when ShowMatrixZone assigns it.
		bgMesh = mesh2;
		meshFilter.mesh = null;
		renderer.sharedMaterial.SetColor("_Color", clearColor);
	}

	public virtual void Update()
	{
		// Only the matrix that the cursor manager marks as current draws frames or takes swipes.
		if (virtualCursorManager.currentMatrix == base.gameObject)
		{
			if (levelManager.glitchMode != oldGlitchMode)
			{
				if (levelManager.glitchMode)
				{
					StartCoroutine_Auto(EnterGlitchMode());
				}
				else
				{
					StartCoroutine_Auto(ExitGlitchMode());
				}
			}
			int i = 0;
			Transform[] array = allRooms;
			for (int length = array.Length; i < length; i++)
			{
				Graphics.DrawMesh(rMesh, new Vector3(array[i].position.x, array[i].position.y, -2f), Quaternion.identity, rMat, 0);
			}
			// startMovePos is in grid units, so cell centres are integers and the -0.5 to n-0.5
			// bounds cover the cell edges. Vector2.zero also means no touch has started, which is
			// the value TouchUp resets it to.
			if (virtualCursorManager.touchDown && !finishing && startMovePos != Vector2.zero && !(startMovePos.y <= -0.5f) && !(startMovePos.y >= (float)numberOfRows - 0.5f) && !(startMovePos.x <= -0.5f) && !(startMovePos.x >= (float)numberOfCols - 0.5f))
			{
				interaction = true;
				Vector3 vector = virtualCursorManager.touchPos - thisTransform.position;
				currentMovePos = new Vector2(vector.x / roomsSize, vector.y / roomsSize);
				// This is the world-space delta since the last frame, because startMovePos is
				// advanced to currentMovePos after each move.
				Vector2 vector2 = (currentMovePos - startMovePos) * roomsSize;
				Vector2 normSwipeVector = virtualCursorManager.normSwipeVector;
				if (!inMovement)
				{
					// The line is chosen once per touch, when the swipe direction passes 0.8 on an
					// axis. A grid with a single column or row turns the swipe onto its only
					// movable axis.
					if (normSwipeVector.x < -0.8f || !(normSwipeVector.x <= 0.8f))
					{
						if (numberOfCols == 1)
						{
							vMove = true;
							hMove = false;
							FindLine("vertical");
							inMovement = true;
						}
						else
						{
							hMove = true;
							vMove = false;
							FindLine("horizontal");
							inMovement = true;
						}
					}
					// This check runs after the horizontal one, so a swipe that passes both
					// thresholds ends up vertical unless there is only one row.
					if (normSwipeVector.y < -0.8f || !(normSwipeVector.y <= 0.8f))
					{
						if (numberOfRows == 1)
						{
							hMove = true;
							vMove = false;
							FindLine("horizontal");
							inMovement = true;
						}
						else
						{
							vMove = true;
							hMove = false;
							FindLine("vertical");
							inMovement = true;
						}
					}
				}
				else
				{
					if (hMove)
					{
						MoveHorizontal(vector2);
					}
					if (vMove)
					{
						MoveVertical(vector2);
					}
					startMovePos = currentMovePos;
				}
			}
		}
	}

	public virtual void TouchStart()
	{
		if (finishing)
		{
			return;
		}
		Vector3 vector = virtualCursorManager.touchPos - thisTransform.position;
		startMovePos = new Vector2(vector.x / roomsSize, vector.y / roomsSize);
		Array array = new Array();
		UnityEngine.Object[] componentsInChildren = thisTransform.GetComponentsInChildren(typeof(Transform));
		int i = 0;
		for (int length = componentsInChildren.Length; i < length; i++)
		{
			if (((Transform)componentsInChildren[i]).tag == "room")
			{
				array.Add(componentsInChildren[i]);
			}
		}
		allRooms = array.ToBuiltin(typeof(Transform)) as Transform[];
		Vector3 vector2 = player.position - thisTransform.position;
		// The player's offset is snapped to the nearest grid point. The room found there is the
		// line that may not move; with no room there, no line is blocked.
		blockerRoomName = null;
		Vector2 vector3 = new Vector2(Mathf.Round(vector2.x / roomsSize) * roomsSize, Mathf.Round(vector2.y / roomsSize) * roomsSize);
		int j = 0;
		Transform[] array2 = allRooms;
		for (int length2 = array2.Length; j < length2; j++)
		{
			Vector3 localPosition = array2[j].localPosition;
			float x = localPosition.x;
			Vector3 localPosition2 = array2[j].localPosition;
			Vector2 vector4 = new Vector2(x, localPosition2.y);
			// Exact equality only holds because rooms are snapped to whole multiples of roomsSize.
			if (vector4 == vector3)
			{
				blockerRoomName = array2[j].name;
			}
		}
	}

	public virtual void TouchUp()
	{
		if (!finishing)
		{
			vMove = false;
			hMove = false;
			inMovement = false;
			startMovePos = Vector2.zero;
			levelManager.isGlitching = false;
			StartCoroutine_Auto(FinishMove());
		}
	}

	/// <summary>
	/// Collects the line under startMovePos. If it contains the blocker room, the move flag is
	/// cleared and nothing is cloned. Otherwise every room in the line gets a copy one full grid
	/// length before and after it, so the slide wraps with no gap.
	/// </summary>
	public virtual void FindLine(string axe)
	{
		Array array = new Array();
		Transform[] array2 = allRooms;
		int i = 0;
		for (int length = array2.Length; i < length; i++)
		{
			if (axe == "vertical")
			{
				Vector3 localPosition = array2[i].localPosition;
				// This uses exact float equality and so relies on the snapped positions.
				if (Mathf.Round(startMovePos.x) == localPosition.x / roomsSize)
				{
					array.Add(array2[i]);
				}
			}
			if (axe == "horizontal")
			{
				Vector3 localPosition2 = array2[i].localPosition;
				if (Mathf.Round(startMovePos.y) == localPosition2.y / roomsSize)
				{
					array.Add(array2[i]);
				}
			}
		}
		alignedRooms = array.ToBuiltin(typeof(Transform)) as Transform[];
		ArrayList arrayList = new ArrayList();
		int j = 0;
		Transform[] array3 = alignedRooms;
		int num = array3.Length;
		while (j < num)
		{
			arrayList.Add(array3[j].name);
			j++;
		}
		// Clones share the original's name, so the name check also matches a copy of the blocker.
		if (arrayList.Contains(blockerRoomName) && axe == "vertical")
		{
			vMove = false;
			if (alignedRooms.Length > 0)
			{
				return;
			}
		}
		if (arrayList.Contains(blockerRoomName) && axe == "horizontal")
		{
			hMove = false;
			if (alignedRooms.Length > 0)
			{
				return;
			}
		}
		int m = 0;
		Transform[] array6 = alignedRooms;
		int num4 = array6.Length;
		for (; m < num4; m++)
		{
			if (axe == "horizontal")
			{
				Transform transform = UnityEngine.Object.Instantiate(array6[m], array6[m].position + new Vector3((float)numberOfCols * roomsSize, 0f, 0f), array6[m].rotation) as Transform;
				transform.parent = thisTransform;
				// Clones keep the original name, so whichever copy ends up inside the grid saves
				// and sorts exactly like the room it replaced.
				transform.name = array6[m].name;
				// The clones are added to the same list as the originals, so alignedRooms below
				// holds the line and both copies.
				array.Add(transform);
				Transform transform2 = UnityEngine.Object.Instantiate(array6[m], array6[m].position + new Vector3((float)(-numberOfCols) * roomsSize, 0f, 0f), array6[m].rotation) as Transform;
				transform2.parent = thisTransform;
				transform2.name = array6[m].name;
				array.Add(transform2);
			}
			if (axe == "vertical")
			{
				Transform transform3 = UnityEngine.Object.Instantiate(array6[m], array6[m].position + new Vector3(0f, (float)numberOfRows * roomsSize, 0f), array6[m].rotation) as Transform;
				transform3.parent = thisTransform;
				transform3.name = array6[m].name;
				array.Add(transform3);
				Transform transform4 = UnityEngine.Object.Instantiate(array6[m], array6[m].position + new Vector3(0f, (float)(-numberOfRows) * roomsSize, 0f), array6[m].rotation) as Transform;
				transform4.parent = thisTransform;
				transform4.name = array6[m].name;
				array.Add(transform4);
			}
		}
		alignedRooms = array.ToBuiltin(typeof(Transform)) as Transform[];
		Array array7 = new Array();
		// Rescanning the children adds the clones to allRooms, so they are drawn and found on
		// later touches.
		UnityEngine.Object[] componentsInChildren = thisTransform.GetComponentsInChildren(typeof(Transform));
		int n = 0;
		for (int length2 = componentsInChildren.Length; n < length2; n++)
		{
			if (((Transform)componentsInChildren[n]).tag == "room")
			{
				array7.Add(componentsInChildren[n]);
			}
		}
		allRooms = array7.ToBuiltin(typeof(Transform)) as Transform[];
	}

	public virtual void MoveHorizontal(Vector2 direction)
	{
		levelManager.isGlitching = true;
		virtualCursorManager.horizontalMove = true;
		Transform[] array = alignedRooms;
		int i = 0;
		for (int length = array.Length; i < length; i++)
		{
			array[i].localPosition += new Vector3(direction.x, 0f, 0f);
			// Rooms from one cell before the grid up to numberOfCols cells sit at z -2 and the
			// rest at z 0. Example: with 4 columns, x/roomsSize of -1.5 gives z 0.
			if (array[i].localPosition.x / roomsSize < -1f || !(array[i].localPosition.x / roomsSize <= (float)numberOfCols))
			{
				float num = 0f;
				Vector3 localPosition = array[i].localPosition;
				array[i].localPosition = new Vector3(localPosition.x, localPosition.y, num);
			}
			else
			{
				float num2 = -2f;
				Vector3 localPosition2 = array[i].localPosition;
				array[i].localPosition = new Vector3(localPosition2.x, localPosition2.y, num2);
			}
		}
	}

	public virtual void MoveVertical(Vector2 direction)
	{
		levelManager.isGlitching = true;
		virtualCursorManager.horizontalMove = false;
		Transform[] array = alignedRooms;
		int i = 0;
		for (int length = array.Length; i < length; i++)
		{
			array[i].localPosition += new Vector3(0f, direction.y, 0f);
			if (array[i].localPosition.y / roomsSize < -1f || !(array[i].localPosition.y / roomsSize <= (float)numberOfRows))
			{
				float num = 0f;
				Vector3 localPosition = array[i].localPosition;
				array[i].localPosition = new Vector3(localPosition.x, localPosition.y, num);
			}
			else
			{
				float num2 = -2f;
				Vector3 localPosition2 = array[i].localPosition;
				array[i].localPosition = new Vector3(localPosition2.x, localPosition2.y, num2);
			}
		}
	}

	public virtual IEnumerator RepoRoom(Transform room)
	{
		// The target is the nearest grid point. It eases there using repoTimer, which FinishMove
		// advances shared across all rooms.
		Vector3 targetRoomPos = new Vector3(Mathf.Round(room.localPosition.x / roomsSize) * roomsSize, Mathf.Round(room.localPosition.y / roomsSize) * roomsSize, room.localPosition.z);
		while (true)
		{
			if (!(repoTimer > 1f))
			{
				room.localPosition = Vector3.Lerp(room.localPosition, targetRoomPos, repoTimer);
				yield return null;
				continue;
			}
			room.localPosition = targetRoomPos;
			Vector3 localPosition = room.localPosition;
			room.localPosition = new Vector3(localPosition.x, localPosition.y, 0f);
			// After snapping, a room outside columns 0..numberOfCols-1 or rows 0..numberOfRows-1
			// is a surplus copy and is removed.
			if (room.localPosition.x / roomsSize < 0f || room.localPosition.x / roomsSize > (float)(numberOfCols - 1) || room.localPosition.y / roomsSize < 0f || !(room.localPosition.y / roomsSize <= (float)(numberOfRows - 1)))
			{
				// Destroy only takes effect at the end of the frame, so the room is reparented and
				// deactivated first to keep it out of the rescan below.
				room.position = matrixGarbage.position;
				room.parent = matrixGarbage;
				room.gameObject.active = false;
				UnityEngine.Object.Destroy(room.gameObject);
			}
			Array children = new Array();
			UnityEngine.Object[] componentsInChildren = thisTransform.GetComponentsInChildren(typeof(Transform));
			int i = 0;
			for (int length = componentsInChildren.Length; i < length; i++)
			{
				if (((Transform)componentsInChildren[i]).tag == "room")
				{
					children.Add(componentsInChildren[i]);
				}
			}
			allRooms = children.ToBuiltin(typeof(Transform)) as Transform[];
			break;
		}
	}

	public virtual IEnumerator FinishMove()
	{
		finishing = true;
		if (alignedRooms != null)
		{
			Transform[] array = alignedRooms;
			int i = 0;
			for (int length = array.Length; i < length; i++)
			{
				StartCoroutine_Auto(RepoRoom(array[i]));
			}
		}
		while (true)
		{
			// The wait runs to 1.2 so every RepoRoom, which stops at 1, has finished before the
			// timer is reset. At 8 per second this takes about 0.15 s.
			if (!(repoTimer >= 1.2f))
			{
				repoTimer += Time.deltaTime * 8f;
				yield return null;
				continue;
			}
			repoTimer = 0f;
			alignedRooms = new Array().ToBuiltin(typeof(Transform)) as Transform[];
			Array children = new Array();
			UnityEngine.Object[] componentsInChildren = thisTransform.GetComponentsInChildren(typeof(Transform));
			int j = 0;
			for (int length2 = componentsInChildren.Length; j < length2; j++)
			{
				if (((Transform)componentsInChildren[j]).tag == "room")
				{
					children.Add(componentsInChildren[j]);
				}
			}
			allRooms = children.ToBuiltin(typeof(Transform)) as Transform[];
			// Touches are ignored while finishing is set, so a new swipe never starts on rooms
			// that are still snapping.
			finishing = false;
			break;
		}
	}

	public virtual IEnumerator ShowMatrixZone()
	{
		float timer = default(float);
		renderer.sharedMaterial.SetColor("_Color", clearColor);
		meshFilter.mesh = bgMesh;
		rMat.SetVector("_ClipBox", new Vector4(matrixBox.x, matrixBox.y, matrixBox.z - 1f, matrixBox.w - 1f));
		while (true)
		{
			if (!(timer <= 1f))
			{
				renderer.sharedMaterial.SetColor("_Color", connectColor);
				break;
			}
			timer += Time.deltaTime * 8f;
			Color color = Color.Lerp(clearColor, connectColor, timer);
			renderer.sharedMaterial.SetColor("_Color", color);
			rMat.SetColor("_Color", color);
			yield return null;
		}
	}

	public virtual IEnumerator HideMatrixZone()
	{
		float timer = default(float);
		while (true)
		{
			if (!(timer <= 1f))
			{
				renderer.sharedMaterial.SetColor("_Color", clearColor);
				meshFilter.mesh = null;
				break;
			}
			timer += Time.deltaTime * 8f;
			Color color = Color.Lerp(connectColor, clearColor, timer);
			renderer.sharedMaterial.SetColor("_Color", color);
			rMat.SetColor("_Color", color);
			yield return null;
		}
	}

	public virtual IEnumerator EnterGlitchMode()
	{
		float timer = default(float);
		// Setting oldGlitchMode at the start stops Update from launching this again on every
		// frame.
		oldGlitchMode = levelManager.glitchMode;
		staticsGlitchMat.SetVector("_ClipBox", new Vector4(matrixBox.x, matrixBox.y, matrixBox.z - 1f, matrixBox.w - 1f));
		dynamicsGlitchMat.SetVector("_ClipBox", new Vector4(matrixBox.x, matrixBox.y, matrixBox.z - 1f, matrixBox.w - 1f));
		rMat.SetVector("_ClipBox", new Vector4(matrixBox.x, matrixBox.y, matrixBox.z - 1f, matrixBox.w - 1f));
		while (true)
		{
			if (!(timer <= 1f))
			{
				yield break;
			}
			timer += Time.deltaTime * 8f;
			// The lerp factor is doubled, so the colour reaches full strength halfway through the
			// loop.
			Color color = Color.Lerp(connectColor, connectBoldColor, timer * 2f);
			renderer.sharedMaterial.SetColor("_Color", color);
			rMat.SetColor("_Color", color);
			yield return null;
		}
	}

	public virtual IEnumerator ExitGlitchMode()
	{
		float timer = default(float);
		oldGlitchMode = levelManager.glitchMode;
		renderer.sharedMaterial.SetColor("_Color", Color.cyan);
		while (true)
		{
			if (!(timer <= 1f))
			{
				yield break;
			}
			timer += Time.deltaTime * 2f;
			Color color = Color.Lerp(connectBoldColor, connectColor, timer * 2f);
			renderer.sharedMaterial.SetColor("_Color", color);
			rMat.SetColor("_Color", color);
			yield return null;
		}
	}

	public virtual IEnumerator GenerateRooms()
	{
		Array tempArray = new Array();
		for (int c = 0; c < numberOfCols; c++)
		{
			for (int r = 0; r < numberOfRows; r++)
			{
				Vector3 centerPos = base.transform.position + new Vector3(roomsSize * (float)c, roomsSize * (float)r, 0f);
				// Names take the form room-c<col>r<row>. The save order comes from sorting these
				// as strings, so "room-c10r0" comes before "room-c2r0".
				GameObject newRoom = new GameObject("room-c" + c + "r" + r);
				newRoom.transform.position = centerPos;
				tempArray.Add(newRoom);
				FillRoom(newRoom);
				// One room is built per frame.
				yield return null;
			}
		}
		roomsArray = (GameObject[])SortToBuiltinGO(tempArray);
		GenerateRandomMatrixName();
		hasRooms = true;
	}

	public virtual void FillRoom(GameObject room)
	{
		room.transform.parent = base.transform;
		room.tag = "room";
		room.layer = LayerMask.NameToLayer("SolidStaticEnv");
		room.AddComponent(typeof(glitchedRoom));
		room.AddComponent(typeof(MeshRenderer));
		room.renderer.material = Resources.Load("Sprites/Env00-Basics Data/atlas0 material") as Material;
		room.AddComponent(typeof(MeshFilter));
		room.AddComponent(typeof(MeshCollider));
		tk2dBatchedSprite batchedSprite = new tk2dBatchedSprite();
		tk2dSpriteCollectionData collectionData = Resources.Load("Sprites/Env00-Basics Data/Env00-Basics", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		batchedSprite.name = "fill";
		batchedSprite.color = Color.black;
		batchedSprite.spriteCollection = collectionData;
		batchedSprite.spriteId = collectionData.GetSpriteIdByName("BasicFill_1x1");
		tk2dStaticSpriteBatcher batcher = (tk2dStaticSpriteBatcher)room.AddComponent(typeof(tk2dStaticSpriteBatcher));
		batcher.batchedSprites = new tk2dBatchedSprite[1] { batchedSprite };
		batcher.Build();
	}

	public virtual void DestroyRooms()
	{
		Component[] componentsInChildren = base.transform.GetComponentsInChildren(typeof(Transform));
		int i = 0;
		for (int length = componentsInChildren.Length; i < length; i++)
		{
			// The check skips children that were already destroyed along with a parent earlier in
			// the list.
			if ((bool)componentsInChildren[i] && componentsInChildren[i].gameObject != base.gameObject)
			{
				UnityEngine.Object.DestroyImmediate(componentsInChildren[i].gameObject);
			}
		}
		roomsArray = null;
		base.gameObject.name = "Matrix";
		hasRooms = false;
	}

	public virtual void CreateDirectory()
	{
		if (!Directory.Exists(Application.dataPath + "/Matrices"))
		{
			Directory.CreateDirectory(Application.dataPath + "/Matrices");
		}
	}

	/// <summary>
	/// The file is only written when this grid has been swiped.
	/// </summary>
	public virtual void Save()
	{
		if (interaction)
		{
			Write();
		}
	}

	public virtual void Write()
	{
		CreateDirectory();
		// The file is named after the object, so renaming the matrix loses its saved layout.
		StreamWriter streamWriter = new StreamWriter(Application.dataPath + "/Matrices/" + base.gameObject.name + ".txt");
		Array array = new Array();
		UnityEngine.Object[] componentsInChildren = base.transform.GetComponentsInChildren(typeof(Transform));
		int i = 0;
		for (int length = componentsInChildren.Length; i < length; i++)
		{
			if (((Transform)componentsInChildren[i]).tag == "room")
			{
				array.Add(((Component)componentsInChildren[i]).gameObject);
			}
		}
		// Rooms are written in name order, one "x/y" line each, with no newline after the last
		// line. LoadMatrixChanges maps lines to roomsArray by index, so roomsArray must be in the
		// same order.
		roomsArray = (GameObject[])SortToBuiltinGO(array);
		for (int j = 0; j < roomsArray.Length; j++)
		{
			if (j == roomsArray.Length - 1)
			{
				streamWriter.Write(roomsArray[j].transform.localPosition.x + "/" + roomsArray[j].transform.localPosition.y);
			}
			else
			{
				streamWriter.WriteLine(roomsArray[j].transform.localPosition.x + "/" + roomsArray[j].transform.localPosition.y);
			}
		}
		streamWriter.Close();
	}

	public virtual void Delete()
	{
		File.Delete(Application.dataPath + "/Matrices/" + base.gameObject.name + ".txt");
	}

	public virtual void LoadMatrixChanges()
	{
		if (roomsArray.Length == 0)
		{
			Debug.LogWarning("no room array on " + base.gameObject.name);
			return;
		}
		if (!File.Exists(Application.dataPath + "/Matrices/" + base.gameObject.name + ".txt"))
		{
			return;
		}
		StreamReader streamReader = new StreamReader(Application.dataPath + "/Matrices/" + base.gameObject.name + ".txt");
		// A file is only applied when its line count equals the number of rooms. Line i sets
		// roomsArray[i].
		string[] array = streamReader.ReadToEnd().Split("\n"[0]);
		streamReader.Close();
		if (array.Length == roomsArray.Length)
		{
			for (int i = 0; i < array.Length; i++)
			{
				string[] array2 = array[i].Split("/"[0]);
				roomsArray[i].transform.localPosition = new Vector3(float.Parse(array2[0]), float.Parse(array2[1]), 0f);
			}
		}
		else
		{
			Debug.LogWarning("Error, there is " + roomsArray.Length + " rooms for " + array.Length + " lines");
		}
	}

	[ContextMenu("GenerateNewMatrixID")]
	public virtual void GenerateRandomMatrixName()
	{
		// The name is levelId, a dash, then 6 characters drawn from 36 symbols.
		string text = "0123456789abcdefghijklmnopqrstuvwxyz";
		string text2 = string.Empty;
		for (int i = 0; i < 6; i++)
		{
			int index = UnityEngine.Random.Range(0, text.Length);
			char c = text[index];
			text2 = text2 + c;
		}
		GameObject gameObject = GameObject.FindGameObjectWithTag("Level");
		if (!gameObject)
		{
			Debug.LogWarning("Error, insert a levelManager in the scene first!");
		}
		else
		{
			base.gameObject.name = ((levelManager)gameObject.GetComponent(typeof(levelManager))).levelId + "-" + text2;
		}
	}

	[ContextMenu("Rebuild roomArray")]
	public virtual void RebuildRoomArray()
	{
		Array array = new Array();
		UnityEngine.Object[] componentsInChildren = base.transform.GetComponentsInChildren(typeof(Transform));
		int i = 0;
		for (int length = componentsInChildren.Length; i < length; i++)
		{
			if (((Transform)componentsInChildren[i]).tag == "room")
			{
				array.Add(((Component)componentsInChildren[i]).gameObject);
			}
		}
		roomsArray = (GameObject[])SortToBuiltinGO(array);
	}

	/// <summary>
	/// Returns the rooms ordered by name. Rooms that share a name are each added once for every
	/// time that name occurs, so n duplicates give n*n entries.
	/// </summary>
	public virtual System.Array SortToBuiltinGO(Array tempArray)
	{
		Array array = new Array();
		Array array2 = new Array();
		Array rooms = new Array(tempArray);
		foreach (object current in rooms)
		{
			GameObject gameObject = (GameObject)current;
			array.Push(gameObject.name);
		}
		array.Sort();
		foreach (object current2 in array)
		{
			string text = (string)current2;
			foreach (object current3 in rooms)
			{
				GameObject gameObject2 = (GameObject)current3;
				if (gameObject2.name == text)
				{
					array2.Push(gameObject2);
				}
			}
		}
		return array2.ToBuiltin(typeof(GameObject));
	}
}
