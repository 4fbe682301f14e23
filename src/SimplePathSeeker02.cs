/*
 * Walks the object like a simple wall-turning seeker, but each turn goes left or right at random,
 * and a fan-shaped mesh shows what lies ahead. Start builds a ten-vertex fan and schedules Vision
 * to run repeatedly. Vision casts nine rays across the fan and pulls each rim vertex in to the
 * nearest hit. Update and AvoidWall share targetRotation, turnAround and randomDir: each finished
 * turn picks the next target and turn direction. Parenter keeps the object parented to whatever
 * lies beneath it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SimplePathSeeker02 : MonoBehaviour
{
	public int rotateSpeed;
	public int walkSpeed;
	public float targetRotation;
	public bool orthoAlign;
	public bool turnAround;
	public float randomDir;
	
	 public SimplePathSeeker02 ()
	{
		rotateSpeed = 120;
		walkSpeed = 2;
	}
	
	public virtual IEnumerator Start ()
	{
		// The mesh is built once here; Vision later reads and rewrites these same vertices through
		// the MeshFilter.
		Mesh mesh = new Mesh();
		(GetComponent(typeof(MeshFilter)) as MeshFilter).mesh = mesh;
		// Vertex 0 is the fan's apex at the object's origin. Vertices 1 to 9 form the far rim, 10
		// units ahead in local space, at x from -4 to 4 in steps of 1; vertex 5 lies straight
		// ahead.
		mesh.vertices = new Vector3[] {new Vector3(0,0,0),new Vector3(-4,0,10),new Vector3(-3,0,10),new Vector3(-2,0,10),new Vector3(-1,0,10),new Vector3(0,0,10),new Vector3(1,0,10),new Vector3(2,0,10),new Vector3(3,0,10),new Vector3(4,0,10)};
		// Eight triangles fan out from vertex 0, each joining it to two neighbouring rim vertices:
		// (0,1,2), (0,2,3), and so on up to (0,8,9).
		mesh.triangles = new int[] {0,1,2,0,2,3,0,3,4,0,4,5,0,5,6,0,6,7,0,7,8,0,8,9};
		Vector2[] uvs = new Vector2[mesh.vertices.Length];
		for (int i = 0; i < uvs.Length; i++) {
			// UVs reuse each vertex's local x and z, so the rim vertex (-4,0,10) maps to UV
			// (-4,10).
			uvs[i] = new Vector2(mesh.vertices[i].x,mesh.vertices[i].z);
		}
		mesh.uv = uvs;
		// The repeat interval is three times the frame time of the frame Start runs in, and it
		// stays at that value afterwards.
		InvokeRepeating("Vision",0,Time.deltaTime * 3);
		// Start waits on Parenter, which loops forever, so this coroutine never finishes.
		yield return StartCoroutine(Parenter());
	}
	
	public virtual void Vision ()
	{
		Mesh mesh = (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
		RaycastHit hit = new RaycastHit();
		// The straight-ahead ray sets rim vertex 5; a hit within 10 units moves it to the hit
		// point in local space.
		if ((Physics.Raycast(transform.position,transform.forward,out hit,10))) {
			// Each assignment builds a whole new ten-element array from the current vertices and
			// changes one slot. The nine rays each update their own vertex in turn.
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],mesh.vertices[2],mesh.vertices[3],mesh.vertices[4],transform.InverseTransformPoint(hit.point),mesh.vertices[6],mesh.vertices[7],mesh.vertices[8],mesh.vertices[9]};
		} else {
			// On a miss, the vertex goes back to its full-length rim position, so the fan regrows
			// when an obstacle is gone.
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],mesh.vertices[2],mesh.vertices[3],mesh.vertices[4],new Vector3(0,0,10),mesh.vertices[6],mesh.vertices[7],mesh.vertices[8],mesh.vertices[9]};
		}
		RaycastHit hit2 = new RaycastHit();
		// Subtracting 0.1, 0.2, 0.3 and 0.4 times transform.right tilts the rays to the left. They
		// fill vertices 4, 3, 2 and 1, with fallback x of -1 to -4.
		if ((Physics.Raycast(transform.position,transform.forward - transform.right * 0.1f,out hit2,10))) {
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],mesh.vertices[2],mesh.vertices[3],transform.InverseTransformPoint(hit2.point),mesh.vertices[5],mesh.vertices[6],mesh.vertices[7],mesh.vertices[8],mesh.vertices[9]};
		} else {
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],mesh.vertices[2],mesh.vertices[3],new Vector3(- 1,0,10),mesh.vertices[5],mesh.vertices[6],mesh.vertices[7],mesh.vertices[8],mesh.vertices[9]};
		}
		RaycastHit hit3 = new RaycastHit();
		if ((Physics.Raycast(transform.position,transform.forward - transform.right * 0.2f,out hit3,10))) {
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],mesh.vertices[2],transform.InverseTransformPoint(hit3.point),mesh.vertices[4],mesh.vertices[5],mesh.vertices[6],mesh.vertices[7],mesh.vertices[8],mesh.vertices[9]};
		} else {
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],mesh.vertices[2],new Vector3(- 2,0,10),mesh.vertices[4],mesh.vertices[5],mesh.vertices[6],mesh.vertices[7],mesh.vertices[8],mesh.vertices[9]};
		}
		RaycastHit hit4 = new RaycastHit();
		if ((Physics.Raycast(transform.position,transform.forward - transform.right * 0.3f,out hit4,10))) {
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],transform.InverseTransformPoint(hit4.point),mesh.vertices[3],mesh.vertices[4],mesh.vertices[5],mesh.vertices[6],mesh.vertices[7],mesh.vertices[8],mesh.vertices[9]};
		} else {
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],new Vector3(- 3,0,10),mesh.vertices[3],mesh.vertices[4],mesh.vertices[5],mesh.vertices[6],mesh.vertices[7],mesh.vertices[8],mesh.vertices[9]};
		}
		RaycastHit hit5 = new RaycastHit();
		if ((Physics.Raycast(transform.position,transform.forward - transform.right * 0.4f,out hit5,10))) {
			mesh.vertices = new Vector3[] {mesh.vertices[0],transform.InverseTransformPoint(hit5.point),mesh.vertices[2],mesh.vertices[3],mesh.vertices[4],mesh.vertices[5],mesh.vertices[6],mesh.vertices[7],mesh.vertices[8],mesh.vertices[9]};
		} else {
			mesh.vertices = new Vector3[] {mesh.vertices[0],new Vector3(- 4,0,10),mesh.vertices[2],mesh.vertices[3],mesh.vertices[4],mesh.vertices[5],mesh.vertices[6],mesh.vertices[7],mesh.vertices[8],mesh.vertices[9]};
		}
		RaycastHit hit6 = new RaycastHit();
		// Adding right tilts these rays to the right, filling vertices 6 to 9 with fallback x of 1
		// to 4.
		if ((Physics.Raycast(transform.position,transform.forward + transform.right * 0.1f,out hit6,10))) {
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],mesh.vertices[2],mesh.vertices[3],mesh.vertices[4],mesh.vertices[5],transform.InverseTransformPoint(hit6.point),mesh.vertices[7],mesh.vertices[8],mesh.vertices[9]};
		} else {
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],mesh.vertices[2],mesh.vertices[3],mesh.vertices[4],mesh.vertices[5],new Vector3(1,0,10),mesh.vertices[7],mesh.vertices[8],mesh.vertices[9]};
		}
		RaycastHit hit7 = new RaycastHit();
		if ((Physics.Raycast(transform.position,transform.forward + transform.right * 0.2f,out hit7,10))) {
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],mesh.vertices[2],mesh.vertices[3],mesh.vertices[4],mesh.vertices[5],mesh.vertices[6],transform.InverseTransformPoint(hit7.point),mesh.vertices[8],mesh.vertices[9]};
		} else {
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],mesh.vertices[2],mesh.vertices[3],mesh.vertices[4],mesh.vertices[5],mesh.vertices[6],new Vector3(2,0,10),mesh.vertices[8],mesh.vertices[9]};
		}
		RaycastHit hit8 = new RaycastHit();
		if ((Physics.Raycast(transform.position,transform.forward + transform.right * 0.3f,out hit8,10))) {
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],mesh.vertices[2],mesh.vertices[3],mesh.vertices[4],mesh.vertices[5],mesh.vertices[6],mesh.vertices[7],transform.InverseTransformPoint(hit8.point),mesh.vertices[9]};
		} else {
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],mesh.vertices[2],mesh.vertices[3],mesh.vertices[4],mesh.vertices[5],mesh.vertices[6],mesh.vertices[7],new Vector3(3,0,10),mesh.vertices[9]};
		}
		RaycastHit hit9 = new RaycastHit();
		if ((Physics.Raycast(transform.position,transform.forward + transform.right * 0.4f,out hit9,10))) {
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],mesh.vertices[2],mesh.vertices[3],mesh.vertices[4],mesh.vertices[5],mesh.vertices[6],mesh.vertices[7],mesh.vertices[8],transform.InverseTransformPoint(hit9.point)};
		} else {
			mesh.vertices = new Vector3[] {mesh.vertices[0],mesh.vertices[1],mesh.vertices[2],mesh.vertices[3],mesh.vertices[4],mesh.vertices[5],mesh.vertices[6],mesh.vertices[7],mesh.vertices[8],new Vector3(4,0,10)};
		}
	}
	
	public virtual void Update ()
	{
		// A hit within 0.5 units snaps x and z to whole units and starts a turn. This repeats each
		// frame while the obstacle is still ahead.
		if ((Physics.Raycast(transform.position,transform.forward,0.5f))) {
			transform.position = new Vector3(Mathf.Round(transform.position.x),transform.position.y,Mathf.Round(transform.position.z));
			turnAround = true;
		}
		if ((turnAround)) {
			AvoidWall();
		} else {
			WalkForward();
		}
	}
	
	public virtual void WalkForward ()
	{
		transform.position = transform.position + transform.forward * Time.deltaTime * walkSpeed;
	}
	
	public virtual void AvoidWall ()
	{
		// Keeps the target in 0..<360: 360 wraps to 0 and -90 to 270.
		if (targetRotation == 360 || targetRotation > 360 || targetRotation < 0) {
			targetRotation = Mathf.Repeat(targetRotation, 360);
		}
		// randomDir holds the value drawn when the previous turn ended, so it sets which way this
		// turn goes. For example, at yaw 180 a value of 0.3 set the target to 270 and the turn
		// goes +5 per frame, while 0.7 set 90 and it goes -5 per frame.
		if ((Mathf.Repeat(Mathf.Round(transform.eulerAngles.y), 360) != targetRotation)) {
			if ((randomDir < 0.5f)) {
				Vector3 angles = transform.eulerAngles;
				angles.y = transform.eulerAngles.y + 5;
				transform.eulerAngles = angles;
			} else {
				Vector3 angles = transform.eulerAngles;
				angles.y = transform.eulerAngles.y - 5;
				transform.eulerAngles = angles;
			}
		} else {
			// Here the rounded yaw already equals the target. The yaw itself is not snapped, so
			// small fractions stay in transform.eulerAngles.
			turnAround = false;
			// A new target is chosen only when the rounded yaw is a multiple of 90. Otherwise the
			// old target stays and orthoAlign is cleared.
			if ((Mathf.Round(transform.eulerAngles.y) == 0 || Mathf.Round(transform.eulerAngles.y) == 90 || Mathf.Round(transform.eulerAngles.y) == 180 || Mathf.Round(transform.eulerAngles.y) == 270 || Mathf.Round(transform.eulerAngles.y) == 360)) {
				randomDir = Random.value;
				// A draw of exactly 0.5 passes neither test, so the target keeps its old value.
				if ((randomDir < 0.5f)) {
					targetRotation = Mathf.Round(transform.eulerAngles.y) + 90;
				}
				if ((randomDir > 0.5f)) {
					targetRotation = Mathf.Round(transform.eulerAngles.y) - 90;
				}
				orthoAlign = true;
			} else {
				orthoAlign = false;
			}
		}
	}
	
	public virtual IEnumerator Parenter ()
	{
		while (true) {
			RaycastHit hit = new RaycastHit();
			// The ray goes 3 units straight down along the object's own up axis. The object takes
			// the parent of the hit collider's transform, not that transform itself, and a miss
			// unparents it. The check repeats every 0.5 seconds.
			if ((Physics.Raycast(transform.position,-transform.up,out hit,3))) {
				transform.parent = hit.transform.parent;
			} else {
				transform.parent = null;
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
	
}
