/*
 * On start, calls GetProtagonistParameter for each protagonist in the assigned dialogue, which
 * logs each name.
 */
using UnityEngine;

[System.Serializable]
public class test : MonoBehaviour {
	
	public Dialogue diallo;
	
	public virtual void Start () {
	foreach (Dialogue.DialogueProtagonist protagonist in diallo.protagonists)
	    {
	        protagonist.GetProtagonistParameter(protagonist.name);
	    }
	}
	
	public virtual void Update () {
		
	}
}
