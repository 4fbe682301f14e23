/*
 * Runs a thrown grenade's cycle. Throw detaches it and applies an impulse. When the grenade-timer
 * clip ends, Explosion runs. When the mine-explo clip ends, ResetGrenade reattaches the grenade to
 * its thrower, sends NewGrenade and deactivates it. Meanwhile FixedUpdate pauses and restores
 * rigidbody motion whenever the UI freeze flag changes.
 */
using UnityEngine;
 
[System.Serializable]
public class grenadeScript : MonoBehaviour
{
	private GameObject thrower;
	private tk2dSpriteAnimator animator;
	
	private bool isActive;
	private Quaternion startRot;
	
	private bool oldFrozen;
	private Vector3 storedVelocity;
	private Vector3 storedAngularVelocity;
	
   public virtual void Awake()
   {
		this.animator = (tk2dSpriteAnimator) this.gameObject.GetComponent(typeof(tk2dSpriteAnimator));
		
		this.startRot = this.transform.rotation;
   }  

   public virtual void Update()
   {
 		if (this.isActive) {
			// Assigning with = replaces the completion handler rather than adding to it, so
			// AnimCompleted stays the only handler.
			this.animator.AnimationCompleted = this.AnimCompleted;
		}
   }
   
	public virtual void FixedUpdate () {

		// The rigidbody is kinematic after Explosion, so freeze handling is skipped from then on.
		if (this.rigidbody.isKinematic)
			return;

		// This acts only when the flag changes. On freeze it stores both velocities and turns
		// gravity off; on unfreeze it puts them back.
		if (UserInterfaceManager.isFrozen != oldFrozen) {
			if (UserInterfaceManager.isFrozen) {
				storedVelocity = rigidbody.velocity;
				storedAngularVelocity = rigidbody.angularVelocity;
				
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
				
				rigidbody.useGravity = false;
			} else {
				rigidbody.velocity = storedVelocity;
				rigidbody.angularVelocity = storedAngularVelocity;

				rigidbody.useGravity = true;
			}
			
			oldFrozen = UserInterfaceManager.isFrozen;
		}
	}	
   
   public virtual void Throw (Vector3 dir) {
		// Throw needs a parent, which is kept as thrower so ResetGrenade can return the grenade to
		// it.
		this.thrower = this.transform.parent.gameObject;
		this.transform.parent = null;
		
		// An impulse of dir times 10 gives a unit-length dir a velocity change of 10 divided by
		// the mass.
		this.rigidbody.AddForce(dir*10f, ForceMode.Impulse);
		this.animator.Play ("grenade-timer");
		this.isActive = true;
   }
   
   public virtual void Explosion () {
		this.rigidbody.isKinematic = true;

		this.transform.rotation = Quaternion.identity;

		Vector3 pos = this.transform.position;
		pos.z = -1.0f;
		this.transform.position = pos;		

		this.audio.Play();
		
   		this.animator.Play ("mine-explo");

		// Distance is measured in the x-y plane by using the hit box's z. For example, a player 1
		// unit right and 1 unit up is about 1.41 away, which is under 1.5 and gets FireDie.
		Vector3 expPos = new Vector3 (this.transform.position.x, this.transform.position.y, playerscript.hitBox.transform.position.z);
		
		if (Vector3.Distance(playerscript.hitBox.transform.position, expPos)<1.5f)
			playerscript.hitBox.transform.parent.gameObject.SendMessage("FireDie");
   }
   
   //funcion para reiniciar la granada
   public virtual void ResetGrenade () {
   		this.transform.parent = thrower.transform;
   		this.transform.localPosition = Vector3.zero;
   		this.isActive = false;
   		
   		this.thrower.SendMessage("NewGrenade");
   		
   		// Physics is turned back on before deactivation so the next Throw can move the grenade.
   		this.rigidbody.isKinematic = false;
   		this.transform.rotation = startRot;
   		
   		this.gameObject.active = false;
   		
   } 
   
   public virtual void AnimCompleted (tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip) {
		if ( clip.name == "grenade-timer" )
			this.Explosion();
		
		if ( clip.name == "mine-explo" )
			this.ResetGrenade();
   }
	
	public virtual void Main () {}	
	
}
