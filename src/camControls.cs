/*
 * Rotates this object about Y by vertical mouse drag while the pointer is right of x 400, adding
 * drag distance to the yaw saved at start and on release.
 */
using UnityEngine;

[System.Serializable]
public class camControls : MonoBehaviour {
	
	public int normMousePos;
	
	public int startPos;
	public int currentCamRot;

	public void Start () 
	{
		currentCamRot = (int)this.transform.eulerAngles.y;
	}
	
	public void Update () 
	{
		if (Input.GetMouseButtonDown (0)) 
		{
			startPos = (int)Input.mousePosition.y;
		}
		if (Input.GetMouseButtonUp (0)) 
		{
			currentCamRot = (int)this.transform.eulerAngles.y;
		}
		if (Input.mousePosition.x > 400) 
		{
			if (Input.GetMouseButton (0))
			{
				normMousePos = (int)(Input.mousePosition.y - startPos); 
				// Each pixel dragged is one degree, so dragging up 30 from yaw 90 gives 120.
				int comp = normMousePos + currentCamRot; //compute new position
				Vector3 tempVect = this.transform.eulerAngles;
				tempVect.y = comp;
				this.transform.eulerAngles = tempVect;
			}
		}
	}
}
