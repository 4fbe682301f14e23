/*
 * Drives an enemy that patrols ledges, watches through a cone-shaped vision mesh and, once it sees
 * the player, draws, shoots a laser bullet, punches, throws a grenade or searches, and can be
 * stunned into a timed sleep. Each frame Update calls AnalyseRays, which casts a ray toward the
 * player and sets the shared tracking and searching flags. It then calls PerformAction, which
 * reads those flags and the state field to pick an animation and the next state. Many transitions
 * end only when a clip finishes: AnimCompleted advances the state, and AnimEvent fires the bullet
 * coroutine, the grenade throw and sounds on marked frames. Start relies on the vision object that
 * Awake creates.
 */
using UnityEngine;
[System.Serializable]
public class model5 : MonoBehaviour
{
	/// <summary>
	/// Overwritten in Awake whatever the inspector holds; these are the layers the wall, floor and
	/// ground rays test against.
	/// </summary>
	public LayerMask staticEnvMask;
	/// <summary>
	/// Unlike staticEnvMask this includes the player hitbox layer and leaves out
	/// AddSolidSeeThrough, so sight, punch and bullet casts can reach the player and pass through
	/// see-through solids.
	/// </summary>
	public LayerMask viewMasks;

	/// <summary>
	/// Also sets the sphere trigger radius (viewLength + 2) in Awake, and later the sight ray
	/// length and the distance over which the laser fades; ChangeVision rewrites it at runtime.
	/// </summary>
	public float viewLength = 5;
	public float viewAngle = 90;
	public float viewDensity = 32;
	public float speed = 1.3f;
	public float shootRate = 0.3f;
	/// <summary>
	/// Seconds the Search state lasts before the enemy drops tracking.
	/// </summary>
	public float searchTime = 10;
	public model5State state;

	[HideInInspector] public bool isActive;
	[HideInInspector] public Transform punchRef;
	[HideInInspector] public BoxCollider hitBoxCollider;
	[HideInInspector] public Transform player;
	[HideInInspector] public tk2dSpriteAnimator shootParticle;
	[HideInInspector] public tk2dSpriteAnimator impact;
	[HideInInspector] public tk2dSprite shootLaser;
	[HideInInspector] public grenadeScript grenade;

	/// <summary>
	/// Set by any collider in the sphere trigger, not only the player; AnalyseRays does no sight
	/// test while it is false.
	/// </summary>
	bool playerNear;
	Vector3 playerHitboxSearchPos;
	/// <summary>
	/// Vertical offset between -0.2 and 0.2 added to the player's position so the sight ray sweeps
	/// up and down the hitbox.
	/// </summary>
	float pingpong;

	Transform visionTr;
	vision visionSetup;

	tk2dSpriteAnimator animator;
	GameObject exclam;
	bool canBeStunned = true;

	[HideInInspector] public bool tracking;
	[HideInInspector] public bool oldTracking;
	[HideInInspector] public bool searching;
	/// <summary>
	/// Unit direction from the vision origin toward the player, flattened to the XY plane and,
	/// while not tracking, clamped to the cone's edges.
	/// </summary>
	Vector3 directionPoint;
	/// <summary>
	/// Snapshot of directionPoint that Shoot, BulletShoot and ThrowGrenade aim along, so the shot
	/// does not follow later player movement.
	/// </summary>
	Vector3 savedDirectionPoint;
	Vector3 savedPlayerPos;
	float savedDistance;
	Vector3 relativePoint;
	float idleTimer;
	float searchTimer;
	/// <summary>
	/// Starts at 15 so the first Walk frame runs the wall and floor checks at once; afterwards the
	/// checks run every seventh Walk frame (0 to 5 walk only, 6 checks and resets).
	/// </summary>
	int rayTimer = 15;
	float yVelocity;
	float yTarget;
	float koTimer;
	/// <summary>
	/// False while the first turn clip plays and true during the second; AnimCompleted flips it.
	/// </summary>
	bool halfturn;
	/// <summary>
	/// Cleared by ThrowGrenade and set again only by NewGrenade.
	/// </summary>
	bool gotGrenade = true;

