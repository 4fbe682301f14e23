using UnityEngine;
using System.Collections;

[System.Serializable]
public class cameraSystem : MonoBehaviour{
	
	#region PUBLIC VARS
	
	
	public Transform listener;
	
	// Target Settings
	
	[System.NonSerialized]
	public static Transform target;
	#endregion

	#region PRIVATE VARS
	
	// Cameras Settings
	GameObject player;
	
	GameObject gameCam;
	[System.NonSerialized]
	public static float camSizes;
	[System.NonSerialized]
    public static float minCamSize, maxCamSize;
	float pixelPerfectCamSize;
	
	int inputType;
	
	// Smoothing function values
    float camZoomVelocity;
    float targetCamSize;
	
	
	Vector2 minGameCamPos;
	Vector2 maxGameCamPos;
	Vector3 maxClamp;
	Vector3 minClamp;
	
	float dampTime;
	
	Vector3 camVelocity;
	
	Vector3 camDestination;
	
	// Background Settings
	Transform bg1;
	Transform bg2;
	Transform bg3;
	Transform bg4;
	
	float bg1Offset;
	float bg2Offset;
	float bg3Offset;
	float bg4Offset;	
	
	float nextShake;
	
	Vector2 tempMouse;
	
	#endregion

	
	/// <summary>
	/// Update runs from the first frame, but it skips movement until target is set after the
	/// three-frame wait.
	/// </summary>
	public IEnumerator  Start (){
		//get inputs settings
		inputType = PlayerPrefs.GetInt("Controls", 0);
		
		
		#region Set Level Limits
		levelManager level = (levelManager)GameObject.FindGameObjectWithTag("Level").GetComponent(typeof(levelManager));
		minGameCamPos.x = level.levelXLimits.x;
		maxGameCamPos.x = level.levelXLimits.y;
		
		minGameCamPos.y = level.levelYLimits.x;
		maxGameCamPos.y = level.levelYLimits.y;
		#endregion

		gameCam = transform.Find("01-Game Camera").gameObject;
		
		#region Find bg
		Transform background = GameObject.FindGameObjectWithTag("background").transform;
		bg1 = background.Find("BG1");
		bg2 = background.Find("BG2");
		bg3 = background.Find("BG3");
		bg4 = background.Find("BG4");
		#endregion
		
		
		//wait for a few frames until everything has loaded
		yield return null;
		yield return null;
		yield return null;
		
		player = GameObject.FindGameObjectWithTag("Player");
		target = player.transform;

		FitCamera();
	}
	
	
	
	
	public void  FitCamera (){
		#region Cam Position
		
		// determine wocamera bounds
		
		// bottom left
		Vector3 bottomLeft = gameCam.camera.WorldToViewportPoint( new Vector3(minGameCamPos.x,minGameCamPos.y,0));
		
		// Half a viewport inward from the level's bottom-left corner: the lowest camera centre
		// that keeps that edge on screen.
		minClamp = gameCam.camera.ViewportToWorldPoint( new Vector3 (bottomLeft.x+0.5f,bottomLeft.y+0.5f,0));
		
		// top right
		Vector3 topRight = gameCam.camera.WorldToViewportPoint( new Vector3(maxGameCamPos.x,maxGameCamPos.y,0));
		maxClamp = gameCam.camera.ViewportToWorldPoint( new Vector3 (topRight.x-0.5f, topRight.y-0.5f,0));
		
		
		// Get ratio to calculate the camera scale
		pixelPerfectCamSize = (Screen.height/2) / 64f; // = UI height / unit size (1 pixel in Unity project, could be different)
		minCamSize = pixelPerfectCamSize*0.75f;
		maxCamSize = pixelPerfectCamSize*2;
		camSizes = Mathf.Clamp(camSizes, minCamSize, maxCamSize);
		
		// Clamps and background offsets are computed at the smallest size. camSizes then ends at
		// maxCamSize, which Update clamps and ChangeCamZoom smooths toward targetCamSize.
		camSizes = minCamSize;
		//adjust the camera sizes
		gameCam.camera.orthographicSize = camSizes;
		
		
		// The size change alters the world-to-viewport mapping, so the clamps are recomputed.
		bottomLeft = gameCam.camera.WorldToViewportPoint( new Vector3(minGameCamPos.x,minGameCamPos.y,0));
		minClamp = gameCam.camera.ViewportToWorldPoint( new Vector3 (bottomLeft.x+0.5f,bottomLeft.y+0.5f,0));
		
		
		topRight = gameCam.camera.WorldToViewportPoint( new Vector3(maxGameCamPos.x,maxGameCamPos.y,0));
		maxClamp = gameCam.camera.ViewportToWorldPoint( new Vector3 (topRight.x-0.5f, topRight.y-0.5f,0));
		#endregion

		#region set background position
		// Layers follow 0.1, 0.2, 0.3 and 0.5 of the camera's x, so a 10-unit pan moves BG1 by 1
		// and BG4 by 5.
		float camPos = gameCam.transform.position.x-player.transform.position.x;
		bg1Offset = bg1.position.x-camPos*0.1f;
		bg2Offset = bg2.position.x-camPos*0.2f;
		bg3Offset = bg3.position.x-camPos*0.3f;
		bg4Offset = bg4.position.x-camPos*0.5f;
		#endregion
		
		camSizes = maxCamSize;
		
	}
	public void  Update (){
		
		#region Compute camera Bounds
		// determine wocamera bounds
		
		// bottom left
		Vector3 bottomLeft = gameCam.camera.WorldToViewportPoint( new Vector3(minGameCamPos.x,minGameCamPos.y,0));
		
		minClamp = gameCam.camera.ViewportToWorldPoint( new Vector3 (bottomLeft.x+0.5f,bottomLeft.y+0.5f,0));
		
		// top right
		Vector3 topRight = gameCam.camera.WorldToViewportPoint( new Vector3(maxGameCamPos.x,maxGameCamPos.y,0));
		maxClamp = gameCam.camera.ViewportToWorldPoint( new Vector3 (topRight.x-0.5f, topRight.y-0.5f,0));
		#endregion
		
		#region Compute size limit
		
		float hOrb=0;
		float xLimitRange = Mathf.Abs(maxGameCamPos.x - minGameCamPos.x);
		float yLimitRange = Mathf.Abs(maxGameCamPos.y - minGameCamPos.y);
		// The level's aspect picks the limiting axis. Viewport span times the current size gives
		// the size at which the level just fills that axis; for example, a 40-unit-tall level
		// gives 20.
		if(xLimitRange/yLimitRange <= gameCam.camera.aspect){
			//we're in width
			hOrb = (bottomLeft.x - topRight.x)*-gameCam.camera.orthographicSize;
		}
		else{
			//we're in height
			hOrb = (bottomLeft.y - topRight.y)*-gameCam.camera.orthographicSize;
		}
		#endregion
	
		// Get ratio to calculate the camera scale
		pixelPerfectCamSize = (Screen.height/2) / 64f; // = UI height / unit size (1 pixel in Unity project, could be different)
		minCamSize = pixelPerfectCamSize*0.75f;
		maxCamSize = pixelPerfectCamSize*2; //do not really need to recompute maxCamSize, kept for safety
		// The zoom-out limit is capped so the level still fills the screen, but never below
		// minCamSize.
		maxCamSize = Mathf.Min(maxCamSize, hOrb);
		maxCamSize = Mathf.Clamp(maxCamSize, minCamSize, maxCamSize);
		
		camSizes = Mathf.Clamp(camSizes, minCamSize, maxCamSize);
		//adjust the camera sizes
		gameCam.camera.orthographicSize = camSizes;
		
		#region Compute Size-dependent parameters
		//0 to 1 regarding min and max cam size
		float lerpSize = Mathf.InverseLerp(minCamSize, maxCamSize, camSizes);

		//move audio Listener to have dist param based on camera size
		float audioDist = Mathf.Lerp(38, 10, lerpSize);
		Vector3 tempListener= listener.localPosition;
		tempListener.z = audioDist;
		listener.localPosition = tempListener;
		#endregion
		
		
		
		#region Compute offset
		Vector2 camShake = Vector2.zero;
		if(levelManager.glitchMode){
			// camShake is zero on other frames, so the idle glitch shake is a one-frame kick ten
			// times a second.
			if (Time.time > nextShake){
		        nextShake = Time.time + 0.1f;
		        // shake the camera a little bit when moving to check chain in glitch mode
		        camShake = Random.insideUnitCircle *0.05f;
		    }
			if(levelManager.isGlitching){
				//shake the camera more on glitch
				camShake = Random.insideUnitCircle *0.05f;
				
				//shake it even more in the vertical axe and less in the horizontal one while moving
				if(virtualCursorManager.horizontalMove){
					// While moving horizontally, x shake reaches 0.075 and y only 0.0025.
					camShake.y *= 0.05f;
					camShake.x *= 1.5f;
				}
				else {
					camShake.x *= 0.05f;
					camShake.y *= 1.5f;
				}
			}
		}
		else camShake = Vector2.zero;
		#endregion
		
		
		#region Calcul new desgination based on target's position to see
		if(target){
			Vector3 offset = target.position-gameCam.camera.ViewportToWorldPoint( new Vector3(0.5f, 0.5f, 38.05f));
			camDestination = gameCam.transform.position+offset;
			
			// When the level fits inside the view on an axis, minClamp exceeds maxClamp, so the
			// axis is pinned instead of clamped.
			if(bottomLeft.y > 0 && topRight.y < 1){
				camDestination.y = minClamp.y ;
			}
			else {
				//smooth y
				camDestination.y = Mathf.Clamp(camDestination.y, minClamp.y, maxClamp.y);
			}
			
			if(bottomLeft.x > 0 && topRight.x < 1){
				camDestination.x = minClamp.x ;
			}
			else {
				//smooth x
				camDestination.x = Mathf.Clamp(camDestination.x, minClamp.x, maxClamp.x);
			}
			
			//input command to tweak cam offset and size
			if(!UserInterfaceManager.lockCamControl){
				ChangeCamZoom();
				CameraOffset();
			}
			
			if(levelManager.glitchMode == false){
				//smoothly move the camera (kind of filter out the cam shake while moving arround to have a smoother camera uneffected by cam shake)
				dampTime = 0.15f;
				gameCam.transform.position = Vector3.SmoothDamp(gameCam.transform.position, camDestination, ref camVelocity, dampTime);
				
				
				//move backgrounds
				float camPosBG = bg1Offset+gameCam.transform.position.x*0.1f;
				bg1.position = new Vector3(camPosBG, bg1.position.y, bg1.position.z);
	
				camPosBG = bg2Offset+gameCam.transform.position.x*0.2f;
				bg2.position = new Vector3(camPosBG, bg2.position.y, bg2.position.z);
	
				camPosBG = bg3Offset+gameCam.transform.position.x*0.3f;
				bg3.position = new Vector3(camPosBG, bg3.position.y, bg3.position.z);
	
				camPosBG = bg4Offset+gameCam.transform.position.x*0.5f;
				bg4.position = new Vector3(camPosBG, bg4.position.y, bg4.position.z);
			}
			else{
				//if we're in a aglitch force the damp to 0;
				if(levelManager.isGlitching) dampTime = 0;
				else dampTime = 0.15f;
				
				// Shake is added after damping so the smoothing doesn't absorb it.
				gameCam.transform.position = Vector3.SmoothDamp(gameCam.transform.position, camDestination, ref camVelocity, dampTime)+new Vector3(camShake.x, camShake.y, 0);
				
				
				
				float camPosBG = bg1Offset+gameCam.transform.position.x*0.1f;
				bg1.position = new Vector3(camPosBG, bg1.position.y, bg1.position.z);
	
				camPosBG = bg2Offset+gameCam.transform.position.x*0.2f;
				bg2.position = new Vector3(camPosBG, bg2.position.y, bg2.position.z);
	
				camPosBG = bg3Offset+gameCam.transform.position.x*0.3f;
				bg3.position = new Vector3(camPosBG, bg3.position.y, bg3.position.z);
	
				camPosBG = bg4Offset+gameCam.transform.position.x*0.5f;
				bg4.position = new Vector3(camPosBG, bg4.position.y, bg4.position.z);
			}
		}
		#endregion
		
	}
	
