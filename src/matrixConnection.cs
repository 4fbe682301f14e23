using System;
using UnityEngine;
using System.Collections;
using Array = UnityScript.Lang.Array;

[Serializable()]
public class matrixConnection : MonoBehaviour {

	public GameObject associateMatrix;
	private GameObject worldMatrixCenter;
	private Transform player;
	
	private bool near = false;
	private MeshFilter meshFilter;
	private Mesh normalMesh;
	private Mesh glitchMesh;
	private Material normalMat;
	private Material glitchMat;
	private GameObject backlight;
	
	public Vector2[] splines;
	public int divisions = 5;
	public bool randomWidth;
	public Color meshColor = Color.white;
	/// <summary>
	/// This starts false, matching the normal mesh and hidden backlight set up at build time.
	/// </summary>
	private bool oldGlitchMode;
	
	void OnDrawGizmos(){
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireCube(transform.position, new Vector3(transform.collider.bounds.size.x, transform.collider.bounds.size.y, 1));
		Gizmos.DrawWireCube(transform.position, new Vector3(0.7f, 1, 1));
		Gizmos.color = new Color(1,0,1, 0.1f);
		Gizmos.DrawCube(transform.position, new Vector3(transform.collider.bounds.size.x, transform.collider.bounds.size.y, 1));
		
		if (!associateMatrix) return;
		
		Gizmos.color = new Color(1, 0, 1, 0.4f);
		Gizmos.DrawLine(transform.position, associateMatrix.transform.position);
		Gizmos.DrawSphere(associateMatrix.transform.position, 0.5f);
		
		
	}
	
