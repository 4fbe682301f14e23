using UnityEngine;
using System.Collections;

[System.Serializable]
public class playerscript : MonoBehaviour {

    public bool godMode = false;
    public bool haveGlitcher = false;
    public bool haveTaser = false;
    public int taserAmmo = 0;
	public LayerMask staticEnvMask;
    [System.NonSerialized]
    public static bool isActive = false;
    [System.NonSerialized]
    public static bool isDead = false;
    [System.NonSerialized]
    public static BoxCollider hitBox;
    [System.NonSerialized]
    public static int lastPortalID;
    [System.NonSerialized]
    public static float startDirection;
    private Vector2 lastCheckPoint;
    // movement
    private CharacterController controller;
    private int physicChange = 0;
	private float speed;
    private float gravity = 30.0f;
    private bool forceSpecialAnim = false;
    private bool doAttack = false;
    // sprite visuals
    private tk2dSpriteAnimator spriteAnim;
    private GameObject jumpDust;
    private GameObject runDust;
    private GameObject deadBlast;
    private bool reallyGrounded = false;
    private bool oldReallyGrounded = false;
    private Vector2 directionInput;
    private float dirPressure = 0.0f;
    private bool duckingInput = false;
    private float previousDirY = 0.0f;
    private float lerpedDir = 0.0f;
    private Vector3 moveDirection = Vector3.zero;
    private float fakeGrav;
    private Vector3 normalAlignVelocity = Vector3.zero;
    private Vector3 spriteOffsetVelocity = Vector3.zero;
    private Vector3 nextClimbPos = Vector3.zero;
    private bool grabbing = false;
    private bool canGrab = true;
    private bool canClimb = false;
    private bool canLadder = false;
    private bool ladderBottom = false;
    private bool ladderTop = false;
    private bool jumpFromLedge = false;
    private bool jumping = false;
    private bool ducking = false;
    private bool climbing = false;
    private bool duckingLock = false;
    private float midHeight;
    private bool landing = false;

    // setup
    public virtual void Awake() {
        // Static fields outlive the scene, so the dead flag is cleared here for the new player.
        isDead = false;
        controller = GetComponent(typeof(CharacterController)) as CharacterController;
        // find child for hitbox checks
        hitBox = transform.Find("player-hitbox").gameObject.GetComponent(typeof(BoxCollider)) as BoxCollider;
        // find child for sprite changes
        spriteAnim = transform.Find("player-sprite").gameObject.GetComponent(typeof(tk2dSpriteAnimator)) as tk2dSpriteAnimator;
        // find child for effects
        jumpDust = transform.Find("player-jumpDust").gameObject;
        runDust = transform.Find("player-runDust").gameObject;
        deadBlast = transform.Find("player-deadBlast").gameObject;
        // turn all effect children off
        jumpDust.active = false;
        runDust.active = false;
        deadBlast.active = false;
        // getting this into awake for generic sounds
        midHeight = controller.height * 0.5f + 0.02f;
        // add this component
        gameObject.AddComponent(typeof(AudioSource));
    }

    // setup for specifics
    public virtual void Start() {
        // check direction
        if (startDirection == 0) {
            // A startDirection of 0 means none was set, so the player faces right. Any other value
            // becomes scale.x directly and should be 1 or -1.
            spriteAnim.Sprite.scale = new Vector3(1.0f, spriteAnim.Sprite.scale.y, spriteAnim.Sprite.scale.z);
        } else {
            spriteAnim.Sprite.scale = new Vector3(startDirection, spriteAnim.Sprite.scale.y, spriteAnim.Sprite.scale.z);
        }
        // default checkpoint
        lastCheckPoint = new Vector2(transform.position.x,transform.position.y);
    }

