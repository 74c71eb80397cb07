/*
 * Runs a networked, breakable two-seat biplane. Update lets a player board as pilot or co-pilot
 * with the Use button. FixedUpdate drives engine sound, wheel and propeller spin, the pilot's
 * control forces and a simple lift and drag model, and on the server it also runs impact probes at
 * speed. Every kind of damage goes through a Break_ method, which detaches the part as its own
 * short-lived Rigidbody, sets its broken flag and breaks the parts that depend on it, while
 * CmdBreakBiplanePart and RpcBreakBiplanePart repeat the same break by name on every client.
 * Clients that join later rebuild the damage once from the SyncVar flags, and breaking the
 * fuselage ejects the crew and then removes the whole object.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Biplane : NetworkBehaviour {
	
	/// <summary>
	/// Origins of the boarding probes. Update casts 0.5 units along each transform's up axis: a
	/// sphere of radius 0.3 for the pilot seat and a thin ray for the co-pilot seat.
	/// </summary>
	public Transform pilotEnterRaycastPos;
	public Transform coPilotEnterRaycastPos;
    /// <summary>
    /// ExitDelay clears this for two seconds after every enter or exit, and Update refuses boarding
    /// into either seat while it is false.
    /// </summary>
    public bool isReadyToExit = true;
	
	private Rigidbody rb;
	public Transform pilotPos;
	public Transform coPilotPos;
	public Transform camPos3P;
	public Transform camPosFP;
	/// <summary>
	/// Gates the control forces, the parking brake and the drag reset. EnterPlane sets it and
	/// ExitPlane clears it.
	/// </summary>
	public bool isPiloted;
	public bool isCoPiloted;
	/// <summary>
	/// Filled by GameObject.Find in EnterPlane and ExitPlane and set back to null at the end of
	/// ExitPlane, so it only points to a player while someone is flying.
	/// </summary>
	public GameObject pilot;
	public GameObject coPilot;
    /// <summary>
    /// Every collider of a detached part is retagged to this, replacing the "Vehicle" tag that
    /// Awake gave all child colliders.
    /// </summary>
    public string newTagForBrokenParts = "Untagged";

    /// <summary>
    /// Transform sync component. It is switched off while a pilot's Player_Vehicles is responsible
    /// for syncing the biplane, and switched back on when that role lapses through the distance
    /// check or BiplaneDestroyed.
    /// </summary>
    public SyncTransCust2 SyncTransCust2Script;
	public Transform biplaneAudioTrans;
	public AudioSource biplaneBreakAudioSource;
	public AudioSource biplaneAudioSource;
	public AudioSource biplaneGunLeftAudioSource;
	public AudioSource biplaneGunRightAudioSource;
	public AudioClip audioClipEngine;
	public AudioClip audioClipShoot;

	/// <summary>
	/// The current or last pilot's Player_Vehicles. EnterPlane fills it with this biplane's body,
	/// gun spawn points and audio, and ExitPlane tells it to exit.
	/// </summary>
	public Player_Vehicles playerVehicleScript;

    public WheelCollider WheelColFL;
    public WheelCollider WheelColFR;
    public WheelCollider WheelColBack;
    public GameObject WheelRenFL;
    /// <summary>
    /// Broken flags marked SyncVar are written by the Break_ methods and reach clients with the
    /// object's state. SyncBrokenPartsOnNewClients reads them once to remove parts that were
    /// already gone, and the same flags stop wheel spin, control forces and lift for a missing
    /// part.
    /// </summary>
    [SyncVar]
    public bool WheelRenFLBroken;
    public GameObject WheelRenFR;
    [SyncVar]
    public bool WheelRenFRBroken;
    public GameObject WheelRenBack;
    [SyncVar]
    public bool WheelRenBackBroken;

    public GameObject Fuselage;
    /// <summary>
    /// Probe box for the fuselage. Each CheckColTrans transform's localScale gives the box size,
    /// and BreakPartsOnCollision moves it slightly ahead of its part on every server physics step
    /// before testing it.
    /// </summary>
    public Transform Fuselage_CheckColTrans;
    /// <summary>
    /// Update moves this every frame to the fuselage position plus one sixth of the local velocity;
    /// no method in this class tests it for overlaps.
    /// </summary>
    public Transform Fuselage_BreakableWallCheckColTrans;
    [SyncVar]
    public bool FuselageBroken;

    public GameObject FuselageBack;
    private Transform FuselageBack_CheckBoxCol;
    public GameObject FuselageBack_Broken;
    [SyncVar]
    public bool FuselageBackBroken;

    public GameObject WingTopMid;
    public Transform WingTopMid_CheckColTrans;
    [SyncVar]
    public bool WingTopMidBroken;

    public GameObject WingTopL1;
    public Transform WingTopL1_CheckColTrans;
    [SyncVar]
    public bool WingTopL1Broken;

    public GameObject WingTopL2;
    public Transform WingTopL2_CheckColTrans;
    [SyncVar]
    public bool WingTopL2Broken;

    public GameObject WingBottomL1;
    public Transform WingBottomL1_CheckColTrans;
    [SyncVar]
    public bool WingBottomL1Broken;

    public GameObject WingBottomL2;
    public Transform WingBottomL2_CheckColTrans;
    [SyncVar]
    public bool WingBottomL2Broken;

    public GameObject WingTopR1;
    public Transform WingTopR1_CheckColTrans;
    [SyncVar]
    public bool WingTopR1Broken;

    public GameObject WingTopR2;
    public Transform WingTopR2_CheckColTrans;
    [SyncVar]
    public bool WingTopR2Broken;

    public GameObject WingBottomR1;
    public Transform WingBottomR1_CheckColTrans;
    [SyncVar]
    public bool WingBottomR1Broken;

    public GameObject WingBottomR2;
    public Transform WingBottomR2_CheckColTrans;
    [SyncVar]
    public bool WingBottomR2Broken;

    public GameObject WingFlapL;
    public Transform WingFlapL_CheckColTrans;
    /// <summary>
    /// Set only by Break_WingFlapL. It is not a SyncVar, so clients rebuild the flaps from
    /// WingBottomL2Broken and WingBottomR2Broken instead.
    /// </summary>
    public bool WingFlapLBroken;

    public GameObject WingFlapR;
    public Transform WingFlapR_CheckColTrans;
    public bool WingFlapRBroken;

    public GameObject TailFlapL;
    public Transform TailFlapL_CheckColTrans;
    [SyncVar]
    public bool TailFlapLBroken;

    public GameObject TailFlapR;
    public Transform TailFlapR_CheckColTrans;
    [SyncVar]
    public bool TailFlapRBroken;

    public GameObject TailRudder;
    public Transform TailRudder_CheckColTrans;
    [SyncVar]
    public bool TailRudderBroken;

    public GameObject Propeller;
    public Transform Propeller_CheckColTrans;
    [SyncVar]
    public bool PropellerBroken;
    /// <summary>
    /// Taken from the propeller in Awake if it already has a body, and replaced with the body that
    /// Break_Propeller adds.
    /// </summary>
    public Rigidbody PropellerRB;

    /// <summary>
    /// Every bar in this array is released together by Break_WingTopMid, which then sets
    /// WingTopMidSupportBarsBroken.
    /// </summary>
    public GameObject[] WingTopMidSupportBars;
    public GameObject WingTopMidSupportBars_Broken;
    public bool WingTopMidSupportBarsBroken;

    /// <summary>
    /// Break_WingLSupportBars treats a null first element as already destroyed and plays its sound
    /// at that element, so the array needs at least one entry; the right-side array works the same
    /// way.
    /// </summary>
    public GameObject[] WingLSupportBars;
    public GameObject WingLSupportBars_Broken;
    [SyncVar]
    public bool WingLSupportBarsBroken;

    public GameObject[] WingRSupportBars;
    public GameObject WingRSupportBars_Broken;
    [SyncVar]
    public bool WingRSupportBarsBroken;

    public GameObject WheelBarBack;
    public Transform WheelBarBack_CheckColTrans;
    public GameObject WheelBarBack_Broken;
    [SyncVar]
    public bool WheelBarBackBroken;

    public GameObject WheelBarL;
    public Transform WheelBarL_CheckColTrans;
    public GameObject WheelBarL_Broken;
    [SyncVar]
    public bool WheelBarLBroken;

    public GameObject WheelBarR;
    public Transform WheelBarR_CheckColTrans;
    public GameObject WheelBarR_Broken;
    [SyncVar]
    public bool WheelBarRBroken;

    public Transform bulletSpawnPosL;
    public Transform bulletSpawnPosR;

    /// <summary>
    /// Only ChangeHealthCheck reads these counters. Overall health at or below 0 breaks the
    /// fuselage, and each part counter at or below 0 breaks its own part.
    /// </summary>
    public int BiplaneHealth = 300;
    public int health_WingTopL2 = 20;
    public int health_WingTopL1 = 20;
    public int health_WingBottomL1 = 20;
    public int health_WingBottomL2 = 20;
    public int health_WingTopR2 = 20;
    public int health_WingTopR1 = 20;
    public int health_WingBottomR1 = 20;
    public int health_WingBottomR2 = 20;
    public int health_WingTopMid = 20;
    public int health_TailFlapL = 20;
    public int health_TailFlapR = 20;
    public int health_TailRudder = 20;
    public int health_WingRSupportBars = 20;
    public int health_WingLSupportBars = 20;
    public int health_WingMidSupportBars = 20;
    public int health_Propeller = 20;
    public int health_WheelBarBack = 20;
    public int health_WheelBarL = 20;
    public int health_WheelBarR = 20;
    public int health_Fuselage = 20;
    public int health_FuselageBack = 20;

    /// <summary>
    /// Forward-speed cap for thrust and for converting slip into push. It is also the reference
    /// speed for engine pitch and volume and for scaling aileron and rudder strength.
    /// </summary>
    private float maxSpeed = 22f;
    /// <summary>
    /// Scales the impulse applied opposite to velocity when a probe hits something. At 15 m/s the
    /// impulse has magnitude 750.
    /// </summary>
    private float breakReactionMultiplier = 50;

    /// <summary>
    /// Velocity and angular velocity in local axes, with z pointing forward. They are refreshed
    /// only inside BiplaneDynamics, so the controls and the impact probes use whatever values it
    /// last stored.
    /// </summary>
    private Vector3 relVelocity;
    private Vector3 relAngularVelocity;
    /// <summary>
    /// Set only by Break_Fuselage. Once true, Update ignores boarding and FixedUpdate mutes the
    /// engine and stops all control, spin, lift and braking logic.
    /// </summary>
    public bool BiplaneBorken = false;

    /// <summary>
    /// Makes SyncBrokenPartsOnNewClients run on the first Update only.
    /// </summary>
    private bool hasBrokenPartsSynced = false;
    private bool hasNameSynced = false;
    /// <summary>
    /// Keeps the five-second distance loop going; clearing it lets the pending coroutine end after
    /// its next wait.
    /// </summary>
    private bool isCheckingPlayerToBiplaneDist = false;
    /// <summary>
    /// The pilot who last left. That player stays responsible for syncing the biplane until they
    /// move far away, a new pilot enters or the biplane is destroyed.
    /// </summary>
    private Transform lastPilotTrans;
    private float rbStartingMass;
    private bool isCamFP;
    private bool isCam3P = true;
    /// <summary>
    /// Probe lead divisor. At 20, a local forward velocity of 16 places each probe box 0.8 units
    /// ahead of its part.
    /// </summary>
    private int devideColCheckRelVelBy = 20;
    /// <summary>
    /// Seconds a detached part keeps existing before its GameObject is destroyed.
    /// </summary>
    private int destroyAfterSecondsOf = 20;

    [SyncVar]
    public string uniqieName;
    [SyncVar]
    public int uniqieID;
    public int uniqieColNameItterator = 1;
    /// <summary>
    /// Switched on when either seat is filled. Lift and drag run only while it is true, so an empty
    /// biplane gets no lift.
    /// </summary>
    public bool isOnBiplaneDynamics = false;
    public bool isBreakable = true;
    /// <summary>
    /// Layer mask that every impact probe tests against. assignMaskID sets it to mask1 or mask2
    /// together with the collider layer.
    /// </summary>
    public LayerMask mask;
    public LayerMask mask1; // bodka1
    public LayerMask mask2; // bodka2
    /// <summary>
    /// 1 or 2. Biplanes created later read it in their Awake to pick the opposite ID.
    /// </summary>
    public int biplaneMaskID;
    /// <summary>
    /// Layers the boarding probes can hit. The name of the hit collider's GameObject is passed to
    /// GameObject.Find, so it must identify the player uniquely.
    /// </summary>
    public LayerMask playerEnterMask;

    /// <summary>
    /// Lift points: each intact wing piece pushes along the up axis of its lift transform.
    /// </summary>
    public Transform LiftTransTopL1;
    public Transform LiftTransTopL2;
    public Transform LiftTransTopR1;
    public Transform LiftTransTopR2;

    public Transform LiftTransBottomL1;
    public Transform LiftTransBottomL2;
    public Transform LiftTransBottomR1;
    public Transform LiftTransBottomR2;

    /// <summary>
    /// Visual pivots that MoveFlaps turns from mouse and strafe input. They move meshes only; the
    /// matching forces come from BiplaneMovement.
    /// </summary>
    public Transform rotatePivTrans_TailFlaps;
    public Transform rotatePivTrans_Rudder;

    public Transform rotatePivTrans_WingLBottom;
    public Transform rotatePivTrans_WingLTottom;
    public Transform rotatePivTrans_WingRBottom;
    public Transform rotatePivTrans_WingRTottom;

    public Material matTeam0;
    public Material matTeam1;
    public Material matTeam2;

    public MeshRenderer[] RendMeshToChangeMatsOn;

    private _LevelSettingsToPlayer lvlSettingsScript;
	/// <summary>
	/// Overwritten with the pilot's own value in EnterPlane, then multiplies mouse input in
	/// BiplaneMovement.
	/// </summary>
	public float biplaneMouseSensitivity = 1f; // from player vehicle script

	void Start () {
        
		lvlSettingsScript = GameObject.FindObjectOfType<_LevelSettingsToPlayer>();
		if(lvlSettingsScript.isCTF){
			float team1DistToBase = Vector3.Distance( GameObject.FindObjectOfType<Flag_Base_Team1>().transform.position, this.transform.position );
			float team2DistToBase = Vector3.Distance( GameObject.FindObjectOfType<Flag_Base_Team2>().transform.position, this.transform.position );
			if(team1DistToBase < team2DistToBase){// spawn closer to team1 base
				foreach( MeshRenderer childMesh in GetComponentsInChildren<MeshRenderer>() ){
					foreach( Material mat in childMesh.materials ){
					}
				}
			}else{ // spawn closer to team2 base
				foreach( MeshRenderer childMesh in GetComponentsInChildren<MeshRenderer>() ){
					foreach( Material mat in childMesh.materials ){
					}
				}
			}
		}
    }

    /// <summary>
    /// Caches the body and the propeller body, tags every child collider "Vehicle", starts the
    /// engine loop and chooses a collision layer and mask that differ from the other biplanes'.
    /// </summary>
    void Awake(){
        if(Propeller.GetComponent<Rigidbody>() != null){
            PropellerRB = Propeller.GetComponent<Rigidbody>();   
        }

        rb = this.GetComponent<Rigidbody>();
        rbStartingMass = rb.mass;

        // Pins the centre of mass to the biplane's origin until an impact calls ResetCenterOfMass,
        // which recomputes it from the colliders.
        rb.centerOfMass = new Vector3(0, 0, 0);

        foreach(Collider col in GetComponentsInChildren<Collider>()){
            col.tag = "Vehicle";
        }

        // The engine clip plays even without a pilot; FixedUpdate then sets its pitch, volume and
        // range from speed.
        biplaneAudioSource.clip = audioClipEngine;

        biplaneAudioSource.Play();

        SyncTransCust2Script = this.GetComponent<SyncTransCust2>();

        
            // assign bodka1 and bodka2 mask
            assignMaskID(1);
            // ID 1 is the default, and each other Biplane found flips this one to the opposite of
            // that biplane's ID, so with several others the last one visited decides. Example: a
            // single other biplane with ID 1 gives this one ID 2 and layer 22.
            foreach(Biplane script in GameObject.FindObjectsOfType<Biplane>()){
                if( script != this ){ // so don't compare with its self
                    if( script.biplaneMaskID == 1 ){
                        assignMaskID(2);
                    }
                    if( script.biplaneMaskID == 2 ){
                        assignMaskID(1);
                    }
                }
            }
    }

    void Update () {

        // Places the wall probe ahead along the local velocity. With relVelocity of (0, 0, 18) it
        // sits 3 units in front of the fuselage origin.
        Fuselage_BreakableWallCheckColTrans.localPosition = Fuselage.transform.localPosition + relVelocity/6;


        // Without a pilot, drag returns to 0 and angular drag to 0.05, undoing the slip-based
        // values BiplaneDynamics set during flight.
        if(!isPiloted){
            if(rb.drag != 0){
                rb.drag = 0; rb.angularDrag = 0.05f;    
            }
        }
       
        // Runs on the first Update, when the SyncVar broken flags already hold the server's
        // values.
        if(!hasBrokenPartsSynced){ // if not synced
            SyncBrokenPartsOnNewClients();
        }

        if(!BiplaneBorken){ // Not if biplane is broken

            // Enter Pilot
            RaycastHit hit;
            // Boards the pilot only if the seat is free, the two-second lock from ExitDelay has
            // ended and the sphere finds a collider in playerEnterMask within 0.5 units.
            if(Input.GetButtonDown("Use") && isPiloted == false && isReadyToExit &&
                Physics.SphereCast(pilotEnterRaycastPos.position, 0.3f, pilotEnterRaycastPos.up, out hit, 0.5f, playerEnterMask)){


                if(hit.collider != null ){
                    EnterPlane(hit.collider.transform.name);
                }
            }

            // Enter CoPilot
            RaycastHit hit2;
            // The co-pilot seat uses a thin ray rather than a sphere, so the player has to stand
            // more exactly in line with coPilotEnterRaycastPos.
            if(Input.GetButtonDown("Use") && isCoPiloted == false && isReadyToExit &&
                Physics.Raycast(coPilotEnterRaycastPos.position, coPilotEnterRaycastPos.up, out hit2, 0.5f, playerEnterMask)){

                if(hit2.collider != null){
                    EnterPlaneCoPilot(hit2.collider.transform.name);
                }
            }



        }
    }

    /// <summary>
    /// Order per physics step: sound, visual spin, pilot controls, lift and drag, then the parking
    /// brake. Because BiplaneMovement runs before BiplaneDynamics, the controls read local
    /// velocities from the previous step.
    /// </summary>
    void FixedUpdate () {

        if(!BiplaneBorken){ // Not if biplane is broken
			// Pitch rises with speed: 0.4 at rest, 1.5 at maxSpeed (22) and capped at 1.8 from
			// about 28 m/s.
			biplaneAudioSource.pitch = Mathf.Clamp( 0.4f + (rb.velocity.magnitude / maxSpeed *  1.1f), 0.4f, 1.8f);
			// Volume is 0.3 at rest and reaches its 0.77 cap at about 8.6 m/s, since 0.47 / 1.2 ×
			// 22 ≈ 8.6.
			biplaneAudioSource.volume = Mathf.Clamp( 0.3f + (rb.velocity.magnitude) / maxSpeed * 1.2f, 0.3f, 0.77f);
			// Audible range grows with speed: 100 at 11 m/s, 200 from 22 m/s up and never below 2.
			biplaneAudioSource.maxDistance = Mathf.Clamp( 200f * (rb.velocity.magnitude) / maxSpeed, 2, 200);


            // spin Wheels
            if(!WheelRenFLBroken){
                // WheelCollider.rpm is revolutions per minute, so rpm / 60 × 360 gives degrees per
                // second, and multiplying by the fixed step gives degrees for this step. Example:
                // 120 rpm at 0.02 s turns the wheel 14.4°.
                WheelRenFL.transform.Rotate((WheelColFL.rpm / 60) * 360 * Time.fixedDeltaTime, 0f, 0f);
            }
            if(!WheelRenFRBroken){ // spin Wheel
                WheelRenFR.transform.Rotate((WheelColFR.rpm / 60) * 360 * Time.fixedDeltaTime, 0f, 0f);
            }
            if(!WheelRenBackBroken){
                WheelRenBack.transform.Rotate((WheelColBack.rpm / 60)* 360 * Time.fixedDeltaTime, 0f, 0f);
            }

            // Propeller spin
            if(!PropellerBroken){
              // The propeller turns at least 10° per step plus a speed term. Example: at 20 m/s
              // with a 0.02 s step it turns 10 + 40 = 50°.
              Propeller.transform.Rotate(Vector3.forward, 10 + Time.fixedDeltaTime * rb.velocity.magnitude * 100);
            }

            // Only a pilot produces control forces; a co-pilot alone gives none.
            if(isPiloted){// if has pilot

                // movement
                BiplaneMovement();
                MoveFlaps();
            }

            if(isOnBiplaneDynamics){

                // Lift and drag need at least one of the four inner wing pieces; with all four
                // gone only gravity, thrust and collisions act.
                if( !WingTopL1Broken || !WingTopR1Broken || !WingBottomL1Broken || !WingBottomR1Broken ){ // at least one wings part still on
                    BiplaneDynamics(); // Physics
                }
                
            }

            // parking break
            ParkingBreak ();

        }else{
            // A broken biplane keeps its engine clip playing but at zero volume.
            biplaneAudioSource.volume = 0;
        }


        // Only the server probes for impacts, and only above 12 m/s; every hit is also sent to
        // clients through CmdBreakBiplanePart.
        if(isServer && rb.velocity.magnitude > 12){ // if server and velocity is high enought to do damange while collide
		    BreakPartsOnCollision (); // break biplane parts on collision
        }
    }

    /// <summary>
    /// Visual only: mouse and strafe input turn the control surface pivots.
    /// </summary>
    void MoveFlaps(){
        // rotate elevators and alerons

        float mouseX = Input.GetAxisRaw("Mouse X");
        float mouseY = Input.GetAxisRaw("Mouse Y");

        // Tail flaps turn −20° per unit of raw mouse Y with no clamp. Ailerons turn 20° per unit
        // of mouse X, in opposite directions on each side, clamped to ±25° and keeping their own y
        // and z angles. Example: mouse X of 0.5 sets the left aileron to −10° and the right to
        // +10°.
        rotatePivTrans_TailFlaps.transform.localEulerAngles = new Vector3(-mouseY * 20, 0, 0);
		rotatePivTrans_WingLBottom.transform.localEulerAngles = new Vector3(Mathf.Clamp(-mouseX * 20, -25, 25), rotatePivTrans_WingLBottom.transform.localEulerAngles.y, rotatePivTrans_WingLBottom.transform.localEulerAngles.z);
        rotatePivTrans_WingRBottom.transform.localEulerAngles = new Vector3(Mathf.Clamp(mouseX * 20, -25, 25), rotatePivTrans_WingRBottom.transform.localEulerAngles.y, rotatePivTrans_WingRBottom.transform.localEulerAngles.z);
        
		// The rudder mesh goes to +20° or −20° only while exactly one strafe button is held; with
		// neither or both held it keeps its last angle.
		if(!TailRudderBroken){
			// move Rudder
			if(Input.GetButton("Strafe Left") && !Input.GetButton("Strafe Right")){
	            rotatePivTrans_Rudder.localEulerAngles = new Vector3(0,20,0);
	        }
	        if(!Input.GetButton("Strafe Left") && Input.GetButton("Strafe Right")){
	            rotatePivTrans_Rudder.localEulerAngles = new Vector3(0,-20,0);
	        }
        }
    }

    /// <summary>
    /// Pairs the probe mask with a collider layer: ID 1 uses mask1 and layer 21, ID 2 uses mask2
    /// and layer 22, and any other value changes nothing. Every child collider moves, including
    /// those on parts that may later break off.
    /// </summary>
    public void assignMaskID(int _maskID){
        if(_maskID == 1){
            mask = mask1;
            biplaneMaskID = 1;
            foreach(Collider col in GetComponentsInChildren<Collider>()){
                col.gameObject.layer = 21;
            }
        }
        if(_maskID == 2){
            mask = mask2;
            biplaneMaskID = 2;
            foreach(Collider col in GetComponentsInChildren<Collider>()){
                col.gameObject.layer = 22;
            }
        }
    }

    // ------ BREAK PARTS

    private void PlayBreakAudio(Vector3 _audioTransPos){
        // One shared break source is moved to the given point before playing, so a new break
        // restarts the sound at the newer spot. Pitch and volume are each randomised between 0.8
        // and 1.
        biplaneAudioTrans.position = _audioTransPos; // difference position for break audio
        biplaneBreakAudioSource.pitch = Random.Range(0.8f, 1f);
        biplaneBreakAudioSource.volume = Random.Range(0.8f, 1f);
        biplaneBreakAudioSource.Play();
    }

    void SetUniqueName () {
        
            uniqieName = "Biplane " + GetComponent<NetworkIdentity>().netId;
            this.transform.name = uniqieName; // only to autobalanced team can sync with name
            foreach( Collider col in GetComponentsInChildren<Collider>() ){
                col.transform.name = uniqieName + " Col " + uniqieColNameItterator;
                uniqieColNameItterator++;
            }
	}

    /// <summary>
    /// Removes every part whose synced flag says it is already broken, destroying it at once with
    /// no physics or sound. The wing flaps follow the outer bottom wing flags, and the mid support
    /// bars follow WingTopMidBroken, because their own flags are not synced.
    /// </summary>
    void SyncBrokenPartsOnNewClients () {
        // -------------- Parts --------------
        //  -- Fuselage
        if(FuselageBackBroken){
            Destroy(FuselageBack);
        }

        //  -- Left Wing
        if(WingTopL1Broken){
            Destroy(WingTopL1);
        }
        if(WingTopL2Broken){
            Destroy(WingTopL2);
        }
        if(WingBottomL1Broken){
            Destroy(WingBottomL1);
        }
        if(WingBottomL2Broken){
            Destroy(WingBottomL2);
        }

        //  -- Right Wing
        if(WingTopR1Broken){
            Destroy(WingTopR1);
        }
        if(WingTopR2Broken){
            Destroy(WingTopR2);
        }
        if(WingBottomR1Broken){
            Destroy(WingBottomR1);
        }
        if(WingBottomR2Broken){
            Destroy(WingBottomR2);
        }

        // -- Middle part-wing
        if(WingTopMidBroken){
            Destroy(WingTopMid);
        }
        if(WingTopMidBroken){
            foreach(GameObject WingTopMidSupportBars_Single in WingTopMidSupportBars){
                Destroy(WingTopMidSupportBars_Single);
            }
        }

        // -- Under Wings
        if(WingLSupportBarsBroken){
            foreach(GameObject WingLSupportBars_Single in WingLSupportBars){
                Destroy(WingLSupportBars_Single);
            }
        }
        if(WingRSupportBarsBroken){
            foreach(GameObject WingRSupportBars_Single in WingRSupportBars){
                Destroy(WingRSupportBars_Single);
            }
        }

        // -- Wing flaps
        if(WingBottomL2Broken){
            Destroy(WingFlapL);
        }
        if(WingBottomR2Broken){
            Destroy(WingFlapR);
        }

        // -- Wheels Hookup bars
        if(WheelRenBackBroken){
            // Missing wheels also have their WheelColliders disabled, so that corner no longer
            // touches the ground.
            Destroy(WheelRenBack);
            WheelColBack.enabled = false;
        }
        if(WheelRenFLBroken){
            Destroy(WheelRenFL);
            WheelColFL.enabled = false;
        }
        if(WheelRenFRBroken){
            Destroy(WheelRenFR);
            WheelColFR.enabled = false;
        }

        // -- Tail flaps
        if(TailFlapLBroken){
            Destroy(TailFlapL);
        }
        if(TailFlapRBroken){
            Destroy(TailFlapR);
        }
        if(TailRudderBroken){
            Destroy(TailRudder);
        }

        // -- Propeller
        if(PropellerBroken){
            Destroy(Propeller);
        }

        // -- WheelHookup
        if(WheelBarLBroken){
            Destroy(WheelBarL);
        }
        if(WheelBarRBroken){
            Destroy(WheelBarR);
        }
        if(WheelBarBackBroken){
            Destroy(WheelBarBack);
        }

        // Set after the pass so it never runs again; later breaks reach this client through
        // RpcBreakBiplanePart.
        hasBrokenPartsSynced = true;

    }

    /// <summary>
    /// Turns depleted health into breaks. Each check fires only for a part that is not yet broken:
    /// it breaks the part locally, then sends the name through CmdBreakBiplanePart so every client
    /// repeats it. Because Break_ methods set their flag and pull in dependent parts, later checks
    /// skip what is already gone. Example: zero BiplaneHealth breaks the fuselage and with it every
    /// part, so the next fuselage check and the rest find their flags set.
    /// </summary>
    public void ChangeHealthCheck () {

        if(BiplaneHealth <= 0 && !FuselageBroken){Break_Fuselage();
            CmdBreakBiplanePart ("Break_Fuselage"); }
        
        if(!FuselageBroken && health_Fuselage <= 0 ){Break_Fuselage();
            CmdBreakBiplanePart ("Break_Fuselage"); }
        if(!FuselageBackBroken && health_FuselageBack <= 0 ){Break_FuselageBack();
            CmdBreakBiplanePart ("Break_FuselageBack") ; }
        if(!WingTopL1Broken && health_WingTopL1 <= 0 ){Break_WingTopL1();
            CmdBreakBiplanePart ("Break_WingTopL1"); }
        if(!WingTopL2Broken && health_WingTopL2 <= 0 ){Break_WingTopL2();
            CmdBreakBiplanePart ("Break_WingTopL2"); }
        if(!WingBottomL1Broken && health_WingBottomL1 <= 0 ){Break_WingBottomL1();
            CmdBreakBiplanePart ("Break_WingBottomL1"); }
        if(!WingBottomL2Broken && health_WingBottomL2 <= 0 ){Break_WingBottomL2();
            CmdBreakBiplanePart ("Break_WingBottomL2"); }
        if(!WingTopR1Broken && health_WingTopR1 <= 0 ){Break_WingTopR1();
            CmdBreakBiplanePart ("Break_WingTopR1"); }
        if(!WingTopR2Broken && health_WingTopR2 <= 0 ){Break_WingTopR2();
            CmdBreakBiplanePart ("Break_WingTopR2"); }
        if(!WingBottomR1Broken && health_WingBottomR1 <= 0 ){Break_WingBottomR1();
            CmdBreakBiplanePart ("Break_WingBottomR1"); }
        if(!WingBottomR2Broken && health_WingBottomR2 <= 0 ){Break_WingBottomR2();
            CmdBreakBiplanePart ("Break_WingBottomR2"); }

        if(!WingTopMidBroken && health_WingTopMid <= 0 ){Break_WingTopMid();
            CmdBreakBiplanePart ("Break_WingTopMid"); }
        if(!WingLSupportBarsBroken && health_WingLSupportBars <= 0 ){Break_WingLSupportBars();
            CmdBreakBiplanePart ("Break_WingLSupportBars"); }
        if(!WingRSupportBarsBroken && health_WingRSupportBars <= 0 ){Break_WingRSupportBars();
            CmdBreakBiplanePart ("Break_WingRSupportBars"); }

        if(!TailFlapLBroken && health_TailFlapL <= 0 ){Break_TailFlapL();
            CmdBreakBiplanePart ("Break_TailFlapL"); }
        if(!TailFlapRBroken && health_TailFlapR <= 0 ){Break_TailFlapR();
            CmdBreakBiplanePart ("Break_TailFlapR"); }
        if(!TailRudderBroken && health_TailRudder <= 0 ){Break_TailRudder();
            CmdBreakBiplanePart ("Break_TailRudder"); }

        if(!PropellerBroken && health_Propeller <= 0 ){Break_Propeller();
            CmdBreakBiplanePart ("Break_Propeller"); }

        if(!WheelBarLBroken && health_WheelBarL <= 0 ){Break_WheelBarL();
            CmdBreakBiplanePart ("Break_WheelBarL"); }
        if(!WheelBarRBroken && health_WheelBarR <= 0 ){Break_WheelBarR();
            CmdBreakBiplanePart ("Break_WheelBarR"); }
        if(!WheelBarBackBroken && health_WheelBarBack <= 0 ){Break_WheelBarBack();
            CmdBreakBiplanePart ("Break_WheelBarBack"); }

    }

    /// <summary>
    /// Pilot control forces, all in ForceMode.Acceleration and multiplied by the fixed step.
    /// Elevators, ailerons and rudder scale with local forward speed, so they have no effect at
    /// standstill.
    /// </summary>
    void BiplaneMovement(){

        if(isPiloted){ // if biplane has a player who rides it

            // -- FORWARD ACCEL AND WHEEL TORQUE
            if(Input.GetButton("Forward") && !PropellerBroken){ // if 'W' click
                // Thrust acts at the propeller only while below maxSpeed; with a 0.02 s step it is
                // 200 × 0.02 = 4. The wheels also get motor torque 7 so the biplane can roll on
                // the ground.
                if(relVelocity.z < maxSpeed){ // accelerate while not at max speed
                    rb.AddForceAtPosition(transform.forward * 200f * Time.fixedDeltaTime, Propeller.transform.position, ForceMode.Acceleration);
                }
                WheelColFL.motorTorque = 7.0f;
                WheelColFR.motorTorque = 7.0f;
                WheelColBack.motorTorque = 7.0f;
            }

            // When Forward is released, motor torque drops to a tiny nonzero value rather than
            // exactly 0.
            if(Input.GetButtonUp("Forward")){ // if release 'W'
                WheelColFL.motorTorque = 0.000001f;
                WheelColFR.motorTorque = 0.000001f;
                WheelColBack.motorTorque = 0.000001f;
            }
            // -- end of FORWARD ACCEL AND WHEEL TORQUE

            // -- ELEVATORS
            float turnLimResized = biplaneMouseSensitivity * 65 * Time.fixedDeltaTime;
			// Example of the scaling: with sensitivity 1 and a 0.02 s step, 65 × 0.02 = 1.3, so a
			// raw mouse Y of 0.1 becomes 0.13 and clears the 0.05 dead zone.
			float mouseY = Input.GetAxisRaw("Mouse Y") * turnLimResized;
            float maxElevatorTorqueForce = 2.1f; // bounds rotation on Y-axis

            // Each intact tail flap pushes along its own forward axis at its position, with
            // strength forward speed × 2.1 × step. Pushing stops once the local pitch rate reaches
            // ±0.8. Example: at 20 m/s and 0.02 s each flap gives 0.84.
            if(!TailFlapLBroken){
                if(relAngularVelocity.x < 0.8f && mouseY > 0.05f){ // Up
                    rb.AddForceAtPosition( TailFlapL.transform.forward * (relVelocity.z * maxElevatorTorqueForce) * Time.fixedDeltaTime, TailFlapL.transform.position, ForceMode.Acceleration);
                }
                if(relAngularVelocity.x > -0.8f && mouseY < -0.05f){ // Down
                    rb.AddForceAtPosition( TailFlapL.transform.forward * (relVelocity.z * -maxElevatorTorqueForce) * Time.fixedDeltaTime, TailFlapL.transform.position, ForceMode.Acceleration);
                }
            }
            if(!TailFlapRBroken){
                if(relAngularVelocity.x < 0.8f && mouseY > 0.05f){ // Up
                    rb.AddForceAtPosition( TailFlapR.transform.forward * (relVelocity.z * maxElevatorTorqueForce) * Time.fixedDeltaTime, TailFlapR.transform.position, ForceMode.Acceleration);
                }
                if(relAngularVelocity.x > -0.8f && mouseY < -0.05f){ // Down
                    rb.AddForceAtPosition( TailFlapR.transform.forward * (relVelocity.z * -maxElevatorTorqueForce) * Time.fixedDeltaTime, TailFlapR.transform.position, ForceMode.Acceleration);
                }
            }
            // -- end of ELEVATORS

            float mouseX = Input.GetAxisRaw("Mouse X") * turnLimResized;
            // -- ALERONS 
            if(!WingBottomL2Broken || !WingBottomR2Broken){
                // Roll works while either outer bottom wing piece remains. Torque is −20 × mouse X
                // × step × speed / maxSpeed, the sign of mouse X sets the direction, and roll rate
                // is limited to ±2.2. Example: mouse X of 1.3 at full speed and 0.02 s gives
                // −0.52.
                if(relAngularVelocity.z > -2.2f && mouseX > 0.05f){ // Left
                    rb.AddRelativeTorque(Vector3.forward * mouseX * -20f * Time.fixedDeltaTime * (relVelocity.z / maxSpeed), ForceMode.Acceleration);
                }
                if(relAngularVelocity.z < 2.2f && mouseX < -0.05f){ // Right
                    rb.AddRelativeTorque(Vector3.forward * mouseX * -20f * Time.fixedDeltaTime * (relVelocity.z / maxSpeed), ForceMode.Acceleration);
                }
            }
            // end of ALERONS

			// -- BACKWARD ACCEL
			if(Input.GetButton("Backwards") && !PropellerBroken && relVelocity.z > -5){ // if 'S' click
				// Reverse thrust of 300 × step acts at the propeller only while local forward
				// speed is above −5, so backing up tops out near 5 m/s.
				rb.AddForceAtPosition(transform.forward * -300f * Time.fixedDeltaTime, Propeller.transform.position, ForceMode.Acceleration);
			}

            // -- LEFT RIGHT RUDDER
            if(!TailRudderBroken){
                // Yaw torque of ±15 × step × speed / maxSpeed, applied only while the yaw rate is
                // within ±0.4 and the rudder still exists.
                if(Input.GetButton("Strafe Left") && relAngularVelocity.y > -0.4f ){ // Left
                    rb.AddRelativeTorque(Vector3.up* -15f * Time.fixedDeltaTime * relVelocity.z / maxSpeed, ForceMode.Acceleration);
                }
                if(Input.GetButton("Strafe Right") && relAngularVelocity.y < 0.4f){ // Right
                    rb.AddRelativeTorque(Vector3.up* 15f * Time.fixedDeltaTime * relVelocity.z / maxSpeed, ForceMode.Acceleration);
                }
            }

        }else{
            if(WheelColFL.motorTorque != 0.000001f){ // if no one is piloting biplane
                WheelColFL.motorTorque = 0.000001f;
                WheelColFR.motorTorque = 0.000001f;
                WheelColBack.motorTorque = 0.000001f;
            }
        }
    }

    /// <summary>
    /// Simplified aerodynamics. It converts velocity to local axes, turns sideways or vertical slip
    /// into drag and, with a pilot below maxSpeed, into forward push. It then adds lift for each
    /// intact wing piece and a small torque from slip.
    /// </summary>
    void BiplaneDynamics(){
        relVelocity = transform.InverseTransformDirection( rb.velocity );
        relAngularVelocity = transform.InverseTransformDirection( rb.angularVelocity );
        
        // -- Reduce Drag to 0 if biplane has full of speed -- OR  increase Drag (and break)
        float lerpMul = 17f;
        float dragFalloff = 55f;
        // Slip above 1 m/s on local x or y sets drag to slip / 17 and angular drag to twice that.
        // Example: 3.4 m/s sideways gives drag 0.2 and angular drag 0.4. If both axes exceed 1,
        // the y value, set later, wins. Drag stays at its last value when slip falls back under 1,
        // and Update resets it only without a pilot.
        if(relVelocity.x > 1){ rb.drag = relVelocity.x / lerpMul; rb.angularDrag = relVelocity.x / lerpMul * 2;
            if(relVelocity.z < maxSpeed && isPiloted){
                // Forward push equals slip × 55 × step. Example: 3.4 m/s of sideways slip at 0.02
                // s adds 3.74 along local z.
                rb.AddRelativeForce(0f, 0f, relVelocity.x * dragFalloff * Time.fixedDeltaTime, ForceMode.Acceleration);
            }
        }
        if(relVelocity.x < -1){ rb.drag = -relVelocity.x / lerpMul; rb.angularDrag = -relVelocity.x / lerpMul * 2;
            if(relVelocity.z < maxSpeed && isPiloted){
                rb.AddRelativeForce(0f, 0f, -relVelocity.x * dragFalloff * Time.fixedDeltaTime, ForceMode.Acceleration);
            }
        }
        
        if(relVelocity.y > 1){ rb.drag = relVelocity.y / lerpMul; rb.angularDrag = relVelocity.y / lerpMul * 2;
            if(relVelocity.z < maxSpeed && isPiloted){
                rb.AddRelativeForce(0f, 0f, relVelocity.y * dragFalloff * Time.fixedDeltaTime, ForceMode.Acceleration);
            }
        }
        if(relVelocity.y < -1){ rb.drag = -relVelocity.y / lerpMul; rb.angularDrag = -relVelocity.y / lerpMul * 2;
            if(relVelocity.z < maxSpeed && isPiloted){
                rb.AddRelativeForce(0f, 0f, -relVelocity.y * dragFalloff * Time.fixedDeltaTime, ForceMode.Acceleration);
            }
        }
        // -- ---- --

        // Lifts Calculation
        float addliftMul = 3.1f;
        // Lift per intact piece is forward speed × 3.1 × transform.up.y × step along the lift
        // transform's up axis. up.y is 1 when level, 0 at a 90° bank and negative when inverted,
        // so lift fades in a bank and pushes down upside down. Example: level at 20 m/s with 0.02
        // s gives 1.24 per piece, across up to eight pieces.
        if(!WingBottomL1Broken){
            rb.AddForceAtPosition( LiftTransBottomL1.up * (relVelocity.z * addliftMul) * transform.up.y * Time.fixedDeltaTime, LiftTransBottomL1.position, ForceMode.Acceleration);
        }
        if(!WingBottomL2Broken){
            rb.AddForceAtPosition( LiftTransBottomL2.up * (relVelocity.z * addliftMul) * transform.up.y * Time.fixedDeltaTime, LiftTransBottomL2.position, ForceMode.Acceleration);
        }
        if(!WingBottomR1Broken){
            rb.AddForceAtPosition( LiftTransBottomR1.up * (relVelocity.z * addliftMul) * transform.up.y * Time.fixedDeltaTime, LiftTransBottomR1.position, ForceMode.Acceleration);
        }
        if(!WingBottomR2Broken){
            rb.AddForceAtPosition( LiftTransBottomR2.up * (relVelocity.z * addliftMul) * transform.up.y * Time.fixedDeltaTime, LiftTransBottomR2.position, ForceMode.Acceleration);
        }
        
        // Top pieces push along their own lift transform's up axis but at the matching bottom
        // piece's position.
        if(!WingTopL1Broken){
            rb.AddForceAtPosition( LiftTransTopL1.up * (relVelocity.z * addliftMul) * transform.up.y * Time.fixedDeltaTime, LiftTransBottomL1.position, ForceMode.Acceleration);
        }
        if(!WingTopL2Broken){
            rb.AddForceAtPosition( LiftTransTopL2.up * (relVelocity.z * addliftMul) * transform.up.y * Time.fixedDeltaTime, LiftTransBottomL2.position, ForceMode.Acceleration);
        }
        if(!WingTopR1Broken){
            rb.AddForceAtPosition( LiftTransTopR1.up * (relVelocity.z * addliftMul) * transform.up.y * Time.fixedDeltaTime, LiftTransBottomR1.position, ForceMode.Acceleration);
        }
        if(!WingTopR2Broken){
            rb.AddForceAtPosition( LiftTransTopR2.up * (relVelocity.z * addliftMul) * transform.up.y * Time.fixedDeltaTime, LiftTransBottomR2.position, ForceMode.Acceleration);
        }

		// Adds a pitch torque from vertical slip and a yaw torque from sideways slip. Example:
		// relVelocity.y of 5 at 0.02 s gives a pitch term of −0.001.
		rb.AddRelativeTorque( -relVelocity.y * 0.01f * Time.fixedDeltaTime, relVelocity.x * 0.005f * Time.fixedDeltaTime, 0, ForceMode.Acceleration);
    }


    /// <summary>
    /// Seats the named player as pilot. The player becomes a kinematic child with colliders off,
    /// placed at pilotPos. Their Player_Vehicles receives this biplane's body, gun points and audio
    /// and becomes responsible for syncing it.
    /// </summary>
    public void EnterPlane(string _pilotID){
        isOnBiplaneDynamics = true;
        pilot = GameObject.Find(_pilotID);

        // disable cols
        foreach(Collider col in pilot.GetComponents<Collider>()){
            col.enabled = false;
        }

        pilot.GetComponent<Rigidbody>().isKinematic = true;

        pilot.transform.parent = this.gameObject.transform; // on this biplane
        pilot.transform.position = pilotPos.position;
        pilot.transform.rotation = pilotPos.rotation;

        pilot.GetComponent<PlayerMovement>().isDriving = true;
        pilot.GetComponent<Player_Shoot_secondAttempt>().enabled = false; // if player had a gun in the hand, disable it

        isPiloted = true;

        // Blocks boarding into either seat for two seconds.
        StartCoroutine(ExitDelay());

		// Set biplane info (in player_vehicle script)
        playerVehicleScript = pilot.GetComponent<Player_Vehicles>();
        playerVehicleScript.biplane = this.gameObject;
        playerVehicleScript.biplaneRB = rb;
        playerVehicleScript.BiplaneBulletSpawnPosL = bulletSpawnPosL;
        playerVehicleScript.BiplaneBulletSpawnPosR = bulletSpawnPosR;

        playerVehicleScript.isBiplanePilot = true;
        playerVehicleScript.shouldEnterPlane = true;
        playerVehicleScript.biplaneScript = this;
        // Sensitivity is copied from the player to the biplane, not the other way.
        this.biplaneMouseSensitivity = playerVehicleScript.biplaneMouseSensitivity;
        
        playerVehicleScript.biplaneGunLeftAudioSource = this.biplaneGunLeftAudioSource;
        playerVehicleScript.biplaneGunRightAudioSource = this.biplaneGunRightAudioSource;
        playerVehicleScript.audioClipShoot = this.audioClipShoot;

        // A previous pilot who was still syncing after leaving loses that role, and clearing the
        // flag lets their distance loop end.
        if(lastPilotTrans != null){
            lastPilotTrans.gameObject.GetComponent<Player_Vehicles>().isResponsibleForSyncingBiplane = false; // deactivate last pilot who synced biplane
            lastPilotTrans = null;
            isCheckingPlayerToBiplaneDist = false;
        }

        // SyncTransCust2 stays off until the distance check or BiplaneDestroyed switches it back
        // on.
        SyncTransCust2Script.enabled = false; // don't sync this biplane while has a new player pilot

        playerVehicleScript.isResponsibleForSyncingBiplane = true; // assign this pilot as biplane pilot

        // Cam 3rd person
        pilot.GetComponent<Player_Camera>().CamTargetTrans = camPos3P;
        pilot.GetComponent<Player_Camera>().HideMeshesForFP(false);
    }
    /// <summary>
    /// Reverses EnterPlane: colliders on, unparented, physics back on with the biplane's current
    /// velocity, shooting re-enabled, and Player_Vehicles and Player_Network flagged to exit and
    /// resync. The player still syncs the biplane afterwards; the loop started here hands syncing
    /// back once they are more than ten units away.
    /// </summary>
    public void ExitPlane(string _pilotID){
        isOnBiplaneDynamics = false;
        pilot = GameObject.Find(_pilotID);

        // enable cols
        foreach(Collider col in pilot.GetComponents<Collider>()){
            col.enabled = true;
        }

        isPiloted = false;
        pilot.transform.parent = null;

        pilot.GetComponent<PlayerMovement>().isDriving = false;
        pilot.GetComponent<PlayerMovement>().KnockOverPlayerAndAddforce(Vector3.zero, Vector3.zero);

        // The player is placed at the pilot seat pose after unparenting, so they leave from
        // exactly where they sat.
        pilot.transform.position = pilotPos.position;
        pilot.transform.rotation = pilotPos.rotation;

        pilot.GetComponent<Rigidbody>().isKinematic = false;
        // The player inherits the biplane's velocity, so jumping out in flight carries its speed.
        pilot.GetComponent<Rigidbody>().velocity = rb.velocity;
        pilot.GetComponent<Player_Shoot_secondAttempt>().enabled = true;

        // unregister player as biplane's owner
        playerVehicleScript = pilot.GetComponent<Player_Vehicles>();
        playerVehicleScript.isBiplanePilot = false;
        playerVehicleScript.syncBiplaneReference = false;
        
        // set pos of player exiting to Biplane Transform
        playerVehicleScript.setBiplaneExitVals = true;
        pilot.GetComponent<Player_Network>().syncPlayer = true;

        playerVehicleScript.shouldExitPlane = true;

        // Cam 1st person
        pilot.GetComponent<Player_Camera>().ResetCamTargetTrans();

        StartCoroutine(ExitDelay());

        // check who has biplane in sync
        lastPilotTrans = pilot.transform;
        // The flag must be set before the call, because CallCheckDistToPlyerWhoIsSyncingPlane
        // starts the coroutine only while it is true.
        isCheckingPlayerToBiplaneDist = true;
        CallCheckDistToPlyerWhoIsSyncingPlane();

        pilot = null;
    }

    /// <summary>
    /// Seats the named player at coPilotPos like EnterPlane but only sets the co-pilot role in
    /// Player_Vehicles; syncing, camera and control stay with the pilot. It also turns on lift and
    /// drag, so a biplane holding only a co-pilot still gets lift.
    /// </summary>
    public void EnterPlaneCoPilot(string _pilotID){
        isOnBiplaneDynamics = true;
        coPilot = GameObject.Find(_pilotID);

        // disable cols
        foreach(Collider col in coPilot.GetComponents<Collider>()){
            col.enabled = false;
        }

        coPilot.GetComponent<Rigidbody>().isKinematic = true;

        coPilot.transform.parent = this.gameObject.transform; // on this biplane
        coPilot.transform.position = coPilotPos.position;
        coPilot.transform.rotation = coPilotPos.rotation;

        coPilot.GetComponent<Player_Vehicles>().isBiplaneCoPilot = true;
        coPilot.GetComponent<Player_Vehicles>().shouldEnterPlaneCoPilot = true;
        coPilot.GetComponent<Player_Vehicles>().biplane = this.gameObject;
        coPilot.GetComponent<Player_Vehicles>().biplaneScript = this;

        isCoPiloted = true;
        StartCoroutine(ExitDelay());
    }
    public void ExitPlaneCoPilot(string _pilotID){
        // Lift and drag stay on while a pilot remains aboard.
        if(!isPiloted){
            isOnBiplaneDynamics = false;
        }
        coPilot = GameObject.Find(_pilotID);

        // enable cols
        foreach(Collider col in coPilot.GetComponents<Collider>()){
            col.enabled = true;
        }

        isCoPiloted = false;
        coPilot.transform.parent = null;

        coPilot.GetComponent<PlayerMovement>().isDriving = false;
        coPilot.GetComponent<PlayerMovement>().KnockOverPlayerAndAddforce(Vector3.zero, Vector3.zero);

        coPilot.transform.position = coPilotPos.position;
        coPilot.transform.rotation = coPilotPos.rotation;

        coPilot.GetComponent<Rigidbody>().isKinematic = false;
        coPilot.GetComponent<Rigidbody>().velocity = rb.velocity;
        coPilot.GetComponent<Player_Shoot_secondAttempt>().enabled = true;

        coPilot.GetComponent<Player_Vehicles>().isBiplaneCoPilot = false;
        coPilot.GetComponent<Player_Vehicles>().shouldExitPlaneCoPilot = true;

        coPilot.GetComponent<Player_Network>().syncPlayer = true;
        coPilot.GetComponent<Player_Network>().syncLocalPosition = false;

        coPilot = null;

        StartCoroutine(ExitDelay());
    }


	// Parking break
	void ParkingBreak () {
		// Without a pilot, all three wheels get 50 brake torque; with a pilot, the brakes are
		// released. The inequality checks mean each value is written only when the state changes.
		if(!isPiloted){ // no pilot, biplane is parked
           if(WheelColFL.brakeTorque != 50){
               WheelColFL.brakeTorque = 50f;
               WheelColFR.brakeTorque = 50f;
               WheelColBack.brakeTorque = 50f;
           }
        }else if(WheelColFL.brakeTorque != 0 ){
            WheelColFL.brakeTorque = 0f;
            WheelColFR.brakeTorque = 0f;
            WheelColBack.brakeTorque = 0f;
        }
	}

    



    /// <summary>
    /// Wrecks the whole airframe. It sets the overall and fuselage flags, starts BiplaneDestroyed
    /// and then breaks every part still attached. The fuselage itself stays on the main body and
    /// only its collider tags change. The guard returns if no Fuselage object is assigned or it no
    /// longer exists.
    /// </summary>
    public void Break_Fuselage () { // big health
        if(Fuselage == null){
            return;
        }
        BiplaneBorken = true; // all parts broken
        FuselageBroken = true;
        // Started before the other parts break, so the twenty-second countdown begins at the
        // moment of the break.
        StartCoroutine (BiplaneDestroyed());

        foreach(Collider col in Fuselage.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }
        PlayBreakAudio (Fuselage.transform.position); // play break audio

          // breakable parts
        if(!FuselageBackBroken) {Break_FuselageBack ();}

        // Each call checks its flag because earlier breaks in this list pull in other parts.
        // Example: FuselageBack has already taken the tail flaps, rudder and rear wheel bar, so
        // those calls below are skipped.
        if(!WingTopL1Broken) {Break_WingTopL1 ();}
        if(!WingTopL2Broken) {Break_WingTopL2 ();}
        if(!WingBottomL1Broken) {Break_WingBottomL1 ();}
        if(!WingBottomL2Broken) {Break_WingBottomL2 ();}

        if(!WingTopR1Broken) {Break_WingTopR1 ();}
        if(!WingTopR2Broken) {Break_WingTopR2 ();}
        if(!WingBottomR1Broken) {Break_WingBottomR1 ();}
        if(!WingBottomR2Broken) {Break_WingBottomR2 ();}

        if(!WingTopMidBroken) {Break_WingTopMid ();}
        if(!WingLSupportBarsBroken) {Break_WingLSupportBars ();}
        if(!WingRSupportBarsBroken) {Break_WingRSupportBars ();}

        if(!WingFlapLBroken) {Break_WingFlapL ();}
        if(!WingFlapRBroken) {Break_WingFlapR ();}

        if(!TailFlapLBroken) {Break_TailFlapL ();}
        if(!TailFlapRBroken) {Break_TailFlapR ();}
        if(!TailRudderBroken) {Break_TailRudder ();}

        if(!PropellerBroken) {Break_Propeller ();}

        if(!WheelBarLBroken) {Break_WheelBarL ();}
        if(!WheelBarRBroken) {Break_WheelBarR ();}
        if(!WheelBarBackBroken) {Break_WheelBarBack ();}
    }

    /// <summary>
    /// Shows the steps every Break_ method shares: unparent the part, add a Rigidbody of fixed mass
    /// carrying the biplane's current velocity, set the broken flag, schedule destruction after
    /// destroyAfterSecondsOf and retag the colliders. Because Destroy is delayed, the object stays
    /// usable for the steps that follow, and the null guard stops calls only after that delay has
    /// run out.
    /// </summary>
    public void Break_FuselageBack () {
        if(FuselageBack == null){
            return;
        }
            FuselageBack.transform.parent = null;
            FuselageBack.AddComponent<Rigidbody>();
            Rigidbody rbFuselageBack = FuselageBack.GetComponent<Rigidbody>();
            rbFuselageBack.mass = 200;
            rbFuselageBack.velocity = this.rb.velocity;
            FuselageBackBroken = true;

        Destroy(FuselageBack, destroyAfterSecondsOf);

        foreach(Collider col in FuselageBack.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }
        

            // The tail surfaces and rear wheel bar break off together with the rear fuselage.
            if(!TailFlapLBroken) {Break_TailFlapL ();}
            if(!TailFlapRBroken) {Break_TailFlapR ();}
            if(!TailRudderBroken) {Break_TailRudder ();}

            if(!WheelBarBackBroken) {Break_WheelBarBack ();}

        PlayBreakAudio (FuselageBack.transform.position); // play break audio
    }

    /// <summary>
    /// Detaches the inner top-left piece (mass 80). The outer top piece goes too if the left
    /// support bars are already gone, and the outer bottom piece goes if the inner bottom piece is
    /// already gone.
    /// </summary>
    public void Break_WingTopL1 () {
        if(WingTopL1 == null){
            return;
        }
        WingTopL1.transform.parent = null;
        WingTopL1.AddComponent<Rigidbody>();
        Rigidbody rbWingTopL1 = WingTopL1.GetComponent<Rigidbody>();
        rbWingTopL1.mass = 80;
        rbWingTopL1.velocity = this.rb.velocity;
        WingTopL1Broken = true;
        
        Destroy(WingTopL1, destroyAfterSecondsOf);

        foreach(Collider col in WingTopL1.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        if(!WingTopL2Broken && WingLSupportBarsBroken){ // break top side of wing if support wings is broken
            Break_WingTopL2 ();
        }
        if(WingBottomL1Broken && !WingBottomL2Broken){
            Break_WingBottomL2 ();
        }

        PlayBreakAudio (WingTopL1.transform.position);  // play break audio
    }
    /// <summary>
    /// Detaches the outer top-left piece and always takes the left support bars with it. The bars'
    /// own rule then removes any outer piece whose inner neighbour is already gone.
    /// </summary>
    public void Break_WingTopL2 () {
        if(WingTopL2 == null){
            return;
        }
        WingTopL2.transform.parent = null;
        WingTopL2.AddComponent<Rigidbody>();
        Rigidbody rbWingTopL2 = WingTopL2.GetComponent<Rigidbody>();
        rbWingTopL2.mass = 80;
        rbWingTopL2.velocity = this.rb.velocity;
        WingTopL2Broken = true;
        
        Destroy(WingTopL2, destroyAfterSecondsOf);
        
        foreach(Collider col in WingTopL2.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        if(!WingLSupportBarsBroken) {Break_WingLSupportBars ();  }// break support wings (supports bars)

        PlayBreakAudio (WingTopL2.transform.position);  // play break audio
    }

    /// <summary>
    /// Mirror of Break_WingTopL1 for the bottom: the outer bottom piece goes if the bars are gone,
    /// and the outer top piece goes if the inner top piece is already gone.
    /// </summary>
    public void Break_WingBottomL1 () {
        if(WingBottomL1 == null){
            return;
        }
        WingBottomL1.transform.parent = null;
        WingBottomL1.AddComponent<Rigidbody>();
        Rigidbody rbWingBottomL1 = WingBottomL1.GetComponent<Rigidbody>();
        rbWingBottomL1.mass = 80;
        rbWingBottomL1.velocity = this.rb.velocity;
        WingBottomL1Broken = true;
        
        Destroy(WingBottomL1, destroyAfterSecondsOf);
        
        foreach(Collider col in WingBottomL1.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        if(!WingBottomL2Broken && WingLSupportBarsBroken){ // break top side of wing if support wings is broken
            Break_WingBottomL2 ();
        }
        if(WingTopL1Broken && !WingTopL2Broken){
            Break_WingTopL2 ();
        }

        PlayBreakAudio (WingBottomL1.transform.position);  // play break audio
    }
    /// <summary>
    /// Detaches the outer bottom-left piece, breaks the left support bars if still attached and
    /// always breaks the left wing flap; the sound plays at the flap. Example chain: with the inner
    /// bottom piece already gone, breaking the outer top piece breaks the bars, which break this
    /// piece, which breaks the flap.
    /// </summary>
    public void Break_WingBottomL2 () {
        if(WingBottomL2 == null){
            return;
        }
        WingBottomL2.transform.parent = null;
        WingBottomL2.AddComponent<Rigidbody>();
        Rigidbody rbWingBottomL2 = WingBottomL2.GetComponent<Rigidbody>();
        rbWingBottomL2.mass = 80;
        rbWingBottomL2.velocity = this.rb.velocity;
        WingBottomL2Broken = true;
        
        Destroy(WingBottomL2, destroyAfterSecondsOf);

        foreach(Collider col in WingBottomL2.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        if(!WingLSupportBarsBroken) {Break_WingLSupportBars ();  }// break support wings (supports bars)
        Break_WingFlapL (); // break flap on this wing side also

        PlayBreakAudio (WingFlapL.transform.position);  // play break audio
    }

    /// <summary>
    /// Right-side mirror of Break_WingTopL1, using the right support bars and the right bottom
    /// pieces.
    /// </summary>
    public void Break_WingTopR1 () {
        if(WingTopR1 == null){
            return;
        }
        WingTopR1.transform.parent = null;
        WingTopR1.AddComponent<Rigidbody>();
        Rigidbody rbWingTopR1 = WingTopR1.GetComponent<Rigidbody>();
        rbWingTopR1.mass = 80;
        rbWingTopR1.velocity = this.rb.velocity;
        WingTopR1Broken = true;
        
        Destroy(WingTopR1, destroyAfterSecondsOf);

        foreach(Collider col in WingTopR1.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        if(!WingTopR2Broken && WingRSupportBarsBroken){ // break top side of wing if support wings is broken
            Break_WingTopR2 ();
        }
        if(WingBottomR1Broken && !WingBottomR2Broken){
            Break_WingBottomR2 ();
        }

        PlayBreakAudio (WingTopR1.transform.position);  // play break audio
    }
    /// <summary>
    /// Right-side mirror of Break_WingTopL2: it always takes the right support bars with it.
    /// </summary>
    public void Break_WingTopR2 () {
        if(WingTopR2 == null){
            return;
        }
        WingTopR2.transform.parent = null;
        WingTopR2.AddComponent<Rigidbody>();
        Rigidbody rbWingTopR2 = WingTopR2.GetComponent<Rigidbody>();
        rbWingTopR2.mass = 80;
        rbWingTopR2.velocity = this.rb.velocity;
        WingTopR2Broken = true;
        
        Destroy(WingTopR2, destroyAfterSecondsOf);
        
        foreach(Collider col in WingTopR2.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        if(!WingRSupportBarsBroken) {Break_WingRSupportBars ();} // break support wings

        PlayBreakAudio (WingTopR2.transform.position); // play break audio
    }

    /// <summary>
    /// Right-side mirror of Break_WingBottomL1.
    /// </summary>
    public void Break_WingBottomR1 () {
        if(WingBottomR1 == null){
            return;
        }
        WingBottomR1.transform.parent = null;
        WingBottomR1.AddComponent<Rigidbody>();
        Rigidbody rbWingBottomR1 = WingBottomR1.GetComponent<Rigidbody>();
        rbWingBottomR1.mass = 80;
        rbWingBottomR1.velocity = this.rb.velocity;
        WingBottomR1Broken = true;
        
        Destroy(WingBottomR1, destroyAfterSecondsOf);
        
        foreach(Collider col in WingBottomR1.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        if(!WingBottomR2Broken && WingRSupportBarsBroken){ // break top side of wing if support wings is broken
            Break_WingBottomR2 ();
        }
        if(WingTopR1Broken && !WingTopR2Broken){
            Break_WingTopR2 ();
        }

        PlayBreakAudio (WingBottomR1.transform.position);  // play break audio
    }
    /// <summary>
    /// Right-side mirror of Break_WingBottomL2: it also breaks the right support bars if still
    /// attached and always breaks the right wing flap.
    /// </summary>
    public void Break_WingBottomR2 () {
        if(WingBottomR2 == null){
            return;
        }
        WingBottomR2.transform.parent = null;
        WingBottomR2.AddComponent<Rigidbody>();
        Rigidbody rbWingBottomR2 = WingBottomR2.GetComponent<Rigidbody>();
        rbWingBottomR2.mass = 80;
        rbWingBottomR2.velocity = this.rb.velocity;
        WingBottomR2Broken = true;
        
        Destroy(WingBottomR2, destroyAfterSecondsOf);
        
        foreach(Collider col in WingBottomR2.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        if(!WingRSupportBarsBroken) {Break_WingRSupportBars ();} // break support wings
        Break_WingFlapR (); // break flap on this wing side also

        PlayBreakAudio (WingBottomR2.transform.position); // play break audio
    }

    /// <summary>
    /// Detaches the top middle wing (mass 80), releases every middle support bar at mass 50 each,
    /// then breaks both inner top pieces. Those can pull in further parts through their own rules.
    /// </summary>
    public void Break_WingTopMid () {
        if(WingTopMid == null){
            return;
        }
        WingTopMid.transform.parent = null;
        WingTopMid.AddComponent<Rigidbody>();
        Rigidbody rbWingTopMid = WingTopMid.GetComponent<Rigidbody>();
        rbWingTopMid.mass = 80;
        rbWingTopMid.velocity = this.rb.velocity;
        WingTopMidBroken = true;
        
        Destroy(WingTopMid, destroyAfterSecondsOf);
        foreach(Collider col in WingTopMid.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

            // break wing supports
            foreach(GameObject WingTopMidSupportBars_Single in WingTopMidSupportBars){
                WingTopMidSupportBars_Single.transform.parent = null;
                WingTopMidSupportBars_Single.AddComponent<Rigidbody>();
                Rigidbody rbWingSupSng = WingTopMidSupportBars_Single.GetComponent<Rigidbody>();
                rbWingSupSng.mass = 50;
                rbWingSupSng.velocity = this.rb.velocity;

                foreach(Collider col in WingTopMidSupportBars_Single.GetComponentsInChildren<Collider>()){
                    col.tag = newTagForBrokenParts;
                }
                
                Destroy(WingTopMidSupportBars_Single, destroyAfterSecondsOf);
            }
            WingTopMidSupportBarsBroken = true;

        PlayBreakAudio (WingTopMid.transform.position);  // play break audio

        if(!WingTopL1Broken) {Break_WingTopL1 ();} // break parts on same height and count
        if(!WingTopR1Broken) {Break_WingTopR1 ();}
    }
        /// <summary>
        /// Releases every left support bar at mass 30 each, then removes any outer left piece whose
        /// inner neighbour is already gone, so no outer piece is left with neither bars nor an
        /// inner piece.
        /// </summary>
        public void Break_WingLSupportBars () {
            if(WingLSupportBars[0] == null){
                return;
            }
            foreach(GameObject WingLSupportBars_Single in WingLSupportBars){
                WingLSupportBars_Single.transform.parent = null;
                WingLSupportBars_Single.AddComponent<Rigidbody>();
                Rigidbody rbWingSupSng = WingLSupportBars_Single.GetComponent<Rigidbody>();
                rbWingSupSng.mass = 30;
                rbWingSupSng.velocity = this.rb.velocity;
                foreach(Collider col in WingLSupportBars_Single.GetComponentsInChildren<Collider>()){
                    col.tag = newTagForBrokenParts;
                }
                Destroy(WingLSupportBars_Single, destroyAfterSecondsOf);
            }
            PlayBreakAudio (WingLSupportBars[0].transform.position);  // play break audio
            WingLSupportBarsBroken = true;

            if(!WingTopL2Broken && WingTopL1Broken){ // break one of parts if one of them are GONE
                Break_WingTopL2 ();
            }
            if(!WingBottomL2Broken && WingBottomL1Broken){
                Break_WingBottomL2 ();
            }
        }
        /// <summary>
        /// Right-side mirror of Break_WingLSupportBars.
        /// </summary>
        public void Break_WingRSupportBars () {
            if(WingRSupportBars[0] == null){
                return;
            }
            foreach(GameObject WingRSupportBars_Single in WingRSupportBars){
                WingRSupportBars_Single.transform.parent = null;
                WingRSupportBars_Single.AddComponent<Rigidbody>();
                Rigidbody rbWingSupSng = WingRSupportBars_Single.GetComponent<Rigidbody>();
                rbWingSupSng.mass = 30;
                rbWingSupSng.velocity = this.rb.velocity;
                foreach(Collider col in WingRSupportBars_Single.GetComponentsInChildren<Collider>()){
                    col.tag = newTagForBrokenParts;
                }
                Destroy(WingRSupportBars_Single, destroyAfterSecondsOf);
            }
            PlayBreakAudio (WingRSupportBars[0].transform.position);  // play break audio
            WingRSupportBarsBroken = true;

            if(!WingTopR2Broken && WingTopR1Broken){ // break one of parts if one of them are GONE
                Break_WingTopR2 ();
            }
            if(!WingBottomR2Broken && WingBottomR1Broken){
                Break_WingBottomR2 ();
            }
        }



    /// <summary>
    /// Detaches the left wing flap at mass 40. Break_WingBottomL2 calls it directly, with no flag
    /// check.
    /// </summary>
    public void Break_WingFlapL () {
        if(WingFlapL == null){
            return;
        }
        WingFlapL.transform.parent = null;
        WingFlapL.AddComponent<Rigidbody>();
        Rigidbody rbWingFlapL = WingFlapL.GetComponent<Rigidbody>();
        rbWingFlapL.mass = 40;
        rbWingFlapL.velocity = this.rb.velocity;
        WingFlapLBroken = true;
        
        Destroy(WingFlapL, destroyAfterSecondsOf);
        foreach(Collider col in WingFlapL.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        PlayBreakAudio (WingFlapL.transform.position); // play break audio
    }
    public void Break_WingFlapR () {
        if(WingFlapR == null){
            return;
        }
        WingFlapR.transform.parent = null;
        WingFlapR.AddComponent<Rigidbody>();
        Rigidbody rbWingFlapR = WingFlapR.GetComponent<Rigidbody>();
        rbWingFlapR.mass = 40;
        rbWingFlapR.velocity = this.rb.velocity;
        WingFlapRBroken = true;
        
        Destroy(WingFlapR, destroyAfterSecondsOf);
        
        foreach(Collider col in WingFlapR.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        PlayBreakAudio (WingFlapR.transform.position); // play break audio
    }

    /// <summary>
    /// Detaches the left tail flap at mass 60. Its flag stops that side's elevator force in
    /// BiplaneMovement.
    /// </summary>
    public void Break_TailFlapL () {
        if(TailFlapL == null){
            return;
        }
        TailFlapL.transform.parent = null;
        TailFlapL.AddComponent<Rigidbody>();
        Rigidbody rbTailFlapL = TailFlapL.GetComponent<Rigidbody>();
        rbTailFlapL.mass = 60;
        rbTailFlapL.velocity = this.rb.velocity;
        TailFlapLBroken = true;
        
        Destroy(TailFlapL, destroyAfterSecondsOf);
        foreach(Collider col in TailFlapL.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        PlayBreakAudio (TailFlapL.transform.position); // play break audio
    }
    public void Break_TailFlapR () {
        if(TailFlapR == null){
            return;
        }
        TailFlapR.transform.parent = null;
        TailFlapR.AddComponent<Rigidbody>();
        Rigidbody rbTailFlapR = TailFlapR.GetComponent<Rigidbody>();
        rbTailFlapR.mass = 60;
        rbTailFlapR.velocity = this.rb.velocity;
        TailFlapRBroken = true;
        
        Destroy(TailFlapR, destroyAfterSecondsOf);
        foreach(Collider col in TailFlapR.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        PlayBreakAudio (TailFlapR.transform.position); // play break audio
    }
    /// <summary>
    /// Detaches the rudder at mass 60, which ends yaw control and the rudder animation.
    /// </summary>
    public void Break_TailRudder () {
        if(TailRudder == null){
            return;
        }
        TailRudder.transform.parent = null;
        TailRudder.AddComponent<Rigidbody>();
        Rigidbody rbTailRudder = TailRudder.GetComponent<Rigidbody>();
        rbTailRudder.mass = 60;
        rbTailRudder.velocity = this.rb.velocity;
        TailRudderBroken = true;
        
        Destroy(TailRudder, destroyAfterSecondsOf);
        foreach(Collider col in TailRudder.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        PlayBreakAudio (TailRudder.transform.position); // play break audio
    }


    /// <summary>
    /// Detaches the propeller at mass 50. Setting PropellerBroken removes forward and reverse
    /// thrust and stops the visual spin.
    /// </summary>
    public void Break_Propeller () {
        if(Propeller == null){
            return;
        }
        Propeller.transform.parent = null;
        Propeller.AddComponent<Rigidbody>();
        PropellerRB = Propeller.GetComponent<Rigidbody>();
        PropellerRB.mass = 50;
        PropellerRB.velocity = this.rb.velocity;
        // Spin impulse about local z, proportional to speed. Example: at 15 m/s it is 15,000,000.
        PropellerRB.AddRelativeTorque(0,0,1000000 * rb.velocity.magnitude, ForceMode.Impulse);
        PropellerBroken = true;
        
        Destroy(Propeller, destroyAfterSecondsOf);
        foreach(Collider col in Propeller.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        PlayBreakAudio (Propeller.transform.position); // play break audio
    }


    /// <summary>
    /// Detaches the rear wheel bar and the rear wheel with it. The WheelCollider is disabled, and
    /// the wheel mesh is unparented with its MeshCollider enabled and moved to layer 0. The wheel
    /// gets mass 20 and is flagged broken so FixedUpdate stops turning it.
    /// </summary>
    public void Break_WheelBarBack () {
        if(WheelBarBack == null){
            return;
        }
        WheelBarBack.transform.parent = null;
        WheelBarBack.AddComponent<Rigidbody>();
        Rigidbody rbWheelBarBack = WheelBarBack.GetComponent<Rigidbody>();
        rbWheelBarBack.mass = 40;
        rbWheelBarBack.velocity = this.rb.velocity;
        WheelBarBackBroken = true;
        
        Destroy(WheelBarBack, destroyAfterSecondsOf);
        foreach(Collider col in WheelBarBack.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        // also break wheel
        WheelColBack.enabled = false; // Disable wheel collider
        WheelRenBack.transform.parent = null; // Detach wheel renderer
        WheelRenBack.GetComponentInChildren<MeshCollider>().enabled = true; // Enable mesh collider
        WheelRenBack.AddComponent<Rigidbody>(); // Enable physics for wheel
        WheelRenBack.GetComponentInChildren<MeshCollider>().gameObject.layer = 0;
        Rigidbody rbWheelRenBack = WheelRenBack.GetComponent<Rigidbody>();
        rbWheelRenBack.mass = 20;
        rbWheelRenBack.velocity = this.rb.velocity;
        WheelRenBackBroken = true;
        foreach(Collider col in WheelRenBack.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        PlayBreakAudio (WheelRenBack.transform.position); // play break audio

        Destroy(WheelRenBack, destroyAfterSecondsOf); // destroy broken part
    }
    
    /// <summary>
    /// Same as Break_WheelBarBack for the left bar and the front-left wheel.
    /// </summary>
    public void Break_WheelBarL () {
        if(WheelBarL == null){
            return;
        }
        WheelBarL.transform.parent = null;
        WheelBarL.AddComponent<Rigidbody>();
        Rigidbody rbWheelBarL = WheelBarL.GetComponent<Rigidbody>();
        rbWheelBarL.mass = 40;
        rbWheelBarL.velocity = this.rb.velocity;
        WheelBarLBroken = true;
        
        Destroy(WheelBarL, destroyAfterSecondsOf);
        foreach(Collider col in WheelBarL.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        // also break wheel
        WheelColFL.enabled = false; // Disable wheel collider
        WheelRenFL.transform.parent = null; // Detach wheel renderer
        WheelRenFL.GetComponentInChildren<MeshCollider>().enabled = true; // Enable mesh collider
        WheelRenFL.AddComponent<Rigidbody>(); // Enable physics for wheel
        WheelRenFL.GetComponentInChildren<MeshCollider>().gameObject.layer = 0;
        Rigidbody rbWheelRenFL = WheelRenFL.GetComponent<Rigidbody>();
        rbWheelRenFL.mass = 20;
        rbWheelRenFL.velocity = this.rb.velocity;
        WheelRenFLBroken = true;
        foreach(Collider col in WheelRenFL.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        PlayBreakAudio (WheelRenFL.transform.position); // play break audio

        Destroy(WheelRenFL, destroyAfterSecondsOf); // destroy broken part
    }
    
    /// <summary>
    /// Same as Break_WheelBarBack for the right bar and the front-right wheel; the sound plays at
    /// the bar.
    /// </summary>
    public void Break_WheelBarR () {
        if(WheelBarR == null){
            return;
        }
        WheelBarR.transform.parent = null;
        WheelBarR.AddComponent<Rigidbody>();
        Rigidbody rbWheelBarR = WheelBarR.GetComponent<Rigidbody>();
        rbWheelBarR.mass = 40;
        rbWheelBarR.velocity = this.rb.velocity;
        WheelBarRBroken = true;
        
        Destroy(WheelBarR, destroyAfterSecondsOf);
        foreach(Collider col in WheelBarR.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        // also break wheel
        WheelColFR.enabled = false; // Disable wheel collider
        WheelRenFR.transform.parent = null; // Detach wheel renderer
        WheelRenFR.GetComponentInChildren<MeshCollider>().enabled = true; // Enable mesh collider
        WheelRenFR.AddComponent<Rigidbody>(); // Enable physics for wheel
        WheelRenFR.GetComponentInChildren<MeshCollider>().gameObject.layer = 0;
        Rigidbody rbWheelRenFR = WheelRenFR.GetComponent<Rigidbody>();
        rbWheelRenFR.mass = 20;
        rbWheelRenFR.velocity = this.rb.velocity;
        WheelRenFRBroken = true;
        foreach(Collider col in WheelRenFR.GetComponentsInChildren<Collider>()){
            col.tag = newTagForBrokenParts;
        }

        PlayBreakAudio (WheelBarR.transform.position); // play break audio

        Destroy(WheelRenFR, destroyAfterSecondsOf); // destroy broken part
    }





    /// <summary>
    /// Collide Breaking
    /// </summary>
    private void BreakPartsOnCollision(){

        // throw to upper wings
        if(!WingTopL1Broken){
            // For each intact part, the probe box moves to the part's local position plus
            // relVelocity / 20, and Physics.CheckBox tests it against mask using half the probe's
            // localScale as half extents. A hit sends the name to clients, breaks the part here
            // and pushes back with −velocity × 50 at the part.
            WingTopL1_CheckColTrans.localPosition = WingTopL1.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(WingTopL1_CheckColTrans.position, new Vector3(WingTopL1_CheckColTrans.localScale.x/2, WingTopL1_CheckColTrans.localScale.y/2, WingTopL1_CheckColTrans.localScale.z/2), WingTopL1_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_WingTopL1");
		        Break_WingTopL1 ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, WingTopL1.transform.position, ForceMode.Impulse);
                // The inner += lowers the mass first, then Clamp limits it to 200–1000 and the
                // result is stored. Example: 500 becomes 410, and 250 becomes 200.
                rb.mass = Mathf.Clamp(rb.mass += -90, 200, 1000);
                rb.ResetCenterOfMass();
                // Only this piece also zeroes its health counter, so ChangeHealthCheck sees it as
                // depleted too.
                health_WingTopL1 = 0;
            }
        }
        if(!WingTopL2Broken){
            WingTopL2_CheckColTrans.localPosition = WingTopL2.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(WingTopL2_CheckColTrans.position, new Vector3(WingTopL2_CheckColTrans.localScale.x/2, WingTopL2_CheckColTrans.localScale.y/2, WingTopL2_CheckColTrans.localScale.z/2), WingTopL2_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_WingTopL2");
		        Break_WingTopL2 ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, WingTopL2.transform.position, ForceMode.Impulse);
                rb.mass = Mathf.Clamp(rb.mass += -90, 200, 1000);
                rb.ResetCenterOfMass();
            }
        }
        if(!WingBottomL1Broken){
            WingBottomL1_CheckColTrans.localPosition = WingBottomL1.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(WingBottomL1_CheckColTrans.position, new Vector3(WingBottomL1_CheckColTrans.localScale.x/2, WingBottomL1_CheckColTrans.localScale.y/2, WingBottomL1_CheckColTrans.localScale.z/2), WingBottomL1_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_WingBottomL1");
		        Break_WingBottomL1 ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, WingBottomL1.transform.position, ForceMode.Impulse);
                rb.mass = Mathf.Clamp(rb.mass += -90, 200, 1000);
                rb.ResetCenterOfMass();
            }
        }
        if(!WingBottomL2Broken){
            WingBottomL2_CheckColTrans.localPosition = WingBottomL2.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(WingBottomL2_CheckColTrans.position, new Vector3(WingBottomL2_CheckColTrans.localScale.x/2, WingBottomL2_CheckColTrans.localScale.y/2, WingBottomL2_CheckColTrans.localScale.z/2), WingBottomL2_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_WingBottomL2");
		        Break_WingBottomL2 ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, WingBottomL2.transform.position, ForceMode.Impulse);
                rb.mass = Mathf.Clamp(rb.mass += -90, 200, 1000);
                rb.ResetCenterOfMass();
            }
        }

        if(!WingTopR1Broken){
            WingTopR1_CheckColTrans.localPosition = WingTopR1.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(WingTopR1_CheckColTrans.position, new Vector3(WingTopR1_CheckColTrans.localScale.x/2, WingTopR1_CheckColTrans.localScale.y/2, WingTopR1_CheckColTrans.localScale.z/2), WingTopR1_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_WingTopR1");
		        Break_WingTopR1 ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, WingTopR1.transform.position, ForceMode.Impulse);
                rb.mass = Mathf.Clamp(rb.mass += -90, 200, 1000);
                rb.ResetCenterOfMass();
            }
        }
        if(!WingTopR2Broken){
            WingTopR2_CheckColTrans.localPosition = WingTopR2.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(WingTopR2_CheckColTrans.position, new Vector3(WingTopR2_CheckColTrans.localScale.x/2, WingTopR2_CheckColTrans.localScale.y/2, WingTopR2_CheckColTrans.localScale.z/2), WingTopR2_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_WingTopR2");
		        Break_WingTopR2 ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, WingTopR2.transform.position, ForceMode.Impulse);
                rb.mass = Mathf.Clamp(rb.mass += -90, 200, 1000);
                rb.ResetCenterOfMass();
            }
        }
        if(!WingBottomR1Broken){
            WingBottomR1_CheckColTrans.localPosition = WingBottomR1.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(WingBottomR1_CheckColTrans.position, new Vector3(WingBottomR1_CheckColTrans.localScale.x/2, WingBottomR1_CheckColTrans.localScale.y/2, WingBottomR1_CheckColTrans.localScale.z/2), WingTopR2_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_WingBottomR1");
		        Break_WingBottomR1 ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, WingBottomR1.transform.position, ForceMode.Impulse);
                rb.mass = Mathf.Clamp(rb.mass += -90, 200, 1000);
                rb.ResetCenterOfMass();
            }
        }
        if(!WingBottomR2Broken){
            WingBottomR2_CheckColTrans.localPosition = WingBottomR2.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(WingBottomR2_CheckColTrans.position, new Vector3(WingBottomR2_CheckColTrans.localScale.x/2, WingBottomR2_CheckColTrans.localScale.y/2, WingBottomR2_CheckColTrans.localScale.z/2), WingTopR2_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_WingBottomR2");
		        Break_WingBottomR2 ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, WingBottomR2.transform.position, ForceMode.Impulse);
                rb.mass = Mathf.Clamp(rb.mass += -90, 200, 1000);
                 rb.ResetCenterOfMass();
           }
        }
        // A hit here also breaks both inner top pieces through Break_WingTopMid, but the mass
        // drops by 90 only once.
        if(!WingTopMidBroken){ // has not been broken
            WingTopMid_CheckColTrans.localPosition = WingTopMid.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(WingTopMid_CheckColTrans.position, new Vector3(WingTopMid_CheckColTrans.localScale.x/2, WingTopMid_CheckColTrans.localScale.y/2.0f, WingTopMid_CheckColTrans.localScale.z/2), WingTopMid_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_WingTopMid");
		        Break_WingTopMid ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, WingTopMid.transform.position, ForceMode.Impulse);
                rb.mass = Mathf.Clamp(rb.mass += -90, 200, 1000);
                rb.ResetCenterOfMass();
            }
        }

        // break tail flaps
        if(!TailFlapLBroken){
            // Tail, propeller and wheel-bar hits push the biplane back but leave its mass and
            // centre of mass unchanged.
            TailFlapL_CheckColTrans.localPosition = TailFlapL.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(TailFlapL_CheckColTrans.position, new Vector3(TailFlapL_CheckColTrans.localScale.x/2, TailFlapL_CheckColTrans.localScale.y/2, TailFlapL_CheckColTrans.localScale.z/2), TailFlapL_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_TailFlapL");
		        Break_TailFlapL ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, TailFlapL.transform.position, ForceMode.Impulse);
            }
        }
        if(!TailFlapRBroken){
            TailFlapR_CheckColTrans.localPosition = TailFlapR.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(TailFlapR_CheckColTrans.position, new Vector3(TailFlapR_CheckColTrans.localScale.x/2, TailFlapR_CheckColTrans.localScale.y/2, TailFlapR_CheckColTrans.localScale.z/2), TailFlapR_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_TailFlapR");
		        Break_TailFlapR ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, TailFlapR.transform.position, ForceMode.Impulse);
            }
        }
        if(!TailRudderBroken){
            TailRudder_CheckColTrans.localPosition = TailRudder.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(TailRudder_CheckColTrans.position, new Vector3(TailRudder_CheckColTrans.localScale.x/2, TailRudder_CheckColTrans.localScale.y/2, TailRudder_CheckColTrans.localScale.z/2), TailRudder_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_TailRudder");
		        Break_TailRudder ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, TailRudder.transform.position, ForceMode.Impulse);
            }
        }


        if(!PropellerBroken){
            Propeller_CheckColTrans.localPosition = Propeller.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(Propeller_CheckColTrans.position, new Vector3(Propeller_CheckColTrans.localScale.x/2, Propeller_CheckColTrans.localScale.y/2, Propeller_CheckColTrans.localScale.z/2), Propeller_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_Propeller");
		        Break_Propeller ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, Propeller.transform.position, ForceMode.Impulse);
            }
        }

        // break tail bars
        if(!WheelBarBackBroken){
            WheelBarBack_CheckColTrans.localPosition = WheelBarBack.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(WheelBarBack_CheckColTrans.position, new Vector3(WheelBarBack_CheckColTrans.localScale.x/2, WheelBarBack_CheckColTrans.localScale.y/2, WheelBarBack_CheckColTrans.localScale.z/2), WheelBarBack_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_WheelBarBack");
		        Break_WheelBarBack ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, WheelBarBack.transform.position, ForceMode.Impulse);
            }
        }
        if(!WheelBarLBroken){
            WheelBarL_CheckColTrans.localPosition = WheelBarL.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(WheelBarL_CheckColTrans.position, new Vector3(WheelBarL_CheckColTrans.localScale.x/2, WheelBarL_CheckColTrans.localScale.y/2, WheelBarL_CheckColTrans.localScale.z/2), WheelBarL_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_WheelBarL");
		        Break_WheelBarL ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, WheelBarL.transform.position, ForceMode.Impulse);
            }
        }
        if(!WheelBarRBroken){
            WheelBarR_CheckColTrans.localPosition = WheelBarR.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
            if( Physics.CheckBox(WheelBarR_CheckColTrans.position, new Vector3(WheelBarR_CheckColTrans.localScale.x/2, WheelBarR_CheckColTrans.localScale.y/2, WheelBarR_CheckColTrans.localScale.z/2), WheelBarR_CheckColTrans.rotation, mask) ){
                CmdBreakBiplanePart ("Break_WheelBarR");
		        Break_WheelBarR ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, WheelBarR.transform.position, ForceMode.Impulse);
            }
        }

        // break fusealge
        if(!FuselageBroken){ // has not been broken
            // A fuselage hit removes 300 from the mass and, through Break_Fuselage, breaks every
            // other part as well.
            Fuselage_CheckColTrans.localPosition = Fuselage.transform.localPosition + ( relVelocity / devideColCheckRelVelBy );
			if( Physics.CheckBox(Fuselage_CheckColTrans.position, new Vector3(Fuselage_CheckColTrans.localScale.x/2, Fuselage_CheckColTrans.localScale.y/2, Fuselage_CheckColTrans.localScale.z/2), Fuselage_CheckColTrans.rotation, mask) ){
				CmdBreakBiplanePart ("Break_Fuselage");
		        Break_Fuselage ();
                rb.AddForceAtPosition(-rb.velocity * breakReactionMultiplier, Fuselage.transform.position, ForceMode.Impulse);
                rb.mass = Mathf.Clamp(rb.mass += -300, 200, 1000);
                rb.ResetCenterOfMass();
            }
        }
    }



    IEnumerator ExitDelay(){ // countdown with little delay to be able exit or enter biplane
        // Both seats share this flag, so entering or leaving either seat briefly blocks boarding
        // into the other.
        isReadyToExit = false;
        yield return new WaitForSeconds(2f);
        isReadyToExit = true;
    }

    /// <summary>
    /// Runs one check, waits five seconds, then asks CallCheckDistToPlyerWhoIsSyncingPlane to run
    /// again, which happens only while isCheckingPlayerToBiplaneDist is true. Once the last pilot
    /// is more than ten units away, syncing goes back to SyncTransCust2 and that player drops the
    /// biplane reference.
    /// </summary>
    IEnumerator CheckDistToPlyerWhoIsSyncingPlane(){
        
        if(lastPilotTrans != null){ // if set
            if( Vector3.Distance(lastPilotTrans.position, transform.position) > 10 ){ // let another player sync biplane if too far away
                isCheckingPlayerToBiplaneDist = false; // stop repeating the check
				// change syncing of biplane to SyncTransCust2Script
                SyncTransCust2Script.enabled = true;
                lastPilotTrans.GetComponent<Player_Vehicles>().isResponsibleForSyncingBiplane = false;
				lastPilotTrans.GetComponent<Player_Vehicles>().biplane = null;
                
                lastPilotTrans = null;
            }
        }else{
            isCheckingPlayerToBiplaneDist = false;
            if(lastPilotTrans != null){
                lastPilotTrans.GetComponent<Player_Vehicles>().isResponsibleForSyncingBiplane = false;
		        lastPilotTrans.GetComponent<Player_Vehicles>().biplane = null;
            
                lastPilotTrans = null;
            }
        }
        yield return new WaitForSeconds(5);
        CallCheckDistToPlyerWhoIsSyncingPlane();
    }
    /// <summary>
    /// Gate for the loop: with the flag cleared, no new coroutine starts and the check stops.
    /// </summary>
    void CallCheckDistToPlyerWhoIsSyncingPlane(){
        if(isCheckingPlayerToBiplaneDist){
            StartCoroutine(CheckDistToPlyerWhoIsSyncingPlane());    
        }
    }

    /// <summary>
    /// Ten seconds after the fuselage breaks, any pilot and co-pilot leave through the normal exit
    /// methods. Ten seconds after that, the object is destroyed.
    /// </summary>
    IEnumerator BiplaneDestroyed(){

        yield return new WaitForSeconds(10);
        
        if(isPiloted){ // if biplane has pilot
            ExitPlane(pilot.transform.name);
            // ExitPlane has just stored the leaving pilot as lastPilotTrans, so this ends their
            // syncing role at once and hands it to SyncTransCust2 instead of waiting for the
            // distance loop.
            if(lastPilotTrans != null){
                lastPilotTrans.gameObject.GetComponent<Player_Vehicles>().isResponsibleForSyncingBiplane = false; // deactivate last pilot who synced biplane
                lastPilotTrans = null;
                isCheckingPlayerToBiplaneDist = false;
				// change syncing of biplane to SyncTransCust2Script
				SyncTransCust2Script.enabled = true;
            }
        }
        if(isCoPiloted){ // if has co-pilot
            ExitPlaneCoPilot(coPilot.transform.name);
        }

        yield return new WaitForSeconds(10);

        NetworkServer.Destroy(gameObject); // destroy on server -> then on client sides 
    }


    // -------------- NETWORKING --------------

    [Command]
    void CmdBreakBiplanePart (string _Break_PartName) {
        // A Command runs on the server; it only rebroadcasts the part name to all clients.
        RpcBreakBiplanePart (_Break_PartName); // break part on all connected clients
    }

	/// <summary>
	/// Runs on every client. The name selects one Break_ method, and the flag check skips any
	/// client that has already broken that part locally. Names not listed here do nothing.
	/// </summary>
	[ClientRpc]
    void RpcBreakBiplanePart (string _Break_PartName) {

        // Destruction of a broken part is delayed, so its position is still readable for the extra
        // sound call right after the break.
        if(_Break_PartName == "Break_Fuselage" && !FuselageBroken){ Break_Fuselage(); PlayBreakAudio (Fuselage.transform.position); }

        if(_Break_PartName == "Break_FuselageBack" && !FuselageBackBroken){ Break_FuselageBack(); PlayBreakAudio (FuselageBack.transform.position);}

        if(_Break_PartName == "Break_WingTopL1" && !WingTopL1Broken){ Break_WingTopL1 (); PlayBreakAudio (WingTopL1.transform.position);}
        if(_Break_PartName == "Break_WingTopL2" && !WingTopL2Broken){ Break_WingTopL2 (); PlayBreakAudio (WingTopL2.transform.position);}
        if(_Break_PartName == "Break_WingBottomL1" && !WingBottomL1Broken){ Break_WingBottomL1 (); PlayBreakAudio (WingBottomL1.transform.position);}
        if(_Break_PartName == "Break_WingBottomL2" && !WingBottomL2Broken){ Break_WingBottomL2 (); PlayBreakAudio (WingBottomL2.transform.position);}
        if(_Break_PartName == "Break_WingTopR1" && !WingTopR1Broken){ Break_WingTopR1 (); PlayBreakAudio (WingTopR1.transform.position);}
        if(_Break_PartName == "Break_WingTopR2" && !WingTopR2Broken){ Break_WingTopR2 (); PlayBreakAudio (WingTopR2.transform.position);}
        if(_Break_PartName == "Break_WingBottomR1" && !WingBottomR1Broken){ Break_WingBottomR1 (); PlayBreakAudio (WingBottomR1.transform.position);}
        if(_Break_PartName == "Break_WingBottomR2" && !WingBottomR2Broken){ Break_WingBottomR2 (); PlayBreakAudio (WingBottomR2.transform.position);}

        if(_Break_PartName == "Break_WingTopMid" && !WingTopMidBroken){ Break_WingTopMid (); PlayBreakAudio (WingTopMid.transform.position);}
        if(_Break_PartName == "Break_WingLSupportBars" && !WingLSupportBarsBroken){ Break_WingLSupportBars (); PlayBreakAudio (WingLSupportBars[0].transform.position);}
        if(_Break_PartName == "Break_WingRSupportBars" && !WingRSupportBarsBroken){ Break_WingRSupportBars (); PlayBreakAudio (WingRSupportBars[0].transform.position);}

        if(_Break_PartName == "Break_TailFlapL" && !TailFlapLBroken){ Break_TailFlapL (); PlayBreakAudio (TailFlapL.transform.position);}
        if(_Break_PartName == "Break_TailFlapR" && !TailFlapRBroken){ Break_TailFlapR (); PlayBreakAudio (TailFlapR.transform.position);}
        if(_Break_PartName == "Break_TailRudder" && !TailRudderBroken){ Break_TailRudder (); PlayBreakAudio (TailRudder.transform.position);}

        if(_Break_PartName == "Break_Propeller" && !PropellerBroken){ Break_Propeller (); PlayBreakAudio (Propeller.transform.position);}

        if(_Break_PartName == "Break_WheelBarL" && !WheelBarLBroken){ Break_WheelBarL (); PlayBreakAudio (WheelBarL.transform.position);}
        if(_Break_PartName == "Break_WheelBarR" && !WheelBarRBroken){ Break_WheelBarR (); PlayBreakAudio (WheelBarR.transform.position);}
        if(_Break_PartName == "Break_WheelBarBack" && !WheelBarBackBroken){ Break_WheelBarBack (); PlayBreakAudio (WheelBarBack.transform.position);}
    }
}
