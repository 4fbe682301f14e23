/*
 * Walks the object forward each frame; when a 0.5-unit forward ray hits something, it snaps x and
 * z to whole units and turns 5 degrees per frame until the yaw reaches a target. The turnAround
 * flag decides whether Update walks or turns, and each finished turn moves the target 90 degrees
 * on. Parenter runs from Start for the object's whole life, reparenting it every half second.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class SimplePathSeeker01 : MonoBehaviour
{
	public int rotateSpeed;
	public int walkSpeed;
	private float targetRotation;
	private bool turnAround;
	
	 public SimplePathSeeker01 ()
	{
		rotateSpeed = 120;
		walkSpeed = 2;
	}
	
	public virtual IEnumerator Start ()
	{
		yield return StartCoroutine(Parenter());
	}
	
	public virtual void Update ()
	{
		// While the wall stays within 0.5 units, this sets turnAround again every frame, so the
		// object keeps turning until the way ahead is clear.
		if ((Physics.Raycast(transform.position,transform.forward,0.5f))) {
			transform.position = new Vector3(Mathf.Round(transform.position.x),transform.position.y,Mathf.Round(transform.position.z));
			turnAround = true;
		}
		if ((turnAround)) {
			AvoidWall();
		} else {
			WalkForward();
		}
	}
	
	public virtual void WalkForward ()
	{
		transform.position = transform.position + transform.forward * Time.deltaTime * walkSpeed;
	}
	
	public virtual void AvoidWall ()
	{
		if (targetRotation == 360 || targetRotation > 360 || targetRotation < 0) {
			targetRotation = 0;
		}
		// Example: with target 180 and yaw 90, it takes 18 steps of +5 before the rounded yaw
		// matches.
		if ((Mathf.Repeat(Mathf.Round(transform.eulerAngles.y), 360) != targetRotation)) {
			Vector3 angles = transform.eulerAngles;
			angles.y = transform.eulerAngles.y + 5;
			transform.eulerAngles = angles;
		} else {
			Vector3 angles = transform.eulerAngles;
			angles.y = Mathf.Round(transform.eulerAngles.y);
			transform.eulerAngles = angles;
			turnAround = false;
			if (Mathf.Round(transform.eulerAngles.y) != 0 && Mathf.Round(transform.eulerAngles.y) != 90 && Mathf.Round(transform.eulerAngles.y) != 180 && Mathf.Round(transform.eulerAngles.y) != 270 && Mathf.Round(transform.eulerAngles.y) != 360) {
				return;
			}
			// A yaw of 270 gives 360 here, and the first check wraps that to 0 on the next call.
			targetRotation = Mathf.Round(transform.eulerAngles.y) + 90;
		}
	}
	
	public virtual IEnumerator Parenter ()
	{
		while (true) {
			RaycastHit hit = new RaycastHit();
			if ((Physics.Raycast(transform.position,-transform.up,out hit,3))) {
				transform.parent = hit.transform.parent;
			} else {
				transform.parent = null;
			}
			yield return new WaitForSeconds(0.5f);
		}
	}
	
}
