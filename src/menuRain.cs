/*
 * Builds one quad that covers the camera view with a margin and draws the rain material on it,
 * tinted with color. Start moves the object to z 0.75 and runs the build coroutine, which spreads
 * the work over two extra frames.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class menuRain : MonoBehaviour {
	
	public Color color;
	
	public menuRain () {
		color = Color.white;
	}
	
	public virtual void Start () {
		Vector3 pos = transform.position;
		pos.z = 0.75f;
		transform.position = pos;
		StartCoroutine_Auto(CreateWeatherMesh0());
	}
	
	public virtual System.Collections.IEnumerator CreateWeatherMesh0 ()
	{
	
		MeshFilter filter = (MeshFilter) gameObject.AddComponent(typeof(MeshFilter));
		gameObject.AddComponent(typeof(MeshRenderer));
		
		renderer.material = Resources.Load("Materials/Weather/rain") as Material;
		renderer.sharedMaterial.SetFloat("_Speed",20);
		
		var cam = Camera.main;
		
		// Viewport coordinates from -0.2 to 1.2 extend the quad 20% past each screen edge, at a
		// depth 10 units short of the far clip plane.
		var topLeft = cam.ViewportToWorldPoint( new Vector3 (-0.2f,1.2f, cam.farClipPlane-10));
		var topRight = cam.ViewportToWorldPoint( new Vector3 (1.2f,1.2f, cam.farClipPlane-10));
		var bottomRight = cam.ViewportToWorldPoint( new Vector3 (1.2f,-0.2f, cam.farClipPlane-10));
		var bottomLeft = cam.ViewportToWorldPoint( new Vector3 (-0.2f,-0.2f, cam.farClipPlane-10));
		
		var mesh = new Mesh();
		mesh.Clear();
		
		mesh.vertices = new Vector3[] {topLeft, topRight, bottomRight, bottomLeft};
		// The vertices go clockwise from top-left, so triangles 0-1-2 and 2-3-0 split the quad
		// along the top-left to bottom-right diagonal.
		mesh.triangles = new int[] {0, 1, 2, 2, 3, 0};
		
		Color32[] colors = new Color32[mesh.vertices.Length];
		Vector2[] uvs = new Vector2[mesh.vertices.Length];
		for (int v=0; v<mesh.vertices.Length; v++)
		{
			colors[v] = color;
			// Each UV is the corner's world x and y, so the texture's scale follows world units
			// instead of being stretched once over the quad.
			uvs[v] = new Vector2(mesh.vertices[v].x, mesh.vertices[v].y);
		}
		
		mesh.colors32 = colors;
		mesh.uv = uvs;
		yield return null;
		mesh.RecalculateNormals();
		yield return null;
		
		filter.mesh = mesh;
		
	}
}
