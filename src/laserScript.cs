/*
 * Draws a laser beam as a stretched mesh along the object's local x axis, shortening it to the
 * first hit on the solid, blocker, enemy or player layers within length, and sends FireDie to the
 * player when the beam reaches a playerTarget collider. Activate must run first to build the layer
 * mask and set the orientation or sweep endpoints, and Run then lets Update work. Each frame
 * Update reacts to the UI freeze flag, advances the blink cycle, calls DoRay, and then moves or
 * rotates the beam and colours its vertices. The type field selects a fixed beam, a beam that
 * slides between two offsets, or a beam that turns.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class laserScript : MonoBehaviour {
	
	/// <summary>
	/// Marker at the beam's far end; DoRay moves it to the beam length and Update hides it while
	/// the beam is blinked off or in glitch mode.
	/// </summary>
	public Transform endSprite;
	public Mesh rayMesh;
	public laserType type;
	public float length;
	/// <summary>
	/// Used by Static and Moving lasers; Activate turns transform.right onto this vector, and the
	/// ray is cast along that axis.
	/// </summary>
	public Vector3 direction;
	public Vector3 from;
	public Vector3 to;
	/// <summary>
	/// For sweeps, timer*speed is the ping-pong phase; for constant rotation, it is degrees per
	/// second about z.
	/// </summary>
	public float speed;
	public bool constantRotation;
	public bool blinking;
	public float blinkRate;
	public float blinkOffset;
	
	LayerMask viewMasks;
	bool running;
	/// <summary>
	/// Counts up to blinkRate, then jumps to -blinkRate; the ray is cast while it is positive and
	/// the beam is hidden while it is negative.
	/// </summary>
	float blinkTimer;
	Quaternion fromQuat;
	Quaternion toQuat;
	Vector3 fromPos;
	Vector3 toPos;
	float timer ;
	int framecount;
	tk2dSprite laserSprite;
	Transform laserBlast;
	bool stopTesting;
	/// <summary>
	/// Last freeze state seen, so the material and audio change only when the flag flips.
	/// </summary>
	bool oldFrozen;
	
	public virtual void Activate () {	
		int solidEnvLayer = LayerMask.NameToLayer("SolidStaticEnv");
		int laserBlockersLayer = LayerMask.NameToLayer("lasersBlockers");
		int enemiesLayer = LayerMask.NameToLayer("EnemyHitBox");
		int playerLayer = LayerMask.NameToLayer("playerHitBox");
		
		// One bit per layer index, e.g. layer 8 gives 1<<8 = 256, so the raycast hits only these
		// four layers.
		viewMasks = (1 << solidEnvLayer) | (1 << laserBlockersLayer) | (1 << enemiesLayer) | (1 << playerLayer);
		
		Quaternion dirLook ;
		if(type == laserType.Static){
			dirLook = new Quaternion();
			// Local up points along direction; the 90° turn about z then brings local x onto it.
			dirLook.SetLookRotation(Vector3.forward,direction);
		    transform.rotation = dirLook*Quaternion.AngleAxis(90,Vector3.forward);		
		}
		
		if(type == laserType.Moving){
			// Endpoints are fixed in world space from the position at activation.
			fromPos = from + transform.position;
			toPos = to + transform.position;
			dirLook = new Quaternion();
			dirLook.SetLookRotation(Vector3.forward,direction);
		    transform.rotation = dirLook*Quaternion.AngleAxis(90,Vector3.forward);	
		}
		if(type == laserType.Rotating){
			// Rotating ignores direction; from and to give the two end orientations, each turned
			// 90° so the beam's x axis points along them.
			fromQuat.SetLookRotation(Vector3.forward,from);
 			toQuat.SetLookRotation(Vector3.forward,to);
		    fromQuat *= Quaternion.AngleAxis(90.0f,Vector3.forward); 	
		    toQuat *= Quaternion.AngleAxis(90.0f,Vector3.forward); 
		}
		
		if (!blinking) {
			// Holding the timer at 1 keeps the hidden branch (blinkTimer < 0) from running.
			blinkTimer = 1f;
		} else {
			blinkTimer += blinkOffset;		
		}

		// The shared material is changed for every object that uses it; 20 is the running speed
		// that Update also restores after a freeze.
		if (renderer.sharedMaterial.GetFloat("_Speed") != 20) {
			renderer.sharedMaterial.SetFloat("_Speed", 20);
		}
		
		
	}// function activate
	
	public virtual void Run () {
		stopTesting = false;
		running = true;
	}
	
	public virtual void Update () {
		if(!running){return;}
		
		if (UserInterfaceManager.isFrozen != oldFrozen) {
			if (UserInterfaceManager.isFrozen) {
				renderer.sharedMaterial.SetFloat("_Speed", 0.2f);				
				audio.volume = 0;
			} else {
				renderer.sharedMaterial.SetFloat("_Speed", 20);
				audio.volume = 1;
			}
			oldFrozen = UserInterfaceManager.isFrozen;
		}

		
		// The cycle pauses while frozen; with blinkRate 1 the beam is on about 1 s and off about 1
		// s.
		if(blinking && !UserInterfaceManager.isFrozen){
			if(blinkTimer >= blinkRate){
				blinkTimer = -blinkRate;
			} else {
				blinkTimer += Time.deltaTime;
			} 
				
		}
		
		if(!blinking || blinkTimer > 0){
			DoRay();
		}
		
		if (!UserInterfaceManager.isFrozen) {

			Color[] rayColor = new Color[rayMesh.vertices.Length];
			
		
			if(!levelManager.glitchMode){		
				timer += Time.deltaTime;			
				// PingPong runs 0→1→0 and SmoothStep eases the ends; speed 0.5 gives one full
				// back-and-forth every 4 s.
				var sweep = Mathf.SmoothStep(0.0f,1.0f,Mathf.PingPong(timer*speed,1));

				if(type == laserType.Rotating && constantRotation){ transform.Rotate((Vector3.forward * Time.deltaTime) * speed); }
				if(type == laserType.Rotating && !constantRotation){ transform.rotation = Quaternion.Lerp(fromQuat,toQuat,sweep); }
				if(type == laserType.Moving){transform.position = Vector3.Lerp(fromPos,toPos,sweep);}

				if(blinkTimer < 0){
					audio.enabled = false;
					endSprite.gameObject.active = false;
					for(int i = 0; i < rayColor.Length;i++){
						rayColor[i] = Color.clear ;
					}
					rayMesh.colors = rayColor;
				} else {	
					audio.enabled = true;
					endSprite.gameObject.active = true;
					for(int i = 0; i < rayColor.Length;i++){
						// The colour pulses from white up to 30% toward red, repeating every 0.2
						// s.
						rayColor[i] = Color.Lerp(Color.white, Color.red, Mathf.PingPong(Time.time*3 , 0.3f));
					}
					rayMesh.colors = rayColor;
				}			
			
				
			} else {
	
				endSprite.gameObject.active = false;
				// Vertices 0 and 1 sit at the far end, so in glitch mode the beam fades from white
				// at the origin to transparent at its tip.
				rayColor[0] = new Color(1,1,1,0);
				rayColor[1] = new Color(1,1,1,0);
				rayColor[2] = Color.white;
				rayColor[3] = Color.white;
				rayMesh.colors = rayColor;
				
			}
		
		}
	 
	}
	
	public virtual void DoRay () {

		RaycastHit hit = new RaycastHit();

		// The ray starts 0.1 behind the origin, and the 0.1 is subtracted from hit.distance again
		// so the lengths are measured from the origin.
		if(Physics.Raycast(transform.position - transform.right * 0.1f ,transform.right , out hit, length , viewMasks.value)){

		
			Vector3[] vertices = rayMesh.vertices;			
			Vector2[] uvs = rayMesh.uv;
 			
			// Only the two far-end vertices move; UV x is length/4, so the texture repeats every 4
			// units.
			for(int i = 0; i < 2; i++){
			vertices[i].x = hit.distance-0.1f;
			uvs[i].x = (hit.distance-0.1f)/4; 
			}
			
			rayMesh.vertices = vertices;
			rayMesh.uv = uvs;
			
			
			var lPos = endSprite.localPosition;
			lPos.x = hit.distance-0.1f;
			endSprite.localPosition = lPos;
			
			
			
			if(!stopTesting && hit.collider.tag == "playerTarget" && !levelManager.glitchMode) {
			
				// The hit collider is the player's hitbox, and its parent receives the death
				// message.
				hit.collider.transform.parent.SendMessage("FireDie");			
				// Hits within the next 0.5 s are ignored, so one contact sends one FireDie.
				StartCoroutine(StopAndRestart());
			}

			
		
		} else {

			Vector3[] vertices = rayMesh.vertices;			
			Vector2[] uvs = rayMesh.uv;
			
			for(int i = 0; i < 2; i++){
			vertices[i].x = length;
			uvs[i].x = length/4; 
			}
			
			rayMesh.vertices = vertices;
			rayMesh.uv = uvs;
				
			var lPos = endSprite.localPosition;
			lPos.x = length;
			endSprite.localPosition = lPos;
				
		}

	
		// Bounds are recomputed because the far-end vertices moved.
		rayMesh.RecalculateBounds();
			
	}
	
	public virtual IEnumerator StopAndRestart () {

		stopTesting = true;
		yield return new WaitForSeconds(0.5f);
		stopTesting = false;

	}
}