	public virtual void Awake()
	{
		//Initialize grenade massive destroyer
		if(grenade) grenade.gameObject.SetActive(false);
		//Check for every collider that stops vision
		staticEnvMask = (1 << LayerMask.NameToLayer("SolidStaticEnv"))
			| (1 << LayerMask.NameToLayer("AddSolidOpaque"))
			| (1 << LayerMask.NameToLayer("AddSolidSeeThrough"));
		// Sight mask: a ray stopped by a solid opaque collider cannot reach the player behind it.
		viewMasks = (1 << LayerMask.NameToLayer("SolidStaticEnv"))
			| (1 << LayerMask.NameToLayer("playerHitBox"))
			| (1 << LayerMask.NameToLayer("AddSolidOpaque"));

		idleTimer = Random.Range(-2.1f, 0);
		// Pins depth to z = 0.025; Walk reapplies it every frame.
		var pos = gameObject.transform.position; pos.z = 0.025f; transform.position = pos;
		speed += Random.Range(-0.2f, 0.2f);
		// Jitter gives each enemy a slightly different pace, then the clamp bounds it: 1.3 + 0.2
		// gives 1.5, while an inspector value of 2 ends up at 1.6.
		speed = Mathf.Clamp(speed, 1.1f, 1.6f);

		//Cone of vision initialization
		(GetComponent(typeof(SphereCollider)) as SphereCollider).radius = viewLength + 2;
		// Removes any existing child named "vision" so only the freshly loaded cone remains.
		if (transform.Find("vision")) Destroy(transform.Find("vision").gameObject);
		GameObject clone = Instantiate(Resources.Load("Prefabs/IA/vision")) as GameObject;
		visionTr = clone.transform;
		visionTr.parent = transform;
		visionTr.localPosition = new Vector3(0, 0.7f, 0);
		// A 90 degree turn about up makes the cone's forward match the body's right, the walking
		// direction; that is why relativePoint.z tells in front from behind.
		visionTr.localRotation = Quaternion.identity * Quaternion.AngleAxis(90, Vector3.up);
		visionTr.gameObject.name = "vision";
		visionSetup = visionTr.GetComponent(typeof(vision)) as vision;
		// The drawn cone reaches half a unit beyond the sight ray length.
		visionSetup.visionDist = viewLength + 0.5f;

		// The sprite must be a child named after this object plus "-sprite"; otherwise Find
		// returns null and this line throws.
		animator = (transform.Find(gameObject.name + "-sprite")).gameObject.GetComponent(typeof(tk2dSpriteAnimator)) as tk2dSpriteAnimator;
		exclam = Resources.Load("Prefabs/Exclam") as GameObject;
	}
	public virtual void Start()
	{
		player = playerscript.hitBox.transform;
		if (levelManager.glitchMode) visionTr.renderer.enabled = false;
		else visionTr.renderer.enabled = true;

		visionSetup.minColor.a = 0.3f;
		visionSetup.maxColor.a = 0;
		visionSetup.CreateVisionMesh(viewAngle, viewDensity);

		isActive = true;
		// The first Idle wait therefore lasts 0.5 s, from 0.6 up to 1.1.
		idleTimer = 0.6f;
	}

	public virtual void OnTriggerEnter(Collider other) { playerNear = true; }
	public virtual void OnTriggerStay(Collider other) { playerNear = true; }
	public virtual void OnTriggerExit(Collider other) { playerNear = false; }

	public virtual void Update()
	{
		if (!isActive) return;

		// While the UI is frozen or in glitch mode the animation pauses, the cone hides and
		// yTarget is pinned to the current height, so SmoothDamp does not jump when play resumes.
		if (!UserInterfaceManager.isFrozen && !levelManager.glitchMode)
		{
			animator.Resume();
			// Stunned, sleeping and waking enemies are blind and hide their cone.
			if (state != model5State.Electrocuted && state != model5State.Sleep && state != model5State.WakeUp) AnalyseRays();
			else visionTr.renderer.enabled = false;
			PerformAction(state);
		}
		else
		{
			visionTr.renderer.enabled = false;
			animator.Pause();
			yTarget = transform.position.y;
		}

		// Callbacks are reassigned every frame; assignment replaces any handler set before.
		animator.AnimationEventTriggered = AnimEvent;
		if (impact && impact.renderer.enabled) impact.AnimationCompleted = AnimCompleted;
	}

