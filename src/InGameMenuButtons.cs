/*
 * Turns a UI button click into messages sent by name to the UI root, with inspector flags choosing
 * the actions; each flag is checked on its own, so a button with several set sends each message in
 * order.
 */
using System;
using UnityEngine;

[Serializable]

public class InGameMenuButtons : MonoBehaviour
{
	public bool PauseMenuButton;
	public bool restartButton;
	public bool quitButton;
	public bool cancelButton;

	public bool outroRestartButton;
	public bool outroQuitButton;
	public bool outroNextLevelButton;

	public void OnClick()
	{
		if (!UserInterfaceManager.lockMenuButtons)
		{
			if (PauseMenuButton)
			{
				// In glitch mode GlitchOut is sent before the pause menu is toggled.
				if (levelManager.glitchMode)
				UserInterfaceManager.UIroot.SendMessage("GlitchOut");

				if (!UserInterfaceManager.showingPauseMenu) 		
					UserInterfaceManager.UIroot.SendMessage("ShowPauseMenu"); 	
				else 
					UserInterfaceManager.UIroot.SendMessage("HidePauseMenu");
			}

			if (restartButton) 	
				UserInterfaceManager.UIroot.SendMessage("FadeAndRestart");

			if (quitButton) 	
				UserInterfaceManager.UIroot.SendMessage("FadeAndQuit");
			
			if (cancelButton) 	
				UserInterfaceManager.UIroot.SendMessage("HidePauseMenu");
		}

		// Outro flags are checked outside the lockMenuButtons test, so they still act while menu
		// buttons are locked.
		if (outroRestartButton)		
			UserInterfaceManager.UIroot.SendMessage("HideOutroAnd", "Restart");

		if (outroQuitButton)		
			UserInterfaceManager.UIroot.SendMessage("HideOutroAnd", "Quit");
		
		if (outroNextLevelButton)		
			UserInterfaceManager.UIroot.SendMessage("HideOutroAnd", "NextLevel");
	}

}
