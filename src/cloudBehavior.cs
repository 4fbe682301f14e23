using UnityEngine;

[System.Serializable]
public class cloudBehavior : MonoBehaviour {
	
	private float randomSpeed;
	
	public virtual void Awake() {
		randomSpeed = Random.Range(0.4f, 0.7f);
	}
	
	public virtual void Update() {
		if (!UserInterfaceManager.isFrozen && !levelManager.glitchMode) {
			// Clouds drift left and are removed once past x = -16.
			if (transform.position.x >= -16) {
				float Dadpos = transform.position.x - Time.deltaTime * randomSpeed;
				Vector3 _temp133 = transform.position;
				_temp133.x = Dadpos;
				transform.position = _temp133;
			}
			else {
			Destroy(gameObject);
			}
		}
	}
	
	public virtual void Main() {
	}
}