    // testing for updates
    public virtual void Update() {
        // keep z 0.05
        transform.position = new Vector3(transform.position.x, transform.position.y, 0.05f);
        // isActive is static and starts false, so nothing moves until another script or a respawn
        // sets it. The z pin above still runs.
        if (!isActive) {
            return;
        }
        // input gathering
        if (!isDead && !UserInterfaceManager.lockControls) {
            // check attack first, so it can reset the inputs during attacks
            if (!doAttack) {
                // glitcher
                if (Input.GetButtonDown("Fire2")) {
                    UseGlitcher();
                }
                // taser
                if (Input.GetButtonDown("Fire1") && !grabbing && !ducking && !jumping && reallyGrounded) {
                    StartCoroutine(TaserPunch());
                }
                if (!levelManager.glitchMode) {
                    // Rounding snaps analog input to -1, 0 or 1, so partial stick tilt counts as
                    // full or none.
                    directionInput = new Vector2(Mathf.Round(Input.GetAxis("Horizontal")), Mathf.Round(Input.GetAxis("Vertical")));
                }
                // jump state controls
                if (Input.GetButtonDown("Jump") && !grabbing) {
                    gameObject.SendMessage("Jump");
                }
                if (Input.GetButtonUp("Jump") && !grabbing) {
                    gameObject.SendMessage("JumpStop");
                }
                // ducking right now using direct inputs
                if (directionInput.y < 0) {
                    duckingInput = true;
                } else {
                    // not so good an idea, remember that we have to be grounded 
                    // and that when we move the physics box we move towards feet
                    // with the center, doesn't make much sense when you are climbing
                    duckingInput = false;
                }
            }
        } else {
            directionInput = Vector2.zero;
            duckingInput = false;
        }

        // test for grab here to avoid input conflict
        if (canGrab) {
            grabTest();
        }
        // grabbing requires separate input checks
        if (grabbing) {
            // ladder move
            if (canLadder) {
                ladderTest();
                float dir = directionInput.y;
                // At the top of the ladder, or where a climbable ledge was found, the player can
                // only move down. Going further up is done by jumping into a climb.
                if (canClimb || ladderTop) {
                    dir = Mathf.Clamp(dir, -1, 0);
                }
                if (ladderBottom) {
                    dir = Mathf.Clamp(dir, 0, 1);
                }
                // Ladder movement is 2 units/s and sets the position directly, since Move is
                // skipped while grabbing.
                transform.position = new Vector3(transform.position.x, transform.position.y + (dir * Time.deltaTime * 2), transform.position.z);
            }
            // jump?
            if (Input.GetButtonDown("Jump")) {
                // down
                if (directionInput.y < 0) {
                    // need to check if the player should sit higher, better util on a ledge
                    if (!Physics.Raycast(transform.position, -transform.up, 2.0f, staticEnvMask.value)) {
                        // Drops the player 0.5 before releasing when there is no floor within 2
                        // units below.
                        transform.position = new Vector3(transform.position.x, transform.position.y - 0.5f, transform.position.z);
                    }
                    // release grab
                    StartCoroutine(Degrab());
                }
                // up or no input
                if (directionInput.y >= 0) {
                    float side = spriteAnim.Sprite.scale.x;
                    // if difrent directions jump otherwise climb
                    if ((Mathf.Sign(directionInput.x) == -side) && (directionInput.x != 0)) {
                        StartCoroutine(ClimbJump(-side));
                    } else {
					    if (canClimb) {
						    StartCoroutine(Climb());
					    }
                    }
                }
            }
        }
        // crouch physics
        if (ducking) {
            // physicChange caches the current shape so the controller and hitbox are only
            // rewritten on a change. Crouch wins over hang or climb, which win over standing.
            if (physicChange != 0) {
                ChangePhysics(0);
            }
        } else if (grabbing || climbing) {
            if (physicChange != 1) {
                ChangePhysics(1);
            }
        } else {
            if (physicChange != 2) {
                ChangePhysics(2);
            }
        }
        // do roof raycast to keep player up if ducking, you know, physicky
        if (Physics.Raycast(transform.position + new Vector3(-controller.radius, 0, 0), Vector3.up, 1.1f, staticEnvMask.value) || Physics.Raycast(transform.position + new Vector3(controller.radius, 0, 0), Vector3.up, 1.1f, staticEnvMask.value)) {
            duckingLock = true;
        } else {
            duckingLock = false;
			// Clearing this also ends a crouch when airborne.
			ducking = false;
        }
        // don't move on menu or while glitching or if the player is locked from controls
        if (UserInterfaceManager.showingPauseMenu || levelManager.glitchMode || UserInterfaceManager.lockControls) {
            moveDirection.x = 0;
        }
        // can't do some of this while the frames are frozen
        if (!UserInterfaceManager.isFrozen) {
            reallyGrounded = controller.isGrounded; // in normal-interworld
            // On the edge of a ledge we would use controller.isGrounded and it would send the player side 
            // to side on the edge, so we need something better to do that check reliably
            if (!(moveDirection.y >= 1.0f)) {
                Vector3 p1 = transform.position + new Vector3(-controller.radius, controller.center.y, 0);
                Vector3 p2 = transform.position + new Vector3(controller.radius, controller.center.y, 0);
                if (Physics.Raycast(p1, -Vector3.up, midHeight, staticEnvMask.value) || Physics.Raycast(p2, -Vector3.up, midHeight, staticEnvMask.value)) {
                    if (climbing) {
                        reallyGrounded = false;	
                    } else {
                        reallyGrounded = true;
                    }
                }
            }
            GroundCheck();
            // new grounding
            if (oldReallyGrounded != reallyGrounded) {
                if (reallyGrounded) {
                    StartCoroutine(Landing());
                } else {
                    // This runs on any loss of ground, including a jump. Walking off an edge
                    // starts the fall at -3 instead of 0, and a jump's 15.49 drops to about 12.49
                    // on its first airborne frame.
                    moveDirection.y = moveDirection.y - 3;
                }
                oldReallyGrounded = reallyGrounded;
            }
            // vertical move
            if (reallyGrounded) {
                // jump code
                if (jumping) {
                    ducking = false; // break down on jump
                    // With gravity at 30, v² = 2gh gives sqrt(2 × 4 × 30) ≈ 15.49 units/s, which
                    // is enough to peak about 4 units up. The leaving-ground kick below takes 3
                    // off this once.
                    moveDirection.y = Mathf.Sqrt(2 * 4 * gravity);
                    StartCoroutine(ShowParticle(jumpDust, new Vector3(0, -midHeight, -0.02f)));
                } else {
                    // trigger animations. Let's see if we can't fully animate here
                    if (duckingLock || duckingInput) {
                        ducking = true;
                    } else {
                        ducking = false;
                    }
                    // fakeGrav is -6 whenever GroundCheck finds floor within 1 unit. The constant
                    // downward push keeps the controller pressed onto slopes so isGrounded holds.
                    // It is never positive.
                    moveDirection.y = Mathf.Min(fakeGrav, 0);
                }
            } else {
                if (!levelManager.glitchMode) {
                    moveDirection.y = moveDirection.y - gravity * Time.deltaTime;
                }
            }
            // horizontal move
            if (directionInput.x != 0) {
                // pressure
                dirPressure = dirPressure + (Time.deltaTime * 8);
                dirPressure = Mathf.Clamp(dirPressure, 0, 1.0f);
            } else {
                dirPressure = 0;
            }
            // speed
            if (duckingInput || ducking) {
                speed = 3.0f;
            } else {
                speed = 7.0f;
            }
            // not falling but jumping off? lerp the inputs over two seconds, since 
            // falling enterns into jumpFromLedge the corountine is properly isolated from jumping
            if (!reallyGrounded && jumpFromLedge) {
                // While the override is active, horizontal input comes only from lerpedDir.
                // Airborne after a wall jump it eases from the push-off direction to the stick.
                // During an attack it eases to 0.
                directionInput.x = lerpedDir;
            } else if (doAttack) {
                directionInput.x = lerpedDir;
            }
            moveDirection.x = directionInput.x * (speed * dirPressure);
            if (grabbing) {
                if (!jumping) {
                    moveDirection = Vector3.zero;
                }
            }
            if (!levelManager.glitchMode) {
                if (!grabbing) {
                    controller.Move(moveDirection * Time.deltaTime);
                }
            }
        }
        if (!grabbing) {
            if (!forceSpecialAnim) {
                PerformDirectAnimations();
            }
        }
    }
    
