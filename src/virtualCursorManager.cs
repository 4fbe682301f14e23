/*
 * In glitch mode this shows a cursor that follows the mouse or joystick and pulses while
 * glitching. It publishes its press state, position and swipe direction through static fields. It
 * also sends TouchStart and TouchUp to the current matrix object. Outside glitch mode it is hidden
 * and parked at z -20 over the matrix center or the player hitbox. Awake resets the static fields
 * so values from an earlier scene do not carry over, and it needs playerscript.hitBox to be set
 * already.
 */
using UnityEngine;

[System.Serializable]
public class virtualCursorManager : MonoBehaviour{
	
	[System.NonSerialized]
	public static Vector3 touchPos;
	
	[System.NonSerialized]
	public static bool touchDown;
	
	[System.NonSerialized]
	public static Vector2 normSwipeVector;
	
	[System.NonSerialized]
	public static GameObject currentMatrix;
	
	[System.NonSerialized]
	public static Transform currentMatrixConnector;
	
	[System.NonSerialized]
	public static GameObject currentMatrixCenter;

	[System.NonSerialized]
	public static bool horizontalMove;
	
	
	int inputType; 
	
	Transform player;
	
	tk2dSprite sprite;
	
	
	
	


	public void  Awake (){
		// A value of 1 selects joystick axes; any other value uses the mouse.
		inputType = PlayerPrefs.GetInt("Controls", 0);
		touchPos = Vector3.zero;
		touchDown = false;
		normSwipeVector = Vector2.zero;
		currentMatrix = null;
		currentMatrixCenter = null;
		horizontalMove = false;
		
		player = playerscript.hitBox.transform;
		
		sprite = gameObject.GetComponent<tk2dSprite>();

	}


	public void  Update (){
		if(levelManager.glitchMode){
			renderer.enabled = true;
			
			#region Update cursor Position
			// At full deflection the joystick moves the cursor 20 units per second. The mouse
			// position is projected from the main camera at depth 10.
			if(inputType == 1) transform.position+= new Vector3 (Input.GetAxis("Horizontal"),Input.GetAxis("Vertical"),0)*Time.deltaTime*20;
			else transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x,Input.mousePosition.y,10));

			#endregion
			
			#region Cursor "beat" animation
			if(levelManager.isGlitching){
				// PingPong over Time.time*6 goes from 0 to 1 and back every third of a second.
				// This shrinks the sprite from 0.9 to 0.85 and raises alpha from 0.8 to 1.
				float lerpVal = Mathf.PingPong(Time.time*6, 1);
				
				float scaleX = Mathf.SmoothStep(0.9f, 0.85f, lerpVal);
				Vector3 spriteScale = sprite.scale;
				spriteScale.x = scaleX;
				sprite.scale = spriteScale;
				
				float scaleY = Mathf.SmoothStep(0.9f, 0.85f, lerpVal);
				spriteScale = sprite.scale;
				spriteScale.y = scaleY;
				sprite.scale = spriteScale;
				
				float alpha = Mathf.SmoothStep(0.8f, 1, lerpVal);
				Color spriteColor = sprite.color;
				spriteColor.a = alpha;
				sprite.color = spriteColor;
			}
			#endregion
			
			#region Input Controls
			// On the press frame the GetButton branch below also runs, so touchDown is set in the
			// same frame.
			if(Input.GetButtonDown("Fire1")){
				//show an animation in cursor outline
				sprite.scale = new Vector3(0.9f,0.9f,1);
				
				//start touching
				touchPos = transform.position;
				if(currentMatrix != null)currentMatrix.SendMessage("TouchStart");
			}
			
			if(Input.GetButton("Fire1")){
				touchDown = true;
				
				touchPos = transform.position;
				
				// Normalizing keeps only the direction of movement, and no movement gives a zero
				// vector.
				if(inputType == 1) normSwipeVector = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")).normalized;
				else normSwipeVector = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")).normalized;
			}
			if(Input.GetButtonUp("Fire1")){
				//show an animation in cursor outline
				sprite.scale = Vector3.one;
				
				//End touch (cf gesture)
				if(currentMatrix != null)currentMatrix.SendMessage("TouchUp");
				
				touchDown = false;
			}
			
			#endregion
			
			#region Keep cursor on Screen
			// X and y are clamped separately to the world rectangle between viewport corners (0,0)
			// and (1,1), so the cursor stays on screen.
			Vector3 boundBottom = Camera.main.ViewportToWorldPoint(new Vector3(0,0,0));
			Vector3 boundTop = Camera.main.ViewportToWorldPoint(new Vector3(1,1,0));
			Vector3 clampedPos = transform.position;
			clampedPos.x = Mathf.Clamp(transform.position.x, boundBottom.x, boundTop.x);
			transform.position = clampedPos;
			clampedPos = transform.position;
			clampedPos.y = Mathf.Clamp(transform.position.y, boundBottom.y, boundTop.y);
			transform.position = clampedPos;
			#endregion
		}
		else{
			// Hiding only the renderer keeps this Update running, so the cursor keeps tracking its
			// anchor point.
			renderer.enabled = false;
			//if i'm on a matrix aim the middle of the matrix ; else i aim my hitbox (matrix programing)
			if(currentMatrixCenter)transform.position = new Vector3(currentMatrixCenter.transform.position.x, currentMatrixCenter.transform.position.y,-20);
			else transform.position = new Vector3(player.position.x, player.position.y,-20);
		}
		
		
	}
	
	

	


}
