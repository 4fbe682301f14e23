/*
 * Drives a patrolling enemy guard as a per-frame state machine. Each active, unfrozen frame,
 * Update calls AnalyseRays, which casts one sight ray at the player's hitbox while something is
 * inside the trigger sphere, and sets the shared flags tracking and searching and the vectors
 * directionPoint and relativePoint. PerformAction then runs one step of the current AIState and
 * reads those results. The guard patrols along ledges with Idle, Walk and Turn. Spotting the
 * player leads through Exclam and Alert to Attack, losing sight leads to Search, and a Fire2 press
 * from close behind leads to KnockOut. Awake must run before Start, because Start uses the vision
 * object that Awake creates.
 */
using UnityEngine;
using System.Collections;
using System;

[Serializable]
public class cop2 : MonoBehaviour {

	/// <summary>
	/// Awake overwrites this with the solid-geometry layers, so the inspector value is never used;
	/// wall, floor and ground checks cast against it.
	/// </summary>
	public LayerMask staticEnvMask;
	/// <summary>
	/// Awake also overwrites this. It leaves out AddSolidSeeThrough, so sight rays pass through
	/// see-through solids while still hitting opaque ones and the player hitbox.
	/// </summary>
	public LayerMask viewMasks;
	/// <summary>
	/// The states rewrite this value: 5 while patrolling and 2 during Turn. It also limits the
	/// sight ray in AnalyseRays.
	/// </summary>
	public float viewLength = 5f;
	/// <summary>
	/// AnalyseRays uses the value 90 to mean the narrow forward patrol cone; 360 is the all-round
	/// cone used while turning or alerted.
	/// </summary>
	public float viewAngle = 90f;
	public float viewDensity = 32f;
	/// <summary>
	/// Awake jitters this by ±0.2 and clamps it to [1.1, 1.6], so the default of 1.3 ends up
	/// between 1.1 and 1.5.
	/// </summary>
	public float speed = 1.3f;
	/// <summary>
	/// Seconds counted by shootTimer after a shot before Attack returns to Alert; the 0.25 s
	/// wind-up counts toward it.
	/// </summary>
	public float shootRate = 0.3f;
	public float searchTime = 10f;
	[HideInInspector] public bool isActive;
	
	public AIState state;
	
	[HideInInspector] public Transform playerHitboxTransform;
	/// <summary>
	/// Set by the trigger callbacks for any collider, so it only gates when sight rays are cast.
	/// </summary>
	bool playerNear;
	Vector3 playerHitboxSearchPos;
	/// <summary>
	/// Vertical offset swept over the hitbox so the single sight ray scans it from top to bottom.
	/// </summary>
	float pingpong;
	
	Transform thisTransform;
	Transform visionTr;
	vision visionSetup;
	GameObject sprite;
	tk2dAnimatedSprite spriteAnim;
	Transform icon;
	Transform bulletSlotDown;
	Transform bulletSlot;
	Transform bulletSlotUp;
	Transform bulletSlotVert;
	GameObject bullet;
	GameObject exclam;
	
