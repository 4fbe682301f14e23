/*
 * Forwards a click by sending LaunchLevel to the object tagged Player.
 */
using System;
using UnityEngine;
using System.ComponentModel;

[Serializable]
public class launchLevel : MonoBehaviour
{
	private UnityEngine.AsyncOperation async;

	public void OnClick()
	{
		GameObject mainMenuManager = GameObject.FindGameObjectWithTag ("Player");
		
		mainMenuManager.SendMessage ("LaunchLevel");
	}
}
