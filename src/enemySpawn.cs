/*
 * Builds an enemy in place from an editor-placed spawn marker, choosing the build by the name of
 * `enemyType`. Because of ExecuteInEditMode, `Update` renames the object in the editor when the
 * type changes, and `OnDrawGizmos` draws a box sized to that type. When `CreateEnemy` is called, a
 * coroutine adds colliders, rigidbodies, audio and child sprite objects to this GameObject. It
 * then waits a frame, adds an AI component, waits another frame and sets that component's fields.
 * Last, it destroys this spawn component and leaves the built enemy behind.
 */
using System;
using UnityEngine;

[System.Serializable]
[ExecuteInEditMode]
public class enemySpawn : MonoBehaviour
{
	/// <summary>
	/// Compared by its `ToString` name everywhere, so only values named "simple" and "model5" draw
	/// or build anything.
	/// </summary>
	public enemyTypes enemyType;
	/// <summary>
	/// The last type `Update` has seen; the object is renamed only when `enemyType` differs from
	/// it.
	/// </summary>
	private enemyTypes oldType;

	/// <summary>
	/// Draws a red wire box plus a fill at alpha 0.2 as the body outline; "simple" is centred 0.15
	/// below the pivot at 0.8 by 1.75, and "model5" is centred 0.05 below at 0.8 by 1.9; any other
	/// type draws nothing.
	/// </summary>
	public virtual void OnDrawGizmos()
	{
		Vector3 aGizmoCenter = Vector3.zero;
		if (enemyType.ToString() == "simple")
		{
			aGizmoCenter = transform.position + new Vector3(0, -0.15f, 0);
			Gizmos.color = Color.red;
			Gizmos.DrawWireCube(aGizmoCenter, new Vector3(0.8f, 1.75f, 1));
			Gizmos.color = new Color(1, 0, 0, 0.2f);
			Gizmos.DrawCube(aGizmoCenter, new Vector3(0.8f, 1.75f, 1));
		}
		if (enemyType.ToString() == "model5")
		{
			aGizmoCenter = transform.position + new Vector3(0, -0.05f, 0);
			Gizmos.color = Color.red;
			Gizmos.DrawWireCube(aGizmoCenter, new Vector3(0.8f, 1.9f, 1));
			Gizmos.color = new Color(1, 0, 0, 0.2f);
			Gizmos.DrawCube(aGizmoCenter, new Vector3(0.8f, 1.9f, 1));
		}
	}

	public virtual void Update()
	{
		// `oldType` starts at the enum's zero value, so a spawn already set to that value keeps
		// its name until the type changes; otherwise it becomes e.g. "Enemy simple".
		if (enemyType != oldType)
		{
			gameObject.name = "Enemy " + enemyType;
			oldType = enemyType;
		}
	}

	/// <summary>
	/// For an unmatched type no coroutine starts, so nothing is built and this component stays on
	/// the object.
	/// </summary>
	public virtual void CreateEnemy()
	{
		if (enemyType.ToString() == "simple")
			StartCoroutine_Auto(CreateSimple());
		if (enemyType.ToString() == "model5")
			StartCoroutine_Auto(CreateModel5());
	}