	[HideInInspector] public bool tracking;
	/// <summary>
	/// Holds the last value of tracking that Alert handled, so Alert can act once on each change.
	/// </summary>
	[HideInInspector] public bool oldTracking;
	[HideInInspector] public bool searching;
	Vector3 directionPoint;
	Vector3 savedDirectionPoint;
	Vector3 savedPlayerPos;
	float savedDistance;
	Vector3 relativePoint;
	float idleTimer;
	float exclamTimer;
	float shootTimer;
	float searchTimer;
	float koTimer;
	bool hasShot;
	/// <summary>
	/// Starts above 6 so the first Walk frame runs the wall and edge checks at once.
	/// </summary>
	int rayTimer = 15;
	float yVelocity;
	/// <summary>
	/// Ground height the body eases toward; SmoothDamp keeps its speed in yVelocity.
	/// </summary>
	float yTarget;

public void Awake (){

		int staticEnvLayer = LayerMask.NameToLayer("SolidStaticEnv");
		int addStaticSoldOpaqueLayer = LayerMask.NameToLayer("AddSolidOpaque");
		int addStaticSoldSeeThroughLayer = LayerMask.NameToLayer("AddSolidSeeThrough");
		// Each layer index becomes one bit of the mask.
		staticEnvMask =  ((1 << staticEnvLayer) | (1 << addStaticSoldOpaqueLayer) | (1 << addStaticSoldSeeThroughLayer));
		
		int staticEnvLayerVision = LayerMask.NameToLayer("SolidStaticEnv");
		int playerLayer = LayerMask.NameToLayer("playerHitBox");
		int addStaticSoldOpaqueLayerVision = LayerMask.NameToLayer("AddSolidOpaque");
		viewMasks =  ((1 << staticEnvLayerVision) | (1 << playerLayer) | (1 << addStaticSoldOpaqueLayerVision));
		
		thisTransform = transform;
		idleTimer = UnityEngine.Random.Range(-2.1f,0f);
		
		// Pins the depth to 0.025; Walk repeats this every frame.
		thisTransform.position = new Vector3 (thisTransform.position.x ,thisTransform.position.y,0.025f);
		
		speed = speed + UnityEngine.Random.Range(-0.2f,0.2f);
		speed = Mathf.Clamp(speed,1.1f,1.6f);
		
		SphereCollider col = (SphereCollider)GetComponent(typeof(SphereCollider));
		// The trigger reaches one unit past sight range (radius 6 for a viewLength of 5), so
		// playerNear is already true before the player can be hit by a ray. It is set only once,
		// from the viewLength at Awake time.
		col.radius = viewLength+1;
		
		// Removes any existing "vision" child so only the freshly loaded one remains.
		if (thisTransform.Find("vision"))Destroy(thisTransform.Find("vision").gameObject);
		GameObject s;
		s = Instantiate(Resources.Load("Prefabs/IA/vision")) as GameObject;
		visionTr = s.transform;
		visionTr.parent = thisTransform;
		visionTr.localPosition = new Vector3 (0,0.5f,0);
		// A 90° turn about up maps local forward (z) onto local +x, so the cone points along the
		// guard's facing direction (its right).
		visionTr.localRotation = Quaternion.identity * Quaternion.AngleAxis(90,Vector3.up);
		visionTr.gameObject.name = "vision";		visionSetup = visionTr.GetComponent(typeof(vision)) as vision;
		visionSetup.visionDist = viewLength+0.5f;
		// Children are found by the object's own name plus a suffix, so each guard needs children
		// named "<name>-sprite", "<name>-icon" and "<name>-bulletSlot…".
		sprite = thisTransform.Find(gameObject.name+"-sprite").gameObject;
		spriteAnim = sprite.GetComponent(typeof(tk2dAnimatedSprite)) as tk2dAnimatedSprite;
		icon = thisTransform.Find(gameObject.name+"-icon");
		bulletSlotDown = thisTransform.Find(gameObject.name+"-bulletSlotDown");
		bulletSlot = thisTransform.Find(gameObject.name+"-bulletSlot");
		bulletSlotUp = thisTransform.Find(gameObject.name+"-bulletSlotUp");
		bulletSlotVert = thisTransform.Find(gameObject.name+"-bulletSlotVert");
		bullet = Resources.Load ("Prefabs/Bullet") as GameObject;
		exclam = Resources.Load ("Prefabs/Exclam") as GameObject;
	}
	
	// Use this for initialization
	
