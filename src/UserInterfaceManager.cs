/*
 * Runs the in-game overlay and the transitions around it: fading panels, labels and audio, and
 * gating input through public static lock flags that other code can read. Start hides the HUD
 * elements, mutes the listener and sets every lock. WaitForLevel then spins a loading sprite until
 * levelManager.levelReady, and StartMusic fades the sound in. LevelIntro fades in the level labels
 * and, once done, runs HideLevelName and StartLevel side by side; StartLevel clears the locks. The
 * pause, death, glitch, cinematic, outro and scene-change coroutines raise some of these locks
 * before animating, and each fade loop advances a local timer by Time.deltaTime times a rate until
 * it passes its end value.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Must sit on the overlay root object: Start looks up its panels and sprites by child path under
/// this transform and publishes the object as UIroot.
/// </summary>
[System.Serializable]
public class UserInterfaceManager : MonoBehaviour
{
    // VARIABLES
	[System.NonSerialized]
	public static GameObject UIroot;
	
	/// <summary>
	/// These flags are static, so every instance and any other script share one value; Update reads
	/// lockMenuButtons and showingPauseMenu to decide whether Escape or Start toggles the pause
	/// menu.
	/// </summary>
	[System.NonSerialized]
	public static bool lockControls;
	
	[System.NonSerialized]
	public static bool lockMenuButtons;
	
	[System.NonSerialized]
	public static bool lockCamControl;
	
	[System.NonSerialized]
	public static bool isFrozen;
	
	/// <summary>
	/// Also set by ShowDeadMenu, and cleared only at the end of HidePauseMenu; while it is true,
	/// GlitchIn and GlitchOut return without doing anything.
	/// </summary>
	[System.NonSerialized]
	public static bool showingPauseMenu;
	
	/// <summary>
	/// Fade endpoints: the general value is the AudioListener master level, and the other two are
	/// per-source volumes for the ambient and music tracks.
	/// </summary>
	float maxGeneralVolume = 1f;
	float maxAmbientVolume = 0.2f;
	float maxMusicVolume = 0.2f;

	/// <summary>
	/// Decides whether the UI camera takes mouse or controller input; UnlockUI and LockUI switch
	/// it.
	/// </summary>
	UICamera uiSettings;
	
	// STORE HUD PANELS
	UIPanel panelBG;
	UIPanel panelDead;
	UIPanel panelPause;
	UIPanel panelHud;
	UIPanel panelOutro;
	
	// STORE LABELS
	UILabel hudAreaLabel;
	UILabel hudDistrictLabel;
	
	// STORE SPRITES
	UISprite hudLoadingSprite;
	/// <summary>
	/// Kept as a GameObject rather than a sprite because Saving only shows or hides it.
	/// </summary>
	GameObject hudSavingSprite;
	UISprite hudTaserSprite;
	/// <summary>
	/// Its fillAmount holds taser ammo as a fraction of three, set by AdjustTaserAmmo.
	/// </summary>
	UIFilledSprite hudTaserAmmoSprite;
	UISprite hudGlitcherSprite;
	UISprite hudGamepadX;
	UISprite hudGamepadB;
	UISprite hudLeftclick;
	UISprite hudRightclick;
	
	// OTHERS
	GameObject player;
	/// <summary>
	/// Found in WaitForLevel, and every music fade dereferences it, so those coroutines need the
	/// level to have loaded first.
	/// </summary>
	musicManager music;
	
	//-------------------------------------------------

	public virtual IEnumerator Start ()
	{
		// STORE HUD PANELS
		UIroot = gameObject;
		// Each path must exist under this object; if Find returns null, the chained GetComponent
		// throws and the rest of Start never runs.
		uiSettings = transform.Find("CameraUI").GetComponent(typeof(UICamera)) as UICamera;
		panelBG = transform.Find("Panel-BG").GetComponent(typeof(UIPanel)) as UIPanel;
		panelHud = transform.Find("Panel-HUD").GetComponent(typeof(UIPanel)) as UIPanel;
		panelPause = transform.Find("Panel-Pause").GetComponent(typeof(UIPanel)) as UIPanel;
		panelDead = transform.Find("Panel-Dead").GetComponent(typeof(UIPanel)) as UIPanel;
		panelOutro = transform.Find("Panel-Outro").GetComponent(typeof(UIPanel)) as UIPanel;
		
		// INIT HUD PANELS
		panelBG.alpha = 1;
		panelHud.alpha = 1;
		panelPause.alpha = 0;
		panelDead.alpha = 0;
		panelOutro.alpha = 0;
		
		// STORE HUD LOADING SPRITE
		hudLoadingSprite = panelHud.transform.Find("Bottom/Loading").GetComponent(typeof(UISprite)) as UISprite;
		
		// STORE HUD SAVING SPRITE
		hudSavingSprite = panelHud.transform.Find("Bottom/Saving").gameObject;
		
		// STORE HUD ITEM SPRITES
		hudTaserSprite = panelHud.transform.Find("TopLeft/Taser").GetComponent(typeof(UISprite)) as UISprite;
		hudTaserAmmoSprite = panelHud.transform.Find("TopLeft/TaserAmmo").GetComponent(typeof(UIFilledSprite)) as UIFilledSprite;
		hudGlitcherSprite = panelHud.transform.Find("TopRight/Glitcher").GetComponent(typeof(UISprite)) as UISprite;
		
		// STORE HUD CONTROL SPRITES
		hudGamepadX = panelHud.transform.Find("TopLeft/gamepadX").GetComponent(typeof(UISprite)) as UISprite;
		hudGamepadB = panelHud.transform.Find("TopRight/gamepadB").GetComponent(typeof(UISprite)) as UISprite;
		hudLeftclick = panelHud.transform.Find("TopLeft/leftClick").GetComponent(typeof(UISprite)) as UISprite;
		hudRightclick = panelHud.transform.Find("TopRight/rightClick").GetComponent(typeof(UISprite)) as UISprite;
		
		// INIT HUD CONTROL SPRITES
		Color tempGamepadXAlpha = hudGamepadX.color;
		tempGamepadXAlpha.a = 0;
		hudGamepadX.color = tempGamepadXAlpha;
		
		Color tempGamepadBAlpha = hudGamepadB.color;
		tempGamepadBAlpha.a = 0;
		hudGamepadB.color = tempGamepadBAlpha;
	
		Color tempLeftClickAlpha = hudLeftclick.color;
		tempLeftClickAlpha.a = 0;
		hudLeftclick.color = tempLeftClickAlpha;
	
		Color tempRightClickAlpha = hudRightclick.color;
		tempRightClickAlpha.a = 0;
		hudRightclick.color = tempRightClickAlpha;
		
		// INIT HUD ITEMS AMOUNTS
		hudTaserAmmoSprite.fillAmount = 0;
		
		// INIT HUD ITEM ALPHAS
		Color tempTaserAlpha = hudTaserSprite.color;
		tempTaserAlpha.a = 0;
		hudTaserSprite.color = tempTaserAlpha;
		
		Color tempGlitcherAlpha = hudGlitcherSprite.color;
		tempGlitcherAlpha.a = 0;
		hudGlitcherSprite.color = tempGlitcherAlpha;
		
		// STORE HUD TEXT
		hudAreaLabel = panelHud.transform.Find("Center/AreaLabel").GetComponent(typeof(UILabel)) as UILabel;
		hudDistrictLabel =panelHud.transform.Find("Center/DistrictLabel").GetComponent(typeof(UILabel)) as UILabel;
		
		// INIT HUD TEXT ALPHAS
		Color tempHudAreaLabel = hudAreaLabel.color;
		tempHudAreaLabel.a = 0;
		hudAreaLabel.color = tempHudAreaLabel;
		
		Color tempHudDistrictLabel = hudDistrictLabel.color;
		tempHudDistrictLabel.a = 0;
		hudDistrictLabel.color = tempHudDistrictLabel;
		
		// INIT SAVE HUD SPRITE
		hudSavingSprite.active = false;
		
		// LOCK CURSOR
		Screen.showCursor = false;
		
		// KILL VOLUME
		AudioListener.volume = 0;
		showingPauseMenu = false;
		
		// FREEZE THINGS
		lockControls = true;
		lockMenuButtons = true;
		lockCamControl = true;
		isFrozen = true;
		// Global pause for animated sprites, cleared again in LevelIntro.
		tk2dAnimatedSprite.g_paused = true;
		
		// Yielding on the started coroutine suspends Start until WaitForLevel breaks; the extra
		// null yield then delays the music by one more frame.
		yield return StartCoroutine(WaitForLevel());
		
		yield return null;
		
		// START MUSIC
		StartCoroutine(StartMusic());
		
	}
	
	//-------------------------------------------------
	
	public virtual IEnumerator WaitForLevel ()
	{
	
		// Runs once per frame, with the spin scaled by deltaTime so its speed does not depend on
		// frame rate; the spin and pulse run before the readiness check, so the sprite also
		// animates on the frame the level is found ready.
		while(true){
			
			// SPIN SPRITE AND FADE
			hudLoadingSprite.transform.RotateAroundLocal ( Vector3.forward, -Time.deltaTime * 5);
			
			// PingPong bounces between 0 and 1 at five times real time, so the alpha swings
			// between 0.5 and 1: at Time.time 0.1, PingPong gives 0.5 and the alpha is 0.75.
			float alphaFade = Mathf.Lerp (0.5f, 1f, Mathf.PingPong (Time.time * 5, 1)) ;
		
			Color tempColor = hudLoadingSprite.color;
			tempColor.a = alphaFade;
			hudLoadingSprite.color = tempColor;
			
				
			// WAIT FOR LEVEL TO LOAD
			if(levelManager.levelReady == false){
				yield return null;
				}
			
			else
			{	// STORE MUSIC SOURCES	
				// An object tagged Music carrying a musicManager must exist by now, or this line
				// throws and the loading sprite stays up.
				music = GameObject.FindGameObjectWithTag("Music").GetComponent(typeof(musicManager)) as musicManager;
	
				// INIT PANELS AND SPRITES
				hudLoadingSprite.gameObject.active = false;
				
				yield break;
				}
		}
	} 

	//-------------------------------------------------
	 
	public virtual void Saving (bool saving)
	{
		if(saving == false){
			// Saving only toggles visibility; FadeAndLoadScene shows it around its save step.
			hudSavingSprite.active = false;
			}
			
		else
		{
			hudSavingSprite.active = true;
		}
	}
	
	//-------------------------------------------------
	 
	public virtual IEnumerator StartMusic ()
	{
		// INIT VARIABLES
		float timer = 0;
	
		// The ambient track starts at its full level at once; the audible fade comes from the
		// master listener volume, which Start left at zero.
		music.musicAmbient.Play();
		music.musicAmbient.volume = maxAmbientVolume;

		while(true)
		{
			// Timer grows by half of deltaTime each frame, so the fade lasts about two seconds;
			// Lerp clamps its t, so the frame that pushes timer past 1 still sets exactly
			// maxGeneralVolume.
			if(timer <= 1){
				
				// FADE MUSIC AND VOLUME
				timer += Time.deltaTime * 0.5f;
				AudioListener.volume = Mathf.Lerp(0, maxGeneralVolume, timer);
					
				yield return null;
				}
				
			else
			{
				yield break;
				}
		}
	}
	
	//-------------------------------------------------

	public virtual IEnumerator LevelIntro ()
	{
		
		// START TIME
		tk2dAnimatedSprite.g_paused = false;
		
		// INIT VARIABLES
		float timer = 0f;

		// Gameplay stops reporting frozen here, but controls, camera and menu buttons stay locked
		// until StartLevel finishes.
		isFrozen = false;

		while(true)
		{
			// Rate 2 makes this intro last about half a second.
			if(timer <= 1){
				
				// INCREASE TIMER
				timer += Time.deltaTime * 2;
				
				// FADE MUSIC
				music.musicNormal.volume = Mathf.Lerp(0, maxMusicVolume, timer);
				
				// FADE IN LABELS
				float areaLabel = Mathf.SmoothStep(0, 1, timer);
				Color hudAreaLabelAlpha = hudAreaLabel.color;
				hudAreaLabelAlpha.a = areaLabel;
				hudAreaLabel.color = hudAreaLabelAlpha;
				
				float districtLabel = Mathf.SmoothStep(0, 1, timer);
				Color hudDistrictLabelAlpha = hudDistrictLabel.color;
				hudDistrictLabelAlpha.a = districtLabel;
				hudDistrictLabel.color = hudDistrictLabelAlpha;
				
				// MOVE LABELS
				float hudLabelsLeft = Mathf.SmoothStep(100, 0, timer);
				Vector3 hudAreaLabelPos = hudAreaLabel.transform.localPosition;
				hudAreaLabelPos.x =  hudLabelsLeft;
				hudAreaLabel.transform.localPosition = hudAreaLabelPos;
			
				float hudLabelsRight = Mathf.SmoothStep(0, 100, timer);
				Vector3 hudDistrictLabelpos = hudDistrictLabel.transform.localPosition;
				hudDistrictLabelpos.x =  hudLabelsRight;
				hudDistrictLabel.transform.localPosition = hudDistrictLabelpos;
				
				yield return null;
				}
				
			else
			{	// CALL ADDITIONAL REQUIRED MODULES
				// Both run side by side: the labels fade away after a one-second hold while the
				// background clears and the camera zooms in.
				StartCoroutine (HideLevelName());
				StartCoroutine (StartLevel());
				yield break;
				}
		}	
	}
	
	//-------------------------------------------------
	
	public virtual IEnumerator HideLevelName ()
	{
		// DISPLAY LEVEL NAME
		yield return new WaitForSeconds(1);
		
		// INIT VARIABLES
		float timer = 0f;
		
		while(true)
		{
			// Mirror of LevelIntro: alpha eases from 1 to 0 over about half a second.
			if(timer <= 1){
				
				// INCREASE TIMER
				timer += Time.deltaTime * 2;
				
				// FADE OUT LABELS
				float areaLabel = Mathf.SmoothStep(1, 0, timer);
				Color hudAreaLabelAlpha = hudAreaLabel.color;
				hudAreaLabelAlpha.a = areaLabel;
				hudAreaLabel.color = hudAreaLabelAlpha;
				
				float districtLabel = Mathf.SmoothStep(1, 0, timer);
				Color hudDistrictLabelAlpha = hudDistrictLabel.color;
				hudDistrictLabelAlpha.a = districtLabel;
				hudDistrictLabel.color = hudDistrictLabelAlpha;
				
				// MOVE LABELS
				hudAreaLabel.transform.localPosition = new Vector3(hudAreaLabel.transform.localPosition.x - timer * 5, hudAreaLabel.transform.localPosition.y, hudAreaLabel.transform.localPosition.z);
				hudDistrictLabel.transform.localPosition = new Vector3(hudDistrictLabel.transform.localPosition.x + timer * 5, hudDistrictLabel.transform.localPosition.y, hudDistrictLabel.transform.localPosition.z);
				
				yield return null;
				}
			
			else
			{
				yield break;
				}
		}
	}

	//-------------------------------------------------

	public virtual IEnumerator StartLevel()
	{
		
		// INIT VARIABLES
		float timer = 0;
		
		// This is the only place player is assigned, and GlitchOut later relies on it.
		player = GameObject.FindGameObjectWithTag("Player");
		
		while(true)
		{
			// Rate 0.5 gives about two seconds, during which the background goes from opaque to
			// clear and camSizes eases from maxCamSize to minCamSize.
			if(timer <= 1){
				
				// INCREASE TIMER
				timer += Time.deltaTime * 0.5f;
				
				// FADE BACKGROUND
				panelBG.alpha = Mathf.Lerp(1, 0, timer);
				
				// FADE TO MIN CAMERA
				cameraSystem.camSizes = Mathf.SmoothStep(cameraSystem.maxCamSize, cameraSystem.minCamSize, timer);
				
				yield return null;
				}
				
			else
			{
				// UNLOCK CONTROL
				lockCamControl = false;
				lockMenuButtons = false;
				lockControls = false;
				// Inventory loads only after every lock is clear; with its default options,
				// SendMessage expects the player to have a receiver.
				player.SendMessage("LoadInventory");
				
				yield break;
				}
		}
	}
	
	//-------------------------------------------------
	
	public virtual void Update()
	{
		if(playerscript.isDead){ return; }
		// A dead player, active menu locks or glitch mode all swallow the pause key.
		if(lockMenuButtons == true || levelManager.glitchMode == true){ return; }
		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Start")){
			
			// ShowPauseMenu and HidePauseMenu both hold lockMenuButtons while fading, so a key
			// press mid-fade never starts the opposite coroutine.
			if(showingPauseMenu){
				StartCoroutine(HidePauseMenu());
				}
			
			else
			{
				StartCoroutine(ShowPauseMenu());
				}
		}
	}
	
	//-------------------------------------------------
	
	public virtual IEnumerator UnlockUI ()
	{
		// A Controls pref of 0, which is also the default when the key is missing, means mouse
		// mode, and any other value means controller. Locking and then unlocking the cursor leaves
		// it free, and selection and hover are cleared only a frame later.
		if(PlayerPrefs.GetInt("Controls", 0) == 0){
			Screen.lockCursor = true;
			Screen.lockCursor = false;
			
			Screen.showCursor = true;
			
			yield return null;
			
			UICamera.selectedObject = null;
			UICamera.hoveredObject = null;
			uiSettings.useController = false;
			uiSettings.useMouse = true;
				
			}
			
		else
		{	
			uiSettings.useController = true;
			
			Screen.showCursor = false;
			uiSettings.useMouse = false;
			
			yield return null;
			
			// The exact comparison works because ShowDeadMenu's SmoothStep clamps to exactly 1
			// once its timer passes 1; otherwise the pause menu's Resume button gets controller
			// focus.
			if(panelDead.alpha == 1f){
				UICamera.selectedObject = transform.Find("Panel-Dead/Anchor-Center/01-Restart").gameObject;
				}
				
			else
			{
				UICamera.selectedObject = transform.Find("Panel-Pause/Anchor-Bottom/01-Resume").gameObject;
				}
		}	
			
			// Reached from both branches after the one-frame wait, so menu buttons answer only
			// once the input mode has been set.
			lockMenuButtons = false;
	}
	
	//-------------------------------------------------

	public virtual void LockUI ()
	{
		// Clearing hover and selection and turning off both input modes leaves the UI unresponsive
		// until UnlockUI runs again.
		UICamera.hoveredObject = null;
		UICamera.selectedObject = null;
		
		uiSettings.useMouse = false;
		uiSettings.useController = false;
		
		lockMenuButtons = true;
	}
	
	//-------------------------------------------------

	public virtual void ShowMouse ()
	{
		// In controller mode, both ShowMouse and HideMouse do nothing.
		if(PlayerPrefs.GetInt("Controls", 0) == 0){
			Screen.lockCursor = true;
			Screen.lockCursor = false;
			}
	}
	
	//-------------------------------------------------

	public virtual void HideMouse ()
	{
		if(PlayerPrefs.GetInt("Controls", 0) == 0){
			Screen.lockCursor = true;
			Screen.showCursor = false;
			}
	}
	
	//-------------------------------------------------
	
	public virtual IEnumerator ShowPauseMenu ()
	{
		// INIT VARIABLES
		float timer = 0f;
		// The flags are set before the first fade frame, so gameplay, camera and sprite animation
		// stop at once.
		showingPauseMenu = true;
		
		lockControls = true;
		lockCamControl = true;
		lockMenuButtons = true;
		isFrozen = true;
		
		tk2dAnimatedSprite.g_paused = true;
		
		while(true)
		{
			// Rate 5 brings timer to 1 in 0.2 seconds, where SmoothStep and Lerp clamp, so frames
			// until 1.5 hold the final values for another 0.1 seconds: background half dark, pause
			// panel opaque and ambient silent.
			if(timer <= 1.5f){
				
				// INCREASE TIMER
				timer += Time.deltaTime * 5;
				
				// SHOW PANELS AND LOWER VOLUME
				panelBG.alpha = Mathf.SmoothStep(0, 0.5f, timer);
				panelPause.alpha = Mathf.SmoothStep(0, 1, timer);
				music.musicAmbient.volume = Mathf.Lerp(maxAmbientVolume, 0, timer);
				
				yield return null;
				}
				
			else
			{
				// UNLOCK INPUTS
				StartCoroutine(UnlockUI());
				// UnlockUI runs as its own coroutine and clears lockMenuButtons a frame later, so
				// the pause key works again only after that.
				ShowMouse();
				
				yield break;
				}
		}	
	}

	//-------------------------------------------------

	public virtual IEnumerator HidePauseMenu ()
	{
		// LOCK INPUTS
		LockUI();
		
		// INIT VARIABLES
		float timer = 0f;
		
		// Gameplay resumes at once while the panels fade out; menu buttons and showingPauseMenu
		// stay set until the fade ends.
		lockMenuButtons = true;
		isFrozen = false;
		lockControls = false;
		lockCamControl = false;
		
		tk2dAnimatedSprite.g_paused = false;
		
		while(true)
		{
			if(timer <= 1.5f){
				
				// INCREASE TIMER
				timer += Time.deltaTime * 5;
				
				// HIDE PANELS AND RAISE VOLUME
				panelBG.alpha = Mathf.SmoothStep(0.5f, 0, timer);
				panelPause.alpha = Mathf.SmoothStep(1, 0, timer);
				music.musicAmbient.volume = Mathf.Lerp(0, maxAmbientVolume, timer);
				
				yield return null;
				}
				
			else
			{
				// UNLOCK INPUTS
				lockMenuButtons = false;
				showingPauseMenu = false;
				
				HideMouse();
				
				yield break;
				}
		}
	}
	
	//-------------------------------------------------
	
	public virtual IEnumerator ShowDeadMenu ()
	{
		// INIT VARIABLES
		showingPauseMenu = true;
		
		// Unlike the pause menu, this leaves camera control, isFrozen and sprite animation as they
		// were, while showingPauseMenu makes glitch transitions refuse to start.
		float timer = 0f;
		
		lockControls = true;
		lockMenuButtons = true;
		
		while(true)
		{
			if(timer <= 1.5f){
				
				// INCREASE TIMER
				timer += Time.deltaTime * 5;
				
				// SHOW PANELS AND LOWER VOLUME
				panelBG.alpha = Mathf.SmoothStep(0, 0.5f, timer);
				panelDead.alpha = Mathf.SmoothStep(0, 1, timer);
				music.musicAmbient.volume = Mathf.Lerp(maxAmbientVolume, 0, timer);
				
				yield return null;
				}
				
			else
			{
				// UNLOCK INPUTS
				StartCoroutine(UnlockUI());
				yield break;
				}
		}	
	}
	
	//-------------------------------------------------

	public virtual IEnumerator FadeAndQuit ()
	{
		// LOCK INPUTS
		LockUI();
		
		// FREEZE GAME
		isFrozen = true;
		lockMenuButtons = true;
		
		// FADE TO BLACK
		yield return StartCoroutine(FadeToBlack(0.25f));
		
		// KEEP ALIVE THROUGH SCENES
		DontDestroyOnLoad(this.gameObject);
		
		// LOAD MAIN MENU
		AsyncOperation quitAsync = Application.LoadLevelAsync(0);
		
		// Coroutines stop when their object is destroyed, so DontDestroyOnLoad above keeps this
		// one alive across the load of build index 0.
		yield return quitAsync;
		
		// Finds the Level-tagged object of the newly loaded scene, which must carry a
		// mainMenuManager, before this object destroys itself.
		mainMenuManager mainMenu = GameObject.FindGameObjectWithTag("Level").GetComponent(typeof(mainMenuManager)) as mainMenuManager;
		mainMenu.showIntro = false;
		
		// CLEANUP
		Destroy(this.gameObject);
	}
	
	//-------------------------------------------------
	
	public virtual IEnumerator FadeAndRestart()
	{
		// LOCK INPUTS
		LockUI();
		
		// FREEZE GAME
		isFrozen = true;
		lockMenuButtons = true;
		
		// FADE TO BLACK
		yield return StartCoroutine(FadeToBlack(0.25f));
		
		// RESET DATA
		PlayerPrefs.DeleteKey("haveTaser");
		// Both taser keys are removed before reloading, so neither saved value reaches the
		// restarted level.
		PlayerPrefs.DeleteKey("TaserAmmo");
		
		// KEEP ALIVE THROUGH SCENES
		DontDestroyOnLoad(this.gameObject);
		
		// RESTART LEVEL
		AsyncOperation restartAsync = Application.LoadLevelAsync(Application.loadedLevel);
		// Same persistence as FadeAndQuit; Application.loadedLevel reloads the current build
		// index.
		yield return restartAsync;
		
		levelManager newLevelManager = GameObject.FindGameObjectWithTag("Level").GetComponent(typeof(levelManager)) as levelManager;
		// The new scene's Level-tagged levelManager gets cinematicOnStart cleared before this
		// object is destroyed.
		newLevelManager.cinematicOnStart = false;
		
		// CLEANUP
		Destroy(this.gameObject);
	}
	
	//-------------------------------------------------

	public virtual IEnumerator FadeToBlackAndShowOutro ()
	{
		// LOCK INPUTS
		LockUI();
		
		// FREEZE GAME
		isFrozen = true;
		lockControls = true;
		lockMenuButtons = true;
		
		// FADE TO BLACK
		yield return StartCoroutine(FadeToBlack(0.25f));
		
		// SHOW OUTRO
		panelOutro.alpha = 1;
		
		// UNLOCK INPUTS: only the outro buttons answer, so the pause menu stays shut.
		ShowMouse();
		yield return StartCoroutine(UnlockUI());
		lockMenuButtons = true;
		// In controller mode, UnlockUI put focus on the pause menu's Resume button, since the dead
		// panel is not at 1 after the fade, so focus moves to the outro's next-level button.
		if(PlayerPrefs.GetInt("Controls", 0) != 0)
			UICamera.selectedObject = transform.Find("Panel-Outro/Anchor-Center/03-NextLevel").gameObject;
	}
	
	//-------------------------------------------------

	public virtual IEnumerator HideOutroAnd (string choice)
	{
		// HIDE OUTRO
		panelOutro.alpha = 0;
		
		// Any string other than Restart or Quit, including null, loads the next scene by build
		// index.
		if(choice == "Restart")
		{
			yield return StartCoroutine(FadeAndRestart());
		}
		else if(choice == "Quit")
		{
			yield return StartCoroutine(FadeAndQuit());
		}
		else
		{
			// LOAD NEXT LEVEL
			LockUI();
			// Loads synchronously, with no fade or save; build index plus one must exist in the
			// build settings.
			Application.LoadLevel(Application.loadedLevel + 1);
		}
	}
	
	//-------------------------------------------------

	public virtual IEnumerator FadeAndLoadScene (string sceneName)
	{
		// LOCK INPUTS
		LockUI();
		
		// SHOW SAVING HUD
		Saving(true);
		
		// FREEZE GAME
		isFrozen = true;
		// The save steps come before the fade and load, so every matrix has stored its data and
		// PlayerPrefs has been written out before the scene changes.
		lockMenuButtons = true;
		
		// SAVE MATRIX DATA
		yield return StartCoroutine(SaveMatrices());
		
		// CONFIRM CHANGES
		PlayerPrefs.Save();
		
		// ARTIFICALLY WAIT TO SHOW FUN SAVING HUD
		yield return new WaitForSeconds (0.5f);
		
		// HIDE SAVING HUD
		Saving(false);
		
		// FADE TO BLACK
		yield return StartCoroutine(FadeToBlack(0.25f));
		
		// LOAD NEW LEVEL
		AsyncOperation async = Application.LoadLevelAsync(sceneName);
		
		yield return async;
	}

	//-------------------------------------------------

	public virtual IEnumerator FadeToBlack(float time)
	{
		// INIT VARIABLES
		float timer = 0f;
		
		// Only panels fully opaque at the start are faded; one caught mid-fade, such as the pause
		// panel at 0.7, keeps that alpha while the background goes black.
		bool fadePause = false;
		bool fadeDead = false;
		bool fadeHud = false;
		
		// The background rises to 1 from its current alpha, for example 0.5 behind the pause menu.
		float currentAlpha = panelBG.alpha;
		
		if(panelPause.alpha == 1){
			fadePause = true;
			}
			
			if(panelDead.alpha == 1){
			fadeDead = true;
			}
		
		if(panelHud.alpha == 1){
			fadeHud = true;
			}
			
		while(true)
		{
			// The rate is 1/time, so time is the fade length in seconds: 0.25 gives a step of four
			// per second. The master volume goes from maxGeneralVolume to 0 whatever its level was
			// at the start.
			if(timer <= 1){
				
				// INCREASE TIMER
				timer += Time.deltaTime * (1/time);
				
				// FADE BACKGROUND PANELS TO BLACK
				panelBG.alpha = Mathf.Lerp(currentAlpha, 1, timer);
				
				if(fadePause){
					panelPause.alpha = Mathf.Lerp(1, 0, timer);
					}
				
				if(fadeDead){
					panelDead.alpha = Mathf.Lerp(1, 0, timer);
					}
					
				if(fadeHud){
					panelHud.alpha = Mathf.Lerp(1, 0, timer);
					}
				
				// MUTE VOLUME
				AudioListener.volume = Mathf.Lerp(maxGeneralVolume, 0, timer);
					
				yield return null;
				}
				
			else
			{
				yield break;
				}
		}	
	}

	//-------------------------------------------------

	public virtual IEnumerator FastDeathFade ()
	{
		// INIT VARIABLES
		bool fadeHud = false;
		
		lockMenuButtons = true;
		// Timer runs from -1 to 1 at rate 4, about half a second, so Abs(timer) goes 1, 0, 1. The
		// background goes from its starting alpha to black at the midpoint and back, an opaque HUD
		// dips to 0 and returns, and menu buttons stay locked until the end.
		float timer = -1f;
		float currentAlpha = panelBG.alpha;
		
		if(panelHud.alpha == 1){
			fadeHud = true;
			}
			
		while(true)
		{
			if(timer <= 1){
				
				// INCREASE TIMER
				timer += Time.deltaTime * 4;
				
				// FADE IN BLACK PANELS THEN OUT
				panelBG.alpha = Mathf.Lerp(1, currentAlpha, Mathf.Abs(timer));
				
				if(fadeHud){
					panelHud.alpha = Mathf.Lerp(0, 1, Mathf.Abs(timer));
					}
					
				yield return null;
				}
				
			else
			{	
				lockMenuButtons = false;
				yield break;
				}
		}	
	}

	//-------------------------------------------------

	public virtual IEnumerator FadeEventCinematic(float toAlpha, float time)
	{
		// INIT VARIABLES
		float timer = 0f;
		// The HUD takes the reverse path, starting at toAlpha rather than its current alpha: with
		// toAlpha 1 from a clear background, the background blacks out while the HUD goes from 1
		// to 0, and with toAlpha 0 from black both reverse.
		float fromAlpha = panelBG.alpha;
			
		while(true)
		{
			if(timer <= 1){
				
				// INCREASE TIMER
				timer += Time.deltaTime * (1/time);
				
				// FADE BACKGROUND PANEL
				panelBG.alpha = Mathf.Lerp(fromAlpha, toAlpha, timer);
				
				// FADE IN HUD
				panelHud.alpha = Mathf.Lerp(toAlpha, fromAlpha, timer);
				
				yield return null;
				}
				
			else
			{
				yield break;
				}
		}	
	}
	 
	 //-------------------------------------------------
	
	public virtual IEnumerator LaunchEventCinematic(string cinematicName)
	{
		// LOCK INPUTS
		LockUI();
		
		// FREEZE GAME
		isFrozen = true;
		lockMenuButtons = true;
		lockControls = true;
		
		// FADE ALPHA
		yield return StartCoroutine(FadeEventCinematic(1f, 0.25f));
		
		// LOAD CINEMATIC
		GameObject cinematicManager = Instantiate(Resources.Load("Prefabs/Utilities/CinematicManager"), Vector3.zero, Quaternion.identity) as GameObject;
		
		// The prefab must exist under Resources at Prefabs/Utilities/CinematicManager. Input stays
		// locked after this; ResumeAfterCinematic releases it.
		cinematicManager.SendMessage("LoadCinematic", cinematicName);
	}

	//-------------------------------------------------

	public virtual IEnumerator ResumeAfterCinematic()
	{
		// LOAD INPUTS
		isFrozen = false;
		// Gameplay unlocks before the background clears, and menu buttons wait until the fade
		// ends.
		lockControls = false;
		
		// UNFADE ALPHA
		yield return StartCoroutine(FadeEventCinematic(0f, 0.25f));
		
		lockMenuButtons = false;
	}
	
	//-------------------------------------------------

	public virtual IEnumerator GlitchIn ()
	{
		// An open pause or dead menu blocks the transition entirely.
		if(showingPauseMenu == true){ yield break; }
		
		// INIT VARIABLES
		float timer = -1f;
		// Captured before anything changes, so stage one zooms from wherever the camera was.
		float currentCamSize = cameraSystem.camSizes;
		
		// LOCK INPUTS
		lockControls = true;
		lockMenuButtons = true;
		lockCamControl = true;
		
		// FREEZE ANIMATIONS
		tk2dAnimatedSprite.g_paused = true;
		
		// FOLLOW CURSOR
		cameraSystem.target = virtualCursorManager.currentMatrixCenter.transform;
		
		// INIT PANELS
		panelBG.alpha = 0;
		
		while(true)
		{
			// Timer runs from -1 to 1 at rate 6, about a third of a second, split into two stages
			// at 0.
			if(timer <= 1){
				
				// INCREASE TIMER
				timer += Time.deltaTime * 6;
				
				// FADE IN BLACK BACKGROUND
				panelBG.alpha = Mathf.SmoothStep(1.0f, 0f, Mathf.Abs(timer));
				
				// FADE IN MUSIC AND CHANGE AMBIENCE
				music.musicGlitch.volume = Mathf.SmoothStep(0.0f, maxMusicVolume, timer);
				// The background alpha uses Abs(timer), so it flashes black at timer 0 and is
				// clear at both ends. Music and pitch take the raw timer, which SmoothStep and
				// Lerp clamp to 0 while it is negative, so the tracks cross-fade only in stage
				// two.
				music.musicNormal.volume = Mathf.SmoothStep(maxMusicVolume, 0.0f, timer);
				music.musicAmbient.pitch = Mathf.Lerp(1f, 0.1f, timer);
				
				// GLITCH STAGE ONE
				if(timer < 0){
					// Stage one eases from the captured size down to minCamSize; at timer -0.5 it
					// is halfway.
					cameraSystem.camSizes = Mathf.SmoothStep(cameraSystem.minCamSize, currentCamSize, Mathf.Abs(timer));
					}
					
				// GLITCH CAMERA ZOOM
				else
				{	// START FULL GLITCH
					// Set on every frame of stage two; while it is true, Update ignores the pause
					// key.
					levelManager.glitchMode = true;
					cameraSystem.camSizes = Mathf.SmoothStep(cameraSystem.minCamSize, cameraSystem.maxCamSize, timer);
					Camera.main.gameObject.SendMessage("ShowGlitch");
					}
				
				yield return null;
				}
			
			else
			{	
				cameraSystem.camSizes = cameraSystem.maxCamSize;
				
				lockControls = false;
				lockMenuButtons = false;
				lockCamControl = false;
				ShowMouse();
				yield break;
				}
		}	
	}
	
	//-------------------------------------------------

	public virtual IEnumerator GlitchOut ()
	{
		if(showingPauseMenu == true){ yield break; }
		
		// INIT VARIABLES
		float timer = -1f;
		float currentCamSize = cameraSystem.camSizes;
		
		// UNFREEZE ANIMATIONS
		tk2dAnimatedSprite.g_paused = false;
		
		// LOCK INPUTS
		lockControls = true;
		lockMenuButtons = true;
		lockCamControl = true;
		
		// Player is assigned only in StartLevel, so the camera retarget below needs the level to
		// have started.
		currentCamSize = cameraSystem.camSizes;
		
		// FOLLOW PLAYER
		cameraSystem.target = player.transform;
		
		// INIT PANELS
		panelBG.alpha = 0;
		
		while(true)
		{
			if(timer <= 1){
				
				// INCREASE TIMER
				timer += Time.deltaTime * 6;
				
				// FADE OUT BLACK BACKGROUND
				panelBG.alpha = Mathf.SmoothStep(1.0f, 0f, Mathf.Abs(timer));
				
				// FADE IN MUSIC
				music.musicGlitch.volume = Mathf.SmoothStep(maxMusicVolume, 0.0f, timer);
				music.musicNormal.volume = Mathf.SmoothStep(0.0f, maxMusicVolume, timer);
				music.musicAmbient.pitch = Mathf.Lerp(0.1f, 1f, timer);
				
				// GLITCH STAGE ONE
				if(timer < 0){
					// Stage one eases from the captured size up to maxCamSize, then stage two
					// eases down to minCamSize, the reverse of GlitchIn.
					cameraSystem.camSizes = Mathf.SmoothStep(cameraSystem.maxCamSize, currentCamSize, Mathf.Abs(timer));
					}
					
				// GLITCH CAMERA ZOOM
				else
				{	// STOP FULL GLITCH
					levelManager.glitchMode = false;
					Camera.main.gameObject.SendMessage("HideGlitch");
					cameraSystem.camSizes = Mathf.SmoothStep(cameraSystem.maxCamSize, cameraSystem.minCamSize, timer);
					}
					
				yield return null;
				}
				
			else
			{
				cameraSystem.camSizes = cameraSystem.minCamSize;
				
				lockControls = false;
				lockMenuButtons = false;
				lockCamControl = false;
				HideMouse();
				yield break;
				}
		}	
	}
	
	//-------------------------------------------------

	public virtual IEnumerator ShowHudItem (string item)
	{
		// INIT VARIABLES
		float timer = 0;
		
		// INIT SPRITES
		UISprite sprite = null;
		UISprite control = null;
		
		// Item must be Taser or Glitcher; any other value leaves both sprites null. The control
		// hint follows the Controls pref: mouse buttons for 0, gamepad buttons otherwise.
		if (item == "Taser"){
			if(PlayerPrefs.GetInt("Controls", 0) == 0){
				control = hudLeftclick;
				}
				
			else
			{
				control = hudGamepadX;
				}
				
			sprite = hudTaserSprite;
			}
		
		if (item == "Glitcher"){
			if(PlayerPrefs.GetInt("Controls", 0) == 0){
				control = hudRightclick;
				}
				
			else
			{	
				control = hudGamepadB;
				}
				
			sprite = hudGlitcherSprite;
			}
		
		while(true)
		{
			// At rate 4, the icon and its hint both go from transparent to opaque in about a
			// quarter second.
			if(timer <= 1){
				
				// INCREASE TIMER
				timer += Time.deltaTime * 4;
				
			
				// FADE ITEM OUT INTO AMMO COUNT
				float itemLerp = Mathf.Lerp(0,1, timer);
		
				Color tempColor = sprite.color;
				tempColor.a = itemLerp;
				sprite.color = tempColor;
				
				// CONTROLS FADE AND COUNT
				float controlLerp = Mathf.Lerp(0,1, timer);
		
				Color controlColor = control.color;
				controlColor.a = controlLerp;
				control.color = controlColor;
		
				yield return null;
				}
			
			else
			{
				yield break;
				}
		}		
	}
	
	//-------------------------------------------------
	 
	public virtual IEnumerator AdjustTaserAmmo (int ammo)
	{
		// INIT VARIABLES
		float timer = 0;
			
		float from = hudTaserAmmoSprite.fillAmount;
		// Ammo becomes a float before dividing, so 2 gives a fill of 0.667 rather than an integer
		// 0, and 3 fills the bar.
		float to = ammo;
		to /= 3;
		
		while(true)
		{
			// Eases from the current fill over about a quarter second.
			if(timer <= 1){
				
				// INCREASE TIMER
				timer += Time.deltaTime * 4;

				hudTaserAmmoSprite.fillAmount = Mathf.Lerp(from, to, timer);
				
				yield return null;
				}
			
			else
			{ 
				yield break;
				}
		}	
	}

	//-------------------------------------------------

	public virtual IEnumerator SaveMatrices ()
	{
		// One matrix saves per frame, so FadeAndLoadScene waits a frame for each tagged object;
		// with none, the coroutine ends at once.
		GameObject[] matrices = GameObject.FindGameObjectsWithTag("matrix");
		
		foreach (GameObject matrix in matrices){
			// With its default options, SendMessage expects each tagged matrix to have a Save
			// receiver.
			matrix.SendMessage("Save");
			yield return null;
			}
	}
	 
	//-------------------------------------------------

	public virtual void Main ()
	{
	}
}
