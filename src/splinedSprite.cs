/*
 * Builds a flat ribbon mesh along a polyline that starts at the object's position and runs through
 * the world-space points in steps, with each edge offset sideways in the XY plane by width. At
 * each interior point the edges are cut by a miter plane along the bisector of the incoming and
 * outgoing directions, and the far end is cut square to the last segment. OnDrawGizmos draws the
 * same construction as a preview until a mesh exists. BuildSplineMesh creates the mesh, then
 * CreateUV (through ComputeFractions and ComputeLength) maps U to path length and V across the
 * ribbon, and UpdateColors tints every vertex. meshBuilt and fractions persist, so UpdateUV runs
 * only after a build and reuses the stored fractions.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class splinedSprite : MonoBehaviour {
	/// <summary>
	/// World-space points the strip passes through after its start point, transform.position; mesh
	/// vertices are later stored as offsets from that start.
	/// </summary>
	public Vector3[] steps;
	/// <summary>
	/// Half-width: each edge is offset by width from the centre line, so the strip is 2*width
	/// across.
	/// </summary>
	public float width = 0.1f;
	public float uOffset;
	public float vOffset;
	public float uTiling = 1;
	public float vTiling = 1;
	public Color color = Color.white;
	
	//editor options
	public bool meshBuilt = false;
	
	//rendering
	public MeshFilter meshFilter;
	/// <summary>
	/// Set by BuildSplineMesh; UpdateColors and UpdateUV read mesh.vertices from it, so they need a
	/// build first.
	/// </summary>
	public Mesh mesh;
		
	/// <summary>
	/// Cumulative share of the total path length reached at each step, stored by CreateUV so
	/// UpdateUV can reuse it without recomputing.
	/// </summary>
	public float[] fractions;
		
	public virtual void OnDrawGizmos (){
		// Once a mesh exists the preview is hidden; meshBuilt is set only at the end of
		// BuildSplineMesh.
		if (meshBuilt)
			return;
		
		Gizmos.DrawSphere(transform.position, 0.2f);
		if (steps == null || steps.Length == 0)
			return;
		Gizmos.DrawSphere(steps[steps.Length-1], 0.2f);
		
		if (steps.Length >= 1) {
			// The loop below needs three or more steps: with fewer, steps.Length-2 is at most 0
			// and only the two spheres are drawn.
			Vector3 vertex1 = Vector3.zero;
			Vector3 vertex = Vector3.zero;
			
			//draw steps
			for (var i = 0; i < steps.Length-2; i++) {
				Gizmos.color = new Color (1,1,1,0.5f);
				Gizmos.DrawLine(steps[i], steps[i+1]);
			
				if (i == 0) {
					Gizmos.color = new Color (1,1,1,0.5f);
					Gizmos.DrawLine(transform.position, steps[i]);
					//display helpfull lines
					var perpendicularAxis = (transform.position-steps[0]).normalized;
					// Turning the backward direction by -90° about Z gives the sideways offset;
					// e.g. a path heading +X has backward (-1,0,0) and widthDirection (0,width,0).
					var widthDirection = Quaternion.AngleAxis(-90, Vector3.forward) * perpendicularAxis * width;
					Gizmos.color = new Color (1,1,1,0.2f);
					Gizmos.DrawRay(transform.position, widthDirection);
					Gizmos.DrawRay(transform.position, -widthDirection);
					
					// The difference of the incoming and outgoing unit directions, turned 90°
					// about Z, points along their bisector. Example: in (1,0,0) and out (0,1,0)
					// give (1,-1,0), turned to (1,1,0), normalized to about (0.71,0.71,0).
					var planeNormal = (Quaternion.AngleAxis(90, Vector3.forward) * ((steps[i]-transform.position).normalized - (steps[i+1]-steps[i]).normalized)).normalized;
					var plane = new Plane(planeNormal, steps[i]);
				
					var ray = new Ray(transform.position + widthDirection, (steps[i]-transform.position)*2);
					var ray2 = new Ray(transform.position - widthDirection, (steps[i]-transform.position)*2);
					// The starting 3 is always overwritten, since Raycast must assign its out
					// parameter.
					float distance = 3f;
				
					Gizmos.color = Color.green;
					Gizmos.DrawRay(steps[i], planeNormal*0.1f);
				
					Gizmos.color = new Color (1,1,1,0.2f);
					// Each edge point is where a ray from the previous edge point, parallel to the
					// segment, meets the miter plane, so both edges stay parallel to the centre
					// line.
					plane.Raycast(ray, out distance);
					vertex1 = ray.GetPoint(distance);
					Gizmos.DrawLine(transform.position + widthDirection, vertex1);
					Gizmos.DrawLine(steps[i], vertex1);
				
					plane.Raycast(ray2, out distance);
					vertex = ray2.GetPoint(distance);
					Gizmos.DrawLine(transform.position - widthDirection, vertex);
					Gizmos.DrawLine(steps[i], vertex);
				}
			
				//display helpfull lines
				var planeNormal2 = Quaternion.AngleAxis(90, Vector3.forward) * ((steps[i+1]-steps[i]).normalized - (steps[i+2]-steps[i+1]).normalized);
				planeNormal2 = planeNormal2.normalized;
				var plane2 = new Plane(planeNormal2, steps[i+1]);
				
				// vertex1 and vertex carry the edge points from the previous plane into this pass;
				// the i == 0 block runs first to seed them.
				Vector3 last1 = vertex1;
				Vector3 last2 = vertex;
				var ray3 = new Ray(last1, steps[i+1]-steps[i]);
				var ray4 = new Ray(last2, steps[i+1]-steps[i]);
				float distance2 = 3f;
				
				Gizmos.color = Color.green;
				Gizmos.DrawRay(steps[i+1], planeNormal2*0.1f);
				
				Gizmos.color = new Color (1,1,1,0.2f);
				plane2.Raycast(ray3, out distance2);
				vertex1 = ray3.GetPoint(distance2);
				Gizmos.DrawLine(last1, vertex1);
				Gizmos.DrawLine(steps[i+1], vertex1);
				
				plane2.Raycast(ray4, out distance2);
				vertex = ray4.GetPoint(distance2);
				Gizmos.DrawLine(last2, vertex);
				Gizmos.DrawLine(steps[i+1], vertex);
				
				// On the last pass the far end is cut by a plane facing along the final segment,
				// which gives a square end at the last step.
				if (i == steps.Length-3) {
					
					var planeNormal3 = (steps[i+2]-steps[i+1]).normalized;
					var plane3 = new Plane(planeNormal3, steps[i+2]);
				
					Vector3 last4 = vertex1;
					Vector3 last5 = vertex;
					var rayy = new Ray(last4, planeNormal3);
					var rayy2 = new Ray(last5, planeNormal3);
					Gizmos.color = new Color (1,1,1,0.2f);
				
					plane3.Raycast(rayy, out distance2);
					vertex1 = rayy.GetPoint(distance2);
					Gizmos.DrawLine(last4, vertex1);
					Gizmos.DrawLine(steps[i+2], vertex1);
				
					plane3.Raycast(rayy2, out distance2);
					vertex = rayy2.GetPoint(distance2);
					Gizmos.DrawLine(last5, vertex);
					Gizmos.DrawLine(steps[i+2], vertex);
					
					Gizmos.color = new Color (1,1,1,0.5f);
					Gizmos.DrawLine(steps[i+1], steps[i+2]);
				}
			}
		}
	}
	
	public virtual void AddStep (){
		ArrayList localSteps = new ArrayList(steps);
		// Appends a point one unit along +X from the last one; it needs at least one existing
		// step, since it reads steps[steps.Length-1].
		localSteps.Add(steps[steps.Length-1] + Vector3.right);
		steps = localSteps.ToArray(typeof(Vector3)) as Vector3[];
	}
	
	public virtual void ResetSpline (){
		// Three default points relative to the object: (1,-1,0), (2,-1,0) and (3,0,0).
		steps = new Vector3[3];
		steps[0] = transform.position + Vector3.right - Vector3.up;
		steps[1] = transform.position + Vector3.right*2 - Vector3.up;
		steps[2] = transform.position + Vector3.right*3;
	}
	
	/// <summary>
	/// Sums the distance from transform.position to steps[0] plus each gap between consecutive
	/// steps; e.g. start at the origin with steps (1,0,0), (2,0,0), (4,0,0) gives 1+1+2 = 4. With a
	/// single step the loop does not run and 0 is returned.
	/// </summary>
	public virtual float ComputeLength (){
		if (steps.Length < 1)
			return 0;
		float len = 0;
		for (var i = 0; i < steps.Length-1; i++) {
			if (i == 0)
				len += Vector3.Distance(transform.position, steps[i]);
			len += Vector3.Distance(steps[i], steps[i+1]);
		}
		return len;		
	}
	
	public virtual void BuildSplineMesh (){
		if (steps.Length < 1) {
			Debug.LogError("can't build mesh, need more steps");
			return;
		}
		mesh = new Mesh();
		mesh.Clear();
		// One vertex pair for the start point plus one pair per step; even indices lie on the
		// +widthDirection edge and odd indices on the opposite edge.
		Vector3[] vertices = new Vector3[(steps.Length+1) * 2];
		int[] faces = new int[(steps.Length+1) * 6];
		Vector2[] uvs = new Vector2[vertices.Length];
		Vector3 vertex1 = Vector3.zero;
		Vector3 vertex = Vector3.zero;
		
		// Pass i fills the pair at steps[i] (indices i*2+2 and i*2+3) and the quad joining it to
		// the previous pair; pass 0 also writes the start pair.
		for (var i = 0; i < steps.Length-1; i++) {
			if (i == 0) {
				var perpendicularAxis = (transform.position-steps[0]).normalized;
				var widthDirection = Quaternion.AngleAxis(-90, Vector3.forward) * perpendicularAxis * width;
				
				var planeNormal = (Quaternion.AngleAxis(90, Vector3.forward) * ((steps[i]-transform.position).normalized - (steps[i+1]-steps[i]).normalized)).normalized;
				var plane = new Plane(planeNormal, steps[i]);
			
				var ray = new Ray(transform.position + widthDirection, (steps[i]-transform.position)*2);
				var ray2 = new Ray(transform.position - widthDirection, (steps[i]-transform.position)*2);
				float distance = 3f;
				
				plane.Raycast(ray, out distance);
				vertex1 = ray.GetPoint(distance);
				
				plane.Raycast(ray2, out distance);
				vertex = ray2.GetPoint(distance);
				
				// Subtracting transform.position stores positions relative to the start point,
				// where this object's transform places the mesh.
				vertices[0] = (transform.position + widthDirection) - transform.position;
				vertices[1] = (transform.position - widthDirection) - transform.position;
				vertices[2] = vertex1 - transform.position;
				vertices[3] = vertex - transform.position;
				
				faces[0] = 0; faces[1] = 2; faces[2] = 1; //1st tri
				faces[3] = 1; faces[4] = 2; faces[5] = 3; //2nd tri
				
			} else {
				var planeNormal = (Quaternion.AngleAxis(90, Vector3.forward) * ((steps[i]-steps[i-1]).normalized - (steps[i+1]-steps[i]).normalized)).normalized;
				var plane = new Plane(planeNormal, steps[i]);
			
				var last1 = vertex1;
				var last2 = vertex;
				var ray = new Ray(last1, steps[i]-steps[i-1]);
				var ray2 = new Ray(last2, steps[i]-steps[i-1]);
				float distance = 3f;
				
				plane.Raycast(ray, out distance);
				vertex1 = ray.GetPoint(distance);
				vertices[i*2+2] = vertex1 - transform.position;
				
				plane.Raycast(ray2, out distance);
				vertex = ray2.GetPoint(distance);
				vertices[i*2+3] = vertex - transform.position;
				
				// Quad i links pair i to pair i+1; e.g. i = 1 gives triangles (2,4,3) and (3,4,5).
				faces[i*6+0] = i*2+0; faces[i*6+1] = i*2+2; faces[i*6+2] = i*2+1; //1st tri
				faces[i*6+3] = i*2+1; faces[i*6+4] = i*2+2; faces[i*6+5] = i*2+3; //2nd tri
				
				// The square end cap sits in this else-branch, so it is reached only when
				// steps.Length is at least 3.
				if (i == steps.Length-2) {
					var planeNormal3 = (steps[i+1]-steps[i]).normalized;
					var plane3 = new Plane(planeNormal3, steps[i+1]);
			
					last1 = vertex1;
					last2 = vertex;
					var rayy = new Ray(last1, planeNormal3);
					var rayy2 = new Ray(last2, planeNormal3);
				
					plane3.Raycast(rayy, out distance);
					vertex1 = rayy.GetPoint(distance);
					vertices[(i+1)*2+2] = vertex1 - transform.position;
				
					plane3.Raycast(rayy2, out distance);
					vertex = rayy2.GetPoint(distance);
					vertices[(i+1)*2+3] = vertex - transform.position;
					
					faces[(i+1)*6+0] = (i+1)*2+0; faces[(i+1)*6+1] = (i+1)*2+2; faces[(i+1)*6+2] = (i+1)*2+1; //1st tri
					faces[(i+1)*6+3] = (i+1)*2+1; faces[(i+1)*6+4] = (i+1)*2+2; faces[(i+1)*6+5] = (i+1)*2+3; //2nd tri
				}
				
			}
		}
		
		// Vertices are assigned before triangles because Unity checks triangle indices against the
		// current vertex count; UpdateColors also sizes its array from mesh.vertices.
		mesh.vertices = vertices;
		mesh.triangles = faces;
		mesh.uv = CreateUV(uvs);
		mesh.RecalculateNormals();
		UpdateColors();
		
		// Components are added on every build; setting meshBuilt afterwards hides the gizmo
		// preview and enables UpdateUV.
		meshFilter = gameObject.AddComponent(typeof(MeshFilter)) as MeshFilter;
		meshFilter.mesh = mesh;
		
		gameObject.AddComponent(typeof(MeshRenderer));
		renderer.material = Resources.Load("Materials/Splines") as Material;
		
		meshBuilt = true;
	}
	
	public virtual void UpdateColors (){
		// One colour per vertex, all set to color, which needs a mesh that already has its
		// vertices.
		Color[] colors = new Color[mesh.vertices.Length];
		for (var c = 0; c < colors.Length; c++) {
			colors[c] = color;
		}
		mesh.colors = colors;
	}
	
	/// <summary>
	/// Fills the zeroed array in place: V is vOffset+vTiling on even vertices and vOffset on odd
	/// ones, and U for pair k is the path fraction reached at its point times uTiling plus uOffset.
	/// </summary>
	public virtual Vector2[] CreateUV (Vector2[] uvs){
		for (var i = 0; i < uvs.Length / 2; i++) {
			uvs[i*2 + 0].y = vOffset + vTiling;
			uvs[i*2 + 1].y = vOffset;
		}
		
		fractions = ComputeFractions();
		
		for (var i = 0; i < uvs.Length / 2; i++) {
			if (i == 0) {
				uvs[i*2 + 0].x = 0 + uOffset;
				uvs[i*2 + 1].x = 0 + uOffset;
			} else {
				// Pair k sits at steps[k-1], so it takes fractions[k-1]; e.g. fractions 0.25, 0.5,
				// 1 with uTiling 2 give U = 0, 0.5, 1, 2 across four pairs.
				uvs[i*2 + 0].x = fractions[i-1]*uTiling + uOffset;
				uvs[i*2 + 1].x = fractions[i-1]*uTiling + uOffset;
			}
		}
		return uvs;
	}
	
	/// <summary>
	/// Running fraction of ComputeLength covered at each step; e.g. gaps 1, 1, 2 out of 4 give
	/// 0.25, 0.5, 1. With two or more steps the last entry is 1.
	/// </summary>
	public virtual float[] ComputeFractions (){
		float[] fractions = new float[steps.Length];
		var len = ComputeLength();
		
		float last = 0;
		for (var i = 0; i < fractions.Length; i++) {
			if (i == 0) {
				fractions[0] = Vector3.Distance(transform.position, steps[0]) / len;
				last = fractions[0];
			} else {
				fractions[i] = Vector3.Distance(steps[i-1], steps[i]) / len + last;
				last = fractions[i];
			}
		}
		
		return fractions;
	}
	
	/// <summary>
	/// Rebuilds UVs from the current offsets and tiling but the stored fractions, so after moving
	/// steps U follows only a new BuildSplineMesh.
	/// </summary>
	public virtual void UpdateUV (){
		if (!meshBuilt)
			return;
		
		Vector2[] uvs = new Vector2[mesh.vertices.Length];
		
		for (var i = 0; i < uvs.Length / 2; i++) {
			uvs[i*2 + 0].y = vOffset + vTiling;
			uvs[i*2 + 1].y = vOffset;
		}
		
		for (var i = 0; i < uvs.Length / 2; i++) {
			if (i == 0) {
				uvs[i*2 + 0].x = 0 + uOffset;
				uvs[i*2 + 1].x = 0 + uOffset;
			} else {
				uvs[i*2 + 0].x = fractions[i-1]*uTiling + uOffset;
				uvs[i*2 + 1].x = fractions[i-1]*uTiling + uOffset;
			}
		}
		mesh.uv = uvs;
	}
	
}
