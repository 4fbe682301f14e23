/*
 * When clicked, sends ShowCurrentPopUp with the linked pop-up to the object tagged Level. That
 * object is looked up once in Start.
 */
using UnityEngine;

[System.Serializable]
public class UIButtonAskPopUp : MonoBehaviour {
	
	private GameObject target;
	public mainMenuPopUp popUp;
	
	public virtual void Start()
	{
		target = GameObject.FindGameObjectWithTag("Level");
	}
	
	public virtual void OnClick()
	{
		target.SendMessage("ShowCurrentPopUp", popUp);
	}
}
