/*
 * Runs the main menu intro and the level launch. Awake hides the screen behind an opaque black
 * panel and moves the title and bottom anchors off screen. Start locks the level buttons beyond
 * the saved progress, removes the black panel, then slides the title in and after it the bottom
 * bar. LaunchLevel fades back to black and loads the scene at the static levelIndexToLoad in the
 * background. All three animations share timer and reset it to 0 when they finish, so they must
 * run one after another.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class oldmainMenuManager : MonoBehaviour{
	
	
	#region Public vars
	
	public UIPanel blackScreenPanel;
	public UIAnchor titleAnchor;
	public UIAnchor bottomAnchor;
	public UIAnchor storyAnchor;
	[System.NonSerialized]
	public static int levelIndexToLoad;
	public int levelProgression = 1;
	public int chapterProgression = 1;
	public GameObject[] levelButtons;
	public GameObject[] chapterPanels;
	#endregion
	
	
	#region Private vars
	float timer;
	float velocity;
	#endregion
	
	
	
	public void  Awake (){
		blackScreenPanel.alpha = 1;
	 	titleAnchor.relativeOffset.y = -1.1f;
		bottomAnchor.relativeOffset.y = -0.3f;
		storyAnchor.relativeOffset.x = 0;
	}
	public IEnumerator  Start (){
		Application.targetFrameRate = 60;
		
		UpdateLevels();
		
		yield return new WaitForSeconds(0.2f);
		//hide black screen
		blackScreenPanel.alpha = 0;

		
		yield return StartCoroutine (ShowTitle());
		yield return StartCoroutine (ShowBottom());
		
	}
	public void  UpdateLevels (){
		levelProgression = PlayerPrefs.GetInt("levelProgression");
		// Unsaved progress reads as 0 and is treated as 1, so the first level stays playable.
		if(levelProgression == 0) levelProgression = 1;
		levelButtons = GameObject.FindGameObjectsWithTag("levelButton");
		foreach (GameObject levelButton in levelButtons) {
			// A button is locked by turning off both its collider and its loadLevelButton script.
			if(levelButton.GetComponent<loadLevelButton>().levelIndexToLoad > levelProgression){
				levelButton.collider.enabled =false;
				(levelButton.GetComponent<loadLevelButton>()).enabled = false;
			}
		}
	}
	public IEnumerator  ShowTitle (){
		// The loop runs to 1.1 rather than 1 so SmoothStep reaches its end value before exiting;
		// at 0.5 per second that takes about 2.2 seconds.
		while( timer < 1.1) {
		    timer += Time.deltaTime * 0.5f;
		    float target = Mathf.SmoothStep(-1.1f, 0 , timer);
		    // SmoothDamp trails the eased target, so the line after the loop snaps the offset to
		    // exactly 0.
		    titleAnchor.relativeOffset.y = Mathf.SmoothDamp (titleAnchor.relativeOffset.y, target, ref velocity, 0.1f);
		    yield return null;
		}
		
		titleAnchor.relativeOffset.y = 0;
		timer = 0;
	}
	public IEnumerator  ShowBottom (){
		while( timer < 1.1) {
		    // At 2 per second this slide lasts about 0.55 seconds.
		    timer += Time.deltaTime * 2;
		    bottomAnchor.relativeOffset.y = Mathf.SmoothStep(-0.3f, 0 , timer);
		    yield return null;
		}
		
		bottomAnchor.relativeOffset.y = 0;
		timer = 0;
	}
	public IEnumerator  LaunchLevel (){
		while( timer < 1.1) {
		    // At 5 per second the fade lasts about 0.22 seconds before the load starts.
		    timer += Time.deltaTime * 5;
		    blackScreenPanel.alpha = Mathf.SmoothStep(0, 1 , timer);
		    yield return null;
		}
		timer = 0;
		
		AsyncOperation async = Application.LoadLevelAsync (levelIndexToLoad);
		yield return async;
	}
}
