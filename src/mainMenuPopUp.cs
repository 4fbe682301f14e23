/*
 * Acts as a confirmation pop-up, shown and hidden through its UIPanel alpha. ShowPopUp stores a
 * method name, and Confirm and the four Select buttons send that name by message to the object
 * tagged Level. The Select buttons add a fixed argument such as "Keyboard" or "English".
 */
using UnityEngine;

[System.Serializable]
public class mainMenuPopUp : MonoBehaviour {
	
	private GameObject target;
	private string confirmFunction;
	
	/// <summary>
	/// The pop-up starts hidden, and the target is found here, so Start must run before any button
	/// sends a message.
	/// </summary>
	public virtual void Start () {
		target = GameObject.FindGameObjectWithTag("Level");
		Close();
	}
	
	public virtual void ShowPopUp (string functionName)
	{
		UIPanel panel = (UIPanel) gameObject.GetComponent(typeof(UIPanel));
		panel.alpha = 1;
		// This name is what Confirm and the Select methods send; each call to ShowPopUp replaces
		// it.
		confirmFunction = functionName;
		return;
	}

	public virtual void Confirm ()
	{
		target.SendMessage(confirmFunction);
		return;
	}

	public virtual void Close ()
	{
		UIPanel panel = (UIPanel) gameObject.GetComponent(typeof(UIPanel));
		panel.alpha = 0;
		return;
	}
	
	public virtual void SelectGamePad ()
	{
		target.SendMessage(confirmFunction, "GamePad");
		return;
	}
	
	public virtual void SelectKeyboard ()
	{
		target.SendMessage(confirmFunction, "Keyboard");
		return;
	}
	
	public virtual void SelectFrench ()
	{
		target.SendMessage(confirmFunction, "French");
		return;
	}
	
	public virtual void SelectEnglish ()
	{
		target.SendMessage(confirmFunction, "English");
		return;
	}
	
}
