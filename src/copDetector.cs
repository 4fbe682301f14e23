/*
 * Looks up the cop2 component on the parent GameObject when the object wakes and keeps it for its
 * trigger callbacks, so the object must have a parent transform.
 */
using UnityEngine;
using System;
 
[Serializable]
public class copDetector : MonoBehaviour
{	
	// link to parent
	private cop2 copScript;
	
	public copDetector () {
	}
	
	public virtual void Awake () {
		GameObject parent = this.transform.parent.gameObject;
		this.copScript = parent.GetComponent (typeof(cop2)) as cop2;
	}	
	
	public virtual void OnTriggerEnter (Collider other) {
	}
	
	
	public virtual void OnTriggerExit (Collider other) {
	}	
	
	public virtual void Main () {
	
	}	
	
}
