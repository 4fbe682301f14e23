using UnityEngine;

[System.Serializable]
public class renderGlitch : MonoBehaviour {

	//******************* PUBLIC VARIABLES
	[System.NonSerialized]
	public static RenderTexture screenGrab;

	public int refreshRate = 10;
	public float downscaling = 4;
	public Material glitchMat;

	//******************* PRIVATE VARIABLES
	private int framecount;
	private Camera gameCamera;
	private float oldAspect;

	//********************************************* AWAKE
	public void Awake () 
	{
		//camera
		gameCamera = this.transform.parent.gameObject.camera;
		// The aspect is stored so Update can detect a resize and rebuild the texture.
		oldAspect = gameCamera.aspect;

		//Make render
		screenGrab = new RenderTexture((int)(Screen.width/downscaling), (int)(Screen.height/downscaling), 16);
		screenGrab.name = "screenGrab";

		//Give to render camera
		this.camera.targetTexture = screenGrab;
		// This renders once straight away so the shader has an image before the first refresh.
		this.camera.Render();

		//Give to glitch shader
		glitchMat.SetTexture("_ScreenGrab", screenGrab);
	}
	
	//******************* UPDATE
	public void Update () 
	{
		//change size to be the same as the other camera
		this.camera.orthographicSize = gameCamera.orthographicSize;

		if(gameCamera.aspect != oldAspect)
		{
			MakeNewRenderTex();
		}

		// The counter goes 0 through refreshRate before rendering. With refreshRate 10, it renders
		// once every 12 frames.
		if(framecount <= refreshRate)
		{
			framecount++;
			return;
		}

		// Outside glitch mode, the grab keeps its last image.
		if(levelManager.glitchMode)
		{
			this.camera.Render();
		}

		framecount = 0;
	}

	//******************* REMAKE RENDER TEX
	public void MakeNewRenderTex()
	{
		//Remake render
		screenGrab.Release();
		// With downscaling 4, a 1920x1080 screen gives a 480x270 texture with a 16-bit depth
		// buffer.
		screenGrab = new RenderTexture((int)(Screen.width/downscaling), (int)(Screen.height/downscaling), 16);

		//Give to render camera
		this.camera.targetTexture = screenGrab;
		this.camera.Render();

		//Give to glitch shader
		glitchMat.SetTexture("_ScreenGrab", screenGrab);

		//keep ref
		oldAspect = this.transform.parent.gameObject.camera.aspect;
	}
}
