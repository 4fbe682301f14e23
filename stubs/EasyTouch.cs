// Stand-in for EasyTouch's Gesture (what On_TouchStart/On_TouchDown/On_TouchUp receive), written from the calls in src/.
using UnityEngine;

public class Gesture
{
	public Vector2 position;
	public int touchCount = 1;
}
