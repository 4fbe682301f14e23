using UnityEngine;

/// <summary>
/// A security camera that sweeps its yaw back and forth and owns a fan-shaped vision mesh on the
/// MeshFilter of the same GameObject.
/// </summary>
[System.Serializable]
public class SimpleCamera : MonoBehaviour
{

		public float visionDensity = 16.0f;
		public float visionAngle = 60.0f;
		public float visionDist = 8.0f;
		private float camOrientation;
		private float camOrientationStart;
		private float camOrientationEnd;
		
		// Here we create a basic animation curve
		AnimationCurve camcurve = new AnimationCurve(new Keyframe(0.0f, 0.0f), new Keyframe(1.0f, 1.0f));
		private float camdelay;


    // Script to draw camera vision mesh

    // Use this for initialization
    // We create here the mesh to observe the camera vision
    public virtual void  Start()
    {
			
        Mesh mesh = new Mesh();
        ((MeshFilter)this.GetComponent(typeof(MeshFilter))).mesh = mesh;
        mesh.Clear();

        // compute vertices (on XZ axis)
        float startangle = -visionAngle / 2;
        // Angle step between fan edges. With the defaults, 60 / (16 - 1) = 4 degrees, so the edges
        // run from -30 to +30 degrees.
        float da = visionAngle / (visionDensity - 1);
        // Two vertices per slot, 32 with the defaults. Vertex 0 is the apex and vertex 1 is never
        // written, so it stays at the origin.
        Vector3[] vertices = new Vector3[(int)(visionDensity * 2)];
        // Three indices per slot. Slot 0 is never filled, so its triangle is (0,0,0) and covers no
        // area.
        int[] triangles = new int[(int)(visionDensity * 3)];
        for (int i = 0; i < visionDensity; i++)
        {
            if (i == 0)
            {
                vertices[i] = Vector3.zero;
            }
            else
            {
                // Slot i spans the angles from startangle to startangle + da, at radius visionDist
                // on the local XZ plane. Slot 1 covers -30 to -26 degrees and slot 15 covers 26 to
                // 30.
                vertices[i * 2 + 0] = Quaternion.AngleAxis(startangle, Vector3.up) * Vector3.forward * visionDist;
                vertices[i * 2 + 1] = Quaternion.AngleAxis(startangle + da, Vector3.up) * Vector3.forward * visionDist;
                // Every triangle fans out from the apex at vertex 0, which is the camera's own
                // position in local space.
                triangles[i * 3 + 0] = 0;
                triangles[i * 3 + 1] = (i * 2 + 0);
                triangles[i * 3 + 2] = (i * 2 + 1);
                startangle += da;
            }
        }
        // Vertices are assigned before triangles, so that no index refers past the vertex count
        // when the triangles are set.
        mesh.vertices = vertices;
        mesh.triangles = triangles;
    }
 
    /// <summary>
    /// Awake runs before Start and Update, so the sweep limits come from the yaw the object was
    /// placed with: 45 degrees either side of it.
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
			var curcurve = camcurve.Evaluate(camdelay);
			var lerpedValue = Mathf.Lerp(camOrientationStart, camOrientationEnd, curcurve);

