/*
 * Drifts a cloud left at a random 0.4–0.7 units per second, paused while frozen or in glitch mode,
 * and destroys it once x falls below -16.
 */
using UnityEngine;

[System.Serializable]
public class cloudBehavior : MonoBehaviour {
	
	private float randomSpeed;
	
	public virtual void Awake() {
		randomSpeed = Random.Range(0.4f, 0.7f);
	}
	
	public virtual void Update() {
		if (!UserInterfaceManager.isFrozen && !levelManager.glitchMode) {
			if (transform.position.x >= -16) {
				Vector3 pos = transform.position;
				pos.x -= Time.deltaTime * randomSpeed;
				transform.position = pos;
			}
			else {
			Destroy(gameObject);
			}
		}
	}
	
	public virtual void Main() {
	}
}