	public void Start () {
		// Reads a static hitbox reference, so the player must exist before this Start runs.
		playerHitboxTransform = playerscript.hitBox.transform;
		visionSetup.minColor.a = 0.1f;
		visionSetup.maxColor.a = 0.3f;
		if (levelManager.glitchMode)visionTr.renderer.enabled = false;	
		else visionTr.renderer.enabled = true;	
		// These later alpha values are the ones in place when the mesh is built.
		visionSetup.minColor.a = 0.3f;
		visionSetup.maxColor.a = 0f;
		visionSetup.CreateVisionMesh(viewAngle,viewDensity);
		isActive = true;
		// Idle leaves once idleTimer reaches 1.1, so the first idle pause lasts 0.5 s.
		idleTimer = 0.6f;
	}
	
	public void OnTriggerEnter (Collider other){
		playerNear = true;
	}
	
	public void OnTriggerExit (Collider other){
		playerNear = false;
	}
	
	/// <summary>
	/// Runs nothing until Start has set isActive.
	/// </summary>
	public void Update () {
		if (!isActive)return;
		if (!UserInterfaceManager.isFrozen && !levelManager.glitchMode){
			spriteAnim.Resume();
			// While knocked out, asleep or waking, no sight ray is cast and the cone stays hidden,
			// so the guard cannot spot the player.
			if (state != AIState.KnockOut && state != AIState.Sleep && state != AIState.WakeUp)AnalyseRays();
			else visionTr.renderer.enabled = false;
			// Only Turn yields, so every other case runs fully inside this call. Any change to
			// state takes effect on the next frame.
			StartCoroutine(PerformAction(state));
		}
		else{
			visionTr.renderer.enabled = false;
			spriteAnim.Pause();
			// While frozen, the height target is kept at the current y so easing starts from here
			// once the game resumes.
			yTarget = thisTransform.position.y;
			thisTransform.position= new Vector3 (thisTransform.position.x ,yTarget,thisTransform.position.z);
			
		}
		
		// Routes animation frame events to TestFunc; the delegate is assigned again every frame.
		spriteAnim.animationEventDelegate = TestFunc;
	}
	
	public void PlaySoundFX (string clipName){
		// Each footstep gets a random pitch between 0.5 and 0.8; the clip is loaded by path on
		// every call.
		audio.pitch = UnityEngine.Random.Range(0.5f,0.8f);
		audio.PlayOneShot(Resources.Load("Sounds/FX/"+clipName,typeof(AudioClip))as AudioClip);
	}
	
	/// <summary>
	/// Plays a footstep on the animation frames tagged "footstep-walk".
	/// </summary>
	public void TestFunc(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum) {
        if (frame.eventInfo ==  "footstep-walk") {
            PlaySoundFX("Enemies/144507b");
        }
    }
	
