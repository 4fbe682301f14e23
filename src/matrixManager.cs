/*
 * Lets the player slide whole rows or columns of a grid of child "room" objects with a swipe,
 * wraps them around, snaps them back onto the grid, and saves and reloads their positions per
 * matrix. TouchStart records the start cell and the room under the player. Update then picks an
 * axis once, calls FindLine to gather that line and add wrap-around clones, and moves it each
 * frame. TouchUp starts FinishMove, which drives the shared repoTimer that every RepoRoom
 * coroutine reads while it eases its room to a cell and discards rooms left outside the grid.
 * Write and LoadMatrixChanges pair file lines with rooms by sorted name, and other coroutines fade
 * the highlight colours on glitch-mode changes.
 */
using System;
using System.Collections;
using UnityEngine;
using System.IO;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class matrixManager : MonoBehaviour
{
	/// <summary>
	/// Set by GenerateRooms once every cell has a room, and cleared by DestroyRooms.
	/// </summary>
	public bool hasRooms;

	/// <summary>
	/// Rooms sorted by name through SortToBuiltinGO; LoadMatrixChanges pairs file lines with this
	/// array by index, so its order must match the order Write uses.
	/// </summary>
	public GameObject[] roomsArray;

	/// <summary>
	/// Becomes true on the first drag frame and stays true; Save writes the file only when it is
	/// set.
	/// </summary>
	private bool interaction;

	/// <summary>
	/// Name of the room under the player at touch start; FindLine refuses to move any line
	/// containing a room of this name.
	/// </summary>
	private string blockerRoomName;

	/// <summary>
	/// Edge length of one cell in world units; grid cell (c, r) is centred at transform.position
	/// plus (c, r) times this size.
	/// </summary>
	public float roomsSize;

	public int numberOfCols;

	public int numberOfRows;

	/// <summary>
	/// x and y hold the grid centre; z and w hold its half width and half height, each padded by 2
	/// units.
	/// </summary>
	public Vector4 matrixBox;

	private Transform thisTransform;

	private bool inMovement;

	private bool hMove;

	private bool vMove;

	/// <summary>
	/// Touch position in cell units relative to cell (0,0); TouchUp sets it to zero, and Update
	/// treats zero as "no drag in progress".
	/// </summary>
	private Vector2 startMovePos;

	private Vector2 currentMovePos;

	private Transform[] allRooms;

	/// <summary>
	/// Rooms of the line being dragged, including wrap clones; FinishMove empties it after
	/// snapping.
	/// </summary>
	private Transform[] alignedRooms;

	private Transform player;

	/// <summary>
	/// True while FinishMove runs; it blocks TouchStart, TouchUp and dragging until the rooms have
	/// settled.
	/// </summary>
	private bool finishing;

	/// <summary>
	/// Off-grid holder object; RepoRoom reparents discarded rooms to it, so child scans no longer
	/// find them before the deferred Destroy takes effect.
	/// </summary>
	private Transform matrixGarbage;

	/// <summary>
	/// Last glitch mode acted on; Update compares it with the live value to start one fade per
	/// change.
	/// </summary>
	private bool oldGlitchMode;

	private Camera mainCamera;

	private Material staticsGlitchMat;

	private Material dynamicsGlitchMat;

	private MeshFilter meshFilter;

	private Mesh bgMesh;

	private Mesh rMesh;

	private Material rMat;

	/// <summary>
	/// Shared easing progress: FinishMove advances it, and every RepoRoom coroutine reads it as its
	/// lerp factor.
	/// </summary>
	private float repoTimer;

	private Color clearColor;

	private Color connectColor;

	private Color connectBoldColor;

	/// <summary>
	/// All three colours share one blue tint and differ only in alpha (0, 0.1 and 0.4), so the
	/// fades change only transparency.
	/// </summary>
	public matrixManager()
	{
		clearColor = new Color(0.2f, 0.3f, 0.7f, 0f);
		connectColor = new Color(0.2f, 0.3f, 0.7f, 0.1f);
		connectBoldColor = new Color(0.2f, 0.3f, 0.7f, 0.4f);
	}

	public virtual void OnDrawGizmos()
	{
		// transform.position is the centre of cell (0,0), so the grid's lower-left edge lies half
		// a cell down and left. With size 10, 3 columns and 2 rows, the corner is at -5,-5 and the
		// box is 30 by 20, centred at 10,5.
		Vector3 corner = transform.position - new Vector3(roomsSize / 2f, roomsSize / 2f, 0f);
		float width = numberOfCols * roomsSize;
		float height = numberOfRows * roomsSize;
		Vector3 center = corner + new Vector3(width / 2f, height / 2f, 0f);
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireCube(center, new Vector3(width, height, 4f));
		Gizmos.DrawSphere(corner, 0.25f);
		Gizmos.color = new Color(1f, 0f, 1f, 0.1f);
		for (int i = 0; i < numberOfCols; i++)
		{
			for (int j = 0; j < numberOfRows; j++)
			{
				Vector3 cellCenter = transform.position + new Vector3(roomsSize * i, roomsSize * j, 0f);
				Gizmos.DrawWireCube(cellCenter, new Vector3(roomsSize, roomsSize, 1f));
			}
		}
	}

	public virtual void Awake()
	{
		thisTransform = transform;
		renderer.sharedMaterial.SetColor("_Color", clearColor);
		staticsGlitchMat = Resources.Load("Materials/BoxSoftClip-Statics") as Material;
		dynamicsGlitchMat = Resources.Load("Materials/BoxSoftClip-Dynamics") as Material;
		// Created at runtime with a name derived from this matrix, so each matrix gets its own
		// holder.
		matrixGarbage = new GameObject(gameObject.name + "-matrixGarbage").transform;
		matrixGarbage.position = new Vector3(-100f, -100f, 0f);
		Array rooms = new Array();
		foreach (Transform child in thisTransform.GetComponentsInChildren(typeof(Transform)))
		{
			if (child.tag == "room")
			{
				rooms.Add(child);
			}
		}
		allRooms = rooms.ToBuiltin(typeof(Transform)) as Transform[];
		Vector3 corner = thisTransform.position - new Vector3(roomsSize / 2f, roomsSize / 2f, 0f);
		float halfWidth = numberOfCols * roomsSize * 0.5f;
		float halfHeight = numberOfRows * roomsSize * 0.5f;
		Vector3 center = corner + new Vector3(halfWidth, halfHeight, 0f);
		// With size 10, 3 columns and 2 rows, the half extents 15 and 10 become 17 and 12 after
		// padding.
		matrixBox = new Vector4(center.x, center.y, halfWidth + 2f, halfHeight + 2f);
		meshFilter = GetComponent(typeof(MeshFilter)) as MeshFilter;
		// Runs after the room scan, but it moves the serialized roomsArray rather than allRooms.
		LoadMatrixChanges();
		// The background mesh is built a little later as a coroutine, while the room frame mesh is
		// built at once.
		StartCoroutine_Auto(CreateBackgroundHighlight());
		CreateRoomMesh();
	}

	public virtual IEnumerator Start()
	{
		yield return new WaitForSeconds(0.5f);
		// Delayed half a second before looking up the player's hitbox; TouchStart reads player.
		player = playerscript.hitBox.transform;
		yield return new WaitForSeconds(1f);
		mainCamera = Camera.main;
	}

	public virtual void CreateRoomMesh()
	{
		rMesh = new Mesh();
		rMat = Resources.Load("Materials/matrixRooms") as Material;
		Vector3[] vertices = new Vector3[8];
		float inset = 0.05f;
		// The outer square spans one full cell around the origin; vertices 4 to 7 repeat it 0.05
		// units inside.
		vertices[0] = new Vector3((0f - roomsSize) / 2f, (0f - roomsSize) / 2f, 0f);
		vertices[1] = new Vector3((0f - roomsSize) / 2f, roomsSize / 2f, 0f);
		vertices[2] = new Vector3(roomsSize / 2f, roomsSize / 2f, 0f);
		vertices[3] = new Vector3(roomsSize / 2f, (0f - roomsSize) / 2f, 0f);
		vertices[4] = new Vector3((0f - roomsSize) / 2f + inset, (0f - roomsSize) / 2f + inset, 0f);
		vertices[5] = new Vector3((0f - roomsSize) / 2f + inset, roomsSize / 2f - inset, 0f);
		vertices[6] = new Vector3(roomsSize / 2f - inset, roomsSize / 2f - inset, 0f);
		vertices[7] = new Vector3(roomsSize / 2f - inset, (0f - roomsSize) / 2f + inset, 0f);
		// The eight triangles cover only the strip between the two squares, so each room is
		// outlined by a thin frame and its middle stays empty.
		int[] triangles = new int[24]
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
		// A random delay of 0.1 to 0.6 seconds before building the mesh.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.6f));
		Vector3 corner = -new Vector3(roomsSize / 2f, roomsSize / 2f, 0f);
		float width = numberOfCols * roomsSize;
		float height = numberOfRows * roomsSize;
		float z = 1.5f;
		Mesh mesh = new Mesh();
		mesh.Clear();
		// The outer ring lies 2 units beyond the grid, which matches the padding in matrixBox.
		Vector3 outerBottomLeft = corner + new Vector3(-2f, -2f, z);
		Vector3 outerTopLeft = corner + new Vector3(-2f, height + 2f, z);
		Vector3 outerTopRight = corner + new Vector3(width + 2f, height + 2f, z);
		Vector3 outerBottomRight = corner + new Vector3(width + 2f, -2f, z);
		Vector3 innerBottomLeft = corner + new Vector3(0f, 0f, z);
		Vector3 innerTopLeft = corner + new Vector3(0f, height, z);
		Vector3 innerTopRight = corner + new Vector3(width, height, z);
		Vector3 innerBottomRight = corner + new Vector3(width, 0f, z);
		mesh.vertices = new Vector3[8] { outerBottomLeft, outerTopLeft, outerTopRight, outerBottomRight, innerBottomLeft, innerTopLeft, innerTopRight, innerBottomRight };
		// The first two triangles fill the grid rectangle, and the other eight fill the band out
		// to the outer ring.
		mesh.triangles = new int[30]
		{
			4, 5, 6, 6, 7, 4, 0, 1, 4, 4,
			1, 5, 5, 1, 2, 5, 2, 6, 6, 2,
			3, 6, 3, 7, 7, 3, 0, 7, 0, 4
		};
		Color32[] colors = new Color32[mesh.vertices.Length];
		for (int j = 0; j < colors.Length; j++)
		{
			colors[j] = new Color(1f, 1f, 1f, 0f);
		}
		// Inner vertices get alpha 0.5 and outer ones 0, so the band fades out away from the grid.
		for (int k = 4; k < 8; k++)
		{
			colors[k] = new Color(1f, 1f, 1f, 0.5f);
		}
		mesh.colors32 = colors;
		yield return null;
		// The mesh is only stored here; ShowMatrixZone puts it on the filter and HideMatrixZone
		// takes it off.
		bgMesh = mesh;
		meshFilter.mesh = null;
		renderer.sharedMaterial.SetColor("_Color", clearColor);
	}

	public virtual void Update()
	{
		// Only the matrix the cursor manager currently targets reacts to glitch changes, draws
		// frames or drags.
		if (virtualCursorManager.currentMatrix == gameObject)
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
			foreach (Transform room in allRooms)
			{
				// Submits the frame mesh at each room for this frame only, at z -2 so it draws in
				// front of the rooms at z 0.
				Graphics.DrawMesh(rMesh, new Vector3(room.position.x, room.position.y, -2f), Quaternion.identity, rMat, 0);
			}
			// The start point must lie within half a cell of the grid. With 3 rows, y must fall
			// strictly between -0.5 and 2.5. Because startMovePos follows the drag, leaving the
			// grid stops the movement.
			if (virtualCursorManager.touchDown && !finishing && startMovePos != Vector2.zero && !(startMovePos.y <= -0.5f) && !(startMovePos.y >= numberOfRows - 0.5f) && !(startMovePos.x <= -0.5f) && !(startMovePos.x >= numberOfCols - 0.5f))
			{
				interaction = true;
				Vector3 touchOffset = virtualCursorManager.touchPos - thisTransform.position;
				currentMovePos = new Vector2(touchOffset.x / roomsSize, touchOffset.y / roomsSize);
				// Converts the cell-unit difference back to world units, giving the distance moved
				// since the last frame.
				Vector2 moveDelta = (currentMovePos - startMovePos) * roomsSize;
				Vector2 normSwipeVector = virtualCursorManager.normSwipeVector;
				// The axis is chosen once per drag. A single-column grid turns a horizontal swipe
				// into a vertical move, and a single-row grid does the reverse. If both checks
				// pass, the vertical test runs second and wins.
				if (!inMovement)
				{
					if (normSwipeVector.x < -0.8f || !(normSwipeVector.x <= 0.8f))
					{
						if (numberOfCols == 1)
						{
							vMove = true;
							hMove = false;
							// FindLine may clear the move flag it was just given; inMovement stays
							// true, so a blocked line stays still until TouchUp.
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
						MoveHorizontal(moveDelta);
					}
					if (vMove)
					{
						MoveVertical(moveDelta);
					}
					// Resetting the start each frame keeps moveDelta incremental rather than
					// measured from the touch origin.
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
		// Converts the touch into cell units; for example, an offset of 14,3 with size 10 gives
		// 1.4,0.3.
		Vector3 touchOffset = virtualCursorManager.touchPos - thisTransform.position;
		startMovePos = new Vector2(touchOffset.x / roomsSize, touchOffset.y / roomsSize);
		Array rooms = new Array();
		foreach (Transform child in thisTransform.GetComponentsInChildren(typeof(Transform)))
		{
			if (child.tag == "room")
			{
				rooms.Add(child);
			}
		}
		// Rescanned here because earlier drags may have added clones or removed rooms.
		allRooms = rooms.ToBuiltin(typeof(Transform)) as Transform[];
		Vector3 playerOffset = player.position - thisTransform.position;
		// The player's offset is snapped to the nearest grid point. The room found there is the
		// line that may not move; with no room there, no line is blocked.
		blockerRoomName = null;
		// With size 10, an offset of 13,4 snaps to 10,0, which is compared with each room's local
		// position.
		Vector2 playerCell = new Vector2(Mathf.Round(playerOffset.x / roomsSize) * roomsSize, Mathf.Round(playerOffset.y / roomsSize) * roomsSize);
		foreach (Transform room in allRooms)
		{
			Vector2 roomPos = new Vector2(room.localPosition.x, room.localPosition.y);
			if (roomPos == playerCell)
			{
				blockerRoomName = room.name;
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
			// Zero disables dragging in Update until the next TouchStart sets a fresh start point.
			startMovePos = Vector2.zero;
			levelManager.isGlitching = false;
			StartCoroutine_Auto(FinishMove());
		}
	}

	public virtual void FindLine(string axe)
	{
		Array line = new Array();
		foreach (Transform room in allRooms)
		{
			if (axe == "vertical")
			{
				// Rounds the start to a column index and compares it with each room's cell index;
				// a start x of 1.4 selects the rooms at local x 10 when the size is 10.
				if (Mathf.Round(startMovePos.x) == room.localPosition.x / roomsSize)
				{
					line.Add(room);
				}
			}
			if (axe == "horizontal")
			{
				if (Mathf.Round(startMovePos.y) == room.localPosition.y / roomsSize)
				{
					line.Add(room);
				}
			}
		}
		alignedRooms = line.ToBuiltin(typeof(Transform)) as Transform[];
		ArrayList lineNames = new ArrayList();
		foreach (Transform room in alignedRooms)
		{
			lineNames.Add(room.name);
		}
		// A line holding the blocker room stops here, before any clones are made.
		if (lineNames.Contains(blockerRoomName) && axe == "vertical")
		{
			vMove = false;
			if (alignedRooms.Length > 0)
			{
				return;
			}
		}
		if (lineNames.Contains(blockerRoomName) && axe == "horizontal")
		{
			hMove = false;
			if (alignedRooms.Length > 0)
			{
				return;
			}
		}
		foreach (Transform room in alignedRooms)
		{
			if (axe == "horizontal")
			{
				// Each room gets a copy one full grid width ahead and one behind, with the same
				// name. With 3 columns of size 10, a room at x 0 gains copies at 30 and -30, so
				// sliding shows the line wrapping around.
				Transform cloneAfter = UnityEngine.Object.Instantiate(room, room.position + new Vector3(numberOfCols * roomsSize, 0f, 0f), room.rotation) as Transform;
				cloneAfter.parent = thisTransform;
				cloneAfter.name = room.name;
				line.Add(cloneAfter);
				Transform cloneBefore = UnityEngine.Object.Instantiate(room, room.position + new Vector3(-numberOfCols * roomsSize, 0f, 0f), room.rotation) as Transform;
				cloneBefore.parent = thisTransform;
				cloneBefore.name = room.name;
				line.Add(cloneBefore);
			}
			if (axe == "vertical")
			{
				Transform cloneAfter = UnityEngine.Object.Instantiate(room, room.position + new Vector3(0f, numberOfRows * roomsSize, 0f), room.rotation) as Transform;
				cloneAfter.parent = thisTransform;
				cloneAfter.name = room.name;
				line.Add(cloneAfter);
				Transform cloneBefore = UnityEngine.Object.Instantiate(room, room.position + new Vector3(0f, -numberOfRows * roomsSize, 0f), room.rotation) as Transform;
				cloneBefore.parent = thisTransform;
				cloneBefore.name = room.name;
				line.Add(cloneBefore);
			}
		}
		// The line now holds the originals plus two clones per room, and all of them move
		// together.
		alignedRooms = line.ToBuiltin(typeof(Transform)) as Transform[];
		Array rooms = new Array();
		foreach (Transform child in thisTransform.GetComponentsInChildren(typeof(Transform)))
		{
			if (child.tag == "room")
			{
				rooms.Add(child);
			}
		}
		// Rescanned so Update also draws frames for the new clones.
		allRooms = rooms.ToBuiltin(typeof(Transform)) as Transform[];
	}

	public virtual void MoveHorizontal(Vector2 direction)
	{
		levelManager.isGlitching = true;
		virtualCursorManager.horizontalMove = true;
		foreach (Transform room in alignedRooms)
		{
			// direction is in world units, so the line follows the finger exactly.
			room.localPosition += new Vector3(direction.x, 0f, 0f);
			// Rooms within one cell beyond either grid edge come forward to z -2; rooms farther
			// out go back to z 0.
			if (room.localPosition.x / roomsSize < -1f || !(room.localPosition.x / roomsSize <= numberOfCols))
			{
				room.localPosition = new Vector3(room.localPosition.x, room.localPosition.y, 0f);
			}
			else
			{
				room.localPosition = new Vector3(room.localPosition.x, room.localPosition.y, -2f);
			}
		}
	}

	public virtual void MoveVertical(Vector2 direction)
	{
		levelManager.isGlitching = true;
		virtualCursorManager.horizontalMove = false;
		foreach (Transform room in alignedRooms)
		{
			room.localPosition += new Vector3(0f, direction.y, 0f);
			if (room.localPosition.y / roomsSize < -1f || !(room.localPosition.y / roomsSize <= numberOfRows))
			{
				room.localPosition = new Vector3(room.localPosition.x, room.localPosition.y, 0f);
			}
			else
			{
				room.localPosition = new Vector3(room.localPosition.x, room.localPosition.y, -2f);
			}
		}
	}

	public virtual IEnumerator RepoRoom(Transform room)
	{
		// Target is the nearest cell: with size 10, x 14 goes to 10 and x -6 goes to -10.
		Vector3 targetRoomPos = new Vector3(Mathf.Round(room.localPosition.x / roomsSize) * roomsSize, Mathf.Round(room.localPosition.y / roomsSize) * roomsSize, room.localPosition.z);
		while (true)
		{
			// Each frame moves the room the fraction repoTimer of its remaining distance, and this
			// grows as FinishMove advances the timer.
			if (!(repoTimer > 1f))
			{
				room.localPosition = Vector3.Lerp(room.localPosition, targetRoomPos, repoTimer);
				yield return null;
				continue;
			}
			room.localPosition = targetRoomPos;
			room.localPosition = new Vector3(room.localPosition.x, room.localPosition.y, 0f);
			// Cells outside columns 0 to cols-1 or rows 0 to rows-1 hold wrap clones or rooms
			// pushed off the edge, and these are discarded.
			if (room.localPosition.x / roomsSize < 0f || room.localPosition.x / roomsSize > numberOfCols - 1 || room.localPosition.y / roomsSize < 0f || !(room.localPosition.y / roomsSize <= numberOfRows - 1))
			{
				// Reparenting before the deferred Destroy removes the room from the child scan
				// just below.
				room.position = matrixGarbage.position;
				room.parent = matrixGarbage;
				room.gameObject.active = false;
				UnityEngine.Object.Destroy(room.gameObject);
			}
			Array children = new Array();
			foreach (Transform child in thisTransform.GetComponentsInChildren(typeof(Transform)))
			{
				if (child.tag == "room")
				{
					children.Add(child);
				}
			}
			// Rescans so allRooms no longer lists the discarded room.
			allRooms = children.ToBuiltin(typeof(Transform)) as Transform[];
			break;
		}
	}

	public virtual IEnumerator FinishMove()
	{
		finishing = true;
		// Null when no drag ever reached FindLine, as on a first tap.
		if (alignedRooms != null)
		{
			foreach (Transform room in alignedRooms)
			{
				StartCoroutine_Auto(RepoRoom(room));
			}
		}
		while (true)
		{
			if (!(repoTimer >= 1.2f))
			{
				// At 8 per second the timer reaches 1.2 in about 0.15 s. RepoRoom finishes once it
				// passes 1, and this loop runs on to 1.2 before setting it back to 0.
				repoTimer += Time.deltaTime * 8f;
				yield return null;
				continue;
			}
			repoTimer = 0f;
			// Emptied so a later FinishMove without a new line repositions nothing.
			alignedRooms = new Transform[0];
			Array children = new Array();
			foreach (Transform child in thisTransform.GetComponentsInChildren(typeof(Transform)))
			{
				if (child.tag == "room")
				{
					children.Add(child);
				}
			}
			allRooms = children.ToBuiltin(typeof(Transform)) as Transform[];
			finishing = false;
			break;
		}
	}

	public virtual IEnumerator ShowMatrixZone()
	{
		float timer = 0f;
		renderer.sharedMaterial.SetColor("_Color", clearColor);
		// Puts the background mesh on the filter, and the clip box's half extents become grid plus
		// 1.
		meshFilter.mesh = bgMesh;
		rMat.SetVector("_ClipBox", new Vector4(matrixBox.x, matrixBox.y, matrixBox.z - 1f, matrixBox.w - 1f));
		while (true)
		{
			if (!(timer <= 1f))
			{
				renderer.sharedMaterial.SetColor("_Color", connectColor);
				break;
			}
			// At 8 per second the fade from clear to connectColor takes about 0.125 s; Lerp clamps
			// once the timer passes 1.
			timer += Time.deltaTime * 8f;
			Color color = Color.Lerp(clearColor, connectColor, timer);
			renderer.sharedMaterial.SetColor("_Color", color);
			rMat.SetColor("_Color", color);
			yield return null;
		}
	}

	public virtual IEnumerator HideMatrixZone()
	{
		float timer = 0f;
		while (true)
		{
			if (!(timer <= 1f))
			{
				renderer.sharedMaterial.SetColor("_Color", clearColor);
				// The mesh is removed only after the fade, so the highlight is fully transparent
				// first.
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
		float timer = 0f;
		// Set before the first yield, so Update starts no second coroutine for the same change.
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
			// The factor runs at twice the timer, so the bold colour is reached halfway through
			// the loop and then held.
			Color color = Color.Lerp(connectColor, connectBoldColor, timer * 2f);
			renderer.sharedMaterial.SetColor("_Color", color);
			rMat.SetColor("_Color", color);
			yield return null;
		}
	}

	public virtual IEnumerator ExitGlitchMode()
	{
		float timer = 0f;
		oldGlitchMode = levelManager.glitchMode;
		// Cyan shows for one frame before the lerp replaces it.
		renderer.sharedMaterial.SetColor("_Color", Color.cyan);
		while (true)
		{
			if (!(timer <= 1f))
			{
				yield break;
			}
			// At 2 per second with a doubled factor, the fade ends after about 0.25 s, and the
			// loop runs for about 0.5 s.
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
		// Creates one room per cell, yielding a frame after each. Names follow the form
		// "room-c1r2".
		for (int c = 0; c < numberOfCols; c++)
		{
			for (int r = 0; r < numberOfRows; r++)
			{
				Vector3 centerPos = transform.position + new Vector3(roomsSize * c, roomsSize * r, 0f);
				GameObject newRoom = new GameObject("room-c" + c + "r" + r);
				newRoom.transform.position = centerPos;
				tempArray.Add(newRoom);
				FillRoom(newRoom);
				yield return null;
			}
		}
		// Sorting by string, "room-c10r0" comes before "room-c2r0"; Write and RebuildRoomArray use
		// the same sort, so file order stays in step.
		roomsArray = (GameObject[])SortToBuiltinGO(tempArray);
		// The matrix name is also the save-file name, so renaming later leaves any earlier file
		// unused.
		GenerateRandomMatrixName();
		hasRooms = true;
	}

	public virtual void FillRoom(GameObject room)
	{
		room.transform.parent = transform;
		room.tag = "room";
		// Each room gets the "room" tag, which every scan in this class filters on.
		room.layer = LayerMask.NameToLayer("SolidStaticEnv");
		room.AddComponent(typeof(glitchedRoom));
		room.AddComponent(typeof(MeshRenderer));
		room.renderer.material = Resources.Load("Sprites/Env00-Basics Data/atlas0 material") as Material;
		room.AddComponent(typeof(MeshFilter));
		room.AddComponent(typeof(MeshCollider));
		// A single black fill sprite from the tk2d collection is batched into the room's mesh by
		// Build.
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
		// Destroys every descendant object except this matrix itself, whether or not it is tagged
		// "room".
		foreach (Component child in transform.GetComponentsInChildren(typeof(Transform)))
		{
			if (child && child.gameObject != gameObject)
			{
				UnityEngine.Object.DestroyImmediate(child.gameObject);
			}
		}
		roomsArray = null;
		gameObject.name = "Matrix";
		hasRooms = false;
	}

	public virtual void CreateDirectory()
	{
		if (!Directory.Exists(Application.dataPath + "/Matrices"))
		{
			Directory.CreateDirectory(Application.dataPath + "/Matrices");
		}
	}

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
		// One file per matrix, under Application.dataPath/Matrices, named after the game object.
		StreamWriter streamWriter = new StreamWriter(Application.dataPath + "/Matrices/" + gameObject.name + ".txt");
		Array rooms = new Array();
		foreach (Transform child in transform.GetComponentsInChildren(typeof(Transform)))
		{
			if (child.tag == "room")
			{
				rooms.Add(child.gameObject);
			}
		}
		roomsArray = (GameObject[])SortToBuiltinGO(rooms);
		for (int j = 0; j < roomsArray.Length; j++)
		{
			// No newline follows the last entry, so splitting on '\n' gives exactly one line per
			// room; two rooms give "0/0\n10/0", which splits into two lines.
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
		File.Delete(Application.dataPath + "/Matrices/" + gameObject.name + ".txt");
	}

	public virtual void LoadMatrixChanges()
	{
		// The file is applied only to the serialized roomsArray, so it must already be filled.
		if (roomsArray.Length == 0)
		{
			Debug.LogWarning("no room array on " + gameObject.name);
			return;
		}
		if (!File.Exists(Application.dataPath + "/Matrices/" + gameObject.name + ".txt"))
		{
			return;
		}
		StreamReader streamReader = new StreamReader(Application.dataPath + "/Matrices/" + gameObject.name + ".txt");
		string[] lines = streamReader.ReadToEnd().Split('\n');
		streamReader.Close();
		// Lines and rooms are paired by index, so a count mismatch only logs a warning and moves
		// nothing.
		if (lines.Length == roomsArray.Length)
		{
			for (int i = 0; i < lines.Length; i++)
			{
				string[] coordinates = lines[i].Split('/');
				// Each line is "x/y" in local units, and z is always reset to 0.
				roomsArray[i].transform.localPosition = new Vector3(float.Parse(coordinates[0]), float.Parse(coordinates[1]), 0f);
			}
		}
		else
		{
			Debug.LogWarning("Error, there is " + roomsArray.Length + " rooms for " + lines.Length + " lines");
		}
	}

	[ContextMenu("GenerateNewMatrixID")]
	public virtual void GenerateRandomMatrixName()
	{
		string symbols = "0123456789abcdefghijklmnopqrstuvwxyz";
		string matrixId = string.Empty;
		// Six symbols drawn from a set of 36 characters.
		for (int i = 0; i < 6; i++)
		{
			matrixId += symbols[UnityEngine.Random.Range(0, symbols.Length)];
		}
		GameObject level = GameObject.FindGameObjectWithTag("Level");
		if (!level)
		{
			Debug.LogWarning("Error, insert a levelManager in the scene first!");
		}
		else
		{
			// Prefixes the level's levelId, which ties the save file to that level.
			gameObject.name = ((levelManager)level.GetComponent(typeof(levelManager))).levelId + "-" + matrixId;
		}
	}

	[ContextMenu("Rebuild roomArray")]
	public virtual void RebuildRoomArray()
	{
		Array rooms = new Array();
		foreach (Transform child in transform.GetComponentsInChildren(typeof(Transform)))
		{
			if (child.tag == "room")
			{
				rooms.Add(child.gameObject);
			}
		}
		roomsArray = (GameObject[])SortToBuiltinGO(rooms);
	}

	public virtual System.Array SortToBuiltinGO(Array tempArray)
	{
		Array names = new Array();
		Array sorted = new Array();
		// Every room matching a name is added again for each copy of that name in the list, so
		// unique names give one entry per room. Two rooms sharing one name give four entries.
		Array rooms = new Array(tempArray);
		foreach (GameObject room in rooms)
		{
			names.Push(room.name);
		}
		names.Sort();
		foreach (string roomName in names)
		{
			foreach (GameObject room in rooms)
			{
				if (room.name == roomName)
				{
					sorted.Push(room);
				}
			}
		}
		return sorted.ToBuiltin(typeof(GameObject));
	}
}