    public virtual void FixedUpdate() {
        // Landing reads this value, so it must trail the grounded reset in Update.
        previousDirY = moveDirection.y;
    }
    
    // naive collitions
    public virtual void OnControllerColliderHit(ControllerColliderHit hit) {
        // the jump breaker, didn't want to fuss with the character controller, now it works bagically by y movement position == 0
        if ((controller.collisionFlags & CollisionFlags.CollidedAbove) != 0) {
            // Only upward speed is cut on a ceiling hit, so a fall is not slowed.
            if (!(moveDirection.y <= 0)) {
                moveDirection.y = 0;
            }
        }
        // no more collitions after death, just fall
        if (isDead) {
            return;
        }
        // This is skipped after death by the return above, so one collision cannot kill twice.
        if (hit.collider.tag == "electricZone") {
            ElectricDie();
        }
    }
    
    // change the heights, chage more next time
    public virtual void ChangePhysics(int change) {
        if (change == 0) {
            physicChange = 0;
            // Crouch height 0.7 with centre -0.35 puts the bottom at -0.7, the same as standing
            // (1.4 centred at 0). The feet therefore stay on the floor when switching.
            controller.height = 0.7f;
            controller.center = new Vector3(controller.center.x, -0.35f, controller.center.z);
            // raycasting for grounded
            midHeight = controller.height * 0.5f + 0.02f;
            // hitbox
            hitBox.transform.localPosition = new Vector3(hitBox.transform.localPosition.x, 0, hitBox.transform.localPosition.z);
            hitBox.center = new Vector3(0, -0.25f, 0);
            hitBox.size = new Vector3(0.5f, 0.6f, 1.0f);
        }
        if (change == 1) {
            physicChange = 1;
            controller.height = 0.7f;
            controller.center = new Vector3(controller.center.x, -0.35f, controller.center.z);
            // raycasting for grounded
            midHeight = controller.height * 0.5f + 0.02f;
            // hitbox
            hitBox.transform.localPosition = new Vector3(hitBox.transform.localPosition.x, 0, hitBox.transform.localPosition.z);
            // Shifts the hanging hitbox 0.15 toward the facing side, read at the moment of the
            // switch.
            hitBox.center = new Vector3(0.15f * spriteAnim.Sprite.scale.x, -0.2f, 0);
            hitBox.size = new Vector3(0.5f, 0.6f, 1.0f);
        }
        if (change == 2) {
            physicChange = 2;
            controller.height = 1.4f;
            controller.center = new Vector3(controller.center.x, 0.0f, controller.center.z);
            // raycasting for grounded
            midHeight = controller.height * 0.5f + 0.02f;
            // hitbox
            hitBox.transform.localPosition = new Vector3(hitBox.transform.localPosition.x, 0.5f, hitBox.transform.localPosition.z);
            hitBox.center = new Vector3(0, -0.45f, 0);
            hitBox.size = new Vector3(0.5f, 1.15f, 1.0f);
        }
    }
    
    // align sprite and bottom toghter
    public virtual void GroundCheck() {
        if (grabbing) {
            // reset on grab
            spriteAnim.transform.rotation = Quaternion.identity;
            spriteAnim.transform.localPosition = new Vector3(0, -0.7f, 0);
        } else {
            RaycastHit hit = new RaycastHit();
            // The ray starts at the controller centre and reaches 1 unit down. Past that, the
            // sprite eases back upright and fakeGrav is 0.
            if (Physics.Raycast(transform.position + new Vector3(0, controller.center.y, 0), -Vector3.up, out hit, 1.0f, staticEnvMask.value)) {
                // high contra align while running
                Vector3 inputLerp;
                // Unless this object carries the deadPlayer tag, the sprite takes only 30% of the
                // floor tilt. That tag gives the full normal.
                if (gameObject.tag != "deadPlayer") {
                    inputLerp = Vector3.Lerp(hit.normal, Vector3.up, 0.7f);
                } else {
                    inputLerp = hit.normal;
                }
                spriteAnim.transform.up = Vector3.SmoothDamp(spriteAnim.transform.up, inputLerp, ref normalAlignVelocity, 0.02f);
                spriteAnim.transform.localPosition = Vector3.SmoothDamp(spriteAnim.transform.localPosition, new Vector3(0, -0.72f, 0), ref spriteOffsetVelocity, 0.02f);
                fakeGrav = -6;
            } else {
                spriteAnim.transform.up = Vector3.SmoothDamp(spriteAnim.transform.up, Vector3.up, ref normalAlignVelocity, 0.02f);
                fakeGrav = 0;
            }
        }
    }

    // control input
    public virtual IEnumerator Jump() {
        if (reallyGrounded && !levelManager.glitchMode && !ducking && !doAttack) {
            jumping = true;
            PlaySoundFX("Footsteps/38873");
            // delay my ass, set two frames
            yield return null;
            yield return null;
            jumping = false;
        }
    }
    
    public virtual void JumpStop() {
        // Releasing jump while rising halves the speed, so a short press gives a lower jump, for
        // example 15.49 to about 7.75.
        if (!(moveDirection.y <= 0)) {
            moveDirection.y = moveDirection.y * 0.5f;
        }
    }
    
