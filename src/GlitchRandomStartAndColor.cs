/*
 * Turns a sprite to a random quarter turn on Awake, then keeps stopping its animation while its
 * renderer is hidden. Main starts ChangeColor and waits on it, and ChangeColor relies on the
 * sprite cached in Awake.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class GlitchRandomStartAndColor : MonoBehaviour
{
	private tk2dAnimatedSprite spriteAnim;
	private int clipId;

	public virtual void Awake()
	{
		spriteAnim = (tk2dAnimatedSprite)GetComponent(typeof(tk2dAnimatedSprite));
		clipId = spriteAnim.GetClipIdByName("Glitch");
		float[] angles = new float[] { 0f, 90f, 180f, 270f };
		Quaternion rotation = transform.rotation;
		Vector3 eulerAngles = rotation.eulerAngles;
		// Integer Range excludes its upper bound, so the index runs 0 to 3.
		eulerAngles.z = angles[UnityEngine.Random.Range(0, angles.Length)];
		rotation.eulerAngles = eulerAngles;
		transform.rotation = rotation;
	}
	
	public virtual IEnumerator ChangeColor()
	{
		while (true)
		{
			// Stops the animation on every tick while the renderer is disabled.
			if (!renderer.enabled)
			{
				spriteAnim.Stop();
			}
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.5f));
		}
	}

	public virtual IEnumerator Main()
	{
		yield return StartCoroutine_Auto(ChangeColor());
	}
}
