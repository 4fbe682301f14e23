using UnityEngine;

// Script to draw camera vision mesh

[System.Serializable]
public class SimpleCamera1 : MonoBehaviour
{

		/// <summary>
		/// Same sweeping camera, but its fan is reshaped every frame by one ray per stored vertex.
		/// </summary>
		public float visionDensity = 16.0f;
		public float visionAngle = 60.0f;
		public float visionDist = 8.0f;
		private Mesh mesh;
		
		// Here we store the current vertex positions, shortened where rays hit.
		private Vector3[] visionVertices;
		// Here we store the original ones
		private Vector3[] storedVisionVertices;

		private float camOrientation;
		private float camOrientationStart;
		private float camOrientationEnd;

		// Here we create a basic animation curve
		AnimationCurve camcurve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f));
		private float camdelay;

    // Use this for initialization
    // We create here the mesh to observe the camera vision
    public virtual void  Start()
    {
			CreateVisionMesh();
    }
 
    /// <summary>
    /// Awake runs before Start, so the sweep limits of ±45 degrees come from the yaw the object was
    /// placed with.
    /// </summary>
    public virtual void  Awake()
    {
			camOrientation = this.transform.eulerAngles.y;		
			camOrientationStart = camOrientation + 45.0f;
			camOrientationEnd = camOrientation - 45.0f;

    }
    
    // Update is called once per frame
    public virtual void  Update()
    {

			// Now we rotate the transform using AnimationCurves

			camdelay =  Mathf.PingPong(Time.time / 6.0f, 1.0f);
			// The sweep value runs 0 to 1 in 6 seconds and back again, a 12-second cycle. The
			// linear curve passes it through unchanged.
			var curcurve = camcurve.Evaluate(camdelay);
			var lerpedValue = Mathf.Lerp(camOrientationStart, camOrientationEnd, curcurve);

			Vector3 curOrientation = this.transform.eulerAngles;
			curOrientation.y = lerpedValue;
			this.transform.eulerAngles = curOrientation;


       
        	// Called after the rotation, so the rays follow this frame's orientation.
        	ComputeVision();

    }


    public virtual void  CreateVisionMesh()
    {
        mesh = new Mesh();
        ((MeshFilter)this.GetComponent(typeof(MeshFilter))).mesh = mesh;
        // visionDensity must be above 1: at 1, da divides by zero.
        mesh.Clear();
        
        // compute vertices (on XZ axis)
        float startangle = -visionAngle / 2;
        float da = visionAngle / (visionDensity - 1);
        visionVertices = new Vector3[(int)(visionDensity * 2)];
        storedVisionVertices = new Vector3[(int)(visionDensity * 2)];

        // Slot 0 is never filled, so its triangle stays (0,0,0). Vertex 1 also stays at the
        // origin.
        int[] triangles = new int[(int)(visionDensity * 3)];
        // same index used for vertices and triangles array
        for (int i = 0; i < visionDensity; i ++)
        {
            // disabled on the first triangl
            if (i == 0)
            {
                visionVertices[i] = Vector3.zero;
            }
            else
            {
                // we draw 2 vertices to create triangles according to density number
                // Quaternions are used since they are safe from flipping over
                visionVertices[i * 2 + 0] = Quaternion.AngleAxis(startangle, Vector3.up) * Vector3.forward * visionDist;
                visionVertices[i * 2 + 1] = Quaternion.AngleAxis(startangle + da, Vector3.up) * Vector3.forward * visionDist;
                // we store unaltered vertices in separate array, for some optional vision computal
                storedVisionVertices[i * 2 + 0] = visionVertices[i * 2 + 0];
                storedVisionVertices[i * 2 + 1] = visionVertices[i * 2 + 1];
                // compute triangles indexes
                triangles[i * 3 + 0] = 0;
                triangles[i * 3 + 1] = (i * 2 + 0);
                triangles[i * 3 + 2] = (i * 2 + 1);
            // new start angle for next triangles
                startangle += da;
            }
        }
        // Vertices are set before triangles, so that every index is in range when the triangles
        // are assigned.
        mesh.vertices = visionVertices;
        mesh.triangles = triangles;

        // You have to create UVS for every mesh, otherwise when you use unity texture shader, it won't work
        // you may also try this tip to debug your UV mapping : 
        // http://answers.unity3d.com/questions/187850/how-can-i-determine-where-my-uvs-protrude-beyond.html
        Vector2[] uvs = new Vector2[mesh.vertices.Length];
        for (int i = 0; i < uvs.Length; i ++)
        {
            // Planar UVs taken straight from local X and Z. With visionDist 8, they span about -8
            // to 8 rather than 0 to 1.
            uvs[i] = new Vector2(mesh.vertices[i].x, mesh.vertices[i].z);
        }
        mesh.uv = uvs;
    }

    /// <summary>
    /// Each stored vertex serves as a local direction from the camera. A ray of length visionDist
    /// either stops at the first hit or restores the full-length vertex.
    /// </summary>
    public virtual void  ComputeVision()
    {


        // Index 0 is skipped so the apex stays at the camera position.
        for (int i = 0; i < visionDensity * 2; i ++)
        {
            // computes individual vision for each ray using original vertices array positions computed at the beginning
            // we begin at 1 since we need to disable the ray at script start

            if (i > 0)
            {

                RaycastHit hit = new RaycastHit();
                // We cast rays to find closest hit mesh, and if we should draw our ray instead
                if (Physics.Raycast(transform.position, transform.TransformDirection(storedVisionVertices[i]), out hit, visionDist))
                {
                    visionVertices[i] = this.transform.InverseTransformPoint(hit.point);

                }
                else
                {
                    // Restoring from the stored copy is what lets the fan grow back once an
                    // obstacle leaves the ray.
                    visionVertices[i] = storedVisionVertices[i];

                }

            }

        }

        // The whole array is reassigned because changes to visionVertices reach the mesh only
        // through this setter.
        mesh.vertices = visionVertices;
    }

    public virtual void  Main()
    {
    }
}
