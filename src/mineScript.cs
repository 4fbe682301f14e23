/*
 * A proximity mine driven by trigger events and tk2d animation callbacks. When a playerTarget
 * collider enters, the mine stores the player and plays its beeping clip. While the mine is
 * visible and the player is within 2.5 units, Update hooks the callbacks: a player under 0.8 units
 * sets the mine off at once, and otherwise the end of the clip calls End, which explodes it. A
 * player within 1.5 units at the explosion is sent FireDie and the mine resets with a fade-in.
 * Otherwise the explosion clip's end hides the renderer, and the object is destroyed once its
 * sound stops.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class mineScript : MonoBehaviour {
	
	tk2dSpriteAnimator animSprite;
	GameObject player;
	float dist = 10;
	bool near;
	bool explosing;

	public virtual void Start () {
		animSprite = gameObject.GetComponent(typeof(tk2dSpriteAnimator)) as tk2dSpriteAnimator;
		animSprite.Play("mine-idle");		
		// The integer Range gives start frame 0, 1 or 2, so mines don't idle in step.
		animSprite.PlayFromFrame(UnityEngine.Random.Range(0,3));
	}
	
	public virtual void Update () {
		if(levelManager.glitchMode) return;
		// This check comes before the visibility test, so a mine is removed even when off-screen.
		if(explosing && !audio.isPlaying) Destroy(gameObject);
		if(!renderer.isVisible){ return; }
		if(!near && !animSprite.IsPlaying("mine-idle") && !explosing) animSprite.Play("mine-idle");
		if(!player){ return; }
		var dist = Vector3.Distance(player.transform.position,transform.position);
		
		if(dist <= 2.5){
		
			
			if(near){
				if(dist < 0.8 && !explosing) Explode();
				// The delegates are assigned, not added, so repeating this each frame never stacks
				// handlers.
				animSprite.AnimationCompleted = End;
			} else { if(!animSprite.IsPlaying("mine-idle") && !explosing){	animSprite.Play("mine-idle"); } }
			
			animSprite.AnimationEventTriggered = AnimEvent;
				
		}		
	}
	
	public virtual void OnTriggerEnter ( Collider other ) {		
		// Only the player's hitbox, a child of the player object, sets the mine off.
		if(other.tag != "playerTarget") return;
		player = other.transform.parent.gameObject;
		near = true;
		animSprite.Play("mine-bip");
		
	}
	
	public virtual void OnTriggerExit( Collider other ){	
		dist = 10;
		near = false;		
	}
	
	public virtual void Explode(){
		
		explosing = true;
		audio.Play();		
		// Range(-10,10) yields -10..9, and Sign maps 0..9 to +1, so each facing has an even
		// chance.
		var dir = Mathf.Sign(UnityEngine.Random.Range(-10,10));	
		var fliper = animSprite.Sprite.scale;
		fliper.x = dir;
		animSprite.Sprite.scale = fliper;
		animSprite.Play("mine-explo");
		
		// The kill radius of 1.5 is wider than the 0.8 that triggers the explosion.
		if(Vector3.Distance(player.transform.position, transform.position) < 1.5f ) {
			
			player.SendMessage("FireDie");	
			StartCoroutine(ResetMine());
		}
		
	}	
	
	public virtual IEnumerator ResetMine () {
		
		yield return new WaitForSeconds(1);
		dist = 10;
		near = false;
		explosing = false;
		animSprite.Play("mine-idle");
		animSprite.PlayFromFrame(UnityEngine.Random.Range(0,3));
		
		renderer.enabled = true;
		var clr = animSprite.Sprite.color;
		clr.a = 0;
		animSprite.Sprite.color = clr;
		float timer= 0;
		while (true){
		if(timer >1)yield break;
		// Alpha rises by 8 per second, so the mine fades back in over about 0.125 s.
		timer+=Time.deltaTime*8;
		var clrd = animSprite.Sprite.color;
		clrd.a = Mathf.Lerp(0,1,timer);
		animSprite.Sprite.color = clrd;		
		yield return null;
		}
		
	}
	
	/// <summary>
	/// After the beep clip this sets the mine off; after the explosion clip it hides the sprite.
	/// </summary>
	public virtual void End(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip){		
		if(!explosing)Explode();
		else renderer.enabled = false;
		
	}
	
	public virtual void AnimEvent(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip, int frameNum){
		var currentFrame = clip.GetFrame(frameNum);
		if(currentFrame.eventInfo == "bip")PlaySoundFX("Enemies/Blip_Select3");
	}
	
	public virtual void PlaySoundFX( string clipName ){	
		// The pitch is set back to 1 before the blip plays.
		if(clipName == "Enemies/Blip_Select3")audio.pitch = 1f;
	 	audio.PlayOneShot(Resources.Load("Sounds/FX/"+clipName, typeof(AudioClip)) as AudioClip);		
	}
}
