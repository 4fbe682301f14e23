/*
 * Drives a drone that slides along x and fires a tk2d laser sprite along its up axis. Update
 * accelerates the drone toward the player's x, compared with bestHit, the point where the beam
 * meets the player's height. It can also swing the drone between two clamp rotations and pulses
 * the beam. On every third Update, DoRay casts the beam, stretches the sprite and moves the blast
 * marker to the hit. DoRay also refreshes bestHit and sends FireDie to the player once.
 */
using UnityEngine;
// version of lase that stops too

[System.Serializable]
public class droneLaser : MonoBehaviour
{
	public float rayLength= 10f;
	public LayerMask viewMasks;
	
	public float maxSpeed=6.5f;
	public float xPosMin;
	public float xPosMax;
	
	private bool goForward=true;
	private float speed;
	
	private Transform player;
	private Vector3 bestHit;
	
	public bool clampRotating;
	public Vector3 movingLookDir;
	public float clampSpeed=0.5f;
	public Vector3 fromClamp;
	public Vector3 toClamp;

	private Quaternion fromQuat;
	private Quaternion toQuat;
	
	private Vector3 fromPos;
	private Vector3 toPos;	
	
	private float timer=0;

	private Transform thisTransform;
	
	private int framecount;
	
	//reference to sprite so we can rescale JUST IT
	private tk2dSprite laserSprite;
	private Transform laserBlast;
	
	private bool stopTesting; // when true stops
	
	//gizmo
	public virtual void OnDrawGizmos () {
		// The editor gizmos show the x range endpoints, the resting beam direction, the beam's
		// point on the player's horizontal plane and the clamp directions scaled by 5.
		Vector3 from = new Vector3 (xPosMin, transform.position.y, transform.position.z);
		Vector3 to = new Vector3 (xPosMax, transform.position.y, transform.position.z);

		Vector3 mvLook = this.movingLookDir.normalized * this.rayLength;

		
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(from, 0.25f);
		Gizmos.DrawSphere(to, 0.25f);
		
    	Gizmos.DrawLine(from, to);
		Gizmos.DrawRay (transform.position, mvLook);
		
		GameObject player = GameObject.FindGameObjectWithTag("playerTarget");
		if (player) {
			Vector3 playerPos = player.transform.position;
			Plane hPlane = new Plane(Vector3.up, playerPos);
    				
			Ray ray = new Ray (transform.position, transform.up);
			float distance = 100;
   
			if (hPlane.Raycast (ray, out distance)) {
				Vector3 LaserTargetPosition = ray.GetPoint (distance);
				Gizmos.DrawSphere(LaserTargetPosition, 0.25f);
			}
		}
		
		if (this.clampRotating) {
			Vector3 frmclamp = fromClamp*5;
			Vector3 toclamp = toClamp*5;
			Gizmos.color = Color.red;
			Gizmos.DrawRay(transform.position, frmclamp);
			Gizmos.DrawRay(transform.position, toclamp);
		}
	}
	
	public virtual void Awake () {
		
		// Random.Range with ints excludes the upper bound, so this starts at -60 to -1. The first
		// DoRay then comes on the 4th to 63rd Update, which staggers drones so they do not cast on
		// the same frames.
		this.framecount = Random.Range(-60,0);
		
		this.thisTransform = this.transform;
		
		// The droneLaser child with a tk2dSprite must exist, or this line throws.
		this.laserSprite = (tk2dSprite) this.thisTransform.Find("droneLaser").gameObject.GetComponent(typeof(tk2dSprite));
		this.laserBlast = this.thisTransform.Find ("droneBlast");
		
		this.stopTesting = false;
		
		Quaternion newRot = new Quaternion ();
		// Using forward as the view axis and movingLookDir as up turns the transform's up axis,
		// which the beam follows, toward movingLookDir.
		newRot.SetLookRotation (Vector3.forward, movingLookDir);
		this.transform.rotation = newRot;
		
		if (this.clampRotating) {
			// The two end rotations of the swing are built the same way, with each clamp vector as
			// the up axis.
			this.fromQuat.SetLookRotation(Vector3.forward,this.fromClamp);
			this.toQuat.SetLookRotation(Vector3.forward,this.toClamp);
		}
		
		
	}
	