	public virtual void AnalyseRays()
	{
		//set to front side
		var pos = visionTr.position; pos.z = this.transform.position.z + 0.1f; visionTr.position = pos;
		visionTr.renderer.enabled = true;
		if (playerNear && !playerscript.isDead)
		{
			if (!tracking || searching)
			{
				// Time.time * 4 ping-pongs over 0..1, so a full up-and-down sweep takes 0.5 s;
				// while locked on and not searching the last offset is kept.
				float pp = Mathf.PingPong(Time.time * 4, 1f);
				pingpong = Mathf.Lerp(-0.2f, 0.2f, pp);
			}

			playerHitboxSearchPos = new Vector3(player.position.x, player.position.y + pingpong, player.position.z);
			directionPoint = (playerHitboxSearchPos - visionTr.position).normalized;
			directionPoint = new Vector3(directionPoint.x, directionPoint.y, 0);
			// Position in the vision's local space, where negative z means behind the body.
			relativePoint = visionTr.InverseTransformPoint(playerHitboxSearchPos);

			if (!tracking)
			{
				// The two cone edges are the vision forward turned by plus and minus half the
				// vision component's angle about its right axis.
				Quaternion rotDown = Quaternion.AngleAxis(-visionSetup.visionAngle / 2, visionTr.right);
				Quaternion rotUp = Quaternion.AngleAxis(visionSetup.visionAngle / 2, visionTr.right);
				Vector3 coneDownDirection = rotDown * visionTr.forward;
				Vector3 coneUpDirection = rotUp * visionTr.forward;

				// A player behind a patrolling enemy is never ray-tested: within 0.3 units it
				// alerts anyway; from 0.3 to 1.5 it opens the window in which Stunt works; farther
				// away it closes it.
				if (relativePoint.z < 0 && viewAngle == 90)
				{
					float distance = Vector3.Distance(playerHitboxSearchPos, transform.position);
					if (distance < 0.3f) { state = model5State.Alert; tracking = true; }
					else if (distance < 1.5f) canBeStunned = true;
					else canBeStunned = false;
					return;
				}

				if (viewAngle == 90)
				{
					// A direction outside the y range of the two edge vectors is replaced by that
					// edge, so a player straight overhead is probed along the cone's upper
					// boundary instead.
					if (directionPoint.y > coneDownDirection.y) directionPoint = coneDownDirection;
					if (directionPoint.y < coneUpDirection.y) directionPoint = coneUpDirection;
				}
			}
			else canBeStunned = false;

			RaycastHit rayHit = new RaycastHit();
			// The first collider in viewMasks wins, so a wall in front hides the player; only a
			// hit tagged playerTarget counts as a sighting.
			if (Physics.Raycast(visionTr.position, directionPoint, out rayHit, viewLength, viewMasks.value))
			{
				if (rayHit.collider.tag != "playerTarget") Debug.DrawRay(visionTr.position, directionPoint * viewLength, Color.green);
				else
				{
					Debug.DrawRay(visionTr.position, directionPoint * viewLength, Color.red);
					// First sighting only; an enemy already searching just clears searching below
					// and keeps its state.
					if (!tracking && !searching)
					{
						state = model5State.Alert;
						tracking = true;
					}
				}

				// While tracking, each frame decides searching from whether this ray reached the
				// player.
				if (tracking)
					if (rayHit.collider.tag != "playerTarget") searching = true;
					else searching = false;
			}
			else { if (tracking) searching = true; }
		}
		else {
			//if player far away, asume he doesn't exist anymore
			if (tracking) searching = true;
		}
	}

