using UnityEngine;

/// <summary>
/// Any collider entering this trigger is destroyed, which removes what new tile holders overlap.
/// </summary>
[System.Serializable]
public class anchor : MonoBehaviour {
	
	//called by the system
	public void  OnTriggerEnter ( Collider  other  ){
		
		// Destroy objects that the anchor touches
		Destroy(other.gameObject);
		
	}
	
	//called by the system
	public void  Start (){
		
	}
	
	//called by the system
	public void  Update (){
		
	}
	
	//called by the system
	public void  Main (){
		
	}
}
