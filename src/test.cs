using UnityEngine;

[System.Serializable]
public class test : MonoBehaviour {
	
	public Dialogue diallo;
	
	public virtual void Start () {
	// Logs each protagonist's name once, at startup.
	foreach (Dialogue.DialogueProtagonist uaa in diallo.protagonists)
	    {
	        uaa.GetProtagonistParameter(uaa.name);
	    }
	}
	
	public virtual void Update () {
		
	}
}