    // jump control, moved from climbing
    public virtual IEnumerator ClimbJump(float dir) {
        // jump
        grabbing = false;
        canLadder = false;
        // sqrt(2 × 30) ≈ 7.75 units/s gives a hop of about 1 unit when pushing off a wall.
        moveDirection.y = Mathf.Sqrt(2 * gravity);
        canGrab = true;
        // handle inputs during a direction change midair, since we can't climb, dive or anything
        jumpFromLedge = true;
        float timer = 0;
        while(true) {
            if (timer > 1) {
                jumpFromLedge = false;
                yield break;
            }
            timer += Time.deltaTime * 2;
            lerpedDir = Mathf.Lerp(dir, Mathf.Round(Input.GetAxis("Horizontal")), timer);
            // delay frame
            yield return null;
        }
    }
    
    public virtual IEnumerator Landing() {
        // previousDirY is sampled in FixedUpdate, before this frame's grounded reset, so it holds
        // the fall speed. Under gravity 30, -10 is reached after about 1/3 s, or roughly 1.7 units
        // of free fall.
        if (previousDirY < -10.0f) {
            landing = true;
            PlaySoundFX("Footsteps/38872");
            StartCoroutine(ShowParticle(jumpDust, new Vector3(0, -midHeight, -0.02f)));
            yield return new WaitForSeconds(0.2f);
            landing = false;
        }
    }
    
    public virtual void ladderTest() {
        // debug rays forward
        Debug.DrawRay(transform.position + new Vector3(0, 0.1f, 0), transform.right * Mathf.Sign(spriteAnim.Sprite.scale.x) * 0.5f);
        Debug.DrawRay(transform.position + new Vector3(0, 0.7f, 0) + transform.right * spriteAnim.Sprite.scale.x * 0.4f, -transform.up * 0.5f);
        Debug.DrawRay(transform.position - new Vector3(0, 0.2f, 0) + transform.right * spriteAnim.Sprite.scale.x * 0.5f, transform.up * 0.5f, Color.green);
        
        Vector3 startPos = transform.position + new Vector3(0, 0.1f, 0);
        RaycastHit hit = new RaycastHit();
        // Mathf.Sign gives 1 or -1, never 0, so the length is always 0.5.
        if (!Physics.Raycast(startPos, transform.right * Mathf.Sign(spriteAnim.Sprite.scale.x), out hit, Mathf.Abs(Mathf.Sign(spriteAnim.Sprite.scale.x) * 0.5f), staticEnvMask.value)) {
            return;
        }
        // hit something
        if (hit.collider.CompareTag("Ladder")) {
            // top is moving down
            ladderTop = false;
            // ladderBottom forces idle so the climb-down animation does not play where downward
            // motion is clamped off.
            if ((directionInput.y == 0) || (ladderBottom)) {
                spriteAnim.Play("PlayerLadderIdle");
            } else {
                if (directionInput.y > 0) {
                    spriteAnim.Play("PlayerLadderClimb");
                } else {
                    spriteAnim.Play("PlayerLadderClimbDown");
                }
            }
            canClimb = false;
        } else {
            // show idle edge
            ladderTop = true;
            spriteAnim.Play("PlayerEdgeIdle");
        }
        // check for up, cause when the player jumps down to the fist ladder part the 
        // top raycast will hit it. So no top ladder anim will play and the player will be kicked out
        RaycastHit hitBottom = new RaycastHit();
        Vector3 rayPointBottom = transform.position - new Vector3(0, 0.2f, 0) + transform.right * spriteAnim.Sprite.scale.x * 0.5f;
        if (Physics.Raycast(rayPointBottom, transform.up, out hitBottom, 0.5f, staticEnvMask.value)) {
            if (hitBottom.collider.CompareTag("Ladder")) {
                ladderBottom = true;
            } else {
                ladderBottom = false;
            }
        } else {
            ladderBottom = false;
        }
        // Ledge detection only runs against a non-ladder surface that has not already been found
        // climbable.
        if (hit.collider.CompareTag("Ladder")) {
            return;
        }
        if (canClimb) {
            return;
        }
        RaycastHit ledgeHit = new RaycastHit();
        Vector3 rayPoint = transform.position + new Vector3(0, 0.7f, 0) + transform.right * spriteAnim.Sprite.scale.x * 0.4f;
        if (!Physics.Raycast(rayPoint, -transform.up, out ledgeHit, 0.5f, staticEnvMask.value)) {
            return;
        }
        RaycastHit aboveLedgeHit = new RaycastHit();
        Vector3 upRayStart = ledgeHit.point - new Vector3(0, 0.2f, 0);
        // limit climb offset at > 0.2
        Vector3 offset = transform.right * spriteAnim.Sprite.scale.x * 0.40f + Vector3.up * 0.5f;
        if (Physics.Raycast(upRayStart, transform.up, out aboveLedgeHit, 3.0f, staticEnvMask.value)) {
            float ledgeTypeTest = Vector3.Distance(aboveLedgeHit.point, ledgeHit.point);
            // floor not to high, next ledge to high (ignore top surface)
            if (ledgeTypeTest < 0.4f) {
                return;
            }
            // if the next ledge is 1 unit or less then the player can still climb
            if (ledgeTypeTest < 0.9f) {
                LedgeGrab(ledgeHit, offset, false);
                canGrab = false;
                return;
            }
        }
        LedgeGrab(ledgeHit, offset, true);
        canGrab = false;
    }
    