	/// <summary>
	/// Runs once per frame for the current state; most states only play a clip and wait for
	/// AnimCompleted to move on.
	/// </summary>
	public virtual void PerformAction(model5State currentState)
	{
		switch (currentState)
		{
			case model5State.Idle:
				// Waits until idleTimer reaches 1.1 s before deciding what to do.
				if (idleTimer < 1.1f)
				{
					animator.Play("idleSide");
					idleTimer += Time.deltaTime;
					return;
				}

				// Two 0.8-unit rays at ±0.2 height test for a wall ahead, and a diagonal
				// forward-down ray of 1.7 tests for floor ahead; the enemy walks only with no wall
				// and ground present, otherwise it turns around.
				idleTimer = 0;
				//if not in a corner or floating
				if (!Physics.Raycast(transform.position - new Vector3(0, 0.2f, 0), transform.right, 0.8f, staticEnvMask.value)
					&& !Physics.Raycast(transform.position + new Vector3(0, 0.2f, 0), transform.right, 0.8f, staticEnvMask.value)
					&& Physics.Raycast(transform.position, (transform.right / 2 - transform.up * 1.5f), 1.7f, staticEnvMask.value))
				{
					// Patrol cone: 90 degrees, 32 segments, 5 units long.
					ChangeVision(90, 32, 5, 0.1f, 0);
					state = model5State.Walk;
				}
				else
				{
					// During a turn the cone becomes a short 360 degree ring of 2 units.
					ChangeVision(360, 128, 2, 0.1f, 0);
					state = model5State.Turn;
				}
				break;
			case model5State.Turn:
				// A turn takes two clips; AnimCompleted flips the body after the first and returns
				// to Idle after the second.
				if (!halfturn) animator.Play("turn-sidefront");
				else animator.Play("turn-frontside");
				animator.AnimationCompleted = AnimCompleted;
				break;
			case model5State.Walk:
				var pos = transform.position; pos.z = 0.025f; transform.position = pos;
				if (rayTimer >= 6)
				{
					if (Physics.Raycast(transform.position - new Vector3(0, 0.2f, 0), transform.right, 0.8f, staticEnvMask.value)
						|| Physics.Raycast(transform.position + new Vector3(0, 0.2f, 0), transform.right, 0.8f, staticEnvMask.value)
						|| !Physics.Raycast(transform.position, (transform.right / 2 - transform.up * 1.5f), 1.7f, staticEnvMask.value))
						state = model5State.Idle;

					else
					{
						//Set vertical target
						RaycastHit raySet = new RaycastHit();
						if (Physics.Raycast(transform.position, -transform.up, out raySet, 1.5f, staticEnvMask.value))
						{
							// Keeps the body one unit above the ground point found below it.
							yTarget = 1 + raySet.point.y;
							// Stepping onto a collider tagged "room" makes the enemy its child and
							// sends it CatchDynamics; leaving a previous parent sends that one
							// CleanRoom, and ground that is not a room unparents the enemy.
							if (gameObject.transform.parent != raySet.collider.transform)
							{
								if (!gameObject.transform.parent)
								{
									if (raySet.collider.tag == "room")
									{
										transform.parent = raySet.collider.transform;
										transform.parent.SendMessage("CatchDynamics");
									}
								}
								else
								{
									Transform lastPar = gameObject.transform.parent;
									if (raySet.collider.tag == "room")
									{
										transform.parent = raySet.collider.transform;
										//Clean room singleton clean last parent reference to be able to pass the room again
										lastPar.SendMessage("CleanRoom");
										transform.parent.SendMessage("CatchDynamics");
									}
									else
									{
										transform.parent = null;
										lastPar.SendMessage("CleanRoom");
									}
								}
							}
						}

						animator.Play("walk");
						// Height eases toward yTarget with 0.05 s smoothing; x advances by right.x
						// (±1 after the 180 degree flips) times speed, e.g. 1.3 at 60 fps moves
						// about 0.022 units a frame.
						float newVertical = Mathf.SmoothDamp(transform.position.y, yTarget, ref yVelocity, 0.05f);
						pos = transform.position; pos.y = newVertical; transform.position = pos;
						pos = transform.position; pos.x += transform.right.x * (speed * Time.deltaTime); transform.position = pos;
					}
					rayTimer = 0;
				}
				else
				{
					// Frames between checks keep walking on the last yTarget without casting rays.
					animator.Play("walk");
					float newVertical = Mathf.SmoothDamp(transform.position.y, yTarget, ref yVelocity, 0.05f);
					pos = transform.position; pos.y = newVertical; transform.position = pos;
					pos = transform.position; pos.x += transform.right.x * (speed * Time.deltaTime); transform.position = pos;
					rayTimer++;
				}
				break;
			case model5State.Exclam:
				animator.Play("degaine");
				animator.AnimationCompleted = AnimCompleted;
				break;
			case model5State.Relax:
				ChangeVision(90, 32, 5, 0.1f, 0);
				animator.Play("rengaine");
				animator.AnimationCompleted = AnimCompleted;
				break;
			case model5State.Alert:
				// Losing sight while tracking leads to a grenade if one is held and the player
				// object still carries the playerTarget tag, else to a search; savedDirectionPoint
				// stores where it was last seen.
				if (searching)
				{
					savedDirectionPoint = directionPoint;
					if (gotGrenade && player.tag == "playerTarget") state = model5State.Grenade;
					else state = model5State.Search;
				}
				else
				{
					// Reacts to the change of tracking only once: a fresh sighting plays the draw
					// clip with a wide 6.5-unit ring, while a loss just updates oldTracking so the
					// next frame goes to Relax.
					if (oldTracking != tracking)
					{
						if (tracking)
						{
							ChangeVision(360, 128, 6.5f, 0.3f, 0);
							state = model5State.Exclam;
						}
						oldTracking = tracking;
					}
					else
					{
						if (tracking)
						{
							//this is necesary to be able to transition from left to right and viceversa
							//to avoid bad sprite orientation
							Vector3 oldDir = transform.right;
							Vector3 newDir = -transform.right;

							if (relativePoint.z > 0 && transform.right != oldDir)
							{
								transform.Rotate(new Vector3(0, 180, 0));
								float roundedY = Mathf.Round(transform.rotation.eulerAngles.y);
								Quaternion rot = transform.rotation;
								Vector3 eulerRot = rot.eulerAngles;
								eulerRot.y = roundedY;
								rot.eulerAngles = eulerRot;
								transform.rotation = rot;
								transform.right = oldDir;
							}
							// A player behind the body makes it turn 180 degrees; the yaw is
							// rounded to whole degrees, e.g. 179.9998 becomes 180, so right stays
							// exactly along ±x.
							if (relativePoint.z < 0 && transform.right != newDir)
							{
								transform.Rotate(new Vector3(0, 180, 0));
								float roundedY = Mathf.Round(transform.rotation.eulerAngles.y);
								Quaternion rot = transform.rotation;
								Vector3 eulerRot = rot.eulerAngles;
								eulerRot.y = roundedY;
								rot.eulerAngles = eulerRot;
								transform.rotation = rot;
								transform.right = newDir;
							}

							// Aims at a point jittered between 0.5 below and 0.2 above the probed
							// position; the squared distance is what FindNextAttack tests.
							savedPlayerPos = playerHitboxSearchPos + new Vector3(0, Random.Range(-0.5f, 0.2f));
							savedDistance = (savedPlayerPos - transform.position).sqrMagnitude;
							savedDirectionPoint = directionPoint;
							state = model5State.FindNextAttack;
						}
						else state = model5State.Relax;
					}
				}
				break;
			case model5State.Search:
				// The cone's alpha fades from 0.3 to 0.1 over the search, e.g. 5 s into a 10 s
				// search gives 0.2; regaining sight restores it and returns to Alert.
				if (searchTimer < searchTime)
				{
					searchTimer += Time.deltaTime;
					float t = searchTimer / searchTime;
					visionSetup.minColor.a = Mathf.Lerp(0.3f, 0.1f, t);
					if (!searching)
					{
						visionSetup.minColor.a = 0.3f;
						searchTimer = 0;
						state = model5State.Alert;
					}
					else SearchLogic();
				}
				else
				{
					// On timeout Alert sees tracking drop, clears oldTracking, and the following
					// frame moves to Relax and then Idle.
					searchTimer = 0;
					tracking = false;
					searching = false;
					state = model5State.Alert;
				}
				break;
			case model5State.Grenade:
				animator.Play("throwGrenade");
				animator.AnimationCompleted = AnimCompleted;
				break;
			case model5State.FindNextAttack:
				// Squared distance under 1 means the player is within one unit, so it punches;
				// otherwise it shoots unless the previous laser is still visible, and waits in
				// Alert.
				if (savedDistance < 1f) state = model5State.Punch;
				else
				{
					if (!shootLaser.renderer.enabled) state = model5State.Shoot;
					else state = model5State.Alert;
				}
				break;
			case model5State.Shoot:
				//Shoot limit positions
				if (savedDirectionPoint.y > 0.975f) animator.Play("shoot-U");
				if (savedDirectionPoint.y < -0.975f) animator.Play("shoot-D");
				//Weird, this shoot in straight front (we change the sprite for diagonal)
				if (savedDirectionPoint.y > -0.975f && savedDirectionPoint.y < 0.975f)
				{
					UnityScript.Lang.Array arr = new UnityScript.Lang.Array(new object[] { "DDF", "DF", "FFD", "F", "FFU", "FU", "UUF" });
					// For y inside ±0.975, y * 3 rounds to -3..3, so the index runs 0..6: y = 0.4
					// gives 1 + 3 = 4, "FFU", and y = -0.9 gives -3 + 3 = 0, "DDF".
					int i = Mathf.RoundToInt(savedDirectionPoint.y * 3) + 3;
					string[] dirs = arr.ToBuiltin(typeof(string)) as string[];
					animator.Play("shoot-" + dirs[i]);
				}

				animator.AnimationCompleted = AnimCompleted;
				// The muzzle particle's own completion hides it in AnimCompleted.
				shootParticle.AnimationCompleted = AnimCompleted;
				break;
			case model5State.Punch:
				animator.Play("punch");
				// Each Punch frame with punchRef active casts a 0.25-radius sphere 1.1 units along
				// punchRef's up; a playerTarget hit sends FallDie to the hit collider's parent.
				if (punchRef.gameObject.active)
				{
					//cast punch range
					RaycastHit hit = new RaycastHit();
					if (Physics.SphereCast(punchRef.position, 0.25f, punchRef.transform.up, out hit, 1.1f, viewMasks.value))
						if (hit.collider.tag == "playerTarget")
							hit.collider.transform.parent.gameObject.SendMessage("FallDie");
				}
				animator.AnimationCompleted = AnimCompleted;
				break;
			case model5State.Electrocuted:
				canBeStunned = false;
				animator.Play("electrocuted");
				animator.AnimationCompleted = AnimCompleted;
				break;
			case model5State.Sleep:
				// While asleep the hitbox shrinks to 0.8 by 0.8 and drops 0.35; finishing the
				// wakeUp clip restores the 0.7 by 1.7 box.
				hitBoxCollider.center = new Vector3(0f, -0.35f, 0f);
				hitBoxCollider.size = new Vector3(0.8f, 0.8f, 1f);
				canBeStunned = false;
				// Sleeps for 4.1 s before waking.
				if (koTimer < 4.1f) koTimer += Time.deltaTime;
				else { koTimer = 0; state = model5State.WakeUp; }
				break;
			case model5State.WakeUp:
				canBeStunned = false;
				animator.Play("wakeUp");
				animator.AnimationCompleted = AnimCompleted;
				break;
		}
	}

