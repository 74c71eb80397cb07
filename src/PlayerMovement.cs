/*
 * Moves a networked player's rigidbody from the owner's keyboard and mouse. It handles capped
 * walking and running forces, slope-aware jumps, wall jumps and wall dives, and ledge hanging on a
 * hinge joint. Dives and knock-overs free rotation until torque rights the body and snaps it
 * upright. On the owning client Update calls these steps in a fixed order, and they share flags
 * such as is_grounded, isDiving, canJump and isGrabbingLedge, with canJump and dive timing
 * restored by name-based Invoke timers. Crouch and prone travel as SyncVars set by Commands, while
 * animation, sound and ledge hand targets go through Command-to-ClientRpc pairs that remote copies
 * replay.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PlayerMovement : NetworkBehaviour
{
    /// <summary>
    /// Copied into rb.mass in Start. Walking, running and air-control forces are divided by
    /// rb.mass, so a heavier player accelerates more slowly, and dive impulses move a heavier body
    /// less. The jump impulse is built from the mass, so the speed a jump gives stays about the
    /// same.
    /// </summary>
    public float PlayerWeight = 50.0F;
    public float DieFromImpactOf = 15.0F;
    public GameObject WeaponHolder;//The weapon holder object
    public Transform WeaponHolderLinkToShoulder;//The player position where the arm "links to shoulder" 
    public Transform WeaponHolderLinkToShoulder2;//The weapon position where the arm "links to shoulder" 
    Vector3 WeaponHolderLerpTarget;
    public bool CanDie;
    public Transform CameraRotatePivot;
    //Player feel options:
    public Vector3 v3Rotate = new Vector3(0.0F, 0.0F, 0.0F);
    /// <summary>
    /// WalkForce, RunForce and InAirControl become a per-frame velocity change in PlayerMove: force
    /// × multipliers × deltaTime ÷ mass. With the defaults, mass 50 and 60 fps, walking adds 850 /
    /// 60 / 50 ≈ 0.28 m/s per frame until forward speed reaches WalkMaxSpeed × pScale, which is 3.3
    /// m/s at scale 1.
    /// </summary>
    private float WalkForce = 850.0F;
    private float WalkMaxSpeed = 3.3F;
    /// <summary>
    /// Running pushes with less force than walking, 650 / 60 / 50 ≈ 0.22 m/s per frame at 60 fps
    /// and mass 50, but keeps pushing up to the higher cap of 5.8 m/s × pScale.
    /// </summary>
    private float RunForce = 650.0F;
    private float RunMaxSpeed = 5.8F;
    /// <summary>
    /// Degrees of turn per second for one unit of mouse axis; yaw and pitch both multiply the axis
    /// by this and by deltaTime. Start replaces it with the saved option on the local player.
    /// </summary>
    public float rotateSpeed = 10.0F;
    private float JumpForce = 250.0F;
    /// <summary>
    /// Recomputed at the start of every PlayerJump call from the body mass and pScale, so this
    /// starting value is overwritten before any jump uses it.
    /// </summary>
    private float currentJumpForce = 250f;
    private float WallJumpForce = 300.0F;
    /// <summary>
    /// Applied only while is_grounded is false: 270 / 60 / 50 ≈ 0.09 m/s per frame at 60 fps and
    /// mass 50, scaled down further as the body tilts.
    /// </summary>
    private float InAirControl = 270.0F;
    /// <summary>
    /// Shared gate for ground jumps, wall jumps, wall dives, ledge grabs and double-tap arming.
    /// Dives, wall jumps, ledge grabs and releases, and a ground jump whose ground ray hits, all
    /// clear it and schedule PlayerJumpDelay 0.2 s later to set it again.
    /// </summary>
    bool canJump = true;
    /// <summary>
    /// Tuning factor applied to walk and run forces and caps, dive impulses and torques, jump
    /// impulses, wall-jump velocities and mid-air dive torque; 1 leaves the defaults unchanged.
    /// </summary>
    public float moveSpeedMultiplyer = 1.0F;
    /// <summary>
    /// Selects raw or smoothed Mouse Y for pitch; yaw reads raw Mouse X in both cases.
    /// </summary>
    public bool useRawMouseInput = true;
    public float playerMouseSensitivity = 1.0F;
        //Walking(not running):
        private float current_force;
        private float current_max_speed;
    //Player control information(booleans):
    public bool is_grounded = true;
    public bool isWalking = false;
    public bool isRunning = false;
    /// <summary>
    /// With a hook, UNet passes the new value to the hook instead of storing it, which is why
    /// OnIsCrouching and OnIsProne assign the field themselves. The owner also sets the field
    /// directly in PlayerMove, so it does not wait for the server round trip.
    /// </summary>
    [SyncVar(hook = "OnIsCrouching")]
    public bool isCrouching = false;
    [SyncVar(hook = "OnIsProne")]
    public bool isProne = false;
    public bool isFalling = false;
    public bool isAiming;
    public bool aimingOn;
    public bool isDriving;
    /// <summary>
    /// On the owner, dives and knock-overs set isDiving, and only ForcePlayerStandUpAndFixRot
    /// clears it. On remote copies it is derived from tilt in RaycastHandsForDivingNonLocalPlayer.
    /// </summary>
    public bool isDead;
    public bool isDiving;
    //Other controls:
    public LayerMask groundedMask;
    /// <summary>
    /// Each flag is armed for 0.18 s after a press of the matching key while canJump is true; a
    /// second press while it is armed triggers the matching dive. Holding any other direction key
    /// disarms it.
    /// </summary>
    bool doubleTapRight;
    bool doubleTapLeft;
    bool doubleTapForward;
    bool doubleTapBackwards;
    bool doubleTapJump;
    /// <summary>
    /// Time.time of the last press of each direction key while airborne and able to jump; WallJump
    /// compares against these with a 0.7 s window.
    /// </summary>
    float lastDoubleTapTimeF;
    float lastDoubleTapTimeR;
    float lastDoubleTapTimeL;
    float lastDoubleTapTimeB;
    float lastDoubleTapTimeJ;
    /// <summary>
    /// Set one second after a dive or knock-over by SetIsReadyToStandupSnapTrue. Until then
    /// StandUpPlayer applies no righting torque and cannot snap the player upright; the snap clears
    /// it again.
    /// </summary>
    bool isReadyToStandupSnap;
    /// <summary>
    /// Set by pressing Jump, Crouch or Prone while down and grounded. From then on StandUpPlayer
    /// rights the body automatically and ignores direction keys until the snap clears it.
    /// </summary>
    bool isTryingToStandUp;
    //Lasers:
    LineRenderer laserLR;
    WeaponLaserSight laserScript;
    //Player movement collider:
    //This collider doesn't really mean much into the physics calculations, it is only used to see if the player is on the ground or not.
    Collider col;
    Rigidbody rb;
    //Animations:
    [HideInInspector]
    public Player_Animation playerAnimScript;
    /// <summary>
    /// The playing flags remember which animator parameters CallAnimations last switched on, so a
    /// parameter and its Command are sent only when the state changes rather than every frame.
    /// </summary>
    public bool playingWalk;
    public bool playingWalkDiagonalLeft;
    public bool playingWalkDiagonalRight;
    public bool playingRunDiagonalLeft;
    public bool playingRunDiagonalRight;
    public bool playingWalkBackwards;
    public bool playingRun;
    public bool playingStrafeRight;
    public bool playingStrafeLeft;
    public bool playingJump;
    public bool playingJumpRun;
    public bool playingFalling;
    public bool playingCrouch;
    public bool playingProne;
    public bool playingReload;
    //Sounds:
    [SerializeField]
    AudioSource audioSource;
    [SerializeField]
    AudioClip[] audioClip;
    //Physics materials:
    public PhysicMaterial playerPhysicsMatDefaultUpperBody;
    public PhysicMaterial playerPhysicsMatDefault;
    public PhysicMaterial playerPhysicsMatDive;
    public CapsuleCollider playerMovementCol0CapUpperBody;
    public CapsuleCollider playerMovementCol1Cap;
    public BoxCollider playerMovementCol2Box;
    //Other:
    private bool isOnFeetDust;
    public ParticleSystem feetDustParticleSys;
    float xRot;
    private bool hasUnFixedRotationsForUngrounded;
    /// <summary>
    /// Ray origins and IK targets for the hands reaching for the ground while down. The targets are
    /// moved to the ray hits and handed to the animation script.
    /// </summary>
    public Transform lHandIK_CatchFallingRayTrans;
    public Transform rHandIK_CatchFallingRayTrans;
    public Transform lHandIK_CatchFallingTargetTrans;
    public Transform rHandIK_CatchFallingTargetTrans;
    public LayerMask handsCatchMask;
    /// <summary>
    /// Origin of the ground ray for jumps and of the four horizontal wall rays used by wall jumps
    /// and wall dives.
    /// </summary>
    public Transform groundedRayPointTrans;
    /// <summary>
    /// Origin of the three rays that detect a grabbable ledge in WallGrab.
    /// </summary>
    public Transform wallGrabRayPointTrans;
    public GameObject wallGrabTempBoxVis;
    Vector3 groundNormalForJumpVel;
    public bool isGrabbingLedge;//Should be set to true when hanging/grabbing onto the ledge
    /// <summary>
    /// Hand IK targets for hanging. Start unparents them, so the world positions written on a grab
    /// stay put while the body hangs on the hinge.
    /// </summary>
    public Transform grabLedgeLHandTrans;
    public Transform grabLedgeRHandTrans;
    /// <summary>
    /// Yawed by ShouldUseTransformTranslate to face the held direction. Its two forward rays decide
    /// whether to step over a low obstacle, and FixedUpdate translates the body along its forward.
    /// </summary>
    public Transform shouldUseTransformTranslateRayCastTrans;
    public LayerMask shouldTransTranslateMask;
    /// <summary>
    /// Written by ShouldUseTransformTranslate on the owner in Update and read in FixedUpdate,
    /// together with TransTranslateMoveSpeed.
    /// </summary>
    private bool isMovingByTransformTranslate;
    /// <summary>
    /// Rigidbody velocity in the player's local axes, refreshed at the start of PlayerMove. z is
    /// forward speed and x is rightward speed, and the speed caps compare against these.
    /// </summary>
    Vector3 relVelocity;
    float TransTranslateMoveSpeed;
    Player_PickupItems playerPickupItemsScript;
    /// <summary>
    /// Gives access to pScale, the shared rigidbody, the animation and pickup scripts and the level
    /// tooltip script; pScale scales most distances, caps and thresholds here.
    /// </summary>
    Player_ScriptsRef pScripts;

    // Use this for initialization
    void Start()
    {
        // Detaching the ledge hand targets keeps their world positions fixed once set, instead of
        // following the body while it hangs.
        grabLedgeLHandTrans.parent = null;
        grabLedgeRHandTrans.parent = null;

        pScripts = GetComponent<Player_ScriptsRef>();
        playerPickupItemsScript = GetComponent<Player_PickupItems>();
        // Overwrites the inspector value, so the box collider on the player object itself is the
        // one whose material is swapped.
        playerMovementCol2Box = GetComponent<BoxCollider>();
        // Registers this object with the scene manager found by name, only on the owning client,
        // so other players' copies never take that slot.
        if (isLocalPlayer)
        {
            if (GameObject.Find("SceneManager") != null)
            {
                GameObject.Find("SceneManager").GetComponent<SceneManager>().localPlayer = this.gameObject;
            }
        }
        //Controls which defines how the character is effected by input:
        current_force = WalkForce;
        current_max_speed = WalkMaxSpeed;
        //Player Movement Controll:
        rb = gameObject.GetComponent <Rigidbody>();
        col = gameObject.GetComponent<Collider>();
        // Mass is set before any force is applied; the movement formulas divide by it and the jump
        // impulse is built from it.
        rb.mass = PlayerWeight;
        //Lasers:
        laserLR = GetComponentInChildren<LineRenderer>();
        laserScript = GetComponentInChildren<WeaponLaserSight>();
        //Animations:
        playerAnimScript = GetComponentInChildren<Player_Animation>();
        //Camera Settings (from local player options):
        if (isLocalPlayer)
        {
            if (PlayerPrefs.HasKey("playerMouseSensitivity"))
            {
                // The saved sensitivity is in the options slider's units (0.01 to 1). It is
                // multiplied by 100 when loaded.
                rotateSpeed = PlayerPrefs.GetFloat("playerMouseSensitivity") * 100;
            }
            else
            {
                // With no saved value, the current speed is stored in slider units: the default 10
                // is saved as 0.1 and reloads as 10.
                PlayerPrefs.SetFloat("playerMouseSensitivity", rotateSpeed / 100);
            }
            // Points every relative-motion particle object at this player's camera. It runs only
            // for the owner and only when an object with that exact name exists.
            if (GameObject.Find("Envi_RelMotionParticlesPrefab") != null) {
                for (int i = 0; i < FindObjectsOfType<Envi_RelMotionParticle>().Length; i++) {
                    Envi_RelMotionParticle particle = FindObjectsOfType<Envi_RelMotionParticle>()[i];
                    particle.cam = GetComponent<Player_Camera>().PlayerCam;
                }
            }
        }
    }

    void Update()
    {
        // Remote copies receive no dive flag, so they work it out from their own tilt and place
        // the hand IK targets themselves.
        if (!isLocalPlayer) {
            RaycastHandsForDivingNonLocalPlayer();//This is how the player, IK arms target their diving positions
        }

        //Keyboard Controlls for the Player below:
        if (isLocalPlayer){
            // While driving, none of the on-foot steps run. Yaw is applied first, so the relative
            // forces that follow use this frame's facing. ShouldUseTransformTranslate and
            // PlayerJump run before PlayerGrounded, so they read last frame's is_grounded.
            if (!isDriving) {
                PlayerRotate();

                ShouldUseTransformTranslate();
                PlayerJump();
                PlayerGrounded();
                CallAnimations();

                // Double-tap dives are checked before PlayerMove, whose key presses clear crouch
                // and prone. A press that stands a crouched player up therefore still sees the
                // crouch here and does not also dive in that frame.
                CheckIfDoubleTapping();
                PlayerMove();

                // WallJump and WallGrab both need is_grounded false and canJump true. They run
                // after PlayerGrounded has refreshed the flag and after earlier steps this frame
                // have had the chance to clear canJump.
                WallJump();
                WallGrab();

                MakePlayerFallIfSliding();
            }
        }
        // Runs for the owner whether or not isDriving is set.
        if (isLocalPlayer) {
            StandUpPlayer();
        }

        //Handles the weapon aiming up and down for non local clients.
        if (!isLocalPlayer) {
            PlayerAimUpAndDownForClients();
        }

        // Runs on every copy and reads rb.velocity and is_grounded; within this class only the
        // owner refreshes is_grounded.
        if (!isDriving) {
            KickUpDust();
        }
    }

    private void FixedUpdate()
    {
        // Step-over assist that moves the transform directly along the probe's forward. At speed
        // 3, pScale 1 and the default 0.02 s step, that is 0.06 m per physics step. Above pScale
        // 2.5 it is skipped even when the flag is set.
        if (isMovingByTransformTranslate && pScripts.pScale <= 2.5f) {
            rb.transform.Translate(shouldUseTransformTranslateRayCastTrans.forward * TransTranslateMoveSpeed * pScripts.pScale * Time.fixedDeltaTime, Space.World);
        }
        if (isLocalPlayer) {
            if (!isDriving) {
                // The owner's weapon holder is placed in physics steps, so its cap is tied to
                // fixedDeltaTime.
                LerpWeaponHolder();
            }
        }
    }

    /// <summary>
    /// Places the weapon holder on the line between the two shoulder link points, using the x
    /// component of its local rotation quaternion, not an angle. Pitching down gives t = x × 1.4,
    /// pitching up gives t = -x × 0.27, and t is clamped to 15 × fixedDeltaTime, which is 0.3 at
    /// 0.02 s. Example: 30° down gives x ≈ sin 15° ≈ 0.26, so t ≈ 0.36, clamped to 0.3; 30° up
    /// gives t ≈ 0.07. At exactly zero neither branch runs and the position stays as it was.
    /// </summary>
    void LerpWeaponHolder() {
        if (!isCrouching && !isProne) {
            if (WeaponHolder.transform.localRotation.x * 1.4f < 0) {
                WeaponHolder.transform.position = Vector3.Lerp(WeaponHolderLinkToShoulder.position, WeaponHolderLinkToShoulder2.position, Mathf.Clamp(-WeaponHolder.transform.localRotation.x * 0.27f, 0.0f, 15.0f * Time.fixedDeltaTime));
            }
            if (WeaponHolder.transform.localRotation.x * 1.4f > 0) {
                WeaponHolder.transform.position = Vector3.Lerp(WeaponHolderLinkToShoulder.position, WeaponHolderLinkToShoulder2.position, Mathf.Clamp((WeaponHolder.transform.localRotation.x) * 1.4f, 0.0f, 15.0f * Time.fixedDeltaTime));
            }
        }
        else {
            WeaponHolder.transform.position = WeaponHolderLinkToShoulder.position;
        }
    }

    /// <summary>
    /// Runs on the server, where assigning the SyncVar sends the value to all clients and fires
    /// their OnIsCrouching hooks.
    /// </summary>
    [Command]
    void CmdSendIsCrouching(bool _iscrouching) {
        isCrouching = _iscrouching;
    }

    void OnIsCrouching(bool _bool) {
        isCrouching = _bool;
    }

    /// <summary>
    /// Server-side counterpart for prone; the owner calls it after it has already changed its own
    /// field.
    /// </summary>
    [Command]
    void CmdSendIsProne(bool _isProne) {
        isProne = _isProne;
    }

    void OnIsProne(bool _bool) {
        isProne = _bool;
    }

    void CheckIfDoubleTapping()
    {
        // While another direction key is held, the pending double tap of this key is disarmed each
        // frame, so a key combination never completes a double tap.
        if (Input.GetButton("Strafe Left") || Input.GetButton("Strafe Right") || Input.GetButton("Backwards"))
        {
            doubleTapForward = false;
        }
        if (Input.GetButton("Strafe Left") || Input.GetButton("Strafe Right") || Input.GetButton("Forward"))
        {
            doubleTapBackwards = false;
        }
        if (Input.GetButton("Backwards") || Input.GetButton("Strafe Right") || Input.GetButton("Forward"))
        {
            doubleTapLeft = false;
        }
        if (Input.GetButton("Backwards") || Input.GetButton("Strafe Left") || Input.GetButton("Forward"))
        {
            doubleTapRight = false;
        }
        //Doing the actual Diving:
        if (Input.GetButtonDown("Strafe Left") && doubleTapLeft && is_grounded && !isDiving && !isProne && !isCrouching) {
            DiveLeft();
        }
        if (Input.GetButtonDown("Strafe Right") && doubleTapRight && is_grounded && !isDiving && !isProne && !isCrouching) {
            DiveRight();
        }
        if (Input.GetButtonDown("Forward") && doubleTapForward && is_grounded && !isDiving && !isProne && !isCrouching) {
            DiveForward();
        }
        if (Input.GetButtonDown("Backwards") && doubleTapBackwards && is_grounded && !isDiving && !isProne && !isCrouching) {
            DiveBack();
        }
        //Diving:
        if (Input.GetButtonDown("Strafe Left") && doubleTapLeft == false && canJump == true)
        {
            float tapSpeed = 0.18f;
            doubleTapLeft = true;
            Invoke("DoubleTapFalseLeft", tapSpeed);
        }
        if (Input.GetButtonDown("Strafe Right") && doubleTapRight == false && canJump == true)
        {
            float tapSpeed = 0.18f;
            doubleTapRight = true;
            Invoke("DoubleTapFalseRight", tapSpeed);
        }
        if (Input.GetButtonDown("Forward") && doubleTapForward == false && canJump == true)
        {
            float tapSpeed = 0.18f;
            doubleTapForward = true;
            Invoke("DoubleTapFalseForward", tapSpeed);
        }
        if (Input.GetButtonDown("Backwards") && doubleTapBackwards == false && canJump == true)
        {
            float tapSpeed = 0.18f;
            doubleTapBackwards = true;
            Invoke("DoubleTapFalseBackwards", tapSpeed);
        }
        //Jumping:
        if (Input.GetButtonDown("Jump") && doubleTapJump == false && canJump == true)
        {
            float tapSpeed = 0.18f;
            doubleTapJump = true;
            Invoke("DoubleTapFalseJump", tapSpeed);
        }
    }

    /// <summary>
    /// Called by name through Invoke from CheckIfDoubleTapping; renaming any of them stops the
    /// matching flag from being cleared, without an error.
    /// </summary>
    void DoubleTapFalseLeft() { doubleTapLeft = false; }
    void DoubleTapFalseRight() { doubleTapRight = false; }
    void DoubleTapFalseForward() { doubleTapForward = false; }
    void DoubleTapFalseBackwards() { doubleTapBackwards = false; }
    void DoubleTapFalseJump() { doubleTapJump = false; }

    /// <summary>
    /// Shared dive sequence, repeated in DiveLeft, DiveBack and DiveForward with only the impulse
    /// and torque directions changed. It shows the stand-up hint to the owner, blocks jumping for
    /// 0.2 s, plays sound 0 and drops angular drag so the body tumbles, then restores drag 4 after
    /// 2 s. It allows the stand-up snap after 1 s, frees all constraints and switches to the dive
    /// material. Pending Invokes are not cancelled, so after two dives inside 2 s drag returns to 4
    /// when the first timer fires.
    /// </summary>
    void DiveRight()
    {
        //No more jumping for a bit:
        if (isLocalPlayer) {
            pScripts.levelSettingsToPlayerScript.ToolTip("Press Jump (Space) to stand back up", 3.0f, 1); 
        }
        canJump = false;
        Invoke("PlayerJumpDelay", 0.2f);
        playerAnimScript.PlaySound(0, false);
        //Diving physics start here:
        rbAngularDragDive();
        Invoke("rbAngularDragOnGround", 2f);
        Invoke("SetIsReadyToStandupSnapTrue", 1f);
        FreeConstraints();
        isDiving = true;
        playerMovementCol1Cap.material = playerPhysicsMatDive;
        playerMovementCol0CapUpperBody.material = playerPhysicsMatDive;
        playerMovementCol2Box.material = playerPhysicsMatDive;
        // Impulse in local axes: 200 sideways and 260 up, times moveSpeedMultiplyer and pScale. At
        // mass 50 and scale 1 this gives a sudden 4 m/s to the right and 5.2 m/s up.
        rb.AddRelativeForce(new Vector3(200.0f, 260.0f, 0) * moveSpeedMultiplyer * pScripts.pScale, ForceMode.Impulse);
        // Roll torque with the opposite sign of DiveLeft's.
        rb.AddRelativeTorque(new Vector3(0.0f, 0.0f, -10.0f) * moveSpeedMultiplyer * pScripts.pScale, ForceMode.Impulse);
    }
    void DiveLeft()
    {
        //No more jumping for a bit:
        if (isLocalPlayer) {
            pScripts.levelSettingsToPlayerScript.ToolTip("Press Jump (Space) to stand back up", 3.0f, 1);
        }
        canJump = false;
        Invoke("PlayerJumpDelay", 0.2f);
        playerAnimScript.PlaySound(0, false);
        //Diving physics start here:
        rbAngularDragDive();
        Invoke("rbAngularDragOnGround", 2f);
        Invoke("SetIsReadyToStandupSnapTrue", 1f);
        FreeConstraints();
        isDiving = true;
        playerMovementCol1Cap.material = playerPhysicsMatDive;
        playerMovementCol0CapUpperBody.material = playerPhysicsMatDive;
        playerMovementCol2Box.material = playerPhysicsMatDive;
        rb.AddRelativeForce(new Vector3(-200.0f, 260.0f, 0) * moveSpeedMultiplyer * pScripts.pScale, ForceMode.Impulse);
        rb.AddRelativeTorque(new Vector3(0.0f, 0.0f, 10.0f) * moveSpeedMultiplyer * pScripts.pScale, ForceMode.Impulse);
    }
    void DiveBack()
    {
        //No more jumping for a bit:
        if (isLocalPlayer) {
            pScripts.levelSettingsToPlayerScript.ToolTip("Press Jump (Space) to stand back up", 3.0f, 1);
        }
        canJump = false;
        Invoke("PlayerJumpDelay", 0.2f);
        playerAnimScript.PlaySound(0, false);
        //Diving physics start here:
        rbAngularDragDive();
        Invoke("rbAngularDragOnGround", 2f);
        Invoke("SetIsReadyToStandupSnapTrue", 1f);
        FreeConstraints();
        isDiving = true;
        playerMovementCol1Cap.material = playerPhysicsMatDive;
        playerMovementCol0CapUpperBody.material = playerPhysicsMatDive;
        playerMovementCol2Box.material = playerPhysicsMatDive;
        // The back dive throws along local -z and pitches with negative x torque; DiveForward uses
        // the opposite signs for both.
        rb.AddRelativeForce(new Vector3(0, 260.0f, -200.0f) * moveSpeedMultiplyer * pScripts.pScale, ForceMode.Impulse);
        rb.AddRelativeTorque(new Vector3(-10.0f, 0.0f, 0.0f) * moveSpeedMultiplyer * pScripts.pScale, ForceMode.Impulse);
    }
    void DiveForward()
    {
        //No more jumping for a bit:
        if (isLocalPlayer) {
            pScripts.levelSettingsToPlayerScript.ToolTip("Press Jump (Space) to stand back up", 3.0f, 1);
        }
        canJump = false;
        Invoke("PlayerJumpDelay", 0.2f);
        playerAnimScript.PlaySound(0, false);
        //Diving physics start here:
        rbAngularDragDive();
        Invoke("rbAngularDragOnGround", 2f);
        Invoke("SetIsReadyToStandupSnapTrue", 1f);
        FreeConstraints();
        isDiving = true;
        playerMovementCol1Cap.material = playerPhysicsMatDive;
        playerMovementCol0CapUpperBody.material = playerPhysicsMatDive;
        playerMovementCol2Box.material = playerPhysicsMatDive;
        rb.AddRelativeForce(new Vector3(0, 260.0f, 200.0f) * moveSpeedMultiplyer * pScripts.pScale, ForceMode.Impulse);
        rb.AddRelativeTorque(new Vector3(10.0f, 0.0f, 0.0f) * moveSpeedMultiplyer * pScripts.pScale, ForceMode.Impulse);
    }

    /// <summary>
    /// Remote copies treat a tilt of more than 60° on the local x or z Euler axis as a dive. These
    /// angles are reported in 0..360, so the window 60..300 covers both directions: x = 75 or z =
    /// 290 counts, but z = 350, tilted 10° the other way, does not. Leaving the window resets the
    /// hand IK once.
    /// </summary>
    void RaycastHandsForDivingNonLocalPlayer() {
        if ((transform.localEulerAngles.x > 60.0f && transform.localEulerAngles.x < 300.0f) || (transform.localEulerAngles.z > 60.0f && transform.localEulerAngles.z < 300.0f)) {
            if (!isDiving) {
                isDiving = true;
            }
        }
        else {
            if (isDiving) {
                isDiving = false;
                pScripts.playerAnimScript.ResetHandIK();
            }
        }

        // While down, each hand casts 0.6 × pScale straight down from its ray point. On a hit its
        // IK target moves to the hit point, turned only by the body's yaw, and is handed to the
        // animation script. The right hand reaches only when EquipedItem is "None".
        if (isDiving) {
            RaycastHit lHit;
            if (Physics.Raycast(lHandIK_CatchFallingRayTrans.position, -Vector3.up, out lHit, 0.6f * pScripts.pScale, handsCatchMask)) {
                lHandIK_CatchFallingTargetTrans.position = lHit.point;
                lHandIK_CatchFallingTargetTrans.rotation = Quaternion.Euler(new Vector3(0.0f, transform.localEulerAngles.y, 0.0f));


                if (pScripts.playerAnimScript.ikTargetLeftHand != lHandIK_CatchFallingTargetTrans) {
                    pScripts.playerAnimScript.ikTargetLeftHand = lHandIK_CatchFallingTargetTrans;
                }
            }
            RaycastHit rHit;
            if (pScripts.playerPickupItemsScript.EquipedItem == "None") {
                if (Physics.Raycast(rHandIK_CatchFallingRayTrans.position, -Vector3.up, out rHit, 0.6f * pScripts.pScale, handsCatchMask)) {
                    rHandIK_CatchFallingTargetTrans.position = rHit.point;
                    rHandIK_CatchFallingTargetTrans.rotation = Quaternion.Euler(new Vector3(0.0f, transform.localEulerAngles.y, 0.0f));

                    if (pScripts.playerAnimScript.ikTargetRightHand != rHandIK_CatchFallingTargetTrans) {
                        pScripts.playerAnimScript.ikTargetRightHand = rHandIK_CatchFallingTargetTrans;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ends a dive. It clears the tooltip for the owner, releases the hands, freezes all three
    /// rotation axes, stops any spin and snaps the body upright while keeping its yaw. Yaw still
    /// changes afterwards, because PlayerRotate turns the transform directly and rotation
    /// constraints do not limit that. The upright rotation is written again 0.05 s later, then the
    /// default materials and dive flags are restored.
    /// </summary>
    void ForcePlayerStandUpAndFixRot() {
        if (isLocalPlayer) {
            pScripts.levelSettingsToPlayerScript.ToolTipClearText();
        }
        pScripts.playerAnimScript.ResetHandIK();
        rb.constraints = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        rb.angularVelocity = Vector3.zero;
        transform.localEulerAngles = new Vector3(0.0f, transform.localEulerAngles.y, 0.0f);
        Invoke("ResetLocalEulerRotXZ", 0.05f);
        playerMovementCol0CapUpperBody.material = playerPhysicsMatDefaultUpperBody;
        playerMovementCol1Cap.material = playerPhysicsMatDefault;
        playerMovementCol2Box.material = playerPhysicsMatDefault;
        isDiving = false;
        isReadyToStandupSnap = false;
        isTryingToStandUp = false;
        hasUnFixedRotationsForUngrounded = false;
    }

    /// <summary>
    /// Works in three passes while isDiving: mid-air steering torque, placement of the catching
    /// hands, and, once grounded and at least a second after going down, righting torque followed
    /// by the upright snap.
    /// </summary>
    void StandUpPlayer() {
        if (isDiving) {
            if (!is_grounded) {
                // The torque is applied as VelocityChange, so it adds angular velocity directly
                // without regard to inertia. That is 400 × deltaTime, about 6.7 per frame at 60
                // fps while a key is held, scaled by moveSpeedMultiplyer.
                float aerialRotationSpeed = 400.0f * moveSpeedMultiplyer * Time.deltaTime;
                if (Input.GetButton("Forward")) {//Pitch forward/down.
                    rb.AddRelativeTorque(new Vector3(aerialRotationSpeed, 0.0f, 0.0f), ForceMode.VelocityChange);
                }
                if (Input.GetButton("Backwards")) {//Pitch backwards/up.
                    rb.AddRelativeTorque(new Vector3(-aerialRotationSpeed, 0.0f, 0.0f), ForceMode.VelocityChange);
                }
                if (Input.GetButton("Strafe Left")) {//Roll left/up.
                    rb.AddRelativeTorque(new Vector3(0.0f, 0.0f, aerialRotationSpeed), ForceMode.VelocityChange);
                }
                if (Input.GetButton("Strafe Right")) {//Roll right/up.
                    rb.AddRelativeTorque(new Vector3(0.0f, 0.0f, -aerialRotationSpeed), ForceMode.VelocityChange);
                }
            }
        }
        if (isDiving) {
            RaycastHit lHit;
            // The owner places the catching hands with the same rays and rules that remote copies
            // use.
            if (Physics.Raycast(lHandIK_CatchFallingRayTrans.position, -Vector3.up, out lHit, 0.6f * pScripts.pScale, handsCatchMask)) {
                lHandIK_CatchFallingTargetTrans.position = lHit.point;
                lHandIK_CatchFallingTargetTrans.rotation = Quaternion.Euler(new Vector3(0.0f, transform.localEulerAngles.y, 0.0f));

                if (pScripts.playerAnimScript.ikTargetLeftHand != lHandIK_CatchFallingTargetTrans) {
                    pScripts.playerAnimScript.ikTargetLeftHand = lHandIK_CatchFallingTargetTrans;
                }
            }

            RaycastHit rHit;
            if (pScripts.playerPickupItemsScript.EquipedItem == "None") {
                if (Physics.Raycast(rHandIK_CatchFallingRayTrans.position, -Vector3.up, out rHit, 0.6f * pScripts.pScale, handsCatchMask)) {
                    rHandIK_CatchFallingTargetTrans.position = rHit.point;
                    rHandIK_CatchFallingTargetTrans.rotation = Quaternion.Euler(new Vector3(0.0f, transform.localEulerAngles.y, 0.0f));

                    if (pScripts.playerAnimScript.ikTargetRightHand != rHandIK_CatchFallingTargetTrans) {
                        pScripts.playerAnimScript.ikTargetRightHand = rHandIK_CatchFallingTargetTrans;
                    }
                }
            }
        }
        if (isDiving) {
            if (isReadyToStandupSnap) {
                if (is_grounded) {
                    // Righting strength grows with tilt and shrinks with scale: 2700 ÷ pScale ×
                    // clamp(1 - up.y, 0.5, 1) × deltaTime. Lying on the side (up.y = 0) at pScale
                    // 1 and 60 fps gives 45 per frame. Within 60° of upright the factor bottoms
                    // out at 0.5, which gives 22.5.
                    float correctionSpeed = 2700.0f / pScripts.pScale * Mathf.Clamp(1.0f - transform.up.y,0.5f,1.0f) * Time.deltaTime;
                    if (Input.GetButtonDown("Jump") || Input.GetButtonDown("Crouch") || Input.GetButtonDown("Prone")) {
                        isTryingToStandUp = true;
                    }
                    // Until the player asks to stand, direction keys steer the body while up.y is
                    // above -0.2, which is a tilt of less than about 101.5°; further over, the
                    // code rights it automatically.
                    if (!isTryingToStandUp) {
                        if (transform.up.y > -0.2f) {
                            if (Input.GetButton("Forward")) {//Pitch forward/down.
                                rb.AddRelativeTorque(new Vector3(correctionSpeed, 0.0f, 0.0f), ForceMode.VelocityChange);
                            }
                            if (Input.GetButton("Backwards")) {//Pitch backwards/up.
                                rb.AddRelativeTorque(new Vector3(-correctionSpeed, 0.0f, 0.0f), ForceMode.VelocityChange);
                            }
                            if (Input.GetButton("Strafe Left")) {//Roll left/up.
                                rb.AddRelativeTorque(new Vector3(0.0f, 0.0f, correctionSpeed), ForceMode.VelocityChange);
                            }
                            if (Input.GetButton("Strafe Right")) {//Roll right/up.
                                rb.AddRelativeTorque(new Vector3(0.0f, 0.0f, -correctionSpeed), ForceMode.VelocityChange);
                            }
                        }
                        else {
                            // Automatic righting pushes each Euler angle back toward 0. An x or z
                            // between 0 and 90 gets negative torque on that axis, and one between
                            // 270 and 360 gets positive torque. Example: x = 30 pitches back with
                            // -correctionSpeed and x = 330 with +correctionSpeed. Angles between
                            // 90 and 270, and exactly 0, get no push on that axis.
                            if (transform.localEulerAngles.x > 0.0f && transform.localEulerAngles.x < 90.0f) {
                                rb.AddRelativeTorque(new Vector3(-correctionSpeed, 0.0f, 0.0f), ForceMode.VelocityChange);
                            }
                            if (transform.localEulerAngles.x < 360.0f && transform.localEulerAngles.x > 270.0f) {
                                rb.AddRelativeTorque(new Vector3(correctionSpeed, 0.0f, 0.0f), ForceMode.VelocityChange);
                            }
                            if (transform.localEulerAngles.z > 0.0f && transform.localEulerAngles.z < 90.0f) {
                                rb.AddRelativeTorque(new Vector3(0.0f, 0.0f, -correctionSpeed), ForceMode.VelocityChange);
                            }
                            if (transform.localEulerAngles.z < 360.0f && transform.localEulerAngles.z > 270.0f) {
                                rb.AddRelativeTorque(new Vector3(0.0f, 0.0f, correctionSpeed), ForceMode.VelocityChange);
                            }
                        }
                    }
                    else {
                        // Once the player has asked to stand, the same automatic righting runs at
                        // any tilt and direction keys are ignored.
                        if (transform.localEulerAngles.x > 0.0f && transform.localEulerAngles.x < 90.0f) {
                            rb.AddRelativeTorque(new Vector3(-correctionSpeed, 0.0f, 0.0f), ForceMode.VelocityChange);
                        }
                        if (transform.localEulerAngles.x < 360.0f && transform.localEulerAngles.x > 270.0f) {
                            rb.AddRelativeTorque(new Vector3(correctionSpeed, 0.0f, 0.0f), ForceMode.VelocityChange);
                        }
                        if (transform.localEulerAngles.z > 0.0f && transform.localEulerAngles.z < 90.0f) {
                            rb.AddRelativeTorque(new Vector3(0.0f, 0.0f, -correctionSpeed), ForceMode.VelocityChange);
                        }
                        if (transform.localEulerAngles.z < 360.0f && transform.localEulerAngles.z > 270.0f) {
                            rb.AddRelativeTorque(new Vector3(0.0f, 0.0f, correctionSpeed), ForceMode.VelocityChange);
                        }
                    }

                    // Snaps upright when 1 - up.y drops below 0.01, which means the body is within
                    // about 8.1° of vertical, since acos 0.99 ≈ 8.1°. This test runs only while
                    // grounded and ready to snap.
                    if (1.0f - transform.up.y < 0.01f) {
                        ForcePlayerStandUpAndFixRot();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Invoked by name 0.05 s after the stand-up snap to write the upright rotation a second time.
    /// </summary>
    void ResetLocalEulerRotXZ() {
        transform.localEulerAngles = new Vector3(0.0f, transform.localEulerAngles.y, 0.0f);
    }

    /// <summary>
    /// Invoked by name one second after a dive or knock-over.
    /// </summary>
    void SetIsReadyToStandupSnapTrue() {
        isReadyToStandupSnap = true;
    }

    /// <summary>
    /// Public knock-over entry. The slide and collision checks also call it, with zero vectors that
    /// add no force and only tip the player into the dive state. A held ledge is released first.
    /// Unlike the dives, it leaves canJump alone, sets the capsules to the default material and
    /// leaves the box material unchanged.
    /// </summary>
    public void KnockOverPlayerAndAddforce(Vector3 _force, Vector3 _pos) {
        //No more jumping for a bit:
        if (isLocalPlayer) {
            pScripts.levelSettingsToPlayerScript.ToolTip("Your player has been knocked over! Press Jump to get back up.", 5.0f, 1);

        }
        if (isGrabbingLedge) {
            LetGoOfLedge();
        }
        playerAnimScript.PlaySound(0, false);
        rbAngularDragDive();
        Invoke("rbAngularDragOnGround", 2f);
        Invoke("SetIsReadyToStandupSnapTrue", 1f);
        FreeConstraints();
        isDiving = true;
        playerMovementCol1Cap.material = playerPhysicsMatDefault;
        playerMovementCol0CapUpperBody.material = playerPhysicsMatDefault;
        // Because the impulse is applied at _pos, a point away from the centre of mass also
        // produces spin.
        rb.AddForceAtPosition(_force, _pos, ForceMode.Impulse);//Adds recoil Force to the player when the player is hit.
    }

    //PlayerControllerFunctions:
    void FreeConstraints() {
        // Clears every constraint, position freezes included, so the body can tip over;
        // ForcePlayerStandUpAndFixRot sets the rotation freezes back.
        rb.constraints = RigidbodyConstraints.None;
    }
    void rbAngularDragDive() {
        // Low angular drag lets a dive or knock-over keep spinning; rbAngularDragOnGround restores
        // 4 two seconds later through Invoke.
        rb.angularDrag = 0.05f;
    }
    void rbAngularDragOnGround() {
        rb.angularDrag = 4f;
    }

    /// <summary>
    /// Feet dust plays only while grounded and moving faster than 0.5 m/s in any direction, and
    /// stops when airborne. Play and Stop are called only on a state change, so a running effect is
    /// not restarted each frame.
    /// </summary>
    void KickUpDust()
    {
        if (is_grounded)
        {
            if (rb.velocity.magnitude > 0.5)
            {
                if (feetDustParticleSys.isStopped)
                {
                    feetDustParticleSys.Play();
                }
            }
            else
            {
                if (feetDustParticleSys.isPlaying)
                {
                    feetDustParticleSys.Stop();
                }
            }
            return;
        }
        if (feetDustParticleSys.isPlaying)
        {
            feetDustParticleSys.Stop();
        }
    }

    /// <summary>
    /// Plays or stops clip _clip of audioClip on a looping source, with a random volume of 0.8..1
    /// and a pitch of 0.8..1.1 at each start. The clip is assigned even when stopping, and an index
    /// outside audioClip throws.
    /// </summary>
    void PlaySound(int _clip, bool _on)
    {
        {
            audioSource.loop = true;
            audioSource.clip = audioClip[_clip];
            if (_on)
            {
                audioSource.volume = Random.Range(0.8f, 1f);
                audioSource.pitch = Random.Range(0.8f, 1.1f);
                audioSource.Play();
            }
            else
            {
                audioSource.Stop();
            }
        }
    }

    /// <summary>
    /// Each block turns an animator parameter on in the frame its condition becomes true and off in
    /// the frame it ends, using the playing flags as memory. It sends each change to remote copies
    /// with CmdSendAnim and, for movement, CmdSendAnimSound. Several parameters can be on at once;
    /// running forward, for example, keeps Walk and Run both on.
    /// </summary>
    void CallAnimations()
    {
        // Forward with Strafe Left is left to WalkDiagonalLeft, while Forward with Strafe Right
        // keeps Walk on alongside WalkDiagonalRight, because only Strafe Left is excluded here.
        if (Input.GetButton("Forward") && is_grounded && !Input.GetButton("Strafe Left"))
        {
            if (!playingWalk)
            {
                playerAnimScript.playAnim("Walk", true);
                CmdSendAnim(transform.name, "Walk", true);
                playingWalk = true;

                playerAnimScript.PlaySound(0, true);
                CmdSendAnimSound(transform.name, 0, true);
            }
        }
        else
        {
            if (playingWalk)
            {
                playerAnimScript.playAnim("Walk", false);
                CmdSendAnim(transform.name, "Walk", false);
                playingWalk = false;

                playerAnimScript.PlaySound(0, false);
                CmdSendAnimSound(transform.name, 0, false);
            }
        }
        if (Input.GetButton("Backwards") && is_grounded)
        {
            if (!playingWalkBackwards)
            {
                playerAnimScript.playAnim("WalkBackwards", true);
                CmdSendAnim(transform.name, "WalkBackwards", true);
                playingWalkBackwards = true;

                playerAnimScript.PlaySound(0, true);
                CmdSendAnimSound(transform.name, 0, true);
            }
        }
        else
        {
            if (playingWalkBackwards)
            {
                playerAnimScript.playAnim("WalkBackwards", false);
                CmdSendAnim(transform.name, "WalkBackwards", false);
                playingWalkBackwards = false;

                playerAnimScript.PlaySound(0, false);
                CmdSendAnimSound(transform.name, 0, false);
            }
        }
        if (Input.GetButton("Strafe Right") && is_grounded)
        {
            if (!playingStrafeRight)
            {
                playerAnimScript.playAnim("StrafeRight", true);
                CmdSendAnim(transform.name, "StrafeRight", true);
                playingStrafeRight = true;

                playerAnimScript.PlaySound(0, true);
                CmdSendAnimSound(transform.name, 0, true);
            }
        }
        else
        {
            if (playingStrafeRight)
            {
                playerAnimScript.playAnim("StrafeRight", false);
                CmdSendAnim(transform.name, "StrafeRight", false);
                playingStrafeRight = false;

                playerAnimScript.PlaySound(0, false);
                CmdSendAnimSound(transform.name, 0, false);
            }
        }
        if (Input.GetButton("Strafe Left") && is_grounded && !Input.GetButton("Forward"))
        {
            if (!playingStrafeLeft)
            {
                playerAnimScript.playAnim("StrafeLeft", true);
                CmdSendAnim(transform.name, "StrafeLeft", true);
                playingStrafeLeft = true;

                playerAnimScript.PlaySound(0, true);
                CmdSendAnimSound(transform.name, 0, true);
            }
        }
        else
        {
            if (playingStrafeLeft)
            {
                playerAnimScript.playAnim("StrafeLeft", false);
                CmdSendAnim(transform.name, "StrafeLeft", false);
                playingStrafeLeft = false;

                playerAnimScript.PlaySound(0, false);
                CmdSendAnimSound(transform.name, 0, false);
            }
        }
        if (Input.GetButton("Forward") && Input.GetButton("Strafe Left") && is_grounded)
        {
            if (!playingWalkDiagonalLeft)
            {
                playerAnimScript.playAnim("WalkDiagonalLeft", true);
                CmdSendAnim(transform.name, "WalkDiagonalLeft", true);
                playingWalkDiagonalLeft = true;

                playerAnimScript.PlaySound(0, true);
                CmdSendAnimSound(transform.name, 0, true);
            }
        }
        else
        {
            if (playingWalkDiagonalLeft)
            {
                playerAnimScript.playAnim("WalkDiagonalLeft", false);
                CmdSendAnim(transform.name, "WalkDiagonalLeft", false);
                playingWalkDiagonalLeft = false;

                playerAnimScript.PlaySound(0, false);
                CmdSendAnimSound(transform.name, 0, false);
            }
        }
        if (Input.GetButton("Forward") && Input.GetButton("Strafe Right") && is_grounded)
        {
            if (!playingWalkDiagonalRight)
            {
                playerAnimScript.playAnim("WalkDiagonalRight", true);
                CmdSendAnim(transform.name, "WalkDiagonalRight", true);
                playingWalkDiagonalRight = true;

                playerAnimScript.PlaySound(0, true);
                CmdSendAnimSound(transform.name, 0, true);
            }
        }
        else
        {
            if (playingWalkDiagonalRight)
            {
                playerAnimScript.playAnim("WalkDiagonalRight", false);
                CmdSendAnim(transform.name, "WalkDiagonalRight", false);
                playingWalkDiagonalRight = false;

                playerAnimScript.PlaySound(0, false);
                CmdSendAnimSound(transform.name, 0, false);
            }
        }



        // Run needs Forward alone: any strafe key or Backwards turns it off, and the diagonal run
        // blocks below cover Run with Forward plus a strafe key.
        if (Input.GetButton("Run") && is_grounded && Input.GetButton("Forward") && !Input.GetButton("Backwards") && !Input.GetButton("Strafe Left") && !Input.GetButton("Strafe Right"))
        {
            if (!playingRun)
            {
                playerAnimScript.playAnim("Run", true);
                CmdSendAnim(transform.name, "Run", true);
                playingRun = true;

                playerAnimScript.PlaySound(0, true);
                CmdSendAnimSound(transform.name, 0, true);
            }
        }
        else
        {
            if (playingRun)
            {
                playerAnimScript.playAnim("Run", false);
                CmdSendAnim(transform.name, "Run", false);
                playingRun = false;

                playerAnimScript.PlaySound(0, false);
                CmdSendAnimSound(transform.name, 0, false);
            }
        }
        if (Input.GetButton("Run") && Input.GetButton("Forward") && Input.GetButton("Strafe Left") && is_grounded)
        {
            if (!playingRunDiagonalLeft)
            {
                playerAnimScript.playAnim("RunDiagonalLeft", true);
                CmdSendAnim(transform.name, "RunDiagonalLeft", true);
                playingRunDiagonalLeft = true;

                playerAnimScript.PlaySound(0, true);
                CmdSendAnimSound(transform.name, 0, true);
            }
        }
        else
        {
            if (playingRunDiagonalLeft)
            {
                playerAnimScript.playAnim("RunDiagonalLeft", false);
                CmdSendAnim(transform.name, "RunDiagonalLeft", false);
                playingRunDiagonalLeft = false;

                playerAnimScript.PlaySound(0, false);
                CmdSendAnimSound(transform.name, 0, false);
            }
        }
        if (Input.GetButton("Run") && Input.GetButton("Forward") && Input.GetButton("Strafe Right") && is_grounded)
        {
            if (!playingRunDiagonalRight)
            {
                playerAnimScript.playAnim("RunDiagonalRight", true);
                CmdSendAnim(transform.name, "RunDiagonalRight", true);
                playingRunDiagonalRight = true;

                playerAnimScript.PlaySound(0, true);
                CmdSendAnimSound(transform.name, 0, true);
            }
        }
        else
        {
            if (playingRunDiagonalRight)
            {
                playerAnimScript.playAnim("RunDiagonalRight", false);
                CmdSendAnim(transform.name, "RunDiagonalRight", false);
                playingRunDiagonalRight = false;

                playerAnimScript.PlaySound(0, false);
                CmdSendAnimSound(transform.name, 0, false);
            }
        }
        // Jump starts sound clip 1 together with the parameter, but releasing Jump only clears the
        // parameter and sends no sound change.
        if (Input.GetButton("Jump") && is_grounded && !isDiving)
        {
            if (!playingJump)
            {
                playerAnimScript.playAnim("Jump", true);
                CmdSendAnim(transform.name, "Jump", true);
                playingJump = true;

                playerAnimScript.PlaySound(1, true);
                CmdSendAnimSound(transform.name, 1, true);
            }
        }
        else
        {
            if (playingJump)
            {
                playerAnimScript.playAnim("Jump", false);
                CmdSendAnim(transform.name, "Jump", false);
                playingJump = false;
            }
        }
        // Crouch, Prone and Falling follow state flags rather than keys, so on the owner they also
        // pick up changes that arrive through the SyncVar hooks or from a knock-over.
        if (isCrouching)
        {
            if (!playingCrouch)
            {
                playerAnimScript.playAnim("Crouch", true);
                CmdSendAnim(transform.name, "Crouch", true);
                playingCrouch = true;
            }
        }
        else
        {
            if (playingCrouch)
            {
                playerAnimScript.playAnim("Crouch", false);
                CmdSendAnim(transform.name, "Crouch", false);
                playingCrouch = false;
            }
        }
        if (isProne)
        {
            if (!playingProne)
            {
                playerAnimScript.playAnim("Prone", true);
                CmdSendAnim(transform.name, "Prone", true);
                playingProne = true;
            }
        }
        else
        {
            if (playingProne)
            {
                playerAnimScript.playAnim("Prone", false);
                CmdSendAnim(transform.name, "Prone", false);
                playingProne = false;
            }
        }
        if (!is_grounded)
        {
            if (!playingFalling)
            {
                playerAnimScript.playAnim("Falling", true);
                CmdSendAnim(transform.name, "Falling", true);
                playingFalling = true;
            }
        }
        else
        {
            if (playingFalling)
            {
                playerAnimScript.playAnim("Falling", false);
                CmdSendAnim(transform.name, "Falling", false);
                playingFalling = false;
            }
        }
    }

    /// <summary>
    /// Runs on the server and rebroadcasts to every client; RpcSendAnim skips the owner, which has
    /// already applied the parameter locally.
    /// </summary>
    [Command]
    public void CmdSendAnim(string _playerID, string _paramaterName, bool _play)
    {
        RpcSendAnim(_playerID, _paramaterName, _play);
    }

    [ClientRpc]
    void RpcSendAnim(string _playerID, string _paramaterName, bool _play)
    {
        if (!isLocalPlayer)
        {
            playerAnimScript.playAnim(_paramaterName, _play);
        }
    }

    /// <summary>
    /// Same relay for sounds; remote copies play them through the animation script found under this
    /// object.
    /// </summary>
    [Command]
    public void CmdSendAnimSound(string _playerID, int _clip, bool _on)
    {
        RpcSendAnimSound(_playerID, _clip, _on);
    }

    [ClientRpc]
    void RpcSendAnimSound(string _playerID, int _clip, bool _on)
    {
        if (!isLocalPlayer)
        {
            GetComponentInChildren<Player_Animation>().PlaySound(_clip, _on);
        }
    }

    void PlayerMove()
    {
        relVelocity = transform.InverseTransformDirection(rb.velocity);
        // Crouching or prone blocks all movement forces; the toggles further down still run.
        if (!isProne && !isCrouching) {
            float movementMultiplyer = Mathf.Clamp(transform.up.y, 0.0f, 1.0f);//Adding this movemenetMultiplyer helps the player climb out wall instead of boosting up them

            // Running needs the ground, Run and Forward held, and Backwards not held; otherwise,
            // including in the air, the walk values apply. movementMultiplyer scales both values:
            // a 60° tilt (up.y = 0.5) halves the force and the cap, and upside down both become 0.
            if (Input.GetButton("Run") && is_grounded && Input.GetButton("Forward") && !Input.GetButton("Backwards")) {
                current_max_speed = RunMaxSpeed * moveSpeedMultiplyer * pScripts.pScale * movementMultiplyer;
                // current_force is the per-frame velocity change of the force on the body's mass
                // (force times deltaTime over mass), so acceleration does not depend on frame rate.
                // current_max_speed is a cap, which is why it is not multiplied by deltaTime.
                current_force = RunForce * moveSpeedMultiplyer * 1f * movementMultiplyer * Time.deltaTime / rb.mass;
            }
            else {
                current_max_speed = WalkMaxSpeed * moveSpeedMultiplyer * pScripts.pScale * movementMultiplyer;
                current_force = WalkForce * moveSpeedMultiplyer * 1f * movementMultiplyer * Time.deltaTime / rb.mass;
            }
            // Force is added only while the matching local speed component is below the cap. The
            // cap therefore stops acceleration, but the code never pushes back to reduce speed.
            if (is_grounded) {
                if (relVelocity.z < current_max_speed && is_grounded && Input.GetButton("Forward")) {
                    if (Input.GetButton("Strafe Left") || Input.GetButton("Strafe Right")) {
                        // With Forward and a strafe key both held, forward thrust is cut to 70%
                        // and stops at 70% of the cap; at the walk cap of 3.3 it stops at about
                        // 2.31 m/s.
                        if (relVelocity.z < current_max_speed * 0.7f) {//if the player is moving diagonal then we damper the forward force.
                            rb.AddRelativeForce(Vector3.forward * current_force * 0.7f, ForceMode.VelocityChange);
                        }
                    }
                    else {
                        rb.AddRelativeForce(Vector3.forward * current_force, ForceMode.VelocityChange);
                    }
                }
                if (relVelocity.z > -current_max_speed && is_grounded && Input.GetButton("Backwards")) {
                    if (Input.GetButton("Strafe Left") || Input.GetButton("Strafe Right")) {
                        if (relVelocity.z > -current_max_speed * 0.7f) {//if the player is moving diagonal then we damper the forward force.
                            rb.AddRelativeForce(-Vector3.forward * current_force * 0.7f, ForceMode.VelocityChange);
                        }
                    }
                    else {
                        rb.AddRelativeForce(-Vector3.forward * current_force, ForceMode.VelocityChange);
                    }
                }
                // Strafe thrust is damped only when Forward is held, so Backwards plus a strafe
                // key pushes sideways at full force up to the full cap.
                if (relVelocity.x > -current_max_speed && is_grounded && Input.GetButton("Strafe Left")) {
                    if (Input.GetButton("Forward")) {
                        if (relVelocity.x > -current_max_speed * 0.7f) {//if the player is moving diagonal then we damper the forward force.
                            rb.AddRelativeForce(Vector3.left * current_force * 0.7f, ForceMode.VelocityChange);
                        }
                    }
                    else {
                        rb.AddRelativeForce(Vector3.left * current_force, ForceMode.VelocityChange);
                    }
                }
                if (relVelocity.x < current_max_speed && is_grounded && Input.GetButton("Strafe Right")) {
                    if (Input.GetButton("Forward")) {
                        if (relVelocity.x < current_max_speed * 0.7f) {//if the player is moving diagonal then we damper the forward force.
                            rb.AddRelativeForce(-Vector3.left * current_force * 0.7f, ForceMode.VelocityChange);
                        }
                    }
                    else {
                        rb.AddRelativeForce(-Vector3.left * current_force, ForceMode.VelocityChange);
                    }
                }
            }
            else {
                // Air control uses InAirControl in place of current_force and the walk cap
                // computed above, since Run needs the ground; it has no diagonal damping.
                if (Input.GetButton("Forward") && relVelocity.z < current_max_speed) {
                    rb.AddRelativeForce(Vector3.forward * InAirControl * Mathf.Clamp(transform.up.y,0,1) * Time.deltaTime / rb.mass, ForceMode.VelocityChange);
                }
                if (Input.GetButton("Backwards") && relVelocity.z > -current_max_speed) {
                    rb.AddRelativeForce(-Vector3.forward * InAirControl * Mathf.Clamp(transform.up.y, 0, 1) * Time.deltaTime / rb.mass, ForceMode.VelocityChange);
                }
                if (Input.GetButton("Strafe Left") && relVelocity.x > -current_max_speed) {
                    rb.AddRelativeForce(Vector3.left * InAirControl * Mathf.Clamp(transform.up.y, 0, 1) * Time.deltaTime / rb.mass, ForceMode.VelocityChange);
                }
                if (Input.GetButton("Strafe Right") && relVelocity.x < current_max_speed) {
                    rb.AddRelativeForce(-Vector3.left * InAirControl * Mathf.Clamp(transform.up.y, 0, 1) * Time.deltaTime / rb.mass, ForceMode.VelocityChange);
                }
            }
        }

        // The owner flips its own field first and then tells the server. Entering prone clears
        // crouch the same way, so the two never stay on together. Both toggles need the ground and
        // no dive.
        if (Input.GetButtonDown("Prone") && is_grounded && !isDiving) {
            isProne = !isProne;
            if (isProne){
                CmdSendIsProne(true);
                if (isCrouching) {
                    CmdSendIsCrouching(false);
                    isCrouching = false;
                }
            }
            else {
                CmdSendIsProne(false);
            }
        }
        if (Input.GetButtonDown("Crouch") && is_grounded && !isDiving) {
            isCrouching = !isCrouching;
            if (isCrouching) {
                CmdSendIsCrouching(true);
                if (isProne){
                    CmdSendIsProne(false);
                    isProne = false;
                }
            }
            else {
                CmdSendIsCrouching(false);
            }
        }
        // Pressing any movement key, Run or Jump cancels crouch and prone. This runs after the
        // force block, so movement resumes on the next frame.
        if (Input.GetButtonDown("Forward") || Input.GetButtonDown("Backwards") || Input.GetButtonDown("Strafe Left") || Input.GetButtonDown("Strafe Right") || Input.GetButtonDown("Run") || Input.GetButtonDown("Jump")) {
            if (isProne) {
                CmdSendIsProne(false);
                isProne = false;
            }
            if (isCrouching) {
                CmdSendIsCrouching(false);
                isCrouching = false;
            }
        }
    }

    void PlayerRotate()
    {
        if (useRawMouseInput)
        {
            // Pitch is accumulated and clamped rather than applied as a delta; moving the mouse up
            // lowers v3Rotate.x and tilts the camera and weapon up. Example: Mouse Y of 0.5 at
            // rotateSpeed 10 and 60 fps lowers it by about 0.083° that frame.
            v3Rotate.x -= Input.GetAxisRaw("Mouse Y") * rotateSpeed * Time.deltaTime;
        }
        else
        {
            xRot = Input.GetAxis("Mouse X") * rotateSpeed * Time.deltaTime;
            v3Rotate.x -= Input.GetAxis("Mouse Y") * rotateSpeed * Time.deltaTime;
        }
        // The ±90 clamp keeps the camera from flipping past straight up or straight down.
        v3Rotate.x = Mathf.Clamp(v3Rotate.x, -90.0F, 90.0F);
        CameraRotatePivot.localEulerAngles = new Vector3(v3Rotate.x, 0.0F, 0.0F);
        WeaponHolder.transform.localEulerAngles = new Vector3(v3Rotate.x, 0.0F, 0.0F);
        // Yaw turns the transform directly instead of going through the rigidbody, and it always
        // uses raw Mouse X.
        rb.transform.Rotate(0.0F, Input.GetAxisRaw("Mouse X") * rotateSpeed * Time.deltaTime, 0.0F);//THIS IS HOW CAM ROTATES LEFT RIGHT
    }

    /// <summary>
    /// Remote version of LerpWeaponHolder, run each frame. It first applies v3Rotate to the holder,
    /// then places it the same way with the clamp at 1 × deltaTime, about 0.017 at 60 fps. On
    /// remote copies the holder therefore moves at most about 1.7% of the way toward the second
    /// link point.
    /// </summary>
    void PlayerAimUpAndDownForClients() {
        WeaponHolder.transform.localEulerAngles = v3Rotate;
        if (!isCrouching && !isProne) {
            if (WeaponHolder.transform.localRotation.x * 1.4f < 0) {
                WeaponHolder.transform.position = Vector3.Lerp(WeaponHolderLinkToShoulder.position, WeaponHolderLinkToShoulder2.position, Mathf.Clamp(-WeaponHolder.transform.localRotation.x * 0.27f, 0.0f, 1.0f * Time.deltaTime));
            }
            if (WeaponHolder.transform.localRotation.x * 1.4f > 0) {
                WeaponHolder.transform.position = Vector3.Lerp(WeaponHolderLinkToShoulder.position, WeaponHolderLinkToShoulder2.position, Mathf.Clamp((WeaponHolder.transform.localRotation.x) * 1.4f, 0.0f, 1.0f * Time.deltaTime));
            }
        }
        else {
            WeaponHolder.transform.position = WeaponHolderLinkToShoulder.position;
        }
    }

    void PlayerJump()
    {
        // The jump impulse is built from the mass, so the speed gained stays the same for any
        // mass: mass × 5 gives 5 m/s, and above scale 1.1 an extra pScale × 2000 of impulse is
        // added. Example: mass 50 at scale 1 gives 250.
        if (pScripts.pScale > 1.1f) {
            currentJumpForce = pScripts.rb.mass * 5 + pScripts.pScale * 2000;
        }
        else {
            currentJumpForce = pScripts.rb.mass * 5;
        }

        if (Input.GetButtonDown("Jump") && is_grounded && canJump) {
            RaycastHit hit;
            // With ground within 0.33 m under the ray point, the impulse is split into halves. One
            // half goes along a vector with vertical 1 and the ground normal's horizontal part
            // halved, and the other along the body's up. On flat ground both halves point up, 125
            // + 125 = 250, which is a 5 m/s rise at mass 50; on a slope the first half also pushes
            // slightly away from the slope.
            if (Physics.Raycast(groundedRayPointTrans.position, -Vector3.up, out hit, 0.33f, groundedMask)) {
                rb.AddForce(new Vector3(hit.normal.x * 0.5f, hit.normal.magnitude, hit.normal.z * 0.5f) * currentJumpForce / 2 * moveSpeedMultiplyer * Mathf.Clamp(transform.up.y, 0, 1), ForceMode.Impulse);//gets the groundnormal and uses that to jump so the player doesnt get booted off slopes. 
                rb.AddForce(transform.up * currentJumpForce / 2 * moveSpeedMultiplyer * Mathf.Clamp(transform.up.y, 0, 1), ForceMode.Impulse);
                canJump = false;
                Invoke("PlayerJumpDelay", 0.2f);
            }
            else {
                // If the capsule test reported ground but the short ray finds nothing, the full
                // impulse goes along the body's up in one piece and canJump stays true.
                rb.AddForce(transform.up * currentJumpForce * moveSpeedMultiplyer * Mathf.Clamp(transform.up.y, 0, 1), ForceMode.Impulse);
            }
        }
    }
    /// <summary>
    /// Invoked by name 0.2 s after any action that blocks jumping.
    /// </summary>
    void PlayerJumpDelay()
    {
        canJump = true;
    }

    void WallJump()
    {
        // Wall dives work only while airborne. Double-tapping a direction key within 0.7 s dives
        // that way if a groundedMask surface lies within 0.4 m in the opposite direction, so the
        // player pushes off a wall behind them. Example: Forward at 1.0 s and again at 1.5 s with
        // a wall 0.3 m behind calls DiveForward.
        if (!is_grounded && canJump)//WALLJUMPING:
        {
            // Moving vertically faster than 7 m/s, or a tilt of more than about 25.8° (up.y below
            // 0.9), returns from the whole method, so the jump-off-wall block below is skipped
            // too.
            if (Mathf.Abs(rb.velocity.y) > 7) {
                return;
            }
            if (1.0f - transform.up.y > 0.1f) { return; }//if the player is too tilted cancell wall jumping


            float diveWallJumpreachLenght = 0.4f;
            float tapSpeed = 0.70F;
            if (Input.GetButtonDown("Backwards")) {
                RaycastHit hit;
                if ((Time.time - lastDoubleTapTimeB < tapSpeed && Physics.Raycast(groundedRayPointTrans.position, transform.forward, out hit, diveWallJumpreachLenght, groundedMask))) {
                    DiveBack();
                }
                // Every press is timestamped whether or not it dived, so the window always runs
                // from the previous press.
                lastDoubleTapTimeB = Time.time;
            }
            if (Input.GetButtonDown("Forward")) {
                RaycastHit hit;
                if ((Time.time - lastDoubleTapTimeF < tapSpeed && Physics.Raycast(groundedRayPointTrans.position, -transform.forward, out hit, diveWallJumpreachLenght, groundedMask))) {
                    DiveForward();
                }
                lastDoubleTapTimeF = Time.time;
            }
            if (Input.GetButtonDown("Strafe Right")) {
                RaycastHit hit;
                if ((Time.time - lastDoubleTapTimeR < tapSpeed && Physics.Raycast(groundedRayPointTrans.position, -transform.right, out hit, diveWallJumpreachLenght, groundedMask))) {
                    DiveRight();
                }
                lastDoubleTapTimeR = Time.time;
            }
            if (Input.GetButtonDown("Strafe Left")) {
                RaycastHit hit;
                if ((Time.time - lastDoubleTapTimeL < tapSpeed && Physics.Raycast(groundedRayPointTrans.position, transform.right, out hit, diveWallJumpreachLenght, groundedMask))) {
                    DiveLeft();
                }
                lastDoubleTapTimeL = Time.time;
            }
        }
        // Jumping off a wall: any of four horizontal rays within 0.4 m replaces the velocity with
        // 5.5 m/s along the body's up plus 3 m/s along the wall normal, times moveSpeedMultiplyer.
        // The rays are tested in order and each hit overwrites the last, so with walls on several
        // sides the ray along transform.right, tested last, wins.
        if (Input.GetButtonDown("Jump") && is_grounded == false && canJump == true)//Wall Jumping:
        {
            if (Mathf.Abs(rb.velocity.y) > 7) {
                return;
            }
            if (1.0f - transform.up.y > 0.1f) { return; }//if the player is too tilted cancell wall jumping
            // These speeds and the 0.4 m reach do not scale with pScale.
            float addUpJumpVelocity = 5.5f;
            float addNormalJumpVelocity = 3f;
            float reachLenght = 0.4f;

            RaycastHit forwardHit;
            if (Physics.Raycast(groundedRayPointTrans.position, transform.forward, out forwardHit, reachLenght, groundedMask)) {
                // Example: a wall straight ahead has a normal pointing back at the player, which
                // gives 5.5 m/s up and 3 m/s backward, whatever the velocity was before.
                rb.velocity = ((transform.up * addUpJumpVelocity) + (forwardHit.normal * addNormalJumpVelocity)) * moveSpeedMultiplyer;
                canJump = false;
                Invoke("PlayerJumpDelay", 0.2f);
            }
            RaycastHit backwardHit;
            if (Physics.Raycast(groundedRayPointTrans.position, -transform.forward, out backwardHit, reachLenght, groundedMask)) {
                rb.velocity = ((transform.up * addUpJumpVelocity) + (backwardHit.normal * addNormalJumpVelocity)) * moveSpeedMultiplyer;
                canJump = false;
                Invoke("PlayerJumpDelay", 0.2f);
            }
            RaycastHit rightHit;
            if (Physics.Raycast(groundedRayPointTrans.position, -transform.right, out rightHit, reachLenght, groundedMask)) {
                rb.velocity = ((transform.up * addUpJumpVelocity) + (rightHit.normal * addNormalJumpVelocity)) * moveSpeedMultiplyer;
                canJump = false;
                Invoke("PlayerJumpDelay", 0.2f);
            }
            RaycastHit leftHit;
            if (Physics.Raycast(groundedRayPointTrans.position, transform.right, out leftHit, reachLenght, groundedMask)) {
                rb.velocity = ((transform.up * addUpJumpVelocity) + (leftHit.normal * addNormalJumpVelocity)) * moveSpeedMultiplyer;
                canJump = false;
                Invoke("PlayerJumpDelay", 0.2f);
            }
        }
    }

    void WallGrab()
    {
        // No grab while moving vertically faster than 11.7 m/s or while holding an item. Both
        // checks return from the whole method, so the release keys are not read in those cases
        // either.
        if (Mathf.Abs(rb.velocity.y) > 11.7f)
        {
            return;
        }
        if (pScripts.playerPickupItemsScript.EquipedItem != "None") {
            return;
        }
        // A grab needs the player airborne, able to jump, not already hanging, and holding
        // Forward.
        if (!isGrabbingLedge && is_grounded == false && canJump == true && Input.GetButton("Forward"))
        {
            float forwardHitDist = 0.4f * pScripts.pScale;
            // The ledge test uses three rays. The first finds a wall within 0.4 × pScale straight
            // ahead. The second, 0.2 m higher, must find nothing at the same distance. The third
            // casts 0.3 m down from 0.05 m inside the wall and 0.2 m above the first hit to find
            // the ledge top. Example: a ledge top 0.1 m above the first hit passes, while a wall
            // that rises past 0.2 m fails the second ray.
            if (Physics.Raycast(wallGrabRayPointTrans.position, wallGrabRayPointTrans.forward, out RaycastHit forwardHit, forwardHitDist, groundedMask))
            {
                if (Physics.Raycast(wallGrabRayPointTrans.position + wallGrabRayPointTrans.up * 0.2f, wallGrabRayPointTrans.forward, out RaycastHit forwardHit2, forwardHitDist, groundedMask))
                {
                    //If there is a surface too close for the player, dont wall grab:
                    return;
                }

                if (Physics.Raycast(forwardHit.point + -forwardHit.normal * 0.05f  + new Vector3(0.0f, 0.2f, 0.0f), -wallGrabRayPointTrans.up, out RaycastHit forwardHit3, 0.3f, groundedMask))
                {
                    // Unparents wallGrabTempBoxVis and leaves it at the wall hit point.
                    wallGrabTempBoxVis.transform.parent = null;
                    wallGrabTempBoxVis.transform.position = forwardHit.point;
                    isGrabbingLedge = true;
                    // A hinge joint with no connected body is anchored to the world, which holds
                    // the player in place; LetGoOfLedge destroys it.
                    HingeJoint hj = gameObject.AddComponent<HingeJoint>();//Adds hinge join:
                    hj.connectedBody = null;
                    // Each hand sits on the ledge top, 0.15 m out from the wall along its normal,
                    // 0.03 m above the top surface, and 0.3 × pScale to either side of the body.
                    Vector3 handLLedgeGrabPos = forwardHit3.point + forwardHit.normal * 0.15f + forwardHit3.normal * 0.03f + -transform.right * 0.3f * pScripts.pScale;
                    Vector3 handRLedgeGrabPos = forwardHit3.point + forwardHit.normal * 0.15f + forwardHit3.normal * 0.03f + transform.right * 0.3f * pScripts.pScale;
                    // The Euler vector puts the ledge-top normal's x and z, used as degrees, next
                    // to the body's yaw; for a level top those are about 0, so the hands are
                    // turned by yaw alone.
                    Vector3 hUpRot = new Vector3(forwardHit3.normal.x, transform.localEulerAngles.y, forwardHit3.normal.z);
                    grabLedgeLHandTrans.position = handLLedgeGrabPos;
                    grabLedgeLHandTrans.rotation = Quaternion.Euler(hUpRot);
                    grabLedgeRHandTrans.position = handRLedgeGrabPos;
                    grabLedgeRHandTrans.rotation = Quaternion.Euler(hUpRot);
                    // Remote copies get the same hand targets through the server.
                    CmdGrabLedge(handLLedgeGrabPos, handRLedgeGrabPos, hUpRot);
                    if (pScripts.playerAnimScript.ikTargetLeftHand != grabLedgeLHandTrans) {
                        pScripts.playerAnimScript.ikTargetLeftHand = grabLedgeLHandTrans;
                    }
                    if (pScripts.playerAnimScript.ikTargetRightHand != grabLedgeRHandTrans) {
                        pScripts.playerAnimScript.ikTargetRightHand = grabLedgeRHandTrans;
                    }
                    // For the next 0.2 s a Jump press is handled only as a ledge release, because
                    // WallJump needs canJump.
                    canJump = false;
                    Invoke("PlayerJumpDelay", 0.2f);
                }
            }
        }
        if (isGrabbingLedge)
        {
            // Forward or Jump climbs: the joint is released and the velocity is set straight up at
            // 4 + pScale m/s, which is 5 m/s at scale 1. Grabbing needs Forward held, so climbing
            // takes a fresh press.
            if (Input.GetButtonDown("Forward") || Input.GetButtonDown("Jump"))
            {
                LetGoOfLedge();
                rb.velocity = transform.up * (4.0f + pScripts.pScale);
            }
            // Backwards or a strafe key drops the player without a boost.
            if (Input.GetButtonDown("Backwards") || Input.GetButtonDown("Strafe Left") || Input.GetButtonDown("Strafe Right")) {
                LetGoOfLedge();
            }
        }
    }

    /// <summary>
    /// Can be called on any copy. Hand IK is reset on every copy, but only the owner removes the
    /// joint, clears the flag, sends the network release and blocks jumping for 0.2 s.
    /// </summary>
    public void LetGoOfLedge() {
        pScripts.playerAnimScript.ResetHandIK();
        if (isLocalPlayer) {
            Destroy(GetComponent<HingeJoint>());
            isGrabbingLedge = false;

            canJump = false;
            Invoke("PlayerJumpDelay", 0.2f);
            CmdGrabLedgeRelease();
        }
    }

    void PlayerGrounded()
    {
        // Ground test with a capsule of radius 0.2 × pScale, running from the collider's centre
        // down to 0.1 m below its lowest point. Example: collider bounds from y 0 to 2 give a
        // capsule from y 1 to -0.1, which with its radius reaches y -0.3 at scale 1. Any
        // groundedMask collider overlapping it counts as ground.
        is_grounded = Physics.CheckCapsule(col.bounds.center, new Vector3(col.bounds.center.x, col.bounds.min.y - 0.1f, col.bounds.center.z), 0.2f * pScripts.pScale, groundedMask);
    }

    /// <summary>
    /// Command-to-ClientRpc relay; the owner returns early because it has already placed its own
    /// hand targets.
    /// </summary>
    [Command]
    void CmdGrabLedge(Vector3 _handL, Vector3 _handR, Vector3 _rot) {
        RpcGrabLedge(_handL, _handR, _rot);
    }
    [ClientRpc]
    void RpcGrabLedge(Vector3 _handL, Vector3 _handR, Vector3 _rot) {
        if (isLocalPlayer) { return; }

        grabLedgeLHandTrans.position = _handL;
        grabLedgeLHandTrans.rotation = Quaternion.Euler(_rot);
        grabLedgeRHandTrans.position = _handR;
        grabLedgeRHandTrans.rotation = Quaternion.Euler(_rot);
        if (pScripts.playerAnimScript.ikTargetLeftHand != grabLedgeLHandTrans) {
            pScripts.playerAnimScript.ikTargetLeftHand = grabLedgeLHandTrans;
        }
        if (pScripts.playerAnimScript.ikTargetRightHand != grabLedgeRHandTrans) {
            pScripts.playerAnimScript.ikTargetRightHand = grabLedgeRHandTrans;
        }
    }
    /// <summary>
    /// Release relay; remote copies reset hand IK, which the owner has already done.
    /// </summary>
    [Command]
    void CmdGrabLedgeRelease() {
        RpcGrabLedgeRelease();
    }
    [ClientRpc]
    void RpcGrabLedgeRelease() {
        if (isLocalPlayer) { return; }
        pScripts.playerAnimScript.ResetHandIK();
    }

    void MakePlayerFallIfSliding() {
        if (!isDiving) {
            if (is_grounded) {
                // Sliding tip-over: a grounded owner moving faster than 11.5 × pScale m/s, which
                // is 11.5 m/s at scale 1, is knocked over with no extra force.
                if (rb.velocity.magnitude > 11.5f * pScripts.pScale) {//This is where the player tips over cause of velocity
                    KnockOverPlayerAndAddforce(Vector3.zero, Vector3.zero);
                }
            }
        }
    }

    void OnCollisionEnter(Collision _col) {
        // Only the owner judges collisions, and only while grounded and not diving. The thresholds
        // grow with pScale × 5. At scale 1 an impulse above 2500 knocks the player over outright,
        // and a contact with more than 75 m/s relative speed knocks them over when its impulse is
        // above 150.
        if (isLocalPlayer) {
            float knockOverOnAppliedForce = 500.0f * (pScripts.pScale * 5);
            float knockOverOnImpact = 30.0f * (pScripts.pScale * 5);
            float knockOmpactForceMinimum = 15.0f * (pScripts.pScale * 5);

            if (!isDiving) {
                if (is_grounded) {
                    if (_col.impulse.magnitude > knockOverOnAppliedForce) {//This is where the player tips over cause of hit force
                        KnockOverPlayerAndAddforce(Vector3.zero, Vector3.zero);
                        return;
                    }
                }
            }
            if (!isDiving) {
                if (is_grounded) {
                    if (_col.relativeVelocity.magnitude > knockOmpactForceMinimum) {
                        if (_col.impulse.magnitude > knockOverOnImpact) {//This is where the player tips over cause of impact       
                            KnockOverPlayerAndAddforce(Vector3.zero, Vector3.zero);
                            return;
                        }
                    }
                }
            }
        }
    }

    void ShouldUseTransformTranslate() {
        // Step-over assist on the owner. While grounded, not diving and not hanging, with a
        // direction key held, it turns the probe toward that direction and tests for a low
        // obstacle.
        if (isDiving || !is_grounded || isGrabbingLedge) {
            isMovingByTransformTranslate = false;
            TransTranslateMoveSpeed = 0.0f;
            return;
        }
        if (!Input.GetButton("Forward") && !Input.GetButton("Backwards") && !Input.GetButton("Strafe Left") && !Input.GetButton("Strafe Right")) {
            TransTranslateMoveSpeed = 0.0f;
            isMovingByTransformTranslate = false;
            return;
        }
        // The translation speed is a fixed 3 m/s before pScale, independent of
        // moveSpeedMultiplyer.
        float moveSpeed = 3.0f;
        // These ifs run in order and later ones win, so the diagonals, set last, override single
        // keys; with Forward and Backwards both held, the probe faces 180°.
        if (Input.GetButton("Forward")) { shouldUseTransformTranslateRayCastTrans.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f); TransTranslateMoveSpeed = moveSpeed; }
        if (Input.GetButton("Backwards")) { shouldUseTransformTranslateRayCastTrans.localEulerAngles = new Vector3(0.0f, 180.0f, 0.0f); TransTranslateMoveSpeed = moveSpeed; }
        if (Input.GetButton("Strafe Left")) { shouldUseTransformTranslateRayCastTrans.localEulerAngles = new Vector3(0.0f, 270.0f, 0.0f); TransTranslateMoveSpeed = moveSpeed; }
        if (Input.GetButton("Strafe Right")) { shouldUseTransformTranslateRayCastTrans.localEulerAngles = new Vector3(0.0f, 90.0f, 0.0f); TransTranslateMoveSpeed = moveSpeed; }
        if (Input.GetButton("Forward") && Input.GetButton("Strafe Left")) { shouldUseTransformTranslateRayCastTrans.localEulerAngles = new Vector3(0.0f, 315.0f, 0.0f); TransTranslateMoveSpeed = moveSpeed; }
        if (Input.GetButton("Forward") && Input.GetButton("Strafe Right")) { shouldUseTransformTranslateRayCastTrans.localEulerAngles = new Vector3(0.0f, 45.0f, 0.0f); TransTranslateMoveSpeed = moveSpeed; }
        if (Input.GetButton("Backwards") && Input.GetButton("Strafe Right")) { shouldUseTransformTranslateRayCastTrans.localEulerAngles = new Vector3(0.0f, 135.0f, 0.0f); TransTranslateMoveSpeed = moveSpeed; }
        if (Input.GetButton("Backwards") && Input.GetButton("Strafe Left")) { shouldUseTransformTranslateRayCastTrans.localEulerAngles = new Vector3(0.0f, 225.0f, 0.0f); TransTranslateMoveSpeed = moveSpeed; }
        // A hit on the lower ray within 0.5 × pScale and a miss on the ray 0.35 m higher within
        // 0.53 × pScale mean an obstacle lower than that height, so FixedUpdate slides the body
        // forward over it. If both rays hit, the obstacle is treated as a wall; with no lower hit
        // there is nothing to step over.
        float Length1 = 0.5f * pScripts.pScale;
        float Length2 = 0.53f * pScripts.pScale;
        if (Physics.Raycast(shouldUseTransformTranslateRayCastTrans.position, shouldUseTransformTranslateRayCastTrans.forward, out RaycastHit hit, Length1, shouldTransTranslateMask)) {
            if (Physics.Raycast(shouldUseTransformTranslateRayCastTrans.position + shouldUseTransformTranslateRayCastTrans.up * 0.35f, shouldUseTransformTranslateRayCastTrans.forward, out RaycastHit hit2, Length2, shouldTransTranslateMask)) {
                isMovingByTransformTranslate = false;;
            }
            else {
                isMovingByTransformTranslate = true;
            }
        }
        else {
            isMovingByTransformTranslate = false;;
        }
    }
}