	public virtual System.Collections.IEnumerator CreateModel5()
	{
		// Gives a name like "enemy-model5", which also prefixes every child created below.
		gameObject.name = "enemy-" + enemyType.ToString();
		// Keeps the enemy under a parent tagged "room" and detaches it from any other parent; with
		// no parent, nothing changes.
		if (transform.parent && transform.parent.tag != "room")
			transform.parent = null;
		// A trigger sphere of radius 5, centred 0.7 above the pivot, on a kinematic, fully frozen
		// rigidbody; the rigidbody lets the trigger report contacts while physics never moves the
		// object.
		SphereCollider aCollider = (SphereCollider)gameObject.AddComponent(typeof(SphereCollider));
		aCollider.isTrigger = true;
		aCollider.radius = 5f;
		aCollider.center = new Vector3(0, 0.7f, 0);
		Rigidbody aRigidbody = (Rigidbody)gameObject.AddComponent(typeof(Rigidbody));
		aRigidbody.isKinematic = true;
		aRigidbody.useGravity = false;
		aRigidbody.constraints = RigidbodyConstraints.FreezeAll;
		// Clears whatever tag the spawn marker carried.
		gameObject.tag = "Untagged";
		gameObject.AddComponent(typeof(AudioSource));
		// `audio` refers to the AudioSource added on the line above.
		audio.minDistance = 1f;
		// A separate hit box child on layer "EnemyHitBox", 0.7 by 1.7, with its own kinematic
		// frozen rigidbody so it registers as its own body.
		GameObject aHitBox = new GameObject(gameObject.name + "-hitBox");
		aHitBox.transform.parent = gameObject.transform;
		aHitBox.transform.localPosition = new Vector3(0.03f, -0.15f, 0);
		aHitBox.layer = LayerMask.NameToLayer("EnemyHitBox");
		BoxCollider aHitBoxCollider = (BoxCollider)aHitBox.AddComponent(typeof(BoxCollider));
		aHitBoxCollider.size = new Vector3(0.7f, 1.7f, 1);
		Rigidbody aHitBoxRigidbody = (Rigidbody)aHitBox.AddComponent(typeof(Rigidbody));
		aHitBoxRigidbody.isKinematic = true;
		aHitBoxRigidbody.useGravity = false;
		aHitBoxRigidbody.constraints = RigidbodyConstraints.FreezeAll;
		GameObject aSpriteObj = new GameObject(gameObject.name + "-sprite");
		aSpriteObj.transform.parent = gameObject.transform;
		aSpriteObj.transform.localPosition = Vector3.zero;
		tk2dSprite aSprite = (tk2dSprite)aSpriteObj.AddComponent(typeof(tk2dSprite));
		tk2dSpriteAnimator aAnimator = (tk2dSpriteAnimator)aSpriteObj.AddComponent(typeof(tk2dSpriteAnimator));
		// Both assets must exist at these Resources paths; otherwise the `as` casts give null and
		// the sprite calls that follow fail.
		tk2dSpriteAnimation aAnimCollection = Resources.Load("Sprites/Anims/Model5-Animations", typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
		tk2dSpriteCollectionData aSpriteCollection = Resources.Load("Sprites/Model5-Sprites Data/Model5-Sprites", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		aSprite.SetSprite(aSpriteCollection, aSpriteCollection.GetSpriteIdByName("model5-turn05"));
		aAnimator.Library = aAnimCollection;
		// The shoot particle, impact and laser children share the sprite collection and start with
		// their renderers off, so they stay hidden until something enables them; the laser has no
		// animator.
		GameObject aShootP = new GameObject(gameObject.name + "shootParticle");
		aShootP.transform.parent = gameObject.transform;
		aShootP.transform.localPosition = Vector3.zero;
		tk2dSprite aShootSp = (tk2dSprite)aShootP.AddComponent(typeof(tk2dSprite));
		tk2dSpriteAnimator aShootAnMtr = (tk2dSpriteAnimator)aShootP.AddComponent(typeof(tk2dSpriteAnimator));
		aShootSp.SetSprite(aSpriteCollection, aSpriteCollection.GetSpriteIdByName("ShootParticle01"));
		aShootAnMtr.Library = aAnimCollection;
		aShootP.renderer.enabled = false;
		GameObject aShootImp = new GameObject(gameObject.name + "shootImpact");
		aShootImp.transform.parent = gameObject.transform;
		aShootImp.transform.localPosition = Vector3.zero;
		tk2dSprite aShootImpSp = (tk2dSprite)aShootImp.AddComponent(typeof(tk2dSprite));
		tk2dSpriteAnimator aShootImpAnimator = (tk2dSpriteAnimator)aShootImp.AddComponent(typeof(tk2dSpriteAnimator));
		aShootImpSp.SetSprite(aSpriteCollection, aSpriteCollection.GetSpriteIdByName("bullet-impact01"));
		aShootImpAnimator.Library = aAnimCollection;
		aShootImp.renderer.enabled = false;
		GameObject aShootLaser = new GameObject(gameObject.name + "shootLaser");
		aShootLaser.transform.parent = gameObject.transform;
		aShootLaser.transform.localPosition = Vector3.zero;
		tk2dSprite aShootLaserSp = (tk2dSprite)aShootLaser.AddComponent(typeof(tk2dSprite));
		aShootLaserSp.SetSprite(aSpriteCollection, aSpriteCollection.GetSpriteIdByName("shootlaser"));
		aShootLaser.renderer.enabled = false;
		// punchRef sits under the sprite object and is registered as its attach point, with unused
		// attach points deactivated.
		GameObject aPunchRef = new GameObject("punchRef");
		aPunchRef.transform.parent = aSpriteObj.transform;
		aPunchRef.transform.localPosition = Vector3.zero;
		tk2dSpriteAttachPoint aAttchPnt = (tk2dSpriteAttachPoint)aSpriteObj.AddComponent(typeof(tk2dSpriteAttachPoint));
		aAttchPnt.deactivateUnusedAttachPoints = true;
		aAttchPnt.attachPoints.Add(aPunchRef.transform);
		// The grenade is spawned at the enemy's position with the prefab's own rotation, parented
		// to the enemy and deactivated; only its grenadeScript is handed on.
		GameObject prefab = (GameObject)Resources.Load("Prefabs/Grenade", typeof(GameObject));
		GameObject aGrenade = (GameObject)Instantiate(prefab, transform.position, prefab.transform.rotation);
		aGrenade.transform.parent = transform;
		aGrenade.active = false;
		grenadeScript gScript = (grenadeScript)aGrenade.GetComponent(typeof(grenadeScript));
		// One frame passes before the AI component is added and another before its fields are set,
		// so its Start has run by the time the references arrive and `isActive` is switched on.
		yield return null;
		model5 ia = (model5)gameObject.AddComponent(typeof(model5));
		yield return null;
		ia.punchRef = aPunchRef.transform;
		ia.hitBoxCollider = aHitBoxCollider;
		ia.shootParticle = aShootAnMtr;
		ia.impact = aShootImpAnimator;
		ia.shootLaser = aShootLaserSp;
		ia.grenade = gScript;
		ia.isActive = true;
		// Removes only this spawn component; the built enemy, its children and the new AI
		// component remain.
		Destroy(this);
		yield break;
	}

	public virtual System.Collections.IEnumerator CreateSimple()
	{
		// Unlike the model5 build, the name is the bare type name and the parent is left
		// untouched.
		gameObject.name = enemyType.ToString();
		SphereCollider aCollider = (SphereCollider)gameObject.AddComponent(typeof(SphereCollider));
		aCollider.isTrigger = true;
		aCollider.radius = 5f;
		Rigidbody aRigidbody = (Rigidbody)gameObject.AddComponent(typeof(Rigidbody));
		aRigidbody.isKinematic = true;
		aRigidbody.useGravity = false;
		aRigidbody.constraints = RigidbodyConstraints.FreezeAll;
		gameObject.AddComponent(typeof(AudioSource));
		audio.minDistance = 1f;
		// A blocker box on layer "lasersBlockers", sized and placed like the model5 hit box.
		GameObject aLaserBlk = new GameObject(gameObject.name + "-laserBlock");
		aLaserBlk.transform.parent = gameObject.transform;
		aLaserBlk.transform.localPosition = new Vector3(0.03f, -0.15f, 0);
		aLaserBlk.layer = LayerMask.NameToLayer("lasersBlockers");
		BoxCollider laserBlockCollider = (BoxCollider)aLaserBlk.AddComponent(typeof(BoxCollider));
		laserBlockCollider.size = new Vector3(0.7f, 1.7f, 1);
		Rigidbody laserBlockrigidbody = (Rigidbody)aLaserBlk.AddComponent(typeof(Rigidbody));
		laserBlockrigidbody.isKinematic = true;
		laserBlockrigidbody.useGravity = false;
		laserBlockrigidbody.constraints = RigidbodyConstraints.FreezeAll;
		GameObject aSpriteObj = new GameObject(gameObject.name + "-sprite");
		aSpriteObj.transform.parent = gameObject.transform;
		// The body sprite sits 1 unit below the pivot and uses a single tk2dAnimatedSprite with
		// the Cop assets, starting on the idle frame.
		aSpriteObj.transform.localPosition = new Vector3(0, -1f, 0);
		tk2dAnimatedSprite aSprite = (tk2dAnimatedSprite)aSpriteObj.AddComponent(typeof(tk2dAnimatedSprite));
		tk2dSpriteAnimation aAnimCollection = Resources.Load("Sprites/Anims/Cop-Animations", typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
		tk2dSpriteCollectionData aSpriteCollection = Resources.Load("Sprites/Cop-Sprites Data/Cop-Sprites", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		aSprite.SetSprite(aSpriteCollection, aSpriteCollection.GetSpriteIdByName("copIdle01"));
		aSprite.Library = aAnimCollection;
		gameObject.tag = "Untagged";
		GameObject aIcon = new GameObject(gameObject.name + "-icon");
		aIcon.transform.parent = gameObject.transform;
		aIcon.transform.localPosition = new Vector3(0, 1f, 0);
		tk2dSprite iIconSprite = (tk2dSprite)aIcon.AddComponent(typeof(tk2dSprite));
		iIconSprite.SetSprite(aSpriteCollection, aSpriteCollection.GetSpriteIdByName("actionIcon-taz"));
		// Four empty children whose only content is a transform marking a position: forward, down,
		// up and vertical.
		GameObject aBulletSlot = new GameObject(gameObject.name + "-bulletSlot");
		aBulletSlot.transform.parent = gameObject.transform;
		aBulletSlot.transform.localPosition = new Vector3(0.6f, 0.12f, 0);
		GameObject aBulletSlotDown = new GameObject(gameObject.name + "-bulletSlotDown");
		aBulletSlotDown.transform.parent = gameObject.transform;
		aBulletSlotDown.transform.localPosition = new Vector3(0.5f, -0.5f, 0);
		GameObject aBulletSlotUp = new GameObject(gameObject.name + "-bulletSlotUp");
		aBulletSlotUp.transform.parent = gameObject.transform;
		aBulletSlotUp.transform.localPosition = new Vector3(0.5f, 0.6f, 0);
		GameObject aBulletSlotVert = new GameObject(gameObject.name + "-bulletSlotVert");
		aBulletSlotVert.transform.parent = gameObject.transform;
		aBulletSlotVert.transform.localPosition = new Vector3(0, 0.85f, 0);
		yield return null;
		cop2 ia = (cop2)gameObject.AddComponent(typeof(cop2));
		yield return null;
		// Unlike model5, the cop2 component is given no references here; only `isActive` is set.
		ia.isActive = true;
		Destroy(this);
		yield break;
	}

	public new virtual void Main()
	{
	}
}