			// Only the Y Euler angle is replaced, so any pitch or roll set on the transform is
			// kept.
			Vector3 curOrientation = this.transform.eulerAngles;
			curOrientation.y = lerpedValue;
			this.transform.eulerAngles = curOrientation;

    }


    /// <summary>
    /// Casts nine rays around the forward axis and writes their end points into vertices 1 to 9, in
    /// local space. Index 5 is straight ahead, 4 down to 1 tilt toward -right, and 6 to 9 toward
    /// +right.
    /// </summary>
    public virtual void  ComputeVision()
    {

        // This is the mesh instance created in Start. Each step below writes one vertex of its
        // array, which keeps its length so the triangles stay valid.
        Mesh mesh = ((MeshFilter)this.GetComponent(typeof(MeshFilter))).mesh;
        Vector3[] vertices = mesh.vertices;
        // cast rays from the center lines

        // since linetraces are not accurate we introduce a slightly wider ray index beforehand
        RaycastHit hit11 = new RaycastHit();
        // Rays reach at most 10 units. On a hit, the world hit point becomes a local vertex so the
        // fan stops at the obstacle.
        if (Physics.Raycast(this.transform.position, this.transform.forward, out hit11, 10))
        {
            vertices[5] = this.transform.InverseTransformPoint(hit11.point);
        }
        else
        {
            // On a miss, the end point is a fixed local point 10 units ahead, offset sideways by
            // ten times the ray's right factor; here that factor is 0, so the offset is 0.
            vertices[5] = new Vector3(0, 0, 10);

        }

        // since linetraces are not accurate we introduce a slightly wider ray index

        RaycastHit hit10 = new RaycastHit();
        // The direction is forward tilted by 0.05 of right toward the left. The miss point below
        // uses a matching -0.5 sideways offset at 10 forward.
        if (Physics.Raycast(this.transform.position, this.transform.forward - 0.05f * this.transform.right, out hit10, 10))
        {
            vertices[4] = this.transform.InverseTransformPoint(hit10.point);
        }
        else
        {
            vertices[4] = new Vector3(-0.5f, 0f, 10);

        }

        // since linetraces are not accurate we introduce a slightly wider ray index

        RaycastHit hit9 = new RaycastHit();
        // Tilt of 0.1 toward the left; the miss point is x = -1.
        if (Physics.Raycast(this.transform.position, this.transform.forward - 0.1f * this.transform.right, out hit9, 10))
        {
            vertices[3] = this.transform.InverseTransformPoint(hit9.point);
        }
        else
        {
            vertices[3] = new Vector3(-1f, 0f, 10);

        }

        // since linetraces are not accurate we introduce a slightly wider ray index

        RaycastHit hit8 = new RaycastHit();
        // Tilt of 0.15 toward the left; the miss point is x = -1.5.
        if (Physics.Raycast(this.transform.position, this.transform.forward - 0.15f * this.transform.right, out hit8, 10))
        {
            vertices[2] = this.transform.InverseTransformPoint(hit8.point);
        }
        else
        {
            vertices[2] = new Vector3(-1.5f, 0f, 10);

        }
        // since linetraces are not accurate we introduce a slightly wider ray index

        RaycastHit hit7 = new RaycastHit();
        // Widest left ray, with a tilt of 0.2. It writes vertex 1.
        if (Physics.Raycast(this.transform.position, this.transform.forward - 0.2f * this.transform.right, out hit7, 10))
        {
            vertices[1] = this.transform.InverseTransformPoint(hit7.point);
        }
        else
        {
            vertices[1] = new Vector3(-2f, 0f, 10);

        }



        // since linetraces are not accurate we introduce a slightly wider ray index

        RaycastHit hit12 = new RaycastHit();
        // The right side mirrors the left: a tilt of +0.05 writes vertex 6, with a miss point at x
        // = 0.5.
        if (Physics.Raycast(this.transform.position, this.transform.forward + 0.05f * this.transform.right, out hit12, 10))
        {
            vertices[6] = this.transform.InverseTransformPoint(hit12.point);
        }
        else
        {
            vertices[6] = new Vector3(0.5f, 0f, 10);

        }


        // since linetraces are not accurate we introduce a slightly wider ray index

        RaycastHit hit13 = new RaycastHit();
        // Tilt of +0.1; the miss point is x = 1.
        if (Physics.Raycast(this.transform.position, this.transform.forward + 0.1f * this.transform.right, out hit13, 10))
        {
            vertices[7] = this.transform.InverseTransformPoint(hit13.point);
        }
        else
        {
            vertices[7] = new Vector3(1f, 0f, 10);
        }


        // since linetraces are not accurate we introduce a slightly wider ray index

        RaycastHit hit14 = new RaycastHit();
        // Tilt of +0.15; the miss point is x = 1.5.
        if (Physics.Raycast(this.transform.position, this.transform.forward + 0.15f * this.transform.right, out hit14, 10))
        {
            vertices[8] = this.transform.InverseTransformPoint(hit14.point);
        }
        else
        {
            vertices[8] = new Vector3(1.5f, 0f, 10);

        }

        // since linetraces are not accurate we introduce a slightly wider ray index

        RaycastHit hit15 = new RaycastHit();
        // Widest right ray, with a tilt of 0.2. It writes vertex 9.
        if (Physics.Raycast(this.transform.position, this.transform.forward + 0.2f * this.transform.right, out hit15, 10))
        {
            vertices[9] = this.transform.InverseTransformPoint(hit15.point);
        }
        else
        {
            vertices[9] = new Vector3(2f, 0f, 10);

        }
        mesh.vertices = vertices;




    }

    public virtual void  DrawVision()
    {
    }

    public virtual void  Main()
    {
    }
}