	public void AnalyseRays (){
			// Keeps the cone 0.1 deeper than the body in z.
			visionTr.position = new Vector3 (visionTr.position.x, visionTr.position.y, thisTransform.position.z+0.1f);
			visionTr.renderer.enabled = true;
			icon.renderer.enabled = false;
			if (playerNear){
				// Scanning runs only before the player is spotted or while searching; during
				// steady tracking the last offset is kept.
				if (!tracking || searching){
					// PingPong(Time.time*4, 1) goes 0→1→0 every 0.5 s. The Lerp maps this to
					// -0.5..0.2, so the aim point moves 0.5 below to 0.2 above the hitbox.
					float x = Mathf.PingPong(Time.time * 4, 1f);
					pingpong = Mathf.Lerp(-0.5f,0.2f, x);
				}
				playerHitboxSearchPos = new Vector3(playerHitboxTransform.position.x,playerHitboxTransform.position.y+pingpong,playerHitboxTransform.position.z);
				directionPoint = (playerHitboxSearchPos-visionTr.position).normalized;
				// The cone's forward is the guard's right, so a negative local z here means the
				// player is behind the guard.
				relativePoint = visionTr.InverseTransformPoint(playerHitboxSearchPos);
				
				if (!tracking){
					Quaternion limitVisionLeft = Quaternion.AngleAxis(-visionSetup.visionAngle/2,visionTr.right);
					Quaternion limitVisionRight = Quaternion.AngleAxis(visionSetup.visionAngle/2,visionTr.right);
					Vector3 newDirLeft = limitVisionLeft*visionTr.forward;
					Vector3 newDirRight = limitVisionRight*visionTr.forward;
					
					// Behind the guard with the patrol cone: within 0.6 the guard notices at once;
					// from 0.6 to 1.2 the icon appears and a Fire2 press knocks the guard out. The
					// return skips the sight ray, so a player behind is never seen by it.
					if (relativePoint.z < 0 && viewAngle == 90){
						float d = Vector3.Distance(playerHitboxSearchPos,thisTransform.position);
	
						if (d < 0.6f){
							state = AIState.Alert;
							tracking = true;
						}
						else if (d < 1.2f){
							icon.renderer.enabled = true;
							if (Input.GetButtonDown("Fire2")){
								state = AIState.KnockOut;
								icon.renderer.enabled = false;
							}
						}
						return;
					}
					// Clamps the ray's vertical part between the two cone edges so it never leaves
					// the cone; a player steeply above is tested along the edge instead.
					if (viewAngle == 90){
						if (directionPoint.y > newDirLeft.y)directionPoint = newDirLeft;
						if (directionPoint.y < newDirRight.y)directionPoint = newDirRight;
					}		
				}
				RaycastHit hit = new RaycastHit();
				if (Physics.Raycast(visionTr.position,directionPoint,out hit,viewLength,viewMasks.value)){
					if (hit.collider.tag != "playerTarget")Debug.DrawRay(visionTr.position,directionPoint*viewLength,Color.green);
					else{
						Debug.DrawRay(visionTr.position,directionPoint*viewLength,Color.red);
						// First sighting: the guard starts tracking and goes to Alert.
						if (!tracking && !searching){
							state = AIState.Alert;
							tracking = true;
						}
					}
					
					// While tracking, a hit on anything other than the player means sight is
					// blocked, so the guard searches; a hit on the player ends searching.
					if (tracking){
						if (hit.collider.tag != "playerTarget"){
							searching = true;
						}
						else{
							searching = false;
						}
					}
				}
				else if (tracking){
						searching = true;
				}
				
				
				
				
			}
			else if (tracking){
				searching = true;
			} 
					
	}
	
