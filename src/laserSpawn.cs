/*
 * Turns a spawn marker into a laser on its own GameObject and previews it in the editor.
 * `CreateLaser` adds a mesh with a laser material, a start sprite, an animated end sprite and a
 * looping positional sound. After one frame it adds laserScript, and after another it copies every
 * inspector field into it, calls `Activate` and destroys this spawn component. `OnDrawGizmos`
 * draws, for each laserType, the ray and arrowheads the settings describe, so the same fields
 * drive both the preview and the built laser.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class laserSpawn : MonoBehaviour
{
	/// <summary>
	/// Which fields matter depends on `type`: Static uses `direction` and `length`; Moving adds
	/// `to` as an offset from the spawn position; Rotating uses `from` and `to` as directions, or
	/// `transform.right` when `constantRotation` is set.
	/// </summary>
	public laserType type;
	public float length;
	public Vector3 direction;
	public Vector3 from;
	public Vector3 to;
	public float speed;
	public bool constantRotation;
	public bool blinking;
	public float blinkRate;
	public float blinkOffset;

	public virtual IEnumerator CreateLaser()
	{
		// Produces a name like "laserStatic", which prefixes the two sprite children.
		gameObject.name = "laser" + type.ToString();
		MeshFilter meshFilter = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
		meshFilter.mesh = Resources.Load("Meshes/laser-mesh", typeof(Mesh)) as Mesh;
		gameObject.AddComponent(typeof(MeshRenderer));
		renderer.material = Resources.Load("Materials/laser-material", typeof(Material)) as Material;
		// Both end sprites sit at local z -0.5, in front of the mesh; only the end sprite is later
		// handed to the script.
		GameObject aStart = new GameObject(gameObject.name + "-start");
		aStart.transform.parent = gameObject.transform;
		aStart.transform.localPosition = new Vector3(0, 0, -0.5f);
		tk2dSprite aStartSP = (tk2dSprite)aStart.AddComponent(typeof(tk2dSprite));
		tk2dSpriteCollectionData spriteCollection = Resources.Load("Sprites/FX-Sprites Data/FX-Sprites", typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		aStartSP.SetSprite(spriteCollection, spriteCollection.GetSpriteIdByName("laser-start01"));
		GameObject aEnd = new GameObject(gameObject.name + "-end");
		aEnd.transform.parent = gameObject.transform;
		aEnd.transform.localPosition = new Vector3(0, 0, -0.5f);
		tk2dSprite aEndSp = (tk2dSprite)aEnd.AddComponent(typeof(tk2dSprite));
		tk2dSpriteAnimator aEndAnim = (tk2dSpriteAnimator)aEnd.AddComponent(typeof(tk2dSpriteAnimator));
		tk2dSpriteAnimation aAnimCollection = Resources.Load("Sprites/Anims/FX-Animations", typeof(tk2dSpriteAnimation)) as tk2dSpriteAnimation;
		aEndSp.SetSprite(spriteCollection, spriteCollection.GetSpriteIdByName("laser-end"));
		aEndAnim.Library = aAnimCollection;
		aEndAnim.playAutomatically = true;
		aEndAnim.Play();
		// This local shadows the inherited `audio` property; linear rolloff gives full volume
		// within 1.5 units, fading to silence at 5.
		AudioSource audio = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		audio.clip = Resources.Load("Sounds/FX/Enemies/laser01", typeof(AudioClip)) as AudioClip;
		audio.loop = true;
		audio.minDistance = 1.5f;
		audio.maxDistance = 5;
		audio.rolloffMode = AudioRolloffMode.Linear;
		audio.Play();
		// The two yields mean the script exists for a frame before it is configured, and
		// `Activate` runs only after every field has been copied.
		yield return null;
		laserScript lScript = (laserScript)gameObject.AddComponent(typeof(laserScript));
		yield return null;
		lScript.endSprite = aEnd.transform;
		lScript.rayMesh = meshFilter.mesh;
		lScript.type = type;
		lScript.length = length;
		lScript.direction = direction;
		lScript.from = from;
		lScript.to = to;
		lScript.speed = speed;
		lScript.constantRotation = constantRotation;
		lScript.blinking = blinking;
		lScript.blinkRate = blinkRate;
		lScript.blinkOffset = blinkOffset;
		lScript.Activate();
		// Removes only this spawn component; the mesh, sprites, sound and laserScript stay.
		Destroy(this);
	}

	/// <summary>
	/// Each arrowhead is two rays of 0.25 from the tip, made by turning the reversed direction by
	/// ±25° about z; for direction (1,0,0) and length 3, the shaft reaches x+3 and the barbs point
	/// back at 155° and 205°.
	/// </summary>
	public virtual void OnDrawGizmos()
	{
		Vector3 render;
		Gizmos.color = Color.red;
		if (type == laserType.Static)
		{
			render = direction.normalized * length;
			Gizmos.DrawSphere(transform.position, 0.2f);
			Gizmos.color = Color.white;
			Gizmos.DrawRay(transform.position, render);
			Gizmos.DrawRay(transform.position + render, Quaternion.AngleAxis(-25, Vector3.forward) * -direction.normalized * 0.25f);
			Gizmos.DrawRay(transform.position + render, Quaternion.AngleAxis(25, Vector3.forward) * -direction.normalized * 0.25f);
		}
		if (type == laserType.Moving)
		{
			// `to` is relative to the spawn, so the moving laser's end point is drawn at spawn
			// position plus `to`.
			Vector3 aTo = to + transform.position;
			render = direction.normalized * length;
			Gizmos.DrawSphere(transform.position, 0.2f);
			Gizmos.DrawSphere(aTo, 0.1f);
			Gizmos.DrawLine(transform.position, aTo);
			Gizmos.color = Color.white;
			Gizmos.DrawRay(transform.position, render);
			Gizmos.DrawRay(transform.position + render, Quaternion.AngleAxis(-25, Vector3.forward) * -direction.normalized * 0.25f);
			Gizmos.DrawRay(transform.position + render, Quaternion.AngleAxis(25, Vector3.forward) * -direction.normalized * 0.25f);
		}
		if (type == laserType.Rotating)
		{
			if (constantRotation)
			{
				Gizmos.DrawSphere(transform.position, 0.2f);
				Gizmos.color = Color.white;
				// A constant rotation has no fixed range, so only the current `transform.right`
				// ray is shown.
				Gizmos.DrawRay(transform.position, transform.right * length);
				Gizmos.DrawRay(transform.position + transform.right * length, Quaternion.AngleAxis(-25, Vector3.forward) * -transform.right.normalized * 0.25f);
				Gizmos.DrawRay(transform.position + transform.right * length, Quaternion.AngleAxis(25, Vector3.forward) * -transform.right.normalized * 0.25f);
			}
			else
			{
				// `from` and `to` are normalized, so only their directions matter; both are drawn
				// at the full `length`.
				Vector3 aFrom = from.normalized * length;
				Vector3 aTo = to.normalized * length;
				Gizmos.DrawSphere(transform.position, 0.2f);
				Gizmos.color = Color.white;
				Gizmos.DrawRay(transform.position, aFrom);
				Gizmos.DrawRay(transform.position + aFrom, Quaternion.AngleAxis(-25, Vector3.forward) * -from.normalized * 0.25f);
				Gizmos.DrawRay(transform.position + aFrom, Quaternion.AngleAxis(25, Vector3.forward) * -from.normalized * 0.25f);
				Gizmos.DrawRay(transform.position, aTo);
				Gizmos.DrawRay(transform.position + aTo, Quaternion.AngleAxis(-25, Vector3.forward) * -to.normalized * 0.25f);
				Gizmos.DrawRay(transform.position + aTo, Quaternion.AngleAxis(25, Vector3.forward) * -to.normalized * 0.25f);
			}
		}
	}

	public new virtual void Main()
	{
	}
}
