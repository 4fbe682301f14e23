/*
 * Resets saved progress to level 1, then has the Player-tagged object refresh its level buttons.
 */
using System;
using UnityEngine;

[Serializable]
public class ResetPlayerPrefs : MonoBehaviour
{

	public void OnClick()
	{
		PlayerPrefs.SetInt("levelProgression",1);
		GameObject mainMenuManager = GameObject.FindGameObjectWithTag ("Player");
		mainMenuManager.SendMessage ("UpdateLevels");
	}
}