    // to control grabbing
    public virtual void grabTest() {
        // debug rays forward
        Debug.DrawRay(transform.position + new Vector3(0, 0.3f, 0), transform.right * Mathf.Sign(spriteAnim.Sprite.scale.x) * 0.5f);
        Debug.DrawRay(transform.position + new Vector3(0, 0.7f, 0) + transform.right * Mathf.Sign(spriteAnim.Sprite.scale.x) * 0.4f, -transform.up * 0.5f);
        // don't grab unless the controller is colliding only on a side
        if (controller.collisionFlags != CollisionFlags.Sides) {
            return;
        }
        // don't grab if there is no input
        if (directionInput == Vector2.zero) {
            return;
        }
        // a bit further up for the BUMP
        // emanating from bump at same height
        Vector3 startPos = transform.position + new Vector3(0, 0.3f, 0);
        RaycastHit hit = new RaycastHit();
        // needs some little prescision check for ledges on diagonal ground
        if (!Physics.Raycast(startPos, transform.right * Mathf.Sign(spriteAnim.Sprite.scale.x), out hit, Mathf.Abs(Mathf.Sign(spriteAnim.Sprite.scale.x) * 0.5f), staticEnvMask.value)) {
            return;
        }
        if (hit.collider.CompareTag("Ladder")) {
            Vector3 hitAlign = transform.right * Mathf.Sign(spriteAnim.Sprite.scale.x) * 0.25f + Vector3.up * 0.0f;
            LadderGrab(hit.point, hitAlign);
            canGrab = false;
            canLadder = true;
            return;
        } else {
            RaycastHit ledgeHit = new RaycastHit();
            // The down ray spans 0.7 to 0.2 above the centre, 0.4 ahead, so only ledge tops in
            // that band are grabbed.
            Vector3 rayPoint = transform.position + new Vector3(0, 0.7f, 0) + transform.right * Mathf.Sign(spriteAnim.Sprite.scale.x) * 0.4f;
            // must hit floos to not hit walls
            if (!Physics.Raycast(rayPoint, -transform.up, out ledgeHit, 0.5f, staticEnvMask.value)) {
                return;
            }
            RaycastHit aboveLedgeHit = new RaycastHit();
            // up a bit from ground to prevent never ending hits when climbing multiple surfaces
            Vector3 upRayStart = ledgeHit.point - new Vector3(0, 0.2f, 0);
            // limit climb offset at > 0.2
            Vector3 offset = transform.right * Mathf.Sign(spriteAnim.Sprite.scale.x) * 0.45f + Vector3.up * 0.5f;
            // the ledgestop that works. The logic goes as follow: create offset based on the direction (distance should be based on size) and points up for distance - standing on real ledge seems to be 0.7 else on steeper ledge 1.0 falling to deep
            if (Physics.Raycast(upRayStart, transform.up, out aboveLedgeHit, 3.0f, staticEnvMask.value)) {
                // Distance from the ledge top to the next surface above. Under 0.4 there is no
                // grab. From 0.4 to under 0.9 the player hangs but cannot climb. From 0.9, or with
                // nothing within 3 units, the ledge is climbable.
                float ledgeTypeTest = Vector3.Distance(aboveLedgeHit.point, ledgeHit.point);
                // floor not to high, next ledge to high (ignore top surface)
                if (ledgeTypeTest < 0.4f) {
                    return;
                }
                // if the next ledge is 1 unit or less then the player can still climb
                if (ledgeTypeTest < 0.9f) {
                    LedgeGrab(ledgeHit, offset, false);
                    canGrab = false;
                    return;
                }
            }
            LedgeGrab(ledgeHit, offset, true);
            canGrab = false;
            // After a ledge grab, a ladder 0.3 below the centre lets the player move down it from
            // the ledge.
            Vector3 hangPos = transform.position - new Vector3(0, 0.3f, 0);
            RaycastHit ladderHit = new RaycastHit();
            if (!Physics.Raycast(hangPos, transform.right * Mathf.Sign(spriteAnim.Sprite.scale.x), out ladderHit, Mathf.Abs(Mathf.Sign(spriteAnim.Sprite.scale.x) * 0.5f), staticEnvMask.value)) {
                return;
            }
            if (ladderHit.collider.CompareTag("Ladder")) {
                canLadder = true;
            }
        }
    }
    
    // ladder grab
    public virtual void LadderGrab(Vector3 grabPoint, Vector3 offset) {
        spriteAnim.Play("PlayerEdgeIdle");
        grabbing = true;
        canClimb = false;
        // no jerking
        moveDirection.y = 0.0f;
        // Ladder grabs keep the hit height and stand 0.25 back from the rungs.
        transform.position = grabPoint - offset;
    }
    
    // grab on to ledge or other surface
    public virtual void LedgeGrab(RaycastHit ray, Vector3 offset, bool climb) {
        spriteAnim.Play("PlayerEdgeIdle");
        grabbing = true;
        if (climb) {
            canClimb = true;
        } else {
            canClimb = false;
        }
        // no jerking
        moveDirection.y = 0.0f;
        // The player hangs 0.5 below the ledge top and set back by offset. A ledge at y = 5 puts
        // the centre at 4.5 and the climb target at 5.71.
        transform.position = ray.point - offset;
        // save direction for the climbing
        if (ray.normal == Vector3.up) {
            // The standing feet sit 0.7 below the centre, so +0.71 lands them just above a flat
            // top. Slanted tops get 0.73 for clearance.
            nextClimbPos = ray.point + Vector3.up * 0.71f;
        } else {
            nextClimbPos = ray.point + Vector3.up * 0.73f;
        }
    }
    
