/*
 * Handles on-screen control button presses; only the glitch button acts here, toggling glitch mode
 * by sending GlitchIn or GlitchOut to the UI root.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class playerControlButtons : MonoBehaviour
{
	public bool leftButton;
	public bool rightButton;
	public bool jumpButton;
	public bool duckButton;
	public bool glitchButton;

	private bool wasReleased = true;

	private GameObject player;
	private playerscript playerScript;

	public IEnumerator Start()
	{
		// The Player-tagged object and its playerscript are looked up half a second after Start
		// begins.
		yield return new WaitForSeconds(0.5f);
		player = GameObject.FindGameObjectWithTag ("Player");
		playerScript = player.GetComponent(typeof(playerscript)) as playerscript;
	}

	public void OnPress(bool isDown)
	{
		if (UserInterfaceManager.lockControls) 
			return;

		if (glitchButton)
		{
			// A press counts only while controls are unlocked, a virtual cursor matrix exists and
			// no glitch transition is running.
			if(isDown && wasReleased && virtualCursorManager.currentMatrix != null && !levelManager.isGlitching)
			{
				if (!levelManager.glitchMode) 
					UserInterfaceManager.UIroot.SendMessage("GlitchIn"); 
				else	
					UserInterfaceManager.UIroot.SendMessage("GlitchOut");

			}
		}
	}
}
