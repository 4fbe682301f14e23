/*
 * Spins this object about the world z axis on each frame that is neither frozen nor glitching. It
 * resets each fan ray's world z rotation to raysAngle, so the rays keep a fixed tilt.
 */
using UnityEngine;
 
[System.Serializable]
public class fanRotate : MonoBehaviour
{
	public float rotationSpeed = 1f;
	public float raysAngle=-40f;
	public GameObject[] fanRays;

   
   public virtual void Start()
   {
		
   }  

   public virtual void Update()
   {
		if (UserInterfaceManager.isFrozen)
			return;
		
		if (levelManager.glitchMode)
			return;		
		
 		this.transform.RotateAround (Vector3.forward, Time.deltaTime * rotationSpeed);
		

		foreach(GameObject ray in fanRays) {
		
			Quaternion temprot = ray.transform.rotation;
			Vector3 temprotE = temprot.eulerAngles;
			
			// Only z is overwritten, so each ray's x and y rotation is kept.
			temprotE.z = raysAngle;
			
			temprot.eulerAngles = temprotE;
			
			ray.transform.rotation = temprot;
		
		}
   }
	
	public virtual void Main () {}	
	
}
