/*
 * Drives a patrolling enemy that walks along x, turns at walls and ledges, and shoots at the
 * player once it sees them. Main waits a random delay, then runs CopRay, a 0.1 s loop that starts
 * StopAndChangeDir at obstacles and parents the cop to the ground below it. Update moves the cop
 * and, while playerNear is set, casts a sight ray toward the player. When shootTimer reaches
 * shootRate it starts Shoot or ShootUp, which raise a one-frame flag that Update turns into a
 * shooting animation. HitCompleteDelegate then picks the next pose.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class cop : MonoBehaviour {
	
	public LayerMask staticEnvMask;
	public LayerMask viewMasks;
	public float viewLength = 5;
    public float speed = 1.5f;
    private bool go = true;
	/// <summary>
	/// True walks toward +x; false turns the cop 180° in Awake and walks toward -x.
	/// </summary>
	public bool goDir = true;
    private GameObject player;
	private bool alert;
	private bool oldAlert;
    private bool tracking;
    private bool shoot;
    private bool shootUp;
    private float shootTimer;
    private GameObject bullet;
    private GameObject exclam;
    private GameObject sprite;
	private tk2dAnimatedSprite spriteAnim;
	private Transform bulletSlot;
	private Transform bulletSlotUp;
    /// <summary>
    /// Seconds of tracking between shots.
    /// </summary>
    public float shootRate;
    public bool playerNear;
    private float idleTimer;
	
	public virtual void Awake() {
		speed += Random.Range(-0.2f, 0.2f);
		// Speed is jittered by up to ±0.2, then clamped, so the default 1.5 can become at most
		// 1.6.
		speed = Mathf.Clamp(speed, 1.1f, 1.6f);
		// Child objects are looked up by this object's name plus a suffix; a missing sprite child
		// makes the next lines throw.
		bulletSlot = transform.Find(gameObject.name + "-bulletSlot");
		bulletSlotUp = transform.Find(gameObject.name + "-bulletSlotUp");
		sprite = transform.Find(gameObject.name + "-sprite").gameObject;
		spriteAnim = (tk2dAnimatedSprite)sprite.GetComponent(typeof(tk2dAnimatedSprite));
		bullet = Resources.Load("Prefabs/Bullet") as GameObject;
		exclam = Resources.Load("Prefabs/Exclam") as GameObject;
		if (!goDir) {
			Quaternion startRotation = transform.rotation;
			Vector3 startEuler = startRotation.eulerAngles;
			startEuler.y = 180;
			startRotation.eulerAngles = startEuler;
			transform.rotation = startRotation;
		}
		// At spawn, the cop turns around if a wall lies within 0.4 units ahead or no ground is
		// found 0.6 units along the forward-down diagonal.
		if (Physics.Raycast(transform.position, transform.right, 0.4f, staticEnvMask.value) || !Physics.Raycast(transform.position, -transform.up + transform.right, 0.6f, staticEnvMask.value)) {
			StartCoroutine(StopAndChangeDir());
		}
	}

    public virtual IEnumerator CopRay() {
        while (true) {
            if (!UserInterfaceManager.isFrozen) {
                // Requiring go means no second StopAndChangeDir starts while one is already
                // idling.
                if (!levelManager.glitchMode && go && (Physics.Raycast(transform.position, transform.right, 0.8f, staticEnvMask.value) || !Physics.Raycast(transform.position, transform.right / 2 - transform.up, 1.3f, staticEnvMask.value))) {
                    StartCoroutine(StopAndChangeDir());
                }
                RaycastHit hit = new RaycastHit();
                if (!levelManager.glitchMode && Physics.Raycast(transform.position, -transform.up, out hit, 0.5f, staticEnvMask.value)) {
                    // The cop is parented to the ground collider below it, so it moves with that
                    // object.
                    if (transform.parent != hit.collider.transform) {
                        transform.parent = hit.collider.transform;
                        if (hit.collider.tag == "roomSprites") {
                            sprite.tag = "roomDynamics";
                        }
                    }
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    public virtual void Update() {
		
		if(!UserInterfaceManager.isFrozen) {
			// The exclamation animation plays once on each change from not alert to alert.
			if (alert != oldAlert) {
				if (alert) {
					SpawnExclam();
				}
				oldAlert = alert;
			}
			
			// Walking stops while alert.
			if (!alert && go && goDir && !levelManager.glitchMode) {
	            Vector3 pos = transform.position;
	            pos.x += speed * Time.deltaTime;
	            transform.position = pos;
	        }
	        if (!alert && go && !goDir  && !levelManager.glitchMode) {
	            Vector3 pos = transform.position;
	            pos.x -= speed * Time.deltaTime;
	            transform.position = pos;
	        }
			
			if (playerNear && !levelManager.glitchMode) {
	            // In local space positive x is in front of the cop, so playerpos.x > -1 allows a
	            // player up to one unit behind.
	            Vector3 playerpos = transform.InverseTransformPoint(playerscript.hitBox.transform.position);
	            Vector3 dir = (playerscript.hitBox.transform.position - transform.position).normalized;
	            RaycastHit hit = new RaycastHit();
				Debug.DrawRay(transform.position, dir * viewLength, Color.red);
	            if (Physics.Raycast(transform.position, dir, out hit, viewLength, viewMasks.value)) {
	                if ((playerpos.x > -1) && hit.collider.tag == "playerTarget") {
	                    alert = true;
	                    tracking = true;
	                } else if (!tracking) {
	                    shootTimer = 0;
	                    alert = false;
	                }
	            }
	            if (alert && tracking) {
	                Vector3 turnedDir1 = transform.right;
	                Vector3 turnedDir2 = -transform.right;
					// Anything other than the player's target blocking the line ends tracking,
					// while alert stays set until the next sight ray misses.
					if (Physics.Linecast(transform.position, playerscript.hitBox.transform.position, out hit, viewMasks.value) && !(hit.collider.tag == "playerTarget")) tracking = false;
	                if (shootTimer < shootRate) {
	                    shootTimer += Time.deltaTime;
	                } else if (dir.y < 0.5 ) {
	                	StartCoroutine(Shoot());
	                } else {
	                    StartCoroutine(ShootUp());
	                }
	                // The cop turns to face the player, and flipping goDir keeps the walking
	                // direction matched to the facing.
	                if ((playerpos.x > 0) && transform.right != turnedDir1) {
	                    goDir = !goDir;
	                    transform.right = turnedDir1;
	                }
	                if ((playerpos.x < 0) && transform.right != turnedDir2) {
	                    goDir = !goDir;
	                    transform.right = turnedDir2;
	                }
	            }
	        } else {
	            // Leaving the trigger fully resets alert, tracking and the shot timer.
	            shootTimer = 0;
	            alert = false;
	            tracking = false;
	        }
			
		}
        if(!UserInterfaceManager.isFrozen) {
			if(!levelManager.glitchMode) {
				if(!spriteAnim.Playing) spriteAnim.Play();
				// shoot and shootUp stay true for only a frame, so each shot starts its clip once.
				if(shoot) {
					spriteAnim.Play("copShoot");
					spriteAnim.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(HitCompleteDelegate);
				}
				if(shootUp) {
					spriteAnim.Play("copShootUp");
					spriteAnim.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(HitCompleteDelegate);
				}
			} else spriteAnim.Stop();
		} else spriteAnim.Stop();
    }

    public virtual IEnumerator StopAndChangeDir() {
        go = false;
		spriteAnim.Play("copIdle");
        while (true) {
			// idleTimer advances only while not frozen or in glitch mode, so the pause lasts 1.1 s
			// of active play.
			if (idleTimer >= 1.1f) {
				goDir = !goDir;
		    	transform.Rotate(new Vector3(0,180,0));
				// Rounding the yaw to a whole degree removes float drift from repeated 180° turns.
				float roundedY = Mathf.Round(transform.rotation.eulerAngles.y);
				Quaternion rot = transform.rotation;
				Vector3 eulerRot = rot.eulerAngles;
				eulerRot.y = roundedY;
				rot.eulerAngles = eulerRot;
				transform.rotation = rot;
		    	go = true;
		    	spriteAnim.Play("copWalk");
		    	idleTimer = 0;
    			break;
			}
			else {
				if (!UserInterfaceManager.isFrozen && !levelManager.glitchMode) idleTimer += Time.deltaTime;
				// A zero-second wait resumes the loop on the next frame.
				yield return new WaitForSeconds(0);
			}
        }
    }
	
	public virtual void OnTriggerEnter(Collider other) {
		// Any collider entering or leaving the trigger sets or clears playerNear.
		playerNear = true;
	}
	
	public virtual void OnTriggerExit(Collider other) {
		playerNear = false;
	}
	
	public virtual void SpawnExclam() {
		spriteAnim.Play("copExclam");
		spriteAnim.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(HitCompleteDelegate);
	}
	
	public virtual IEnumerator Shoot() {
		shoot = true;
		shootTimer = 0;
		// Aim gets a random vertical offset of up to ±0.5 units around the player hitbox.
		bulletSlot.LookAt(playerscript.hitBox.transform.position + (new Vector3(0, Random.Range(-0.5f, 0.5f), 0)));
		yield return typeof(WaitForEndOfFrame);
		shoot = false;
		yield return new WaitForSeconds(0.25f);
		// The bullet appears 0.25 s after the flag clears, from the slot's position and aimed
		// rotation.
		Instantiate(bullet, bulletSlot.position, bulletSlot.rotation);
	}
	
	public virtual IEnumerator ShootUp() {
		shootUp = true;
		shootTimer = 0;
		bulletSlotUp.LookAt(playerscript.hitBox.transform.position + (new Vector3(0, Random.Range(-0.5f, 0.5f), 0)));
		yield return typeof(WaitForEndOfFrame);
		shootUp = false;
		yield return new WaitForSeconds(0.25f);
		Instantiate(bullet, bulletSlotUp.position, bulletSlotUp.rotation);
	}
	
	/// <summary>
	/// After a shooting or exclamation clip ends, the cop holds the aiming pose while tracking and
	/// otherwise resumes walking.
	/// </summary>
	public virtual void HitCompleteDelegate(tk2dAnimatedSprite sprite, int clipId) {
		if (tracking) {
			spriteAnim.Play("copShootFreeze");
		}
		else {
			spriteAnim.Play("copWalk");
		}
	}

	public virtual IEnumerator Main() {
		// The random start delay keeps cops that spawn together from all running their ray checks
		// on the same frames.
		yield return new WaitForSeconds(Random.Range(0.1f, 1f));
        yield return StartCoroutine(CopRay());
    }
}
