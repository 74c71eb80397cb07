/*
 * Turns a player into a dead or headless ragdoll and keeps a detached head in step across the
 * network. Start caches components, records the head's starting pose and subscribes DisablePLayer
 * to the health script's DieEvent, so death handling runs whenever that event fires. HeadOff
 * detaches the head as a physics body. After that, FixedUpdate on the owning client streams the
 * head pose through CmdSyncHead to the server, which relays it with RpcSyncHead to every other
 * client. DisablePLayer ends rides and rocket pushes, drops items, disables control scripts and
 * colliders, then enables the ragdoll.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class Player_Death : NetworkBehaviour
{

    private Player_Health healthScript; // ref to Player_Health script
    private Player_Ragdoll ragdollScript; // ref to Player_Ragdoll script
    [SerializeField]
    private Rigidbody weaponRB; // weapon RB
    [SerializeField]
    private Collider weaponCol; // weapon col
    public GameObject Head;
    public Vector3 headStartLocalPos;
    public Vector3 headStartLocalEularAngles;
    public Transform headStartParent;
    private PlayerMovement playermMovementScript;
    private Player_Shoot_secondAttempt playermShootScript;
    private Player_Vehicles playerVehicleScript;
    private Player_PickupItems playerPickupItemsScript;
    private Collider playerCollider;
    private Rigidbody playerRB;
	public Player_Meshes playerMeshesScript;
    public GameObject MoneyCoinPrefab;
    public bool headsWillRoll = false;
    public GameObject[] eyesMeshAlive;
    public GameObject[] eyesMeshDead;
    public Transform camLerpTargetTrans;
    public Transform camLerpLookAtTargetTrans;
    public Camera playerCam;
    public Transform playerCamRotateTrans;
    public Transform camLerpFallDamageTrans;
    public bool isLerpingCam = false;
    public GameObject ragDollGM;
    public GameObject pictureInPictureHeadOffCamGM;
    public BoxCollider ExplosionFinderCol;
    public string diedFrom = string.Empty;
    public Vector3 ragdollForceToAdd = new Vector3(0f, 0f, 0f);
    private _LevelSettingsToPlayer levelSettingsToPlayerScript;
    private Player_ScriptsRef pScripts;

    /// <summary>
    /// Records the head's local pose and parent before anything detaches it. It also makes the
    /// head's mesh collider ignore every player collider, so the attached head cannot hit its own
    /// body; HeadOff restores those collisions a second after detaching. Eyes start in their alive
    /// state and the head-off camera view starts hidden.
    /// </summary>
    void Start()
    {
        headStartLocalPos = Head.transform.localPosition;
        headStartLocalEularAngles = Head.transform.localEulerAngles;
        headStartParent = Head.transform.parent;
        pScripts = GetComponent<Player_ScriptsRef>();
        levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();
        foreach (Collider col in pScripts.playerCol)
        {
            Physics.IgnoreCollision(col, Head.GetComponent<MeshCollider>());
        }
        playerCam = GetComponent<Player_Camera>().PlayerCam;
		playerCamRotateTrans = GetComponent<PlayerMovement>().CameraRotatePivot;
        healthScript = GetComponent<Player_Health>();
        // DisablePLayer runs on every instance, local or remote, each time Player_Health raises
        // DieEvent. This class never removes the subscription.
        healthScript.DieEvent += DisablePLayer;
        ragdollScript = GetComponent<Player_Ragdoll>();
        playermMovementScript = GetComponent<PlayerMovement>();
        playermShootScript = GetComponent<Player_Shoot_secondAttempt>();
        playerVehicleScript = GetComponent<Player_Vehicles>();
        playerRB = GetComponent<Rigidbody>();
        playerCollider = GetComponent<Collider>();
        playerMeshesScript = GetComponent<Player_Meshes>();
		playerPickupItemsScript = GetComponent<Player_PickupItems>();

        foreach (GameObject eyemesh in eyesMeshAlive)
        {
            eyemesh.SetActive(true);
        }

        foreach (GameObject eyemesh in eyesMeshDead)
        {
            eyemesh.SetActive(false);
        }
        pictureInPictureHeadOffCamGM.SetActive(false);
    }

    void Update()
    {
        // Only the owning client reacts to F2. It asks, through the shoot script's command, for
        // this player's own head to come off with zero force.
        if (Input.GetKeyDown(KeyCode.F2) && isLocalPlayer)
        {
            pScripts.playerShootScript.CmdHeadOff(gameObject.name, new Vector3(0f, 0f, 0f));
        }
    }

    /// <summary>
    /// Head position at the last send. It starts at the origin, so the first headless frame usually
    /// sends.
    /// </summary>
    Vector3 lastHeadSendPos = Vector3.zero;
    /// <summary>
    /// While the local player is headless and alive, the head pose is sent only after it moves more
    /// than 0.03 units from the last sent point. A drift of 0.02 sends nothing, while a roll of
    /// 0.05 sends and moves the reference point to the new position.
    /// </summary>
    private void FixedUpdate()
    {
        if (pScripts.playerPickupItemsScript.isHeadless && !pScripts.playerHealthScript.isDead && isLocalPlayer)
        {
            if (Vector3.Distance(Head.transform.position, lastHeadSendPos) > 0.03f)
            {
                CmdSyncHead(Head.transform.position, Head.transform.localEulerAngles);
                lastHeadSendPos = Head.transform.position;
            }
        }
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Runs on every instance that receives the beheading. On the owning client it also shows the
    /// head meshes that first-person view hides and, if the player is alive, opens the
    /// picture-in-picture head view. The head is unparented, given a new Rigidbody of mass 11 and
    /// pushed by _force as an impulse. Setting isHeadless freezes the face animation and starts
    /// head syncing in FixedUpdate.
    /// </summary>
    public void HeadOff(Vector3 _force)
    {
        if (isLocalPlayer)
        {
            pScripts.playerCamScript.HeadMeshesToHideInFP.SetActive(true);
            if (!pScripts.playerHealthScript.isDead)
                pictureInPictureHeadOffCamGM.SetActive(true);
        }
        foreach (GameObject eyemesh in eyesMeshAlive)
        {
            if (eyemesh != null)
                eyemesh.SetActive(false);
        }
        foreach (GameObject eyemesh in eyesMeshDead)
        {
            if (eyemesh != null)
                eyemesh.SetActive(true);
        }
        Head.transform.parent = null;
        Head.layer = 26;
        Head.AddComponent<Rigidbody>();
        Rigidbody headRB = Head.GetComponent<Rigidbody>();
        headRB.mass = 11f;
        headRB.isKinematic = false;
        headRB.AddForce(_force, ForceMode.Impulse);
        pScripts.playerFaceAnimationScript.isHeadless = true;
        pScripts.playerPickupItemsScript.isHeadless = true;
        // Invoke finds the method by its name string, so renaming
        // ReEnableHeadColWithMovementHitboxes breaks this call without an error. The one-second
        // delay lets the head clear the body before head-body collisions return.
        Invoke("ReEnableHeadColWithMovementHitboxes", 1f);
    }

    void ReEnableHeadColWithMovementHitboxes()
    {
        foreach (Collider col in pScripts.playerCol)
        {
            Physics.IgnoreCollision(col, Head.GetComponent<MeshCollider>(), false);
        }
    }

    /// <summary>
    /// Runs on every instance through DieEvent. Steps that send commands, leave vehicles or drop
    /// items are guarded by isLocalPlayer, because only the owner issues them. Visual and physics
    /// changes run everywhere, so all copies look alike.
    /// </summary>
    void DisablePLayer()
    {
        pScripts.playerWeaponAKScript.Equip(false);
        pScripts.playerWeaponM4Script.Equip(false);
        pScripts.playerWeaponSniperScript.Equip(false);
        pScripts.playerBazookaScript.Equip(false);
        if (pictureInPictureHeadOffCamGM.activeSelf)
            pictureInPictureHeadOffCamGM.SetActive(false);
        // A player who dies while carried by a rocket sets it off at the rocket's position,
        // credited to playerWhoShotTheRocket, on the owning client only. Every copy then clears
        // the push state so the body stops being driven.
        if (pScripts.playerPushedByRocketScript.isPlayerBeingPushedByRocket)
        {
            if (isLocalPlayer)
                pScripts.playerBazookaScript.Explode(pScripts.playerPushedByRocketScript.pushRocketGM.transform.position, "", pScripts.playerPushedByRocketScript.playerWhoShotTheRocket); ;
            pScripts.playerPushedByRocketScript.isPlayerBeingPushedByRocket = false;
            pScripts.playerPushedByRocketScript.pushDirection = Vector3.zero;
            pScripts.playerPushedByRocketScript.pushRocketGM.SetActive(false);
            pScripts.playerPushedByRocketScript.explodeTime = 0f;
        }
        ExplosionFinderCol.enabled = false;

        // Position syncing stops before the body is unparented and ragdolled, so incoming
        // positions cannot fight the ragdoll.
        pScripts.playerNetworkScript.syncPlayer = false;
        pScripts.playerNetworkScript.enabled = false;

        if (isLocalPlayer)
        {
            // dropping items
            pScripts.playerPickupItemsScript.CmdDropMoneyCoins();
            pScripts.playerPickupItemsScript.CmdDropTreeSeeds();
            pScripts.playerPickupItemsScript.CmdDropGrenades();
        }

        pScripts.playerStartMovingPlatformScript.pmtcScript = null;
        transform.parent = null;
        Head.tag = "BleedsWhenShot";
        if (isLocalPlayer && GetComponent<Player_Vehicle_GoCart>().isDrivingGoCart)
            GetComponent<Player_Vehicle_GoCart>().ExitGoCart(GetComponent<Player_Vehicle_GoCart>().goCart.name);
        if (isLocalPlayer && pScripts.playerRideOstrichScript.isRidingOstrich)
        {
            pScripts.playerRideOstrichScript.Exit();
            pScripts.playerRideOstrichScript.CmdExit();
        }
        pScripts.playerAnimScript.playAnim("RideOstrich", false);
        pScripts.playerShootScript.enabled = false;
        pScripts.playerAnimScript.enabled = false;
        pScripts.playerMovementScript.enabled = false;
        pScripts.playerMeleeScript.enabled = false;
        pScripts.playerThrowGrenadeScript.enabled = false;
        pScripts.playerPickupItemsScript.enabled = false;
        pScripts.playerWeaponM4Script.enabled = false;
        pScripts.playerWeaponAKScript.enabled = false;
        pScripts.playerWeaponSniperScript.enabled = false;
        GetComponent<Player_TreeSeeds>().enabled = false;
        pScripts.playerCamScript.HeadMeshesToHideInFP.SetActive(true);
        pScripts.playerMovementScript.feetDustParticleSys.Stop();
        foreach (GameObject eyemesh in eyesMeshAlive)
        {
            if (eyemesh != null)
                eyemesh.SetActive(false);
        }
        foreach (GameObject eyemesh in eyesMeshDead)
        {
            if (eyemesh != null)
                eyemesh.SetActive(true);
        }

        // exit biplane as pilot
        if (pScripts.playerVehiclesScript.isBiplanePilot)
        {
            pScripts.playerVehiclesScript.biplaneScript.ExitPlane(transform.name);
            pScripts.playerVehiclesScript.shouldExitPlane = true;
        }
        // exit biplane as co-pilot
        if (pScripts.playerVehiclesScript.isBiplaneCoPilot)
        {
            pScripts.playerVehiclesScript.biplaneScript.ExitPlaneCoPilot(transform.name);
            pScripts.playerVehiclesScript.shouldExitPlane = true;
        }
        // turn off laser beam sight for looking at weapon
        if (pScripts.playerMovementScript.isAiming)
        {
            pScripts.playerShootScript.CmdLaserSightOff(transform.name);
        }
        pScripts.playerMovementScript.isDriving = false;
        pScripts.playerMovementScript.isProne = false;
        pScripts.playerMovementScript.isCrouching = false;
        pScripts.playerMovementScript.isAiming = false;
        // The root body becomes kinematic and every root collider is disabled, so only the ragdoll
        // bodies enabled below take physics and hits.
        pScripts.rb.isKinematic = true;
        foreach (Collider col in GetComponents<Collider>())
        {
            col.enabled = false;
        }
        if (isLocalPlayer)
            pScripts.playerPickupItemsScript.CallDropItems();

        pScripts.playerFaceAnimScript.TuckEars(false);
        ragdollScript.enableRagdoll(true);
        healthScript.isDead = true;
        if (isLocalPlayer)
        {
            pScripts.playerRespawnScript.StartRespawnCountdown();
        }
        pScripts.playerAnimMeshSlideCorrectionScript.isON = false;
        // Retags ragdoll parts so shots on the corpse bleed, except the collider tagged
        // PlayerExplosionFinder, which keeps its tag.
        foreach (Collider ragdollCol in ragDollGM.GetComponentsInChildren<Collider>())
        {
            if (!ragdollCol.CompareTag("PlayerExplosionFinder"))
                ragdollCol.tag = "BleedsWhenShot";
        }
        if (pScripts.playerMeleeScript.isPunchCockedBack || pScripts.playerMeleeScript.isMelee)
        {
            pScripts.playerMeleeScript.StopPunchAnim();
            pScripts.playerMeleeScript.SetIsMeleeFalse();
        }
    }

    [Command]
    void CmdDropMoneyCoins(int _ammount)
    {
        GameObject tempGM;
        // No more coins than the player really carries.
        for (int i = 1; i <= Mathf.Min(_ammount, pScripts.playerPickupItemsScript.numOfMoneyCoins); i++)
        {
            tempGM = Instantiate(MoneyCoinPrefab, transform.position, transform.rotation) as GameObject;
            tempGM.GetComponent<Rigidbody>().velocity = ragdollScript.velBeforeImpact;
            tempGM.GetComponent<Rigidbody>().AddForce(new Vector3(Random.Range(-10, 10), Random.Range(-10, 10), Random.Range(-10, 10)));
            NetworkServer.Spawn(tempGM);
        }
    }

    [Command]
    void CmdSyncHead(Vector3 _pos, Vector3 _rot)
    {
        RpcSyncHead(_pos, _rot);
    }

    [ClientRpc]
    void RpcSyncHead(Vector3 _pos, Vector3 _rot)
    {
        // The owning client skips this because its own physics drives the head. Other clients
        // place the head at the received world position and local rotation.
        if (!isLocalPlayer)
        {
            Head.transform.position = _pos;
            Head.transform.localEulerAngles = _rot;
        }
    }
}