    public virtual IEnumerator Climb() {
        canClimb = false;
        canLadder = false;
        climbing = true;
        // lerp lerp lerp
        Vector3 startPos = transform.position;
        Vector3 interPos = new Vector3(transform.position.x, nextClimbPos.y, transform.position.z);
        Vector3 endPos = nextClimbPos;
        float timer = 0;
        forceSpecialAnim = true;
        spriteAnim.Play("PlayerEdgeClimb");
        while(true) {
            if (isDead) {
                StartCoroutine(Degrab());
                climbing = false;
                yield break;
            }
            if (timer >= 1.1f) {
                transform.position = endPos;
                StartCoroutine(Degrab());
                climbing = false;
                // forceSpecialAnim stays on two more frames so the direct animations do not flash
                // before the grounded state settles.
                yield return null;
                yield return null;
                forceSpecialAnim = false;
                yield break;
            } else {
                // The climb pauses while frames are frozen, so the hit-stop does not skip ahead.
                if (UserInterfaceManager.isFrozen) {
                    yield return null;
                } else {
                    // The timer runs at 2 per second and stops at 1.1, so a climb takes about 0.55
                    // s. Lerp clamps at 1, so the last part holds at endPos.
                    timer += Time.deltaTime * 2.0f;
                    Vector3 lerp1 = Vector3.Lerp(startPos, interPos, timer);
                    Vector3 lerp2 = Vector3.Lerp(interPos, endPos, timer);
                    // This is a quadratic curve: straight up toward the ledge height, then across
                    // onto it.
                    transform.position = Vector3.Lerp(lerp1, lerp2, timer);
                    // delay frame
                    yield return null;
                }
            }
        }
    }
    
    // release
    public virtual IEnumerator Degrab() {
        grabbing = false;
        canClimb = false;
        canLadder = false;
        // canGrab returns after 0.2 s, so a release does not instantly regrab the same wall.
        yield return new WaitForSeconds(0.2f);
        canGrab = true;
    }
    
    // output animations
    public virtual void PerformDirectAnimations() {
        // not animation anything with the frames are frozen, except the dead animation
        if (!UserInterfaceManager.isFrozen) {
            if (!levelManager.glitchMode) {
                // add event handler for animations
                spriteAnim.AnimationEventTriggered = new System.Action<tk2dSpriteAnimator,tk2dSpriteAnimationClip,int>(this.AnimEvent);
                // flip sprite based on last direction
                if (!(moveDirection.x <= 0)) {
                    spriteAnim.Sprite.scale = new Vector3(1, spriteAnim.Sprite.scale.y, spriteAnim.Sprite.scale.z);
                }
                if (!(moveDirection.x >= 0)) {
                    spriteAnim.Sprite.scale = new Vector3(-1, spriteAnim.Sprite.scale.y, spriteAnim.Sprite.scale.z);
                }
                if (reallyGrounded && !jumping) {
                    // Pushing into a wall shows idle, not running.
                    if ((moveDirection.x == 0) || ((controller.collisionFlags & CollisionFlags.Sides) != 0)) {
                        if (landing) {
                            spriteAnim.Play("PlayerLand");
                        } else {
                            if (ducking) {
                                spriteAnim.Play("PlayerIdleCrouch");
                            } else {
                                spriteAnim.Play("PlayerIdleStand");
                            }
                        }
                    } else {
                        if (landing) {
                            spriteAnim.Play("PlayerLand");
                        } else {
                            if (ducking) {
                                spriteAnim.Play("PlayerCrouchWalk");
                            } else {
                                spriteAnim.Play("PlayerRun");
                            }
                        }
                    }
                } else {
                    if (!(moveDirection.y <= 0)) {
                        spriteAnim.Play("PlayerJump");
                    }
                    if (!(moveDirection.y >= 0)) {
                        spriteAnim.Play("PlayerFall");
                    }
                }
            } else {
                // post glitch select is always sitting
                spriteAnim.Stop();
            }
        } else {
            // not animation anything with the frames are frozen, except the dead animation
            spriteAnim.Stop();
        }
        // fixing the animation again
        if (levelManager.glitchMode) {
            spriteAnim.Play("PlayerAction");
        }
    }

    // show particles for smoke and turn of after
    public virtual IEnumerator ShowParticle(GameObject particle, Vector3 offset) {
        particle.active = true;
        // Unparenting leaves the dust where it spawned instead of dragging it with the player.
        // Starting it again moves and restarts the same object.
        particle.transform.parent = null;
        particle.transform.position = transform.position + offset;
        tk2dSpriteAnimator particleAnim = particle.GetComponent(typeof(tk2dSpriteAnimator)) as tk2dSpriteAnimator;
        particleAnim.Sprite.scale = new Vector3(spriteAnim.Sprite.scale.x, particleAnim.Sprite.scale.y, particleAnim.Sprite.scale.z);
        particleAnim.Play();
        while (true) {
            if (!particleAnim.IsPlaying(particleAnim.CurrentClip.name)) {
                particle.active = false;
                yield break;
            } else {
                yield return null;
            }
        }
    }

