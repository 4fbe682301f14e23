/*
 * Marks a mine spawn point in the editor. When CreateMine is called, it turns its own GameObject
 * into a working mine: sprite, animator library, trigger sphere, explosion sound and a mineScript.
 * After that, this spawner component removes itself.
 */
using UnityEngine;
[System.Serializable]
public class mineSpawn : MonoBehaviour
{

    public virtual void OnDrawGizmos()
    {
        // Drawing in local space lets the box follow the spawner's position, rotation and scale.
        Gizmos.matrix = transform.localToWorldMatrix;
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(new Vector3(0, 0.1f, 0), new Vector3(0.6f, 0.2f, 1));
        Gizmos.color = new Color(0.5f, 0, 0, 0.2f);
        Gizmos.DrawCube(new Vector3(0, 0.1f, 0), new Vector3(0.6f, 0.2f, 1));
    }

    public virtual void CreateMine()
    {
        name = "mine";
        //add required components
        tk2dSprite mineSprite = gameObject.AddComponent(typeof(tk2dSprite)) as tk2dSprite;
        tk2dSpriteAnimator spriteAnimator = gameObject.AddComponent(typeof(tk2dSpriteAnimator)) as tk2dSpriteAnimator;
        tk2dSpriteAnimation spriteAnimationCollection = Resources.Load("Sprites/Anims/FX-Animations", typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
        tk2dSpriteCollectionData spriteCollection = Resources.Load("Sprites/FX-Sprites Data/FX-Sprites", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
        // Shows the idle mine frame at once; the animator gets the FX clip library, but no clip is
        // started here.
        mineSprite.SetSprite(spriteCollection, spriteCollection.GetSpriteIdByName("mine-idle01"));

        spriteAnimator.Library = spriteAnimationCollection;

        SphereCollider explosionTrigger = gameObject.AddComponent(typeof(SphereCollider)) as SphereCollider; ///add component
        explosionTrigger.isTrigger = true; //property
        explosionTrigger.radius = 1.0f;
        Vector3 triggerCenter = explosionTrigger.center;
        triggerCenter.y = 0;
        explosionTrigger.center = triggerCenter;

        AudioSource explosionSound = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
        explosionSound.playOnAwake = false;
        explosionSound.clip = Resources.Load("Sounds/FX/Enemies/80401__soundauthor__explosion2", typeof(AudioClip)) as AudioClip;
        explosionSound.volume = 0.4f;

        gameObject.AddComponent(typeof(mineScript));
        // Only this component is destroyed; the GameObject and the components added above stay,
        // with mineScript taking over.
        Destroy(this);
    }

    public virtual void Main()
    {
    }
}