	public virtual void Stunt()
	{
		// Ignored unless canBeStunned was left true, which AnalyseRays only sets for a player 0.3
		// to 1.5 units behind an untracking enemy.
		if (!canBeStunned) return;
		PlaySoundFX("Enemies/elec-mix");
		state = model5State.Electrocuted;
	}
	/// <summary>
	/// Changing dist also changes the sight ray length and laser fade range, since both read
	/// viewLength; the mesh is rebuilt on every call.
	/// </summary>
	public virtual void ChangeVision(float angle, float density, float dist, float mincol, float maxcol)
	{
		viewAngle = angle;
		viewDensity = density;
		viewLength = dist;
		visionSetup.visionDist = dist;
		visionSetup.minColor.a = mincol;
		visionSetup.maxColor.a = maxcol;
		visionSetup.CreateVisionMesh(viewAngle, viewDensity);
	}
	public virtual void NewGrenade()
	{
		gotGrenade = true;
	}
	public virtual void ThrowGrenade()
	{
		gotGrenade = false;
		grenade.gameObject.SetActive(true);
		// The grenade is activated before Throw and receives the saved unit direction raised by
		// 0.5 on y.
		Vector3 savedLastPos = savedDirectionPoint + new Vector3(0, 0.5f, 0);
		grenade.Throw(savedLastPos);
	}