    // some greasy hacks
    public virtual IEnumerator TaserPunch() {
        // no taser
        if (!haveTaser) {
            yield break;
        }
        // outta ammo
        if (taserAmmo < 1) {
            yield break;
        }
        // while glitching
        if (levelManager.glitchMode) {
            yield break;
        }
        // get into it
        doAttack = true;
        forceSpecialAnim = true;
        spriteAnim.Play("PlayerAttack-start");
        PlaySoundFX("Player/127197__sample-author__fast-simple-chop-5b");
        // check input
        float lastInput = Mathf.Round(Input.GetAxis("Horizontal"));
        float timer = 0;
        while (true) {
            if (isDead) {
                doAttack = false;
                yield break;
            }
            if (spriteAnim.IsPlaying("PlayerAttack-start")) {
                // attempt to stop with lerp on touching edge - might need some tweeking
                timer += Time.deltaTime * 5;
                lerpedDir = Mathf.Lerp(lastInput, 0, timer);
                // delay frame
                yield return null;
            } else {
                // this might not be the best way to check hits, too precise
                // raytest/hittest
                Vector3 startPos = transform.position + -new Vector3(0, 0.4f, 0);
                int layer = LayerMask.NameToLayer("EnemyHitBox");
                LayerMask mask = (1 << layer);
                RaycastHit hit = new RaycastHit();
                // interpolizing for scale issues with no animation changes!
                Debug.DrawRay(startPos, transform.right * Mathf.Sign(spriteAnim.Sprite.scale.x) * 1.0f, Color.blue, 0.5f);
                if (Physics.Raycast(startPos, transform.right * Mathf.Sign(spriteAnim.Sprite.scale.x), out hit, Mathf.Abs(Mathf.Sign(spriteAnim.Sprite.scale.x) * 1.0f), mask.value)) {
                    if (!hit.collider.transform.parent.gameObject) {
                        spriteAnim.Play("PlayerAttack-nohit");
                        break;
                    }
                    // The message goes to the collider's parent, and ammo is spent only on a hit.
                    hit.collider.transform.parent.gameObject.SendMessage("Stunt");
                    // should not really be in player
                    taserAmmo--;
                    UserInterfaceManager.UIroot.SendMessage("AdjustTaserAmmo", taserAmmo);
                    spriteAnim.Play("PlayerAttack-hit");
                    break;
                } else {
                    spriteAnim.Play("PlayerAttack-nohit");
                    break;
                }
            }
        }
        // wait for frames
        while (true) {
            // Dying mid-attack clears doAttack but leaves forceSpecialAnim for the respawn to
            // reset.
            if (isDead) {
                doAttack = false;
                yield break;
            }
            if (spriteAnim.IsPlaying("PlayerAttack-hit") || spriteAnim.IsPlaying("PlayerAttack-nohit")) {
                yield return null;
            } else {
                doAttack = false;
                forceSpecialAnim = false;
                yield break;
            }
        }
    }
    
    // fall death'
    public virtual void FallDie() {
        // All deaths are ignored in god mode or when already dead, so overlapping hazards cannot
        // restart the sequence.
        if (godMode) {
            return;	
        }
        if (isDead) {
            return;
        }
        StartCoroutine(GenericDie());
        PlaySoundFX("Player/punch-mix");
        // A fall death keeps gravity so the body drops. Fire and electric deaths zero gravity and
        // vertical speed so the body stays where it died.
        gravity = 30.0f;
        if (ducking) {
            spriteAnim.Play("PlayerDead-FallCrouch");
        } else {
            spriteAnim.Play("PlayerDead-FallStand");
        }
    }
    
    // fire death
    public virtual void FireDie() {
        if (godMode) {
            return;	
        }
        if (isDead) {
            return;
        }
        StartCoroutine(GenericDie());
        PlaySoundFX("Player/fire-mix");
        gravity = 0.0f;
        moveDirection.y = 0;
        if (ducking) {
            spriteAnim.Play("PlayerDead-FireCrouch");
        } else {
            spriteAnim.Play("PlayerDead-FireStand");
        }
    }
    
    // elec death
    public virtual void ElectricDie() {
        if (godMode) {
            return;	
        }
        if (isDead) {
            return;
        }
        StartCoroutine(GenericDie());
        PlaySoundFX("Player/elec-mix");
        gravity = 0.0f;
        moveDirection.y = 0;
        if (ducking) {
            spriteAnim.Play("PlayerDead-ElecCrouch");
        } else {
            spriteAnim.Play("PlayerDead-ElecStand");
        }
    }
    
    // meet the reaper
    public virtual IEnumerator GenericDie() {
        StartCoroutine(Degrab());
        // The hitbox is retagged and disabled at once, so hazards and enemies stop seeing the
        // player before the death animation plays.
        hitBox.tag = "deadPlayer";
        hitBox.gameObject.active = false;
        isDead = true;
        forceSpecialAnim = true;
        // hurt frame anim
        yield return null;
        spriteAnim.Pause();
        UserInterfaceManager.isFrozen = true;
        yield return new WaitForSeconds(0.2f);
        spriteAnim.Resume();
        UserInterfaceManager.isFrozen = false;
        // Total time from death to respawn: 1 frame, 0.2 s, 0.75 s, one more frame, then 0.25 s.
        StartCoroutine(WaitAndGameOver());
    }
    
    // time for something epic
    public virtual IEnumerator WaitAndGameOver() {
        yield return new WaitForSeconds(0.75f);
        UserInterfaceManager.UIroot.SendMessage("FastDeathFade");
        StartCoroutine(ResetAtPosition(lastCheckPoint));
    }
    
    public virtual void NewCheckPoint(Vector2 checkpoint) {
        lastCheckPoint = checkpoint;
    }
    
    public virtual IEnumerator ResetAtPosition(Vector2 pos) {
        // reset all the variables
        ChangePhysics(2);
        speed = 0;
        dirPressure = 0;
        lerpedDir = 0;
        previousDirY = 0;
        directionInput = Vector2.zero;
        moveDirection = Vector3.zero;
        normalAlignVelocity = Vector3.zero;
        nextClimbPos = Vector3.zero;
        forceSpecialAnim = false;
        doAttack = false;
        reallyGrounded = false;
        oldReallyGrounded = false;
        duckingInput = false;
        grabbing = false;
        canGrab = true;
        canClimb = false;
        canLadder = false;
        ladderBottom = false;
        ladderTop = false;
        jumpFromLedge = false;
        jumping = false;
        ducking = false;
        climbing = false;
        duckingLock = false;
        landing = false;
        // reset children
        jumpDust.active = false;
        runDust.active = false;
        deadBlast.active = false;
        hitBox.gameObject.active = true;
        hitBox.tag = "playerTarget";
        // unkill
        isDead = false;
        // reset gravity
        gravity = 30.0f;
        // Alpha 0 hides the sprite during the move. FadeSprite brings it back.
        spriteAnim.Sprite.color = new Color(spriteAnim.Sprite.color.r, spriteAnim.Sprite.color.g, spriteAnim.Sprite.color.b, 0);
        transform.position = new Vector3(pos.x, pos.y, transform.position.z);
        yield return null;
        // isActive is dropped for 0.25 s so Update freezes movement while the camera and fade
        // settle.
        isActive = false;
        yield return new WaitForSeconds(0.25f);
        UserInterfaceManager.lockControls = false;
        UserInterfaceManager.lockCamControl = false;
        isActive = true;
        StartCoroutine(FadeSprite(1.0f, 0.1f));
    }
    
