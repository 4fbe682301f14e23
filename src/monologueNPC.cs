using UnityEngine;
using System.Collections;

[System.Serializable]
public class monologueNPC : MonoBehaviour
{

	//******************* PUBLIC VARIABLES

	public Color bubbleColor = Color.clear;
	public Color textColor = new Color(1f,1f,1f,0f);
	public string french;
	public string english;
	public Vector2 offsetDial;//offset the position of the dialog

	//******************* PRIVATE VARIABLES
	private Transform player;
	private float lerpFactor;
	private float oldLerpFactor;
	private bool playerNear;
	private Transform thisTransform;
	private Transform bubble;
	private tk2dSprite bubbleBgSprite;
	private tk2dTextMesh bubbleTextMesh;
	private string text;
	private string startingLanguage = "French";

	//********************************************* AUTO SETUP
	[ContextMenu ("SetUpNPC")]
	public void SetUpNPC ()
	{
		//Rename
		gameObject.name = "NPC";

		//Position
		this.transform.position = new Vector3( this.transform.position.x, this.transform.position.y, 0f);

		//Layer
		this.gameObject.layer = LayerMask.NameToLayer("Detectors");

		//Add Rigibody if doesn't have one
		if(!this.gameObject.rigidbody) this.gameObject.AddComponent("Rigidbody");
		
		//Add collider if doesn't have one
		if(!this.gameObject.collider) this.gameObject.AddComponent("SphereCollider");
		
		//Rigidbody config: 
		this.transform.rigidbody.useGravity=false;
		this.transform.rigidbody.isKinematic=true;
		this.transform.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		
		//Collider config: 
		this.transform.collider.isTrigger=true;
	}

	//SHOW ME A GIZMO
	public void OnDrawGizmos()
	{
		//a reference for the collider
		SphereCollider col = this.GetComponent(typeof(SphereCollider)) as SphereCollider;

		//text position
		Vector3 fromHere;
		fromHere = new Vector3(offsetDial.x, offsetDial.y , 0f) + transform.position;

		//dialog origin point
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(fromHere,0.3f);

		//COLLIDER
		if(col)
		{
			
			//sphere around collider
			Gizmos.color = new Color(1f,1f,1f,0.2f);
			Gizmos.DrawSphere( this.transform.position, col.radius);
			
			//circle around
			Gizmos.color = new Color(1f,1f,1f,0.4f);
			Gizmos.DrawWireSphere( this.transform.position, col.radius);
		}
	}

	/// <summary>
	/// Start waits one second before looking up the bubble, its parts and the player. The trigger
	/// handlers and Update use these references, so they rely on that wait being over.
	/// </summary>
	public IEnumerator Start ()
	{
		yield return new WaitForSeconds(1f);

		bubble = GameObject.FindGameObjectWithTag("bubble").transform;
		bubbleBgSprite = (tk2dSprite) bubble.Find("BgSprite").GetComponent(typeof(tk2dSprite));
		bubbleTextMesh = (tk2dTextMesh) bubble.Find("TextMesh").GetComponent(typeof(tk2dTextMesh));
		thisTransform = this.transform;

		//initial fade
		bubbleColor.a = 0;
		textColor.a = 0;

		// When no language is stored, this defaults to French. Any stored value other than
		// "French" selects the English text.
		if(PlayerPrefs.GetString("Language", startingLanguage) == "French") text = french;
		else text = english;

		//Grab the player
		player = GameObject.FindGameObjectWithTag("Player").transform;
	}

	/// <summary>
	/// Any collider entering the trigger counts, once Start has found the bubble. Update then
	/// decides the fade direction from the player's distance alone.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		if(!bubble) return;
		playerNear = true;
		// This moves the shared bubble to this NPC's offset and gives it this NPC's colours, whose
		// alpha is 0, so the fade starts invisible.
		lerpFactor = 0;
		bubble.position = new Vector3(thisTransform.position.x + offsetDial.x, thisTransform.position.y + offsetDial.y, bubble.position.z); 
		bubbleTextMesh.text = text;
		bubbleTextMesh.color = textColor;
		bubbleBgSprite.color = bubbleColor;

	}

	public void OnTriggerExit(Collider other)
	{
		playerNear = false;
	}

	//******************* LERP TEXT
	public void Update() 
	{
		// Update keeps running after exit until lerpFactor reaches 0, so the fade-out can finish.
		if(!playerNear && (lerpFactor == 0)) return;

		// The fade threshold of 1 unit is separate from the collider radius.
		float dist = Vector3.Distance(player.position, this.transform.position);

		//UP
		if(dist < 1)
		{
			// At 5 per second, a full fade in or out takes 0.2 s.
			lerpFactor += Time.deltaTime * 5;
		}
		//DOWN
		else
		{
			lerpFactor -= Time.deltaTime * 5;
		}

		lerpFactor = Mathf.Clamp01(lerpFactor);

		// Once alpha settles at 0 or 1, the bubble is no longer redrawn.
		if(oldLerpFactor == lerpFactor) return;

		 oldLerpFactor = lerpFactor;

		 float lerp = Mathf.Lerp(0,1, lerpFactor);
		 Color tempColor = bubbleTextMesh.color;
		 tempColor.a = lerp; 
		 bubbleTextMesh.color = tempColor;

		 //text
		 float tempAlpha = bubbleTextMesh.color.a;

		 //background
		 Color tempColorBg = bubbleBgSprite.color;
		 // The background alpha always follows the text alpha.
		 tempColorBg.a = tempAlpha; 
		 bubbleBgSprite.color = tempColorBg;

		 //refresh
		 bubbleTextMesh.Commit();

		 //text posotion
		 float lerpVerticalPos = Mathf.Lerp(thisTransform.position.y + offsetDial.y, thisTransform.position.y + offsetDial.y + 0.1f, lerpFactor);
		 // The bubble rises 0.1 units as it fades in.
		 Vector3 tempBubblePos = bubble.position;
		 tempBubblePos.y = lerpVerticalPos;
		 bubble.position = tempBubblePos; 
	}
}
