/*
 * When clicked, sends StartMission with missionName to the assigned target.
 */
using UnityEngine;

[System.Serializable]
public class UIButtonLaunchMission : MonoBehaviour {
	
	public GameObject target;
	public string missionName;
	
	public virtual void OnClick()
	{
		target.SendMessage("StartMission", missionName);
	}
}
