/*
 * Unity component that records its parent's GameObject as the player when it wakes.
 */
using UnityEngine;
using System;
    [Serializable]
public class playerDamageHitbox : MonoBehaviour {
	GameObject player;
	
	public playerDamageHitbox () {}
	
	public virtual void Awake (){
		// The object must have a parent; on a root object this line throws.
		player = transform.parent.gameObject;
	}
	
	public virtual void Main (){
		
	}
}
