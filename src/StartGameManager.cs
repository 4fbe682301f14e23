/*
 * Unlocks main menu level buttons up to the saved progress; mainMenuIsPlayable stays false until
 * that pass completes.
 */
using System;
using UnityEngine;

[Serializable]
public class StartGameManager : MonoBehaviour
{
	public static bool mainMenuIsPlayable;

	public int levelProgression = 1;
	public int chapterProgression = 1;
	public GameObject[] levelButtons;
	public GameObject[] chapterPanels;

	public void Start()
	{
		Application.targetFrameRate = 60;
	}
	//called before start
	public void Awake()
	{
		mainMenuIsPlayable = false;
		UpdateLevels();
	}


	/// <summary>
	/// Update the levelbuttons and activate them according to the player prefs 
	/// </summary>
	public void UpdateLevels()
	{
		levelProgression = PlayerPrefs.GetInt ("levelProgression");

		// PlayerPrefs.GetInt returns 0 for an unset key, so a fresh save starts at level 1.
		if (levelProgression == 0) 
		levelProgression = 1;

		levelButtons = GameObject.FindGameObjectsWithTag("levelButton");

		foreach (GameObject aButton in levelButtons)
		{
			loadLevelButton levelButtonScript = aButton.GetComponent(typeof(loadLevelButton)) as loadLevelButton;

			// With progress 3, a level 4 button loses its collider and script while levels 1 to 3
			// stay clickable; nothing here enables a button again.
			if (levelButtonScript.levelIndexToLoad > levelProgression)
			{
				aButton.GetComponent<Collider>().enabled = false;
				aButton.GetComponent<loadLevelButton>().enabled = false;
			}
		}
		mainMenuIsPlayable = true;
	}
	
}
