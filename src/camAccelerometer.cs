/*
 * Moves this object in the screen plane by device tilt each frame, then turns the cam object to
 * look at it.
 */
using UnityEngine;

[System.Serializable]
public class camAccelerometer : MonoBehaviour 
{
	public float speed = 10f;
	public GameObject cam;
	
	public void Update()
	{
		Vector3 dir = Vector3.zero;

		dir.y = -Input.acceleration.y;
		dir.x = Input.acceleration.x;
		
		if(dir.sqrMagnitude > 1) dir.Normalize();
		
		dir *= Time.deltaTime;

		transform.Translate (dir * speed);
		cam.transform.LookAt(this.transform);
	}
}
