/*
 * Destroys its own GameObject on the first frame in which the tk2dAnimatedSprite on the same
 * object is no longer playing its current clip.
 */
using UnityEngine;
 
[System.Serializable]
public class destroyOnFinishAnim : MonoBehaviour
{
	private tk2dAnimatedSprite spriteAnim;

   public virtual void Awake()
   {
		spriteAnim = (tk2dAnimatedSprite) GetComponent(typeof(tk2dAnimatedSprite));
   }  

   public virtual void Update()
   {
		if (!spriteAnim.IsPlaying (spriteAnim.CurrentClip.name)) {
			Destroy(gameObject);
		}
   }
	
	public virtual void Main () {}	
	
}
