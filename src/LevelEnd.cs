/*
 * When something enters this object's trigger, it saves the next scene index as level progression
 * if that index is higher than the stored one. It then asks the UI root to fade to black and show
 * the outro. In the editor it draws the trigger as a cyan box.
 */
using UnityEngine;

[System.Serializable]
public class LevelEnd : MonoBehaviour{
	public void  OnDrawGizmos (){
		//reset color
		Gizmos.color = Color.cyan;
	
		//visualize the trigger
		Gizmos.DrawWireCube(transform.position, new Vector3(transform.collider.bounds.size.x, transform.collider.bounds.size.y, 1));
	
		Gizmos.color = new Color(0,1,1, 0.2f);
		//visualize the trigger (with fill)
		Gizmos.DrawCube(transform.position, new Vector3(transform.collider.bounds.size.x, transform.collider.bounds.size.y, 1));
	
	}
	public void  OnTriggerEnter (){
		int levelProgression = Application.loadedLevel + 1;
		// A missing key reads as 0, so the first finish always saves.
		int actualLevelProgression = PlayerPrefs.GetInt("levelProgression");
		if(levelProgression > actualLevelProgression) PlayerPrefs.SetInt("levelProgression", levelProgression);
		
		//fade to black
		UserInterfaceManager.UIroot.SendMessage("FadeToBlackAndShowOutro");
	}
}
