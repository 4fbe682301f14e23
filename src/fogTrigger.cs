using UnityEngine;

[System.Serializable]
public class fogTrigger : MonoBehaviour {
	
	//called by the system
	public void  Start (){
		
	}
	
	//called by the system
	public void  Update (){
		
	}
	
	//called by the system
	public void  OnTriggerEnter (){
		// The name check is case-sensitive. Only names containing "show" call Show; every other
		// trigger calls Hide on the parent.
		if(gameObject.name.Contains("show"))
			transform.parent.SendMessage("Show");
		else
			transform.parent.SendMessage("Hide");
	}
	
	//called by the system
	public void  Main (){
		
	}
}
