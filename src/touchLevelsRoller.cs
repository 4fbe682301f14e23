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
	float tempAnchorOffset;
	public float smoothTime = 0.3f;
	
	#endregion
	
	
	#region Private vars
	
	float velocity;
	
	#endregion
	
	public void  Awake (){
		tempAnchorOffset = storyAnchor.relativeOffset.y;
	}
	public void  On_TouchStart ( Gesture gesture  ){
		if(!LaunchLevelPopUp.active && !OptionMenuPanel.active && gesture.touchCount <= 1){
			tempAnchorOffset = storyAnchor.relativeOffset.y;
			// Positions are stored as fractions of screen height, so drag distance is
			// resolution-independent; dragging 270 px on a 1080 px screen moves the anchor 0.25.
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
		
		// Runs every frame, touching or not, and eases toward the last drag target.
		float tarpos = touchPos - startPos;
		float tarTargAnchor = tempAnchorOffset + tarpos;
		
		// Keeps the story offset between 0 and 1.
		tarTargAnchor = Mathf.Clamp(tarTargAnchor, 0, 1);
		float tarAnchor = Mathf.SmoothDamp (storyAnchor.relativeOffset.y, tarTargAnchor, ref velocity, smoothTime);
		storyAnchor.relativeOffset.y = tarAnchor;
		
	}
}