	public virtual System.Collections.IEnumerator BulletShoot()
	{
		shootParticle.renderer.enabled = true;
		shootParticle.Play("shoot-particle");
		Vector3 offset = transform.right * 0.1f - transform.up * 0.05f - Vector3.forward * 0.2f; // set the shot particle to where the gun is
		Vector3 directionOffset = new Vector3();
		// Upward shots pull the muzzle flash closer to the body: the factor drops from 1 to 0.8 as
		// y goes from 0 to 1, e.g. y = 0.5 gives 0.9.
		if (savedDirectionPoint.y > 0) directionOffset = savedDirectionPoint * Mathf.Lerp(1, 0.8f, savedDirectionPoint.y);
		else directionOffset = savedDirectionPoint;
		shootParticle.transform.position = visionTr.position + directionOffset + offset;
		Quaternion newLookDir = new Quaternion();
		newLookDir.SetLookRotation(Vector3.forward, savedDirectionPoint);
		// The look rotation makes the sprite's up follow the shot direction, and the extra 90
		// degrees about z turns its x axis along the shot.
		shootParticle.transform.rotation = newLookDir * Quaternion.AngleAxis(90, Vector3.forward);
		// Unparented so the flash and laser stay where fired while the body moves; every exit path
		// re-parents the laser and flash.
		shootParticle.transform.parent = null;

		shootLaser.transform.rotation = shootParticle.transform.rotation;
		shootLaser.renderer.enabled = true;
		shootLaser.transform.parent = null;
		float dist = 0;
		Vector3 dir = savedDirectionPoint;
		while (true)
		{
			// A frozen UI holds the laser in place without advancing it.
			if (UserInterfaceManager.isFrozen) { yield return null; continue; }
			RaycastHit hit = new RaycastHit();
			Vector3 startRay = visionTr.position + dir;
			shootLaser.transform.position = startRay;
			// The laser tip moves 50 units per second. Each frame, only the segment the tip covered
			// (at least 1 unit) is raycast, so hits are checked along the whole path without a
			// full-length cast.
			dist += Time.deltaTime * 50;
			float covered = Mathf.Max(1, Time.deltaTime * 50);
			// The laser sprite is stretched to twice the distance travelled.
			var laserScale = shootLaser.scale; laserScale.x = dist * 2; shootLaser.scale = laserScale;
			Debug.DrawRay(startRay + dir * (dist - 1), dir, Color.red);
			// Alpha fades from 1 to 0 while the tip travels from 2 to 3 times viewLength; with
			// viewLength 5 it is opaque to 10, half at 12.5 and removed past 15.
			if (dist < viewLength * 3)
			{
				float t = Mathf.InverseLerp(viewLength * 2, viewLength * 3, dist);
				Color laserColor = shootLaser.color; laserColor.a = Mathf.Lerp(1, 0, t); shootLaser.color = laserColor;
			}
			else if (dist > viewLength * 3)
			{
				shootLaser.renderer.enabled = false;
				shootParticle.transform.parent = transform;
				shootLaser.transform.parent = transform;
				yield break;
			}

			if (Physics.Raycast(startRay + dir * (dist - covered), dir, out hit, covered, viewMasks.value))
			{
				shootLaser.renderer.enabled = false;
				shootParticle.transform.parent = transform;
				shootLaser.transform.parent = transform;
				impact.renderer.enabled = true;
				impact.transform.parent = null;
				impact.transform.position = new Vector3(hit.point.x, hit.point.y, -1f);
				impact.transform.rotation = shootParticle.transform.rotation;
				impact.Play("bullet-impact");
				// Any collider in viewMasks stops the bullet and shows the impact sprite; only a
				// playerTarget hit sends FireDie to its parent.
				if (hit.collider.tag == "playerTarget") hit.collider.transform.parent.gameObject.SendMessage("FireDie");
				yield break;
			}
			yield return null;
		}
	}

