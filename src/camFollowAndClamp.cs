/*
 * Smoothly moves the camera toward the Player-tagged object each frame, optionally pinning its
 * height to the start position, clamping x to a range, and nudging both by device tilt. The target
 * and starting position are captured once in Awake.
 */
using UnityEngine;

[System.Serializable]
public class camFollowAndClamp : MonoBehaviour {
	
	//******************* PUBLIC VARIABLES

	public bool activateFollow;
	public bool activateXClamp;
	
	public float minCamPosX = 12f;
	public float maxCamPosX;
	
	public bool activateYLock;

	public float dampTime = 0.3f;
	public float parallaxBoost = 1f;

	public bool accelerometer;
	public float accelerometerBoost = 100;

	public bool glitchCamShake;

	//******************* PRIVATE VARIABLES

	private Transform target; 
	private Vector3 velocity = Vector3.zero; 
	private Vector3 initialCamPos;
	
	//********************************************* AWAKE
	public void Awake()
	{
		//Grab player
		target = GameObject.FindGameObjectWithTag ("Player").transform;		
		initialCamPos = this.transform.position;
	}
	
	public void Update () 
	{
		//*********************************** FOLLOW
		if(target && activateFollow)
		{
			Vector3 point = target.position * parallaxBoost;

			Vector3 targetViewportPos = camera.WorldToViewportPoint(target.position);

			// Delta runs from the world point at the viewport centre, at the target's depth, to
			// the target position scaled by parallaxBoost; adding it to the camera position
			// centres that point.
			Vector3 delta = point - camera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, targetViewportPos.z)); 

			Vector3 destination = transform.position + delta;

			Vector3 accel = Vector3.zero;

			if(accelerometer)
			{
				accel.y = Input.acceleration.y;
				accel.x = Input.acceleration.x;
				
				if(accel.sqrMagnitude > 1) accel.Normalize();
				
				accel *= Time.deltaTime * accelerometerBoost;
			}

			//Y LOCK
			if(activateYLock)
			{
				destination.y = initialCamPos.y + accel.y;
			}

			//CLAMP
			if(activateXClamp)
			{
				// Tilt is added after clamping, so it can push x past the limits.
				destination.x = Mathf.Clamp (destination.x, minCamPosX, maxCamPosX) + accel.x;
			}

			transform.position = Vector3.SmoothDamp(transform.position, destination, ref velocity, dampTime);	
		}
	}
}