	public virtual void Update () {
		// The player transform is taken from the hit box once it exists; until then the drone does
		// nothing.
		if (!player && playerscript.hitBox) this.player = playerscript.hitBox.transform;
		if (!player) return;


		
		if (!UserInterfaceManager.isFrozen) {		

		// Speed changes by 10 units/s² toward the side the player is on and is clamped to
		// ±maxSpeed. At 60 fps it changes about 0.167 per frame and reaches 6.5 in 0.65 s.
		if (bestHit.x < player.position.x)
		{
			speed += Time.deltaTime * 10;
		}
		else
		{
			speed -= Time.deltaTime * 10;
		}
		speed = Mathf.Clamp(speed, -maxSpeed, maxSpeed);
		
    	Vector3 p = thisTransform.position;
	   	p.x += speed * Time.deltaTime;
	   	thisTransform.position = p;
		


		if (!levelManager.glitchMode) { // only moves if not glitching
			//do the clamp thingy
				timer += Time.deltaTime;

				// PingPong runs from 0 to 1 and back, and SmoothStep eases the ends. With
				// clampSpeed 0.5, one sweep from fromQuat to toQuat takes 2 s.
				var lerp = Mathf.SmoothStep(0,1,Mathf.PingPong(timer*clampSpeed,1));

				if (this.clampRotating)
					this.transform.rotation = Quaternion.Lerp(fromQuat,toQuat,lerp);	
		
				// PingPong limits the tint to 0–0.2, so the beam is never more than 20% of the way
				// to red.
				this.laserSprite.color = Color.Lerp(Color.white, Color.red, Mathf.PingPong(Time.time*3, 0.2F));
				
				// The beam width pulses between 1 and 0.5 with a 0.5 s period.
				float pulse = (Mathf.Lerp (1.0f, 0.5f, Mathf.PingPong (Time.time * 4, 1.0f)));
				
				
				Vector3 scale = laserSprite.scale;
				scale.x = pulse;
				this.laserSprite.scale = scale;
				
		}
		
		
		}
		
		
		
	    // This block sits outside the freeze check, so rays are cast even while frozen.
	    if (this.framecount >= 2) {
			this.DoRay();
	    	this.framecount = 0;
	    } else {
	    	this.framecount++;
	    }
		
		
	}

	public virtual void DoRay () {
		
		RaycastHit hit = new RaycastHit();
		
		if (Physics.Raycast(thisTransform.position, thisTransform.up, out hit, rayLength, viewMasks.value)) {
			
			//test where the  beam should fucking go
				Plane hPlane = new Plane(Vector3.up, player.position);
    				
				Ray ray = new Ray (transform.position, transform.up);
				float distance = 100;
   
				if (hPlane.Raycast (ray, out distance)) {
					bestHit = ray.GetPoint(distance);
				} 	
			
			
					// Y scale equals the hit distance so the beam ends at the obstacle, while x
					// keeps the current pulse width.
					laserSprite.scale = new Vector3(laserSprite.scale.x, hit.distance, 1);
					
					Vector3 localBlPos = laserBlast.localPosition;
					localBlPos.y = hit.distance;
					laserBlast.localPosition = localBlPos;
					
					// Once stopTesting is set it is never cleared, so each drone sends FireDie at
					// most once and passes the beam direction with it.
					if ( !stopTesting && hit.collider.tag == "playerTarget"  && !levelManager.glitchMode) {
						hit.collider.transform.parent.SendMessage("FireDie", thisTransform.up);
						
						stopTesting = true; // NOT NICE
					}

		} else {
			// With no hit, the beam is drawn at full rayLength and the blast marker returns to the
			// beam origin.
			laserSprite.scale = new Vector3(laserSprite.scale.x, rayLength, 1);
			
			
			Vector3 localBlPos = laserBlast.localPosition;
			localBlPos.y = 0;
			laserBlast.localPosition = localBlPos;
			
		}
		
	}
	
	public virtual void Main () {

	
	}
}
