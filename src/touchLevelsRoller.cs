/*
 * Scrolls the story panel up and down with one-finger drags. Touch start records the panel offset
 * and the finger height, and touch down updates the height. Update eases the anchor toward the
 * start offset plus the drag distance. Drags are ignored while the launch pop-up or the options
 * panel is open.
 */
using UnityEngine;

[System.Serializable]
public class touchLevelsRoller : MonoBehaviour{
	
	#region public vars
	public UIAnchor storyAnchor;
	public GameObject OptionMenuPanel;
	public GameObject LaunchLevelPopUp;
	public UICheckbox optionButton;
	float startPos;
	float touchPos;
	float dragStartOffset;
	public float smoothTime = 0.3f;
	
	#endregion
	
	
	#region Private vars
	
	float velocity;
	
	#endregion
	
	public void  Awake (){
		dragStartOffset = storyAnchor.relativeOffset.y;
	}
	public void  On_TouchStart ( Gesture gesture  ){
		if(!LaunchLevelPopUp.active && !OptionMenuPanel.active && gesture.touchCount <= 1){
			dragStartOffset = storyAnchor.relativeOffset.y;
			// Dividing by Screen.height makes a drag across the full screen height move the offset
			// by 1.
			startPos = gesture.position.y/Screen.height;
			touchPos = startPos;
		}
	}
	public void  On_TouchDown ( Gesture gesture  ){
		if(!LaunchLevelPopUp.active && !OptionMenuPanel.active && gesture.touchCount <= 1){
			touchPos = gesture.position.y/Screen.height;
		}

	}
	public void  On_TouchUp ( Gesture gesture  ){
		if(gesture.touchCount <= 1){
			
		}
	}
	public void  Update (){
		
		float dragDelta = touchPos - startPos;
		float targetOffset = dragStartOffset + dragDelta;
		
		// Clamping to 0..1 keeps the panel inside its scroll range however far the finger travels.
		targetOffset = Mathf.Clamp(targetOffset, 0, 1);
		storyAnchor.relativeOffset.y = Mathf.SmoothDamp (storyAnchor.relativeOffset.y, targetOffset, ref velocity, smoothTime);
		
	}
}