	public virtual void SearchLogic()
	{
		// Same wall and floor checks as Walk but run every search frame; blocked means turning 180
		// degrees and pacing back the other way.
		if (Physics.Raycast(transform.position - new Vector3(0, 0.2f, 0), transform.right, 0.8f, staticEnvMask.value)
			|| Physics.Raycast(transform.position + new Vector3(0, 0.2f, 0), transform.right, 0.8f, staticEnvMask.value)
			|| !Physics.Raycast(transform.position, (transform.right / 2 - transform.up * 1.5f), 1.7f, staticEnvMask.value))
		{
			transform.Rotate(new Vector3(0, 180, 0));
			float roundedY = Mathf.Round(transform.rotation.eulerAngles.y);
			Quaternion rot = transform.rotation;
			Vector3 eulerRot = rot.eulerAngles;
			eulerRot.y = roundedY;
			rot.eulerAngles = eulerRot;
			transform.rotation = rot;
		}
		else
		{
			//Set vertical target
			RaycastHit raySet = new RaycastHit();
			if (Physics.Raycast(transform.position, -transform.up, out raySet, 1.5f, staticEnvMask.value))
			{
				yTarget = 1 + raySet.point.y;
				if (gameObject.transform.parent != raySet.collider.transform)
				{
					if (!gameObject.transform.parent)
					{
						if (raySet.collider.tag == "room")
						{
							transform.parent = raySet.collider.transform;
							transform.parent.SendMessage("CatchDynamics");
						}
					}
					else
					{
						Transform lastPar = gameObject.transform.parent;
						if (raySet.collider.tag == "room")
						{
							transform.parent = raySet.collider.transform;
							//Clean room singleton clean last parent reference to be able to pass the room again
							lastPar.SendMessage("CleanRoom");
							transform.parent.SendMessage("CatchDynamics");
						}
						else
						{
							transform.parent = null;
							lastPar.SendMessage("CleanRoom");
						}
					}
				}
			}

			animator.Play("walk");
			float newVertical = Mathf.SmoothDamp(transform.position.y, yTarget, ref yVelocity, 0.05f);
			var pos = transform.position; pos.y = newVertical; transform.position = pos;
			pos = transform.position; pos.x += transform.right.x * (speed * Time.deltaTime); transform.position = pos;
		}
	}