    // fade-in
    public virtual IEnumerator FadeSprite(float newAlpha, float time) {
        float timer = 0;
        float currentAlpha = spriteAnim.Sprite.color.a;
        float lastScale = spriteAnim.Sprite.scale.x;
        while (true) {
            if (!(timer <= 1)) {
                yield break;
            }
            // With time 0.1 the timer grows 10 per second, so the fade takes about 0.1 s. The loop
            // stops once it passes 1, after a clamped final step.
            timer = timer + Time.deltaTime * (1 / time);
            spriteAnim.Sprite.color = new Color(spriteAnim.Sprite.color.r, spriteAnim.Sprite.color.g, spriteAnim.Sprite.color.b, Mathf.Lerp(currentAlpha, newAlpha, timer));
            // emerge scale
            // The width grows from the start alpha, 0 after a respawn, to the facing scale, so the
            // sprite emerges from a sliver.
            spriteAnim.Sprite.scale = new Vector3(Mathf.Lerp(currentAlpha, lastScale, timer), spriteAnim.Sprite.scale.y, spriteAnim.Sprite.scale.z);
            yield return null;
        }
    }
    
    // inventory loading
    public virtual void LoadInventory() {
        // Items are stored as 0/1 ints. A missing key reads as not owned, with 0 ammo.
        if (PlayerPrefs.GetInt("haveGlitcher", 0) == 0) {
            haveGlitcher = false;
        } else {
            haveGlitcher = true;
        }
        if (PlayerPrefs.GetInt("haveTaser", 0) == 0) {
            haveTaser = false;
        } else {
            haveTaser = true;
        }
        taserAmmo = PlayerPrefs.GetInt("TaserAmmo", 0);
        // show hudItems
        if (haveGlitcher) {
            UserInterfaceManager.UIroot.SendMessage("ShowHudItem", "Glitcher");
        }
        if (haveTaser) {
            UserInterfaceManager.UIroot.SendMessage("ShowHudItem", "Taser");
        }
        UserInterfaceManager.UIroot.SendMessage("AdjustTaserAmmo", taserAmmo);
    }
    
    // add to inventory
    public virtual void AddToInventory(string item) {
        if (item == "Glitcher") {
            haveGlitcher = true;
            PlayerPrefs.SetInt("haveGlitcher", 1);
        }
        if (item == "Taser") {
            haveTaser = true;
            PlayerPrefs.SetInt("haveTaser", 1);
        }
        if (item == "TaserAmmo*3") {
            // Picking up ammo sets the count to 3 rather than adding to it.
            taserAmmo = 3;
            PlayerPrefs.SetInt("TaserAmmo", 3);
        }
        if (item == "TaserAmmo*3") {
            UserInterfaceManager.UIroot.SendMessage("AdjustTaserAmmo", taserAmmo);
        } else {
            // Any other item name is passed straight to the HUD, even one not stored here.
            UserInterfaceManager.UIroot.SendMessage("ShowHudItem", item);
        }
    }
    
    // send glitch message
    public virtual void UseGlitcher() {
        // needs a connector
        if (!haveGlitcher) {
            return;
        }
        if (!virtualCursorManager.currentMatrixConnector) {
            return;
        }
        if (grabbing) {
            // The connector is told whether the player is hanging when the glitcher is used.
            virtualCursorManager.currentMatrixConnector.gameObject.SendMessage("Interaction", true);
        } else {
            virtualCursorManager.currentMatrixConnector.gameObject.SendMessage("Interaction", false);
        }
        // we don't want to spam input on wake-up sature bleep
        if (!levelManager.isGlitching) {
            PlaySoundFX("Player/glitchIn");
        }
    }
    
    // animation events that produce sound or particle effects
    public virtual void AnimEvent(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip, int frameNum) {
        tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNum);
        // runningsteps
        if (frame.eventInfo == "footstep-run") {
            PlaySoundFX("Footsteps/144507b");
            StartCoroutine(ShowParticle(runDust, new Vector3(0, -midHeight, -0.02f)));
        }
    }
    
    public virtual void PlaySoundFX(string clipName) {
        // By default pitch varies from 0.5 to 1.5. Steps and the chop go high at 2.2–2.3, death
        // sounds stay at 1, and the glitch sound at 0.5.
        audio.pitch = Random.Range(0.5f, 1.5f);
        if (clipName == "Footsteps/144507b") {
            audio.pitch = Random.Range(2.2f, 2.3f);
        }
        if (clipName == "Player/127197__sample-author__fast-simple-chop-5b") {
            audio.pitch = Random.Range(2.2f, 2.3f);
        }
        if (clipName == "Player/fire-mix") {
            audio.pitch = 1;
        }
        if (clipName == "Player/elec-mix") {
            audio.pitch = 1;
        }
        if (clipName == "Player/punch-mix") {
            audio.pitch = 1;
        }
        if (clipName == "Player/glitchIn") {
            audio.pitch = 0.5f;
        }
        // Clips load from Resources/Sounds/FX on each call. The AudioSource is the one added in
        // Awake.
        audio.PlayOneShot(Resources.Load("Sounds/FX/" + clipName, typeof(AudioClip)) as AudioClip);
    }
}
