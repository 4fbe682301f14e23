/*
 * Eases a drone toward a point offset from the player hit box, or from a nearer obstacle, and
 * keeps it turned to face the player.
 */
using UnityEngine;
 
[System.Serializable]
public class drone1 : MonoBehaviour
{
	
	public LayerMask viewMasks;
	public float viewLength=15f;
	public Vector3 minimumOffset;
	private float minimumOffsetDistance;
	
	private Vector3 currentOffset;
	
	private Vector3 targetPos;
	
	public float smoothTime =0.3f;
	private Vector3 droneVelocity=Vector3.zero;
	private Vector3 playerVelocity=Vector3.zero;
	
   public virtual void Start()
   {
   		// Length of minimumOffset, the hit distance below which the ray's hit point replaces the
   		// player as the anchor; for example, an offset of (3,4,0) gives 5.
   		minimumOffsetDistance = Vector3.Distance(Vector3.zero, minimumOffset); 
   }  

   public virtual void Update()
   {	
		RaycastHit hit = new RaycastHit();
		
		Debug.DrawRay (transform.position, transform.forward * viewLength, Color.red);

		// targetPos changes only when the forward ray hits something in viewMasks within
		// viewLength; otherwise the drone keeps easing toward the last target.
		if (Physics.Raycast (transform.position, transform.forward, out hit, viewLength, viewMasks.value))
		{
			if (hit.distance < minimumOffsetDistance)
				targetPos = hit.point + currentOffset;
			else
				targetPos =  playerscript.hitBox.transform.position + currentOffset;
		}
		
		// currentOffset starts at zero, so a target set on the first frame has no offset; after
		// that it equals minimumOffset.
		currentOffset = minimumOffset;
		
		transform.position = Vector3.SmoothDamp (transform.position, targetPos, ref droneVelocity, smoothTime); 
		transform.LookAt (playerscript.hitBox.transform.position);
   }

	public virtual void Main () { }	
	
}