	/// <summary>
	/// Single handler for every clip, picking the next state by clip name; any clip whose name
	/// contains "shoot" returns to Alert.
	/// </summary>
	public virtual void AnimCompleted(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
	{
		if (clip.name == "electrocuted") state = model5State.Sleep;
		if (clip.name == "wakeUp")
		{
			hitBoxCollider.center = new Vector3(0f, 0f, 0f);
			hitBoxCollider.size = new Vector3(0.7f, 1.7f, 1f);
			state = model5State.Idle;
		}
		if (clip.name == "degaine") state = model5State.Alert;
		if (clip.name == "rengaine") state = model5State.Idle;
		if (clip.name == "punch") state = model5State.Alert;
		if (clip.name.Contains("shoot")) state = model5State.Alert;
		if (clip.name == "throwGrenade") state = model5State.Search;
		if (clip.name == "shoot-particle") shootParticle.renderer.enabled = false;
		// First half of a turn: the body flips and keeps the short ring, and halfturn makes Turn
		// play the second clip.
		if (clip.name == "turn-sidefront")
		{
			transform.Rotate(new Vector3(0, 180, 0));
			float roundedY = Mathf.Round(transform.rotation.eulerAngles.y);
			Quaternion rot = transform.rotation;
			Vector3 eulerRot = rot.eulerAngles;
			eulerRot.y = roundedY;
			rot.eulerAngles = eulerRot;
			transform.rotation = rot;
			ChangeVision(360, 128, 2, 0.1f, 0);
			halfturn = true;
		}
		// Second half done: the patrol cone returns and Idle checks the path again.
		if (clip.name == "turn-frontside")
		{
			halfturn = false;
			ChangeVision(90, 32, 5, 0.1f, 0);
			state = model5State.Idle;
		}
		// Hides the impact sprite and re-attaches it to the body for the next shot.
		if (clip.name == "bullet-impact")
		{
			impact.renderer.enabled = false;
			impact.transform.parent = transform;
		}
	}
	/// <summary>
	/// Frame events placed in the clips drive sounds, the bullet coroutine and the grenade release.
	/// </summary>
	public virtual void AnimEvent(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip, int frameNum)
	{
		tk2dSpriteAnimationFrame curFrame = clip.GetFrame(frameNum);
		if (curFrame.eventInfo == "footstep-walk") PlaySoundFX("Enemies/144507b");
		if (curFrame.eventInfo == "punch-swoosh") PlaySoundFX("Enemies/127197__sfx-author__fast-simple-chop-5b");
		if (curFrame.eventInfo == "bullet-shoot")
		{
			StartCoroutine(BulletShoot());
			PlaySoundFX("Enemies/196400__sfx-artist__g36-e-fire-b");
		}
		if (curFrame.eventInfo == "throw-Grenade") ThrowGrenade();
	}
	public virtual void PlaySoundFX(string clipName)
	{
		//Allow different pitches on step
		if (clipName == "Enemies/144507b") audio.pitch = Random.Range(0.5f, 0.8f);
		else audio.pitch = 1f;
		// Loads the clip from Resources under Sounds/FX on each call; footsteps get a random pitch
		// from 0.5 to 0.8, everything else plays at 1.
		audio.PlayOneShot(Resources.Load("Sounds/FX/" + clipName, typeof(AudioClip)) as AudioClip);
	}
	//Class need main function to be executed if not, will be ignored.
	public virtual void Main()
	{ }
}