	void OnDrawGizmosSelected() {
		if (!associateMatrix) return;
		
		Gizmos.color = Color.cyan;
		
		// Only the editor preview is drawn. In play mode the real mesh is shown instead.
		if (Application.isPlaying) return;
		
		foreach (Vector2 spline in splines) {
			
			Vector3[] points = new Vector3[divisions];
			// The preview re-randomizes on every redraw, so it shows the style of the routing, not
			// the wires built at runtime.
			Vector3 v = new Vector3( UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), 0f);
			
			points[0] = this.transform.position + (v * 1.5f);
			points[divisions - 1] = spline;
			
		    for (int i = 1; i < divisions - 1; i++) {
		        points[i] = new Vector3( UnityEngine.Random.Range(this.transform.position.x, spline.x), UnityEngine.Random.Range(this.transform.position.y, spline.y), 0f) + v;
		    }
		
			for (int i = 0; i < points.Length - 1; i++) {

				Vector3 corner01 = new Vector3(points[i].x, points[i+1].y, 0);

				Gizmos.DrawLine(points[i], corner01);
				Gizmos.DrawLine(corner01, points[i+1]);
			}
		}
	}
	
	void Update(){
		// The renderer and meshes only exist after CreateWireMesh runs, a frame or more after
		// Awake. Until then this is skipped.
		if (!renderer) return;
		// Only the connector whose matrix is currently active swaps between its normal and glitch
		// look.
		if (virtualCursorManager.currentMatrix != associateMatrix) return;
		if (levelManager.glitchMode != oldGlitchMode){
			if (!levelManager.glitchMode) {
				meshFilter.mesh = normalMesh;
				renderer.material = normalMat;
				backlight.active = false;
			} else {
				meshFilter.mesh = glitchMesh;
				renderer.material = glitchMat;
				backlight.active = true;
			}
			oldGlitchMode = levelManager.glitchMode;
		}
	}
	
	void Awake(){
		StartCoroutine(BuildSprite());
	}
	
	IEnumerator Start(){
		//Get references:
		yield return new WaitForSeconds(0.5f);
		// player stays null for the first half second, and AdjustPlayer needs it.
		player = GameObject.FindGameObjectWithTag("Player").transform;
		
		matrixManager matrix = associateMatrix.GetComponent(typeof(matrixManager)) as matrixManager;

		//Create the world center object
		worldMatrixCenter = new GameObject(associateMatrix.name + "-center");
		worldMatrixCenter.transform.parent = transform;
		// The center marker is placed at the matrix box position in world space, and is parented
		// so it goes with this connector.
		worldMatrixCenter.transform.position = new Vector3( matrix.matrixBox.x, matrix.matrixBox.y, 0);
	}
	
	void OnTriggerEnter(){
		// While in glitch mode, enter and exit are ignored, so the active matrix stays set until
		// GlitchOut.
		if (levelManager.glitchMode) return;
		
		virtualCursorManager.currentMatrixConnector = transform;
		virtualCursorManager.currentMatrix = associateMatrix;
		virtualCursorManager.currentMatrixCenter = worldMatrixCenter;
		
		associateMatrix.SendMessage("ShowMatrixZone");
	}
	
	void OnTriggerExit(){
		if (levelManager.glitchMode) return;
		
		virtualCursorManager.currentMatrixConnector = null;
		virtualCursorManager.currentMatrix = null;
		virtualCursorManager.currentMatrixCenter = null;
	  	
		associateMatrix.SendMessage("HideMatrixZone");
	}
	
	void Interaction(bool isClimbing){
		if (!virtualCursorManager.currentMatrix) return;
		
		// Interaction is refused while a glitch transition is still running.
		if (levelManager.isGlitching) return;
		
		if (!levelManager.glitchMode) {
			if (!isClimbing) StartCoroutine(AdjustPlayer(false)); else StartCoroutine(AdjustPlayer(true));
			UserInterfaceManager.UIroot.SendMessage("GlitchIn");
		} else {
			UserInterfaceManager.UIroot.SendMessage("GlitchOut");
		}
	}
	
	IEnumerator AdjustPlayer(bool yPosOnly){
		float timer = 0;
		Vector3 playerPos = player.position;
		
		Vector3 newPos = new Vector3();
		
		// The player is placed 0.21 above the connector at z 0.05.
		if (!yPosOnly) newPos = new Vector3(transform.position.x, transform.position.y + 0.21f, 0.05f);
		else newPos = new Vector3(playerPos.x, transform.position.y + 0.21f, 0.05f);
		
		while (timer <= 1){
			// Multiplying by 6 makes the move take about a sixth of a second. The last step can
			// overshoot 1, and Lerp clamps it.
			timer += (Time.deltaTime * 6);
			player.position = Vector3.Lerp(playerPos, newPos, timer);
			yield return null;
		}
	}
	
	IEnumerator BuildSprite(){
		// This is randomly +1 or -1, mirroring the connector. The lights use the same value so
		// both stay aligned.
		float randomScale = 1 * Mathf.Sign(UnityEngine.Random.Range(-1f, 1f));
		
		
		GameObject connector = new GameObject("connector");
		connector.transform.parent = gameObject.transform;
		connector.transform.localPosition = new Vector3(0,0,0.5f);
		tk2dSprite connectorSprite = (tk2dSprite)connector.AddComponent(typeof(tk2dSprite));
		tk2dSpriteCollectionData spriteCollection1 = Resources.Load("Sprites/Env01-AlphaMultiTex0 Data/Env01-AlphaMultiTex0", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		connectorSprite.SetSprite(spriteCollection1, spriteCollection1.GetSpriteIdByName("connector"));
		connectorSprite.scale = new Vector3(randomScale, 1, 1);
		connectorSprite.color = new Color(0.7f, 0.7f, 0.7f, 1);
		
		GameObject lights = new GameObject("lights");
		lights.transform.parent = gameObject.transform;
		lights.transform.localPosition = new Vector3(0,0,0.25f);
		tk2dSprite lightsSprite = (tk2dSprite)lights.AddComponent(typeof(tk2dSprite));
		tk2dSpriteCollectionData spriteCollection2 = Resources.Load("Sprites/FX-Sprites Data/FX-Sprites", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		lightsSprite.SetSprite(spriteCollection2, spriteCollection2.GetSpriteIdByName("connector-anim01"));
		tk2dSpriteAnimator animator = (tk2dSpriteAnimator)lights.AddComponent(typeof(tk2dSpriteAnimator));
		tk2dSpriteAnimation animCollection = Resources.Load("Sprites/Anims/FX-Animations", typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
		animator.Library = animCollection;
		lightsSprite.scale = new Vector3(randomScale,1,1);
		// A random start time keeps neighboring connectors from animating in sync.
		animator.PlayFrom("connector-anim", UnityEngine.Random.Range(0.1f, 1.3f));
		
		backlight = new GameObject("backlight");
		backlight.transform.parent = gameObject.transform;
		backlight.transform.localPosition = new Vector3(0,0,0.75f);
		tk2dSprite backlightSprite = (tk2dSprite)backlight.AddComponent(typeof(tk2dSprite));
		tk2dSpriteCollectionData spriteCollection3 = Resources.Load("Sprites/Additives-Dump Data/Additives-Dump", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		backlightSprite.SetSprite(spriteCollection3, spriteCollection3.GetSpriteIdByName("pointLight"));
		backlightSprite.scale = new Vector3(3,3,1);
		backlightSprite.color = new Color(0f,0.5f,1f, 0.5f);
		// The backlight stays hidden until glitch mode turns it on.
		backlight.active = false;
		
		yield return null;
		
		StartCoroutine(CreateWireMesh());
	}
	
	IEnumerator CreateWireMesh(){
		//Before we do anything, we check if the user defined a renderer, and if not, we create one:
		if (!renderer){
			gameObject.AddComponent(typeof(MeshFilter));
			gameObject.AddComponent(typeof(MeshRenderer));
		}
		meshFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
		
		//Load both materials (it's always good to have them loaded in memory, you should avoid runtime reads).
		normalMat = (Material) Resources.Load("Materials/Wires");
		glitchMat = (Material) Resources.Load("Materials/WiresGlitch");
		
		//and apply the normal one:
		renderer.material = normalMat;
		
		//Now lets create the meshes and materials ahead of time:
		normalMesh = new Mesh();
		glitchMesh = new Mesh();
		
		// Wires sit at z 2, behind the connector (0.5), lights (0.25) and backlight (0.75)
		// children.
		float zOff = 2;
		
		Mesh mesh;
		Array meshCache = new Array();
		
		Vector2 vLocalPos;
		Mesh wire;
		Vector3[] points;
		Vector3 v;

		mesh = new Mesh();
		mesh.Clear();
		
		//We create a wire mesh for every spline connected to this object:
		foreach (Vector2 spline in splines) {
		
			//First we normalize the 2d point so it starts from the center of the connector.
			vLocalPos =  spline - (Vector2)this.transform.position;
			
			//Create her own mesh.
			wire = new Mesh();
			//Create the spline array:
			points = new Vector3[divisions];
			
			//We create a random shift for the middle points so they goes a bit of the edges.
			v = new Vector3( UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), 0f);
			
			//The first and last ones are the same for all wires:
			points[0] = new Vector3(0,0,zOff) + (v * 1.5f);
			// This is the target in local space, so the wire ends exactly on the spline point.
			points[divisions - 1] = new Vector3(vLocalPos.x, vLocalPos.y, zOff);
			
			//We created a random position for the others:
		    for (int i = 1; i < divisions - 1; i++) {
		        // Random.Range takes the bounds in either order, so negative targets work. The
		        // middle points are not sorted, so a wire can double back on itself.
		        points[i] = new Vector3( UnityEngine.Random.Range(0f, vLocalPos.x), UnityEngine.Random.Range(0f, vLocalPos.y), zOff) + v;
		    }
		    
		    //We define the amount of glow we want from the wire:
		    Vector3 glow = new Vector3(0.02f, 0.02f, 0);
		    
		    if (randomWidth) {
		    	float randomGlow = UnityEngine.Random.Range(0.02f, 0.08f);
		    	glow = new Vector3(randomGlow, randomGlow, 0);
		    }
		    
		    //Create the array for the verts, uvs and colors:
			Vector3[] verts = new Vector3[(points.Length - 1) * 8];
			Vector2[] uvs = new Vector2[verts.Length];
			Color32[] colors = new Color32[verts.Length];
			
			//We set every vertex to the mesh color.
			for (int i = 0; i < colors.Length; i++){
				colors[i] = meshColor;
			}
			
			//and now we create each rectangle of two triangles starting from nodes with nodes:
			Array indexList = new Array();
			
			for (int i = 0; i<(points.Length - 1); i++){
				//This is the first position for the middle corner:
				Vector3 corner01 = new Vector3(points[i].x, points[i+1].y, zOff);
				//To know where to shift the vertex, we need to know the approximate angles:
				Vector3 angle01 = corner01 - points[i];
				Vector3 angle02 = corner01 - points[i+1];
				Vector3 angle = glow;
				
				if (angle01.x >= 0) angle = -glow;
				else angle = glow;
				
				// This assignment replaces the one above, so the glow offset's sign ends up
				// decided by angle02 alone.
				if (angle02.x >= 0) angle = -glow;
				else angle = glow;
				
				//We create a 8 vertex rectangle instead of a 4 one (each segment).
				verts[(i * 8) + 0] = points[i] - angle; //top left of the first rectangle.
				verts[(i * 8) + 3] = corner01 + angle; //bottom right of the first rectangle.
				verts[(i * 8) + 1] = new Vector3(verts[(i * 8) + 3].x, verts[(i * 8) + 0].y, zOff); //bottom left.
				verts[(i * 8) + 2] = new Vector3(verts[(i * 8) + 0].x, verts[(i * 8) + 3].y, zOff); //top right.
				
				//We create the second clockwise triangle:
				verts[(i * 8) + 4] = corner01 - angle; //top left of the second rectangle.
				verts[(i * 8) + 7] = points[i + 1] + angle; //bottom right of the second rectangle.
				verts[(i * 8) + 5] = new Vector3(verts[(i * 8) + 7].x, verts[(i * 8) + 4].y, zOff); //bottom left.
				verts[(i * 8) + 6] = new Vector3(verts[(i * 8) + 4].x, verts[(i * 8) + 7].y, zOff); //top right.
				
				//We calculate the direction of the segment in relation to the current switchero (absolute).
				Vector2 aDir = (Vector2)(corner01 - points[i]) * 8;
				Vector2 bDir = (Vector2)(points[i+1] - corner01) * 8;
				
				// Only one of the aDir branches can match, chosen by leg direction, so the texture
				// runs along the wire either way. A zero-length leg matches none and keeps
				// all-zero UVs.
				if (((aDir.y) > 0)){
					uvs[(i*8) + 0] = new Vector2(0,0);
					uvs[(i*8) + 3] = new Vector2(1, 1 * aDir.y);
					
					uvs[(i*8) + 1] = new Vector2(1,0);
					uvs[(i*8) + 2] = new Vector2(0, 1 * aDir.y);
				}
				
				if (((aDir.y) < 0)){
					uvs[(i*8) + 0] = new Vector2(1, 1 * aDir.y);
					uvs[(i*8) + 3] = new Vector2(0,0);
					
					uvs[(i*8) + 1] = new Vector2(0,aDir.y);
					uvs[(i*8) + 2] = new Vector2(1,0);
				}
				
				if (((aDir.x) > 0)){
					uvs[(i*8) + 0] = new Vector2(0, 1 * -aDir.x);
					uvs[(i*8) + 3] = new Vector2(1,0);
					
					uvs[(i*8) + 1] = new Vector2(0, 0);
					uvs[(i*8) + 2] = new Vector2(1, 1 * -aDir.x);
				}
				
				if (((aDir.x) < 0)){
					uvs[(i*8) + 0] = new Vector2(1, 0);
					uvs[(i*8) + 3] = new Vector2(0,1 * -aDir.x);
					
					uvs[(i*8) + 1] = new Vector2(1, 1 * -aDir.x);
					uvs[(i*8) + 2] = new Vector2(0, 0);
				}
				
				//Duplicating the UV and color info for the second clockwise triangle:
				if (((bDir.y) > 0)){
					uvs[(i*8) + 4] = new Vector2(0,0);
					uvs[(i*8) + 7] = new Vector2(1, 1 * bDir.y);
					
					uvs[(i*8) + 5] = new Vector2(1,0);
					uvs[(i*8) + 6] = new Vector2(0, 1 * bDir.y);
				}
				
				if (((bDir.y) < 0)){
					uvs[(i*8) + 4] = new Vector2(1, 1 * bDir.y);
					uvs[(i*8) + 7] = new Vector2(0,0);
					
					uvs[(i*8) + 5] = new Vector2(0,1 * bDir.y);
					uvs[(i*8) + 6] = new Vector2(1,0);
				}
				
				if (((bDir.x) > 0)){
					uvs[(i*8) + 4] = new Vector2(0, 1 * -bDir.x);
					uvs[(i*8) + 7] = new Vector2(1,0);
					
					uvs[(i*8) + 5] = new Vector2(0, 0);
					uvs[(i*8) + 6] = new Vector2(1, 1 * -bDir.x);
				}
				
				if (((bDir.x) < 0)){
					uvs[(i*8) + 4] = new Vector2(1, 0);
					uvs[(i*8) + 7] = new Vector2(0,1 * -bDir.x);
					
					uvs[(i*8) + 5] = new Vector2(1, 1 * -bDir.x);
					uvs[(i*8) + 6] = new Vector2(0, 0);
				}
				
				/*To visualize the clocwise direction (if i == 0)
				
				3---2
				|   |
				1---4
				
				*/
				
				indexList.Add((i * 8) + 0);
				indexList.Add((i * 8) + 1);
				indexList.Add((i * 8) + 2);
				indexList.Add((i * 8) + 2);
				indexList.Add((i * 8) + 3);
				indexList.Add((i * 8) + 1);
				
				indexList.Add((i * 8) + 4);
				indexList.Add((i * 8) + 5);
				indexList.Add((i * 8) + 6);
				indexList.Add((i * 8) + 6);
				indexList.Add((i * 8) + 7);
				indexList.Add((i * 8) + 5);
			}
			
			//Finally we assign the data to the mesh:
			colors[(divisions - 2) * 8 + 5].a = 0;
			colors[(divisions - 2) * 8 + 7].a = 0;
			
			wire.vertices = verts;
			wire.triangles = (int[])indexList.ToBuiltin(typeof(int));
			wire.uv = uvs;
			wire.colors32 = colors;
			
			meshCache.Add(wire);
			
			//Wait for the game to breath:
			yield return null;
		}
		
		//We combine all the meshes in one.
		Mesh[] wires = (Mesh[])meshCache.ToBuiltin(typeof(Mesh));
		CombineInstance[] combine = new CombineInstance[wires.Length];
		
		for (int i = 0; i < wires.Length; i++) {
		    combine[i].mesh = wires[i];
		    // Vertices are already relative to this object, so no extra transform is applied when
		    // merging.
		    combine[i].transform = Matrix4x4.identity;
		}
		mesh.CombineMeshes(combine);
		
		yield return null;
		
		//Then we turn on the components and let them run:
		MeshFilter mf = (MeshFilter)gameObject.GetComponent(typeof(MeshFilter));
		
		normalMesh = mesh;
		
		// The glitch mesh is a copy, so recoloring it leaves the normal mesh untouched.
		glitchMesh = (Mesh)Instantiate(mesh);
		Color[] glitchColors = new Color[glitchMesh.vertices.Length];

		for (int i = 0; i<glitchMesh.vertices.Length; i++){
			// Each vertex is brightened by 0.3 and its alpha lowered by 0.2. A white vertex with
			// alpha 1 becomes alpha 0.8, and a faded end goes from 0 to -0.2.
			glitchColors[i] = normalMesh.colors[i] + new Color(0.3f, 0.3f, 0.3f, -0.2f);
		}

		glitchMesh.colors = glitchColors;
		
		
		mf.mesh = normalMesh;
	}
}
