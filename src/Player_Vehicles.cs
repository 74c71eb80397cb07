/*
 * Per-player network component that seats a player in a biplane as pilot or co-pilot, fires the
 * plane's two guns and streams the pilot's plane state to the other clients. Seat changes arrive
 * as synced flags that the local player's Update turns into Commands. On the server each Command
 * checks Player_PickupItems (the aviator mask marks a seated player) and then a ClientRpc replays
 * Biplane.EnterPlane or ExitPlane on the other clients. Every FixedUpdate, the player marked
 * isResponsibleForSyncingBiplane sends the plane's transform and rigidbody state through a Command
 * and an Rpc. When a player joins, every local player re-sends its seat Commands so the newcomer
 * sees who is seated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Player_Vehicles : NetworkBehaviour {


    //OBJ Refs
    public GameObject biplane;
    /// <summary>
    /// Biplane component read for isReadyToExit and for the wing-damage flags that decide which gun
    /// may fire.
    /// </summary>
    public Biplane biplaneScript;

    //Player Scripts
    private Player_Shoot_secondAttempt playerShootScript;

    //Prefabs
    public GameObject BiplaneBulletPrefab; 
    public GameObject BiplaneBulletClientTracerPrefab;
    /// <summary>
    /// Spawned once per gun per volley and parented to the plane, so the flash moves with it.
    /// </summary>
    public GameObject Biplane_MuzzleFlash_Prefab;

    //Biplane Attributes
    public Transform BiplaneBulletSpawnPosL;
    public Transform BiplaneBulletSpawnPosR;
    /// <summary>
    /// Cleared by BiplaneShoot for BiplaneRateOfFire seconds; CheckIfShooting starts no new volley
    /// while it is false.
    /// </summary>
    public bool isReadyToFireBiplane = true;
    /// <summary>
    /// Seconds between volleys: 0.15 allows about 6.7 volleys per second, each with up to two
    /// bullets.
    /// </summary>
    private float BiplaneRateOfFire = 0.15f;
    public AudioSource biplaneGunLeftAudioSource;
    public AudioSource biplaneGunRightAudioSource;
    public AudioClip audioClipShoot;


    //Roles when entering vehicle
    public bool isBiplanePilot;         //dont set manually , call the functions

    /// <summary>
    /// Both seat flags decide whether the Use key exits the plane; only the pilot flag allows
    /// shooting.
    /// </summary>
    public bool isBiplaneCoPilot;       //dont set manually , call the functions

    //Biplane RB
    public Rigidbody biplaneRB;
    [SyncVar] Vector3 syncBiplanePosition;
    Transform BiplaneTranform;
    /// <summary>
    /// SendBiplanePosToServerIfInThresh compares the plane's position against this value and sends
    /// only if they are more than 0.05 units apart.
    /// </summary>
    Vector3 lastBiplanePos;
    public float positionLerpRate = 15;
    float posThreshold = 0.03f;
    public bool syncBiplaneReference;

    //Biplane Vehicle Exit


    public bool setBiplaneExitVals;     //dont set manually , call the functions

    /// <summary>
    /// While true on the local player, FixedUpdate streams the plane's state; it is reset to false
    /// if the biplane reference is null.
    /// </summary>
    public bool isResponsibleForSyncingBiplane;

    //Biplane Mouse Sensitivity
    public float biplaneMouseSensitivity = 1f;


    /// <summary>
    /// Target position and Euler angles in degrees for LerpBiplaneForClients.
    /// </summary>
    Vector3 lerpPosTarget = new Vector3(0,0,0);
    Vector3 lerpRotTarget = new Vector3(0,0,0);


    //DEBUG
    Text debugText;


    /// <summary>
    /// When the server changes one of these four flags, its hook runs on clients; the local
    /// player's Update then turns a true flag into the matching Command and clears it.
    /// </summary>
    [SyncVar(hook = "OnShouldEnterPlaneSynced")]
    public bool shouldEnterPlane;

    [SyncVar(hook = "OnShouldExitPlaneSynced")]
    public bool shouldExitPlane;

    [SyncVar(hook = "OnShouldEnterPlaneCoPilotSynced")]
    public bool shouldEnterPlaneCoPilot;

    [SyncVar(hook = "OnShouldExitPlaneCoPilotSynced")]
    public bool shouldExitPlaneCoPilot;

    /// <summary>
    /// Time.time after which FixedUpdate may send again; 0.05 s spacing gives at most 20 sends per
    /// second.
    /// </summary>
    float nextUpdateTime;



    /// <summary>
    /// Found once in Start and used to show the tooltip on vehicle collisions.
    /// </summary>
    _LevelSettingsToPlayer levelSettingsToPlayerScript;

    void Start() {

        levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();

        playerShootScript = GetComponent<Player_Shoot_secondAttempt>();

        if (isLocalPlayer) {

            // If the key is missing, the default of 1 is written, so later reads always find a
            // stored value.
            if(PlayerPrefs.HasKey("biplaneMouseSensitivity")) {

                biplaneMouseSensitivity = PlayerPrefs.GetFloat("biplaneMouseSensitivity", biplaneMouseSensitivity);

            } else {

                PlayerPrefs.SetFloat("biplaneMouseSensitivity", biplaneMouseSensitivity);

            }
        }

        //Sync that vehicle
        if(isLocalPlayer) CmdSyncVehicleForNewPlayer ();

    }

    /// <summary>
    /// Runs on every copy of the player, but all work is limited to the local player.
    /// </summary>
    void Update () {

        //If is local player
        if (isLocalPlayer) {
            
            // Checked every frame before seat requests, so fire input is handled even on a frame
            // that enters or exits.
            CheckIfShooting();

            // The flag is cleared right after the Command is sent, so each true value sends only
            // one request and not one per frame.
            if (shouldEnterPlane) {

                CmdEnterVehicle(transform.name, biplane.transform.name, transform.localPosition, transform.localRotation);
                shouldEnterPlane = false;
            }


            // Exit request for the pilot seat, handled the same way as entry.
            if (shouldExitPlane) {

                CmdExitVehicle(transform.name, biplane.transform.name);
                shouldExitPlane = false;
            }



            // Co-pilot entry follows the same one-shot pattern, with its own Command.
            if (shouldEnterPlaneCoPilot) {

                CmdEnterVehicleCoPilot(transform.name, biplane.transform.name, transform.localPosition, transform.localRotation);
                shouldEnterPlaneCoPilot = false;
            }


            if (shouldExitPlaneCoPilot) {

                CmdExitVehicleCoPilot(transform.name, biplane.transform.name);
                shouldExitPlaneCoPilot = false;
            }

        }

        //Only local players can exit vehicles
        if (isLocalPlayer) {
            //If Pilot Can Exit BiPlane
            if (Input.GetButtonDown("Use") && isBiplanePilot && biplaneScript.isReadyToExit == true) {

                // Runs on the local copy of the plane, and only after Biplane reports
                // isReadyToExit.
                biplaneScript.ExitPlane(transform.name);

            }

            //If Copilot Can Exit BiPlane
            if (Input.GetButtonDown("Use") && isBiplaneCoPilot && biplaneScript.isReadyToExit == true) {

                // Co-pilot exit, with the same readiness check as the pilot.
                biplaneScript.ExitPlaneCoPilot(transform.name);

            }

        }
    }


    /// <summary>
    /// Physics-rate send, further throttled by nextUpdateTime.
    /// </summary>
    void FixedUpdate() {

        // Only the local owner sends, so other clients' copies never echo the plane back to the
        // server.
        if (isLocalPlayer && isResponsibleForSyncingBiplane && Time.time > nextUpdateTime) {

            SendBiplanePosToServerIfInThresh();
            nextUpdateTime = Time.time + 0.05f;

        }

    }

    #region SYNC VEHICLE FOR NEW PLAYER

    /// <summary>
    /// Runs on the server and only relays to every client.
    /// </summary>
    [Command] void CmdSyncVehicleForNewPlayer () {

        RpcSyncVehicleForNewPlayer();

    }

    /// <summary>
    /// Runs on each client's copy of the joining player's object, then asks every Player_Vehicles
    /// in the scene to resync; only the local one acts, so each client re-announces its own seat.
    /// </summary>
    [ClientRpc] void RpcSyncVehicleForNewPlayer () {

        Player_Vehicles[] connectedPlayers = FindObjectsOfType<Player_Vehicles>();

        foreach (Player_Vehicles connectedPlayerVehicles in connectedPlayers) {

            connectedPlayerVehicles.syncVehicleForNewPlayer();

        }

    }

    public void syncVehicleForNewPlayer () {

        // The Commands below can be sent only from the local player, so non-local copies stop
        // here.
        if (!isLocalPlayer) return;



        // A pilot re-sends entry, so the server runs its mask checks and replays the seating to
        // all clients.
        if (isBiplanePilot) {

            CmdEnterVehicle(transform.name, biplane.transform.name, transform.localPosition, transform.localRotation);

        }

        // A co-pilot re-sends through the co-pilot path.
        if (isBiplaneCoPilot) {

            CmdEnterVehicleCoPilot(transform.name, biplane.transform.name, transform.localPosition, transform.localRotation);

        }

    }

    #endregion

    //These are the hook functions that is called when the bool variables shouldEnterPlane changes for all players
    //This is basically used to sync for new players joining
    void OnShouldEnterPlaneSynced (bool _shouldEnterPlane) {

        // With a hook set, UNET does not assign the SyncVar itself, so each hook stores the new
        // value.
        shouldEnterPlane = _shouldEnterPlane;

    }

    void OnShouldExitPlaneSynced(bool _shouldExitPlane) {

        shouldExitPlane = _shouldExitPlane;

    }


    void OnShouldEnterPlaneCoPilotSynced(bool _shouldEnterPlaneCoPilot) {

        shouldEnterPlaneCoPilot = _shouldEnterPlaneCoPilot;

    }

    void OnShouldExitPlaneCoPilotSynced(bool _ShouldExitPlaneCoPilot) {

        shouldExitPlaneCoPilot = _ShouldExitPlaneCoPilot;

    }

    #region ENTER AND EXIT VEHICLES

    //BIPLANE PILOT
    //ENTER (SERVER) => EXIT(SERVER)
    [Command]
    void CmdEnterVehicle(string _playerID, string _vehicleName, Vector3 _playerLocalPos, Quaternion _playerLocalRot) {

        //Check if player with _playerID exists
        if (GameObject.Find(_playerID) == null) {
            // An unknown player name ends the request with no Rpc and no change to the plane.
            return;
        }

        //Check if player is allowed to enter vehicle, EX: Already has a AviatorMask , same for US helmet
        Player_PickupItems player_PickupItems = GameObject.Find(_playerID).GetComponent<Player_PickupItems>();
        // A player already wearing the aviator mask is treated as seated, so a second entry on
        // either seat is rejected.
        if (player_PickupItems.hasAviatorMask == true) {
            return;
        }
        if (player_PickupItems.hasUsHelmet == true) {
            // Any US helmet is dropped before the mask goes on.
            player_PickupItems.CmdDropItem("usHelmet");
        }

        //Show aviator mask
        player_PickupItems.hasAviatorMask = true;
        // The mask is shown on the server copy; the flag and object are what later entry checks
        // read.
        player_PickupItems.aviatorMaskGM.SetActive(true);

        //Call  rpc to setttingup both client and server
        RpcEnterVehicle(_playerID, _vehicleName, _playerLocalPos, _playerLocalRot);

        //Set player as pilot on Server
        Biplane biplane = GameObject.Find(_vehicleName).GetComponent<Biplane>();
        // The server applies the seating directly, because the Rpc below skips the requesting
        // player's own client.
        biplane.EnterPlane(_playerID);
        biplane.isPiloted = true;
    }

    //rpc just to set up other client, sets up rest besdies both player on server
    [ClientRpc]
    void RpcEnterVehicle(string _playerID, string _vehicleName, Vector3 _playerLocalPos, Quaternion _playerLocalRot) {

        // The client that owns this player object is skipped; every other client seats the player
        // on its copy of the plane.
        if (!isLocalPlayer) {

            Biplane biplane = GameObject.Find(_vehicleName).GetComponent<Biplane>();
            biplane.EnterPlane(_playerID);
            biplane.isPiloted = true;

        }
    }


    [Command]
    void CmdExitVehicle(string _playerID, string _vehicleName) {


        // The Rpc is sent before the server-side exit; both run during the same Command.
        RpcExitVehicle(_playerID, _vehicleName);

        Biplane biplane = GameObject.Find(_vehicleName).GetComponent<Biplane>();
        // Server-side release of the pilot seat and the isPiloted flag.
        biplane.ExitPlane(_playerID);
        biplane.isPiloted = false;
    }
    
    [ClientRpc]
    void RpcExitVehicle(string _playerID, string _vehicleName) {

        if (!isLocalPlayer) {

            Biplane biplane = GameObject.Find(_vehicleName).GetComponent<Biplane>();
            biplane.ExitPlane(_playerID);
            biplane.isPiloted = false;

        }
    }



    //BIPLANE CO PILOT
    //ENTER (SERVER) => EXIT(SERVER)
    [Command]
    void CmdEnterVehicleCoPilot(string _playerID, string _vehicleName, Vector3 _playerLocalPos, Quaternion _playerLocalRot) {
        
        //Check if player with _playerID exists
        if (GameObject.Find(_playerID) == null) {
            // Same existence and mask checks as pilot entry, so one mask blocks both seats.
            return;
        }

        //Check if player is allowed to enter vehicle, EX: Already has a AviatorMask , same for US helmet
        Player_PickupItems player_PickupItems = GameObject.Find(_playerID).GetComponent<Player_PickupItems>();
        if (player_PickupItems.hasAviatorMask == true) {
            return;
        }
        if (player_PickupItems.hasUsHelmet == true) {
            player_PickupItems.CmdDropItem("usHelmet");
        }

        //Show aviator mask
        player_PickupItems.hasAviatorMask = true;
        // Mask shown before the Rpc, as in pilot entry.
        player_PickupItems.aviatorMaskGM.SetActive(true);

        //Call the rpc to set up the values correctly
        RpcEnterVehicleCoPilot(_playerID, _vehicleName, _playerLocalPos, _playerLocalRot);
    }

    [ClientRpc]
    void RpcEnterVehicleCoPilot(string _playerID, string _vehicleName, Vector3 _playerLocalPos, Quaternion _playerLocalRot) {

        if (!isLocalPlayer) {

            Biplane biplane = GameObject.Find(_vehicleName).GetComponent<Biplane>();
            // Seats the co-pilot on the plane found by name, then sets isCoPiloted on this
            // component's own biplaneScript.
            biplane.EnterPlaneCoPilot(_playerID);
            biplaneScript.isCoPiloted = true;

        }
    }


    [Command]
    void CmdExitVehicleCoPilot(string _playerID, string _vehicleName) {
        // The server only relays; the shown code changes no seat state on the server here.
        RpcExitVehicleCoPilot(_playerID, _vehicleName);
    }
    
    [ClientRpc]
    void RpcExitVehicleCoPilot(string _playerID, string _vehicleName) {

        if (!isLocalPlayer) {

            Biplane biplane = GameObject.Find(_vehicleName).GetComponent<Biplane>();
            // Releases the co-pilot seat on every client except the owner, then clears isCoPiloted
            // on biplaneScript.
            biplane.ExitPlaneCoPilot(_playerID);
            biplaneScript.isCoPiloted = false;

        }
    }
    #endregion


    #region BiPlane MOVEMENT
    //For Client => Server
    [Command]
    void CmdProvideBiplanePosToServer2(Vector3 _position, Vector3 _rotation,  Vector3 _velocity, Vector3 _angularVelocity) {

        //Send to all clients and update them
        RpcProvideBiplanePosToServer2(_position, _rotation, _velocity, _angularVelocity);

    }

    
    /// <summary>
    /// Other clients snap straight to the received state; velocities are copied too, so local
    /// physics keeps moving the plane between updates.
    /// </summary>
    [ClientRpc]
    void RpcProvideBiplanePosToServer2(Vector3 _position, Vector3 _rotation, Vector3 _velocity, Vector3 _angularVelocity) {

        //If Not Local Player
        if (!isLocalPlayer) {

            // Both references must be set before the copy, or it logs an error and drops this
            // update.
            if (biplane == null || biplaneRB == null) {

                Debug.LogError("biplane or biplaneRB not refferenced but are being used");
                return;

            }

            //NON LERP VAR
            biplane.transform.localEulerAngles = _rotation;
            // Rotation arrives as localEulerAngles and is applied the same way, so sender and
            // receiver must agree on the plane's parent.
            biplane.transform.position = _position;
            biplaneRB.velocity = _velocity;
            biplaneRB.angularVelocity = _angularVelocity;
        }
    }

    /// <summary>
    /// Moves a fraction Time.deltaTime*2 of the remaining gap each call: at 60 fps that is about
    /// 0.033, so roughly 3.3% of the distance to the target.
    /// </summary>
    void LerpBiplaneForClients() {

        if (biplane != null) {

            biplane.transform.position = Vector3.Lerp(biplane.transform.position, lerpPosTarget, Time.deltaTime * 2);
            biplane.transform.rotation = Quaternion.Lerp(biplane.transform.rotation, Quaternion.Euler(lerpRotTarget), Time.deltaTime * 2);

        }

    }


    void SendBiplanePosToServerIfInThresh () {

        if (biplane == null) {
            // Losing the plane reference stops streaming until something sets the flag again.
            isResponsibleForSyncingBiplane = false;
            return;
        }

        //Send Data in FixedUpdate
        if (Vector3.Distance(biplane.transform.position, lastBiplanePos) > 0.05f) {

            // Sends world position, local Euler angles, linear and angular velocity in one
            // Command.
            CmdProvideBiplanePosToServer2(biplane.transform.position, biplane.transform.localEulerAngles, biplaneRB.velocity, biplaneRB.angularVelocity);

        }


    }

    #endregion




    #region SHOOT

    //Checkshooting
    void CheckIfShooting() {

        if (!isLocalPlayer) return;

        // GetButton (held, not pressed) gives automatic fire, limited only by
        // isReadyToFireBiplane.
        if (Input.GetButton("Fire1") && isReadyToFireBiplane == true) {

            // Only the pilot fires; a co-pilot holding Fire1 does nothing here.
            if(isBiplanePilot)  StartCoroutine(BiplaneShoot());
        }
    }


      /// <summary>
      /// Volume and pitch are each drawn from 0.7 to 1 on every shot, so repeated shots vary in
      /// sound.
      /// </summary>
      public void PlaySoundBiplaneLeftGun () {

        biplaneGunLeftAudioSource.clip = audioClipShoot;
        biplaneGunLeftAudioSource.volume = Random.Range(0.7f, 1f);
        biplaneGunLeftAudioSource.pitch = Random.Range(0.7f, 1f);
        biplaneGunLeftAudioSource.Play();
    }
    
    public void PlaySoundBiplaneRightGun () {

        biplaneGunRightAudioSource.clip = audioClipShoot;
        biplaneGunRightAudioSource.volume = Random.Range(0.7f, 1f);
        biplaneGunRightAudioSource.pitch = Random.Range(0.7f, 1f);
        biplaneGunRightAudioSource.Play();
    }


    //Biplane Shooting
    public IEnumerator BiplaneShoot () {

        //If Local then Instantiate on the client the bullet immediately

        if (isLocalPlayer) {

            // The left gun fires only while WingBottomL1Broken is false.
            if(!biplaneScript.WingBottomL1Broken) {

        
                GameObject bullet = Instantiate(BiplaneBulletPrefab, BiplaneBulletSpawnPosL.position, BiplaneBulletSpawnPosL.rotation);

                //Cause the SPAWN GAMEOBJ is also inactive by default
                bullet.SetActive(true);

                GameObject muzzleFlashGO = Instantiate(Biplane_MuzzleFlash_Prefab, BiplaneBulletSpawnPosL.position, BiplaneBulletSpawnPosL.rotation);
                // Parenting keeps the flash attached to the moving plane.
                muzzleFlashGO.transform.parent = biplane.transform;

                //ONLY CALLED BY LOCAL CLIENT , other clients wont see it
                playerShootScript.CmdBulletTracer(BiplaneBulletSpawnPosL.position, BiplaneBulletSpawnPosL.rotation, transform.name,1, "L");

                // Sound plays only on the firing client; the shown code sends nothing to other
                // clients for it.
                PlaySoundBiplaneLeftGun();
                



                
            }

            // Right gun, gated by WingBottomR1Broken.
            if(!biplaneScript.WingBottomR1Broken) {

                GameObject bullet = Instantiate(BiplaneBulletPrefab, BiplaneBulletSpawnPosR.position, BiplaneBulletSpawnPosR.rotation);

                //Cause the SPAWN GAMEOBJ is also inactive by default
                bullet.SetActive(true);

                GameObject muzzleFlashGO = Instantiate(Biplane_MuzzleFlash_Prefab, BiplaneBulletSpawnPosR.position, BiplaneBulletSpawnPosR.rotation);
                muzzleFlashGO.transform.parent = biplane.transform;


                //ONLY CALLED BY LOCAL CLIENT , other clients wont see it
                playerShootScript.CmdBulletTracer(BiplaneBulletSpawnPosR.position, BiplaneBulletSpawnPosR.rotation, transform.name, 1, "R");

                PlaySoundBiplaneRightGun();

            }

        }


        // The cooldown starts even if both guns are broken, so Fire1 then only cycles the timer.
        isReadyToFireBiplane = false;
        //Wait for X seconds before shooging again
        yield return new WaitForSeconds(BiplaneRateOfFire);

        // Re-armed after the wait; the next frame with Fire1 held starts another volley.
        isReadyToFireBiplane = true;
    }

     #endregion


    #region COLLISION

    //Collison Stuff
    void OnCollisionEnter(Collision _col) {

        // Only the local player gets the tooltip.
        if(!isLocalPlayer) {
            return;
        }

        if(_col.collider.CompareTag("Vehicle")) {


            // Shown on every contact with an object tagged "Vehicle", including repeated
            // collisions.
            levelSettingsToPlayerScript.ToolTip("Jump in a seat and press E to enter Biplane", 3, 1);

        }
    }


    #endregion
}
