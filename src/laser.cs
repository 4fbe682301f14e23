/*
 * Casts a fixed laser beam along its up axis on every third Update. Each cast stretches its own
 * tk2d sprite to the hit, moves the laserBlast child there and kills the player on first contact.
 * Between casts it tints and pulses the beam while neither frozen nor glitching.
 */
using UnityEngine;
// version of lase that stops too

[System.Serializable]
public class laser : MonoBehaviour
{
	public float rayLength=30f;
	public LayerMask viewMasks;
	
	private Transform thisTransform;
	
	private int framecount;
	
	//reference to sprite so we can rescale JUST IT
	private tk2dSprite laserSprite;
	private bool stopTesting;
	
	private Transform laserBlast;
	
   public virtual void Awake()
   {
   		this.thisTransform = this.transform;
   		// Random.Range with ints excludes the upper bound, so this starts at -60 to -1. The first
   		// DoRay comes on the 4th to 63rd Update, which staggers lasers across frames.
   		this.framecount = Random.Range(-60,0);
		this.laserSprite = (tk2dSprite) this.GetComponent(typeof(tk2dSprite));
		this.laserBlast = this.thisTransform.Find ("laserBlast");
		this.stopTesting = false;
   }  

   public virtual void Start() {
   		// The blast child is given the beam's shared material.
   		this.laserBlast.renderer.sharedMaterial = this.renderer.sharedMaterial;
   }

   public virtual void Update() {
		if (this.framecount >= 2) {
			this.DoRay();
			this.framecount = 0;
		} else {
			this.framecount++;
		}
		
		if (levelManager.isGlitching) {
			Vector3 pos = this.transform.position;
			// While glitching, the laser is held at z 0.25.
			pos.z = 0.25f;
			this.transform.position = pos;
		}
		
		if (!UserInterfaceManager.isFrozen && !levelManager.glitchMode) {
			this.laserSprite.color = Color.Lerp(Color.white, Color.red, Mathf.PingPong(Time.time*3, 0.2F));
			
			float pulse = (Mathf.Lerp (1.0f, 0.5f, Mathf.PingPong (Time.time * 4, 1.0f)));
			
			
			Vector3 scale = laserSprite.scale;
			scale.x = pulse;
			this.laserSprite.scale = scale;
		}
		
   }

	public virtual void DoRay () {
		
		RaycastHit hit = new RaycastHit();
		
		if (Physics.Raycast(thisTransform.position, thisTransform.up, out hit, rayLength, viewMasks.value)) {
			
			// For example, a hit at 4 gives a sprite length of 4.2, while the blast sits at 4.
			this.laserSprite.scale = new Vector3(this.laserSprite.scale.x, hit.distance+0.2f, 1);
			
			Vector3 localBlPos = laserBlast.localPosition;
			localBlPos.y = hit.distance;
			laserBlast.localPosition = localBlPos;
			
			// Only the first player hit sends FireDie; after that, hits stop being tested.
			if ( !stopTesting && hit.collider.tag == "playerTarget" && !levelManager.glitchMode) {
				hit.collider.transform.parent.SendMessage("FireDie", thisTransform.up);
				
				stopTesting = true; // NOT NICE
			}
		} else {
			// With no hit, the beam is drawn at full length and the blast stays where the last hit
			// put it.
			this.laserSprite.scale = new Vector3(this.laserSprite.scale.x, rayLength, 1);
		}		
	
	}

	public virtual void Main () {
	}
}
