/*
 * Switches three image effects on or off together through ShowGlitch and HideGlitch, starting
 * hidden, and picks a new random glitch offset every fireRate seconds.
 */
using UnityEngine;

[System.Serializable]
public class glitchController : MonoBehaviour
{

	//******************* PUBLIC VARIABLES

	public CC_ChannelMixer channelMix;
	public CC_BleachBypass bleach;
	public CC_Glitch glitch;

	public Texture normText;

	public float fireRate = 0.1f;

	//********************************************* START
	private float nextFire;

	public void Start() 
	{
		glitch.glitchTex = normText;

		//hide effects
		glitch.enabled = false;
		bleach.enabled = false;
		channelMix.enabled = false;
	}
	
	//******************* UPDATE
	public void Update() 
	{
		if(Time.time > nextFire)
		{
			// The next time counts from this frame, not the last change, so with fireRate 0.1 and
			// a frame at 0.25 the next change waits until after 0.35.
			nextFire = Time.time + fireRate;
			glitch.myOffset = new Vector2(Random.Range(0, 1f), Random.Range(0, 1f));
		}
	}
	
	public void ShowGlitch() 
	{
		//show effects
		glitch.enabled = true;
		bleach.enabled = true;
		channelMix.enabled = true;
	}

	public void HideGlitch() 
	{
		//hide effects
		glitch.enabled = false;
		bleach.enabled = false;
		channelMix.enabled = false;
	}
}
