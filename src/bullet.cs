/*
 * Moves a spawned projectile along its local negative X at ten units per second, fades it out near
 * the end of its one-second life and destroys it. If it touches any collider other than the player
 * hitbox after a short delay, it spawns an impact effect where it is and is destroyed.
 */
using UnityEngine;

[System.Serializable]
public class bullet : MonoBehaviour {
	
	
	private float lifeTimer;
	private tk2dSprite sprite;
	private GameObject impact;
	
	public virtual void Awake() {
		sprite = (tk2dSprite)gameObject.GetComponent(typeof(tk2dSprite));
		impact = Resources.Load("Prefabs/impactBullet") as GameObject;
		// The extra 90° yaw lines the travel axis used in Update up with the direction the spawner
		// aimed the bullet.
		transform.rotation = transform.rotation * Quaternion.Euler(0, 90, 0);
	}

	public virtual void Update() {
		if (!UserInterfaceManager.isFrozen) {
			lifeTimer += Time.deltaTime;
			transform.Translate(-Vector3.right * Time.deltaTime * 10);
			if (lifeTimer > 0.75) {
				Color spriteColor = sprite.color;
				// Alpha drops 4 per second from 0.75 s, so a fully opaque sprite reaches zero just
				// as the one-second removal happens.
				spriteColor.a -= Time.deltaTime * 4;
				sprite.color = spriteColor;
			}
			if (lifeTimer >= 1) {
				Destroy(gameObject);
			}
		}
	}

	public virtual void OnTriggerEnter(Collider other) {
		// Hits in the first 0.1 s are ignored.
		if ((lifeTimer > 0.1) && other.gameObject.name != "player-hitbox") {
			Instantiate(impact, transform.position, transform.rotation);
			Destroy(gameObject);
		}
	}

	public virtual void Main() {
	}
}