	/// <summary>
	/// Runs one frame's step of the given state. Timers add Time.deltaTime across frames, and each
	/// case sets state for the next Update.
	/// </summary>
	public IEnumerator PerformAction(AIState currentState)  {
		switch (currentState){
			
			case AIState.Idle:
				// Waits until idleTimer reaches 1.1 s, then decides to turn or walk.
				if (idleTimer < 1.1f){
					if (!spriteAnim.IsPlaying("Cop-Idle"))spriteAnim.Play("Cop-Idle");
					idleTimer = idleTimer + Time.deltaTime;
				}
				else{
					idleTimer = 0;
					// Turns on a wall 0.8 ahead at either of two heights (±0.2), or on a drop: no
					// ground within 1.7 along a ray going half forward and 1.5 down.
					if (Physics.Raycast(thisTransform.position - new Vector3 (0,0.2f,0),thisTransform.right,0.8f,staticEnvMask.value) || 
						Physics.Raycast(thisTransform.position + new Vector3 (0,0.2f,0),thisTransform.right,0.8f,staticEnvMask.value) ||
						!Physics.Raycast(thisTransform.position,thisTransform.right/2 - thisTransform.up*1.5f,1.7f,staticEnvMask.value)){
	
						state = AIState.Turn;
					}
					else{
						// Restores the patrol cone (90°, range 5) before walking.
						visionSetup.minColor.a = 0.3f;
						visionSetup.maxColor.a = 0f;
						viewAngle = 90f;
						viewDensity = 32;
						viewLength = 5f;
						visionSetup.visionDist = 5f;
						visionSetup.CreateVisionMesh(viewAngle,viewDensity);
						state = AIState.Walk;
					}
				}
			break;
			
			// Uses a short all-round cone while turning, flips the guard 180° about Y and rounds
			// its yaw to whole degrees. Relax compares the rounded yaw to 180, so this keeps that
			// test reliable. After the yield, Idle pauses again because idleTimer was reset.
			case AIState.Turn:
				visionSetup.minColor.a = 0.3f;
				visionSetup.maxColor.a = 0f;
				viewAngle = 360f;
				viewDensity = 128;
				viewLength = 2f;
				visionSetup.visionDist = 2f;
				visionSetup.CreateVisionMesh(viewAngle,viewDensity);
				thisTransform.Rotate(new Vector3(0,180,0));
				float snappedY = Mathf.Round(thisTransform.rotation.eulerAngles.y);
				Quaternion rot = thisTransform.rotation;
				Vector3 eulerRot = rot.eulerAngles;
				eulerRot.y = snappedY;
				rot.eulerAngles = eulerRot;
				thisTransform.rotation = rot;
				state = AIState.Idle;
				yield return null;
			
			break;
			
			case AIState.Walk:
				Vector3 posWalk = thisTransform.position;
				posWalk.z  = 0.025f;
				thisTransform.position = posWalk;
				// The three-ray check runs on one frame in seven: rayTimer goes 0→6 over six
				// frames and is reset on the seventh. Movement happens on every frame.
				if (rayTimer >= 6){
					if (Physics.Raycast(thisTransform.position - new Vector3 (0,0.2f,0),thisTransform.right,0.8f,staticEnvMask.value) || 
						Physics.Raycast(thisTransform.position + new Vector3 (0,0.2f,0),thisTransform.right,0.8f,staticEnvMask.value) ||
						!Physics.Raycast(thisTransform.position,thisTransform.right/2 - thisTransform.up*1.5f,1.7f,staticEnvMask.value)){
						state = AIState.Idle;
					}
					else{
						RaycastHit hit = new RaycastHit();
	
						if (Physics.Raycast(thisTransform.position,-thisTransform.up,out hit,1.5f,staticEnvMask.value)){
							// Eases toward one unit above the ground hit. The guard is parented to
							// the ground collider, so a moving surface carries it along.
							yTarget = 1+ hit.point.y;
							if (thisTransform.parent != hit.collider.transform){
								thisTransform.parent = hit.collider.transform;
								if (hit.collider.tag == "room")sprite.tag = "roomDynamics";
							}			
						}
						if (!spriteAnim.IsPlaying("Cop-Walk"))spriteAnim.Play("Cop-Walk");
						yTarget = Mathf.SmoothDamp(thisTransform.position.y,yTarget, ref yVelocity, 0.05f);	
						thisTransform.position= new Vector3 (thisTransform.position.x ,yTarget,thisTransform.position.z);
						// Only the x part of the facing scales the step, so motion stays
						// horizontal at speed units per second.
						thisTransform.position= new Vector3 (thisTransform.position.x + (thisTransform.right.x * (speed*Time.deltaTime)) ,thisTransform.position.y,thisTransform.position.z);
					}
					rayTimer = 0;
				}
				else{
					if (!spriteAnim.IsPlaying("Cop-Walk"))spriteAnim.Play("Cop-Walk");
					yTarget = Mathf.SmoothDamp(thisTransform.position.y,yTarget, ref yVelocity, 0.05f);	
					thisTransform.position= new Vector3 (thisTransform.position.x ,yTarget,thisTransform.position.z);
					thisTransform.position= new Vector3 (thisTransform.position.x + (thisTransform.right.x * (speed*Time.deltaTime)) ,thisTransform.position.y,thisTransform.position.z);	
					rayTimer++;
				}
			break;
			
			case AIState.Exclam:
				// Shows the exclamation pose for 0.5 s before Alert picks the next step.
				if (exclamTimer < 0.5f){
					if (!spriteAnim.IsPlaying("Cop-Exclam"))spriteAnim.Play("Cop-Exclam");
					exclamTimer = exclamTimer + Time.deltaTime;
				}
				else{
					exclamTimer = 0;
					state = AIState.Alert;
				}
			break;
			
			case AIState.Relax:
				// Restores the 90° cone but not viewLength. The mesh is rebuilt on every frame of
				// this state.
				visionSetup.minColor.a = 0.3f;
				visionSetup.maxColor.a = 0f;
				viewAngle = 90f;
				viewDensity = 32;
				visionSetup.CreateVisionMesh(viewAngle,viewDensity);	
				if (exclamTimer < 0.5f){
					// A rounded yaw of 180 means facing left, so the left-facing relax clip plays.
					if (Mathf.Round(thisTransform.rotation.eulerAngles.y) == 180){
						if (!spriteAnim.IsPlaying("Cop-RelaxLeft"))spriteAnim.Play("Cop-RelaxLeft");
					}
					else{
						if (!spriteAnim.IsPlaying("Cop-Relax"))spriteAnim.Play("Cop-Relax");
					}
					exclamTimer = exclamTimer + Time.deltaTime;
				}
				else{
					exclamTimer = 0;
					state = AIState.Idle;
				}
			break;
			
			// Central branch point: lost sight goes to Search; a change in tracking is handled
			// once; steady tracking leads to Attack, and no tracking leads to Relax.
			case AIState.Alert:
		
				if (searching){
					state = AIState.Search;
				}
				else{		
					// Newly tracking: widens the cone to 360° and plays Exclam. After a search
					// times out, tracking has become false, so this only records the change; Relax
					// follows on the next frame.
					if (oldTracking != tracking){
						if (tracking){
							visionSetup.minColor.a = 0.5f;
							visionSetup.maxColor.a = 0f;
							viewAngle = 360f;
							viewDensity = 128;
							visionSetup.CreateVisionMesh(viewAngle,viewDensity);
							state = AIState.Exclam;	
						}
						oldTracking = tracking;
					}
					else{	
						if (tracking){
						
							Vector3 relativeRight = thisTransform.right;
							Vector3 relativeLeft = -thisTransform.right;
							
							if (relativePoint.z > 0 && thisTransform.right != relativeRight){
								thisTransform.Rotate(new Vector3(0,180,0));
								float roundedY = Mathf.Round(thisTransform.rotation.eulerAngles.y);
								Quaternion newRot = thisTransform.rotation;
								Vector3 newEuler = newRot.eulerAngles;
								newEuler.y = roundedY;
								newRot.eulerAngles = newEuler;
								thisTransform.rotation = newRot;		
								thisTransform.right = relativeRight;
							}
							// The player is behind, using relativePoint from this frame's
							// AnalyseRays, so the guard flips to face them.
							if (relativePoint.z < 0 && thisTransform.right != relativeLeft){
								thisTransform.Rotate(new Vector3(0,180,0));
								float roundedY = Mathf.Round(thisTransform.rotation.eulerAngles.y);
								Quaternion newRot = thisTransform.rotation;
								Vector3 newEuler = newRot.eulerAngles;
								newEuler.y = roundedY;
								newRot.eulerAngles = newEuler;
								thisTransform.rotation = newRot;		
								thisTransform.right = relativeLeft;
							}	
							// Saves an aim point with a random vertical error of -0.5..0.2. The
							// squared distance means the later "< 1" test is a distance under one
							// unit.
							savedPlayerPos = playerHitboxSearchPos + new Vector3 (0,UnityEngine.Random.Range(-0.5f,0.2f),0);
							savedDistance = (savedPlayerPos - thisTransform.position).sqrMagnitude;
							savedDirectionPoint = directionPoint;
							state = AIState.Attack;
						}
						else{
							state = AIState.Relax;
						}
					}
					
				}
			break;
			
			case AIState.Search:
				// The cone fades over the search. With searchTime 10, after 5 s the alphas are 0.2
				// and 0.4.
				if (searchTimer < searchTime){
					searchTimer = searchTimer + Time.deltaTime;
					float searchProgress = searchTimer/searchTime;
					visionSetup.minColor.a = Mathf.Lerp(0.3f,0.1f,searchProgress);
					visionSetup.maxColor.a = Mathf.Lerp(0.5f,0.3f,searchProgress);
					
					// Seeing the player again resets the timer and returns to Alert; tracking is
					// still true, so Alert goes straight to Attack.
					if (!searching){
						visionSetup.minColor.a = 0.3f;
						visionSetup.maxColor.a = 0.5f;
						searchTimer = 0;
						state = AIState.Alert;
					}
					else{
						SearchLogic();
					}
						
				}
				else{
					// Timeout clears both flags; Alert and then Relax lead back to patrol.
					searchTimer = 0;
					tracking = false;
					searching = false;
					state = AIState.Alert;
				}
			break;
			
			case AIState.Attack:
				// The wind-up leaves shootTimer at about 0.25, so the cooldown only lasts until
				// shootRate. With 0.3, that is about 0.05 s more.
				if (hasShot){
					if (shootTimer < shootRate){
						shootTimer = shootTimer + Time.deltaTime;
					}
					else{
						shootTimer = 0;
						hasShot = false;
						state = AIState.Alert;
					}
				}
				else{
					// Close range: after a 0.25 s wind-up, a kick ray starting 0.4 behind and 0.2
					// below reaches about 0.7 ahead. A hit on the player sends FallDie to the
					// collider's parent, pushing along the facing x.
					if (savedDistance < 1f){
						if (shootTimer < 0.25f){
							if (!spriteAnim.IsPlaying("Cop-Hit"))spriteAnim.Play ("Cop-Hit");
							shootTimer = shootTimer + Time.deltaTime;
						}
						else{
							RaycastHit hitKick = new RaycastHit();	
							Vector3 kickstart = thisTransform.position - thisTransform.right*0.4f-thisTransform.up*0.2f;
							if (Physics.Raycast(kickstart,thisTransform.right,out hitKick,1.1f,viewMasks.value)){
								if (hitKick.collider.tag == "playerTarget"){
									hitKick.collider.transform.parent.gameObject.SendMessage("FallDie",new Vector3 (thisTransform.right.x,0,0));
								}
							}
							hasShot = true;
						}
					}
					else{
						// The saved unit direction's y picks the muzzle: below -0.5 down, below
						// 0.4 level, below 0.9 up, otherwise vertical. For example, y = 0.6 uses
						// the up slot. Each slot aims at the saved point and fires one bullet.
						if (savedDirectionPoint.y < -0.5f){
							if (shootTimer < 0.25f){
								if (!spriteAnim.IsPlaying("Cop-ShootDown"))spriteAnim.Play ("Cop-ShootDown");
								shootTimer = shootTimer + Time.deltaTime;
							}
							else{
								bulletSlotDown.LookAt(savedPlayerPos);
								Instantiate (bullet,bulletSlotDown.position,bulletSlotDown.rotation);	
								hasShot = true;
							}
						}
						else if (savedDirectionPoint.y < 0.4f){
							if (shootTimer < 0.25f){
								if (!spriteAnim.IsPlaying("Cop-Shoot"))spriteAnim.Play ("Cop-Shoot");
								shootTimer = shootTimer + Time.deltaTime;
							}
							else{
								bulletSlot.LookAt(savedPlayerPos);
								Instantiate (bullet,bulletSlot.position,bulletSlot.rotation);	
								hasShot = true;
							}
						}
						else if (savedDirectionPoint.y < 0.9f){
							if (shootTimer < 0.25f){
								if (!spriteAnim.IsPlaying("Cop-ShootUp"))spriteAnim.Play ("Cop-ShootUp");
								shootTimer = shootTimer + Time.deltaTime;
							}
							else{
								bulletSlotUp.LookAt(savedPlayerPos);
								Instantiate (bullet,bulletSlotUp.position,bulletSlotUp.rotation);	
								hasShot = true;
							}
						}
						else {
							if (shootTimer < 0.25f){
								if (!spriteAnim.IsPlaying("Cop-ShootVert"))spriteAnim.Play ("Cop-ShootVert");
								shootTimer = shootTimer + Time.deltaTime;
							}
							else{
								bulletSlotVert.LookAt(savedPlayerPos);
								Instantiate (bullet,bulletSlotVert.position,bulletSlotVert.rotation);	
								hasShot = true;
							}
						}
					}
				}
					
			break;
			
			case AIState.KnockOut:
				// Knockout 1.1 s, sleep 5.1 s and wake-up 1.1 s each reset koTimer, so the guard
				// is out for about 7.3 s before Idle.
				if (koTimer < 1.1f){
					if (!spriteAnim.IsPlaying("Cop-Idle"))spriteAnim.Play("Cop-Idle");
					koTimer = koTimer + Time.deltaTime;
				}
				else{
					koTimer = 0;
					state = AIState.Sleep;
				}
			break;
			
			case AIState.Sleep:
				if (koTimer < 5.1f){
					if (!spriteAnim.IsPlaying("Cop-Idle"))spriteAnim.Play("Cop-Idle");
					koTimer = koTimer + Time.deltaTime;
				}
				else{
					koTimer = 0;
					state = AIState.WakeUp;
				}
			break;
			
			case AIState.WakeUp:
				if (koTimer < 1.1f){
					if (!spriteAnim.IsPlaying("Cop-Idle"))spriteAnim.Play("Cop-Idle");
					koTimer = koTimer + Time.deltaTime;
				}
				else{
					koTimer = 0;
					state = AIState.Idle;
				}
			break;
			
			
			
			
		}
		
	}
	

	
	/// <summary>
	/// Movement step used during a search. It uses the same wall, drop and ground logic as Walk,
	/// but runs every frame and turns on the spot without an Idle pause.
	/// </summary>
	public void SearchLogic (){
		if (Physics.Raycast(thisTransform.position - new Vector3 (0,0.2f,0),thisTransform.right,0.8f,staticEnvMask.value) || 
			Physics.Raycast(thisTransform.position + new Vector3 (0,0.2f,0),thisTransform.right,0.8f,staticEnvMask.value) ||
			!Physics.Raycast(thisTransform.position,thisTransform.right/2 - thisTransform.up*1.5f,1.7f,staticEnvMask.value)){
			// Flips 180° and rounds the yaw, as Turn does.
			thisTransform.Rotate(new Vector3(0,180,0));
			float roundedY = Mathf.Round(thisTransform.rotation.eulerAngles.y);
			Quaternion rot = thisTransform.rotation;
			Vector3 eulerRot = rot.eulerAngles;
			eulerRot.y = roundedY;
			rot.eulerAngles = eulerRot;
			thisTransform.rotation = rot;
		}
		else{
			RaycastHit hit = new RaycastHit();
			if (Physics.Raycast(thisTransform.position,-thisTransform.up,out hit,1.5f,staticEnvMask.value)){
				yTarget = 1+ hit.point.y;
				if (thisTransform.parent != hit.collider.transform){
					thisTransform.parent = hit.collider.transform;
					if (hit.collider.tag == "room")sprite.tag = "roomDynamics";
				}			
			}
			if (!spriteAnim.IsPlaying("Cop-Walk"))spriteAnim.Play("Cop-Walk");
			yTarget = Mathf.SmoothDamp(thisTransform.position.y,yTarget, ref yVelocity, 0.05f);	
			thisTransform.position= new Vector3 (thisTransform.position.x ,yTarget,thisTransform.position.z);
			thisTransform.position= new Vector3 (thisTransform.position.x + (thisTransform.right.x * (speed*Time.deltaTime)) ,thisTransform.position.y,thisTransform.position.z);
		}	
	}
	
	
}