	public void  ChangeCamZoom (){
		//zoom
		if(inputType == 0 && Input.GetAxis("Mouse ScrollWheel") != 0) targetCamSize = camSizes - Input.GetAxis("Mouse ScrollWheel");
		if(inputType == 1){
			if(Application.platform == RuntimePlatform.OSXPlayer){
				if(Input.GetAxis("OSXTriggerRight")!= 0 || Input.GetAxis("OSXTriggerLeft") != 0)targetCamSize = camSizes - (Input.GetAxis("OSXTriggerRight")- Input.GetAxis("OSXTriggerLeft"));
			}
			else if(Input.GetAxis("Triggers") != 0) targetCamSize = camSizes - Input.GetAxis("Triggers");
		}

		
		
		// Outside glitch mode zooming out stops at 1.5 times the pixel-perfect size.
		if(levelManager.glitchMode == false) targetCamSize = Mathf.Clamp(targetCamSize, minCamSize, pixelPerfectCamSize*1.5f);
		else targetCamSize = Mathf.Clamp(targetCamSize, minCamSize, maxCamSize);
        camSizes = Mathf.SmoothDamp(camSizes, targetCamSize, ref camZoomVelocity, 0.1f);
	}
	
	public void  CameraOffset (){
		//mouse
		if(inputType == 0)if(Input.GetMouseButton(2)){
			tempMouse += new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
			// The drag accumulates while the middle button is held and is limited to 5 units in
			// its direction; it resets on release.
			Vector2 limitVector = tempMouse.normalized*5;
			tempMouse.x = Mathf.Clamp(tempMouse.x, -Mathf.Abs(limitVector.x), Mathf.Abs(limitVector.x));
			tempMouse.y = Mathf.Clamp(tempMouse.y, -Mathf.Abs(limitVector.y), Mathf.Abs(limitVector.y));
			camDestination += (Vector3)tempMouse;
			
		}
		else tempMouse = Vector2.zero;
		
		//joystick
		if(inputType == 1)camDestination +=new Vector3(Input.GetAxis("Horizontal2"), Input.GetAxis("Vertical2"),0)*5 ;
		
		
	}
	
}
