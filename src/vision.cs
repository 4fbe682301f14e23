/*
 * Draws a flat fan-shaped field of view whose rim is pulled in wherever raycasts hit something,
 * and shades each vertex by how near the hit is. CreateVisionMesh must run first: it sets up the
 * mesh, the vertex arrays and the unobstructed rim positions in storedVisionVertices.
 * ComputeVision then casts one ray per rim vertex along its stored direction. Update repeats
 * ComputeVision each frame while the renderer is visible and levelManager.glitchMode is false.
 */
using UnityEngine;

[System.Serializable]
public class vision : MonoBehaviour
{
	public LayerMask viewMasks;
	[HideInInspector]
	public float visionDensity;
	[HideInInspector]
	public float visionAngle;
	[HideInInspector]
	public float visionDist;
	[HideInInspector]
	public Color minColor;
	[HideInInspector]
	public Color maxColor;
	private Mesh mesh;
	private Vector3[] visionVertices;
	private Vector3[] storedVisionVertices;
	private float camOrientation;
	private float camOrientationStart;
	private float camOrientationEnd;
	private AnimationCurve camcurve;
	private float camdelay;
	
	 public vision ()
	{
		visionDensity = 16.0f;
		visionAngle = 60.0f;
		visionDist = 8.0f;
		minColor = new Color(1.0f,0.0f,0.0f,0.1f);
		maxColor = new Color(1.0f,0.0f,0.0f,0.3f);
		camcurve = new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));
	}
	
	public virtual void Update ()
	{
		// The mesh test skips all work until CreateVisionMesh has run.
		if (!levelManager.glitchMode && mesh && renderer.isVisible) {
			ComputeVision();
		}
	}
	
	public virtual void CreateVisionMesh (float angle, float density)
	{
		visionAngle = angle;
		visionDensity = density;
		mesh = new Mesh();
		(GetComponent(typeof(MeshFilter)) as MeshFilter).mesh = mesh;
		mesh.Clear();
		float cAngle = -visionAngle / 2;
		// Example: with angle 60 and density 16, the step is 60/15 = 4 degrees. The loop makes 15
		// slices from -30 to +30.
		float angleStep = visionAngle / (visionDensity - 1);
		visionVertices = new Vector3[(int)(visionDensity * 2)];
		storedVisionVertices = new Vector3[(int)(visionDensity * 2)];
		int[] triangles = new int[(int)(visionDensity * 3)];
		// cAngle only advances from i = 1 on, so slice i spans the angles from -angle/2 +
		// (i-1)*step to -angle/2 + i*step. Its vertices sit at indices 2i and 2i+1, and vertex 0
		// is the shared apex.
		for (int i = 0; i < visionDensity; i++) {
			if (i == 0) {
				visionVertices[i] = Vector3.zero;
			} else {
				// Rotating about local X puts the fan in the local Y–Z plane, each vertex at
				// visionDist along the rotated forward axis.
				visionVertices[i * 2 + 0] = Quaternion.AngleAxis(cAngle,Vector3.right) * (Vector3.forward * visionDist);
				visionVertices[i * 2 + 1] = Quaternion.AngleAxis(cAngle + angleStep,Vector3.right) * (Vector3.forward * visionDist);
				storedVisionVertices[i * 2 + 0] = visionVertices[i * 2 + 0];
				storedVisionVertices[i * 2 + 1] = visionVertices[i * 2 + 1];
				triangles[i * 3 + 0] = 0;
				triangles[i * 3 + 1] = i * 2 + 0;
				triangles[i * 3 + 2] = i * 2 + 1;
				cAngle += angleStep;
			}
		}
		mesh.vertices = visionVertices;
		mesh.triangles = triangles;
		Vector2[] uvs = new Vector2[mesh.vertices.Length];
		Color[] colors = new Color[mesh.vertices.Length];
		for (int j = 0; j < uvs.Length; j += 1) {
			// UVs take each vertex's z and y, matching the plane the fan lies in.
			uvs[j] = new Vector2(mesh.vertices[j].z,mesh.vertices[j].y);
			if (j < 1) {
				colors[j] = maxColor;
			} else {
				colors[j] = minColor;
			}
		}
		mesh.uv = uvs;
		mesh.RecalculateNormals();
		mesh.colors = colors;
		ComputeVision();
	}
	
	public virtual void ComputeVision ()
	{
		Color[] vColor = new Color[mesh.vertices.Length];
		RaycastHit hit = new RaycastHit();
		for (int i = 0; i < visionDensity * 2; i++) {
			if (i > 0) {
				hit = new RaycastHit();
				// The stored, unobstructed local vertex is turned into a world direction for the
				// ray. Only layers in viewMasks can cut the fan short.
				if (Physics.Raycast(transform.position,transform.TransformDirection(storedVisionVertices[i]),out hit,visionDist,viewMasks.value)) {
					visionVertices[i] = transform.InverseTransformPoint(hit.point);
				} else {
					visionVertices[i] = storedVisionVertices[i];
				}
			}
			if (i < 1) {
				vColor[i] = maxColor;
			} else {
				float hitDist;
				// A miss leaves distance 0, which gives full minColor. Example: with visionDist 8,
				// a hit at 2 gives 0.25, a quarter of the way from maxColor to minColor.
				if (hit.distance != 0) {
					hitDist = Mathf.InverseLerp(0,visionDist,hit.distance);
				} else {
					hitDist = 1.0f;
				}
				vColor[i] = Color.Lerp(maxColor,minColor,hitDist);
			}
		}
		mesh.vertices = visionVertices;
		mesh.colors = vColor;
	}
	
}
