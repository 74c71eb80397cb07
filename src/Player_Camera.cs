/*
 * Drives the local player's camera in a networked Unity game, easing it toward one of several
 * anchor transforms (third person, two first-person views, biplane) or into special modes: a
 * bullet-follow shot while the sniper is zoomed, a look-at view driven by the death script, and an
 * ostrich-riding view. Update reads view-switch buttons, runs the bullet shot and hides the head
 * when the camera gets close to it. FixedUpdate smooths position, rotation and field of view
 * toward the chosen targets. The chosen view is stored in PlayerPrefs under "PlayerView" and
 * restored in Start. The component is disabled on non-local players.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_Camera : NetworkBehaviour {

    public Camera PlayerCam;
    public Transform CameraRotatePivotTrans;

    private PlayerMovement playerMovementScript;
    private Player_Shoot_secondAttempt playerShootScript;

    public Transform camLookAtTrans;
    public Transform camLookAtLerpToTrans;

    public Vector3 cam_target_pos;
    public Quaternion cam_target_rot;

    /// <summary>
    /// Per-second smoothing rates; each is multiplied by the fixed timestep to form a lerp factor,
    /// so the default 12 at a 0.02 s step moves the camera 24% of the remaining gap each physics
    /// tick.
    /// </summary>
    public float TargeCamPosLerpSpeedTarget;
    public float TargeCamRotLerpSpeedTarget;
    public float TargeCamFOVLerpSpeedTarget;

    public float CamLerpSpeed = 12f;

    public float CamFOV = 70;
    public float CamZoomFOV = 48;
    /// <summary>
    /// Field of view that FixedUpdate eases toward; it is switched between CamFOV and CamZoomFOV by
    /// ChangeM4AKAimOnOff.
    /// </summary>
    public float cam_fov_target;

    public GameObject HeadMeshesToHideInFP;
    public MeshRenderer headColMeshRenderToHideInFP;
    /// <summary>
    /// Tracks whether the distance check in Update has hidden the head, so the meshes are toggled
    /// once per crossing rather than every frame.
    /// </summary>
    private bool isHeadMeshesHidden;

   
    public bool isThirdPerson = true;
    public bool isFirstPerson;
    public bool isFirstPerson2;
    public bool isFirstPersonCloseEnough;
    public bool isBiplaneCam;

    public Transform CamTrans3P;
    public Transform CamTrans3P_aiming;
    public Transform CamTransFP;
    public Transform CamTransFP2;
    public Transform CamTransBiplane;
    public Transform CamTargetTrans;

    /// <summary>
    /// While set, the bullet shot in Update owns the camera and FixedUpdate skips its own
    /// smoothing. It is cleared by SetBulletCamHit after a delay or by ResetCamTargetTrans.
    /// </summary>
    public Transform BulletCamTargetTrans;
    public Transform playersPermBulletCamHitTrans;

    public Transform camCheckForWallsRayCastTrans;
    public LayerMask camRayCastForObstructionsMask;

    private Player_ScriptsRef pScripts;

    /// <summary>
    /// When true, FixedUpdate runs CamLookAtTarget instead of the normal follow, and Update stops
    /// reading view buttons and hiding the head.
    /// </summary>
    public bool isCamLookingAtTarget;


	void Start () {



        pScripts = GetComponent<Player_ScriptsRef> ();


        // Detached so these helpers move in world space and not with the player's body.
        camLookAtLerpToTrans.parent = null;
        playersPermBulletCamHitTrans.parent = null;

        TargeCamPosLerpSpeedTarget = CamLerpSpeed;
        TargeCamRotLerpSpeedTarget = CamLerpSpeed;
        TargeCamFOVLerpSpeedTarget = CamLerpSpeed;

        playerMovementScript = GetComponent<PlayerMovement>();
        playerShootScript = GetComponent<Player_Shoot_secondAttempt>();

        // HasKey guards the reads, so the GetInt defaults are never used. Each check below matches
        // only the stored value: a stored 2 fails the first test and passes the second.
        if (isLocalPlayer && PlayerPrefs.HasKey("PlayerView"))
        {
            if(PlayerPrefs.GetInt("PlayerView", 1) == 1)
            {
                SetViewFirstPerson1();
                CamTargetTrans = CamTransFP;
            }
            if (PlayerPrefs.GetInt("PlayerView", 2) == 2)
            {
                SetViewFirstPerson2();
                CamTargetTrans = CamTransFP2;
            }

            if (PlayerPrefs.GetInt("PlayerView", 3) == 3)
            {
                SetViewThirdPerson();
                CamTargetTrans = CamTrans3P;
            }
            
        }



        cam_fov_target = CamFOV;

        // Unparented so the camera does not inherit the player's motion directly and is instead
        // moved by the smoothing in FixedUpdate.
        PlayerCam.transform.parent = null;

        if (!isLocalPlayer)
        {
            // Disabling the component stops both Update and FixedUpdate on remote copies of the
            // player.
            enabled = false;
        }
	}
	
	void Update ()
    {
        if (isLocalPlayer && !isCamLookingAtTarget)
        {
            if(pScripts.playerWeaponSniperScript.isZoomed && BulletCamTargetTrans != null)
            {
                // The camera aims for 3 units behind the bullet and 1 unit above it. At 50 frames a
                // second the factor is 0.6, so each frame covers 60% of the remaining gap.
                PlayerCam.transform.position = Vector3.Lerp(PlayerCam.transform.position, BulletCamTargetTrans.position + -BulletCamTargetTrans.forward * 3f + BulletCamTargetTrans.up * 1f, 30f * Time.deltaTime);
                // Uses Time.deltaTime because this runs in Update, while the other smoothing runs
                // in FixedUpdate with the fixed timestep.
                PlayerCam.transform.rotation = Quaternion.Lerp(PlayerCam.transform.rotation, BulletCamTargetTrans.rotation, 30f * Time.deltaTime);
                
                return;
            }

            PlayerChangeCam();

            AutoHideHeadBasedOnCamDist();
        }
        
	}
	void FixedUpdate ()
    {
        if ( isLocalPlayer )
        {
            // Yields to the bullet shot in Update so the two updates do not pull the camera in
            // different directions.
            if(BulletCamTargetTrans != null)
            {
                return;
            }
            if (isCamLookingAtTarget)
            {
                CamLookAtTarget();
            }else
            {
                LerpCamToTargets();
            }
        }
	}

    public void SetBulletCamHit()
    {
        // Ends the bullet shot 1.4 seconds later, after which FixedUpdate resumes normal
        // smoothing.
        Invoke("SetBulletCamTargetTransNull", 1.4f);
    }
    void SetBulletCamTargetTransNull()
    {
        BulletCamTargetTrans = null;
    }

    void CamLookAtTarget()
    {
        if( camLookAtTrans == null || PlayerCam == null)
        {
            return;
        }


        // The pivot is placed 0.7 units above the death script's fall-damage transform and turned
        // toward the look target; the camera then eases to 2.2 units behind it.
        camLookAtLerpToTrans.LookAt(camLookAtTrans.position);
        camLookAtLerpToTrans.position = pScripts.playerDeathScript.camLerpFallDamageTrans.position + new Vector3(0, 0.7f, 0);

        PlayerCam.transform.position = Vector3.Lerp(PlayerCam.transform.position, (camLookAtLerpToTrans.position + -camLookAtLerpToTrans.forward * 2.2f), 2.5f * Time.fixedDeltaTime);
        PlayerCam.transform.rotation = Quaternion.Lerp(PlayerCam.transform.rotation, camLookAtLerpToTrans.rotation, 2.5f * Time.fixedDeltaTime);

        // Zooms in as the target gets farther away: at 25 units the FOV is 70 - 30 = 40, and from
        // about 50 units on the clamp holds it at 10.
        float newFOV = Mathf.Clamp(70 - Vector3.Distance(PlayerCam.transform.position, camLookAtTrans.position) * 1.2f, 10f, 70f);

        PlayerCam.fieldOfView = Mathf.Lerp( PlayerCam.fieldOfView, newFOV, 1.5f * Time.fixedDeltaTime);
    }

    void AutoHideHeadBasedOnCamDist()
    {
        
        if (pScripts.playerFaceAnimationScript.isHeadless)
        {
            return;
        }

        // Restores the head whenever third person is active and the head object has been turned
        // off, whatever the flag says.
        if(isThirdPerson && !HeadMeshesToHideInFP.activeSelf )
        {
            HideMeshesForFP(false);
            isHeadMeshesHidden = false;
        }
     
        // The threshold scales with the player's size: with pScale 2 the head hides once the
        // camera is within 1 unit.
        if ( Vector3.Distance(PlayerCam.transform.position, HeadMeshesToHideInFP.transform.position) < 0.5F * pScripts.pScale )
        {
            if (!isHeadMeshesHidden)
            {
                isHeadMeshesHidden = true;

                HideMeshesForFP(true);
            }
        }else if ( isHeadMeshesHidden && !isFirstPerson && !isFirstPerson2)
        {
            isHeadMeshesHidden = false;

            HideMeshesForFP(false);
        }
    }

    public void HideMeshesForFP(bool _ShouldHide)
    {

        if (pScripts.playerFaceAnimationScript.isHeadless)
        {
            return;
        }
     
        if (_ShouldHide)
        {
            // Helmet and mask are toggled only when the player owns them, so unowned items are
            // never switched on by this method.
            if(pScripts.playerPickupItemsScript.hasUsHelmet)
            {
                pScripts.playerPickupItemsScript.usHelmetGM.SetActive(false);
            }
            if (pScripts.playerPickupItemsScript.hasAviatorMask)
            {
                pScripts.playerPickupItemsScript.aviatorMaskGM.SetActive(false);
            }
            headColMeshRenderToHideInFP.enabled = false;
            HeadMeshesToHideInFP.SetActive(false);
        }
        else
        {
            if (pScripts.playerPickupItemsScript.hasUsHelmet)
            {
                pScripts.playerPickupItemsScript.usHelmetGM.SetActive(true);
            }
            if (pScripts.playerPickupItemsScript.hasAviatorMask)
            {
                pScripts.playerPickupItemsScript.aviatorMaskGM.SetActive(true);
            }
            headColMeshRenderToHideInFP.enabled = true;
            HeadMeshesToHideInFP.SetActive(true);
        }
    }

    public void SetViewBiplane()
    {
        isFirstPerson = false;
        isFirstPerson2 = false;
        isThirdPerson = false;
        isBiplaneCam = true;
        // Needs a Player_Vehicles component whose biplane has a Biplane component; the camera
        // anchor comes from that vehicle.
        CamTransBiplane = GetComponent<Player_Vehicles>().biplane.GetComponent<Biplane>().camPos3P;
    }

    void SetViewFirstPerson1()
    {
        // Coming from third person clears the arrival flag, so FixedUpdate eases the camera in
        // before snapping it to the head. Switching between the two first-person views keeps the
        // flag, and the camera snaps at once.
        if (isThirdPerson == true)
        {
            isFirstPersonCloseEnough = false;
        }
        isFirstPerson = true;
        isFirstPerson2 = false;
        isThirdPerson = false;
        isBiplaneCam = false;

        CamTargetTrans = CamTransFP;

        // Leaving a sniper zoom first restores the camera's parent, speeds and FOV through
        // ResetCamTargetTrans, and then clears the zoom flag.
        if (pScripts.playerWeaponSniperScript.isZoomed)
        {
            pScripts.playerCamScript.ResetCamTargetTrans();
            pScripts.playerWeaponSniperScript.isZoomed = false;
        }

        // Saved so Start restores this view next session.
        PlayerPrefs.SetInt("PlayerView", 1);
    }

    void SetViewFirstPerson2()
    {
        if (isThirdPerson == true)
        {
            isFirstPersonCloseEnough = false;
        }
        isFirstPerson = false;
        isFirstPerson2 = true;
        isThirdPerson = false;
        isBiplaneCam = false;

        CamTargetTrans = CamTransFP2;

        if (pScripts.playerWeaponSniperScript.isZoomed)
        {
            pScripts.playerCamScript.ResetCamTargetTrans();
            pScripts.playerWeaponSniperScript.isZoomed = false;
        }
        PlayerPrefs.SetInt("PlayerView", 2);
    }
    public void SetViewThirdPerson()
    {
        isFirstPerson = false;
        isFirstPerson2 = false;
        isThirdPerson = true;
        isBiplaneCam = false;

        CamTargetTrans = CamTrans3P;

        if (pScripts.playerWeaponSniperScript.isZoomed)
        {
            pScripts.playerCamScript.ResetCamTargetTrans();
            pScripts.playerWeaponSniperScript.isZoomed = false;
        }
        
        PlayerPrefs.SetInt("PlayerView", 3);
    }

    bool CheckLerpCloseEnough()
    {
        return true;
    }

    public void ChangeM4AKAimOnOff(bool onOff)
    {
        if (onOff)
        {
            cam_fov_target = CamZoomFOV;
        }else
        {
            cam_fov_target = CamFOV;
        }
    }

    /// <summary>
    /// When none of the three view flags is set, as in the biplane view, CamTargetTrans is left
    /// unchanged. The rest also ends the look-at and bullet modes and restores the default speeds
    /// and FOV.
    /// </summary>
    public void ResetCamTargetTrans()
    {
        if (isFirstPerson)
        {
            CamTargetTrans = CamTransFP;
        }
        if (isFirstPerson2)
        {
            CamTargetTrans = CamTransFP2;
        }
        if ( isThirdPerson)
        {
            CamTargetTrans = CamTrans3P;
        }
        PlayerCam.transform.parent = null;
        TargeCamPosLerpSpeedTarget = CamLerpSpeed;
        TargeCamRotLerpSpeedTarget = CamLerpSpeed;
        TargeCamFOVLerpSpeedTarget = CamLerpSpeed;
        cam_fov_target = CamFOV;
        isCamLookingAtTarget = false;
        BulletCamTargetTrans = null;
    }

    void LerpCamToTargets()
    {
        
       

        if (pScripts.playerWeaponSniperScript.isZoomed)
        {
            // While the bullet shot is active the camera is left alone. Otherwise it is snapped
            // and parented to the scope anchor, so it follows that anchor rigidly until
            // ResetCamTargetTrans unparents it.
            if (BulletCamTargetTrans != null)
            {
            }
            else
            {
               
                PlayerCam.transform.position = CamTargetTrans.position;
                PlayerCam.transform.rotation = CamTargetTrans.rotation;
                PlayerCam.transform.parent = CamTargetTrans;
                
            }
            return;
        }

        if (pScripts.playerRideOstrichScript.isRidingOstrich)
        {
            PlayerCam.transform.position = Vector3.Lerp(PlayerCam.transform.position, pScripts.playerRideOstrichScript.ostrichScript.camTrans.position, TargeCamPosLerpSpeedTarget * Time.fixedDeltaTime);
            PlayerCam.transform.rotation = Quaternion.Lerp(PlayerCam.transform.rotation, pScripts.playerRideOstrichScript.ostrichScript.camTrans.rotation, TargeCamRotLerpSpeedTarget * Time.fixedDeltaTime);
            return;
        }

        // Recovers a target from the current view flags before any branch below reads it.
        if (CamTargetTrans == null)
        {
            ResetCamTargetTrans();
        }

        if (isThirdPerson)
        {
            if (pScripts.playerWeaponM4Script.isZoomed || pScripts.playerWeaponAKScript.isZoomed || pScripts.playerWeaponSniperScript.isZoomed)
            {
                
                    PlayerCam.transform.position = Vector3.Lerp(PlayerCam.transform.position, CamTargetTrans.position, TargeCamPosLerpSpeedTarget * Time.fixedDeltaTime);
               
            }
            else
            {

                // The ray starts 2.3 units ahead of the third-person anchor and casts back toward
                // it. A hit on a masked collider means something lies between, so the camera eases
                // to the hit point and stays in front of the obstruction.
                float checkRayCastLength = 2.3f;
                RaycastHit rayHit;

                 if (Physics.Raycast(CamTrans3P.position + CamTrans3P.forward * checkRayCastLength, -CamTrans3P.forward, out rayHit, checkRayCastLength, camRayCastForObstructionsMask))
                {
                    PlayerCam.transform.position = Vector3.Lerp(PlayerCam.transform.position, rayHit.point, TargeCamPosLerpSpeedTarget * Time.fixedDeltaTime);
                }
                else
                {
                    PlayerCam.transform.position = Vector3.Lerp(PlayerCam.transform.position, CamTargetTrans.position, TargeCamPosLerpSpeedTarget * Time.fixedDeltaTime);
                }
            }

            PlayerCam.transform.rotation = Quaternion.Lerp(PlayerCam.transform.rotation, CamTargetTrans.rotation, TargeCamRotLerpSpeedTarget * Time.fixedDeltaTime);
        }

        if (isFirstPerson)
        {
            if( !isFirstPersonCloseEnough)
            {
                // Eases toward the first-person anchor until within 0.5 × pScale, then hides the
                // head and snaps exactly to the anchor on later ticks.
                if (Vector3.Distance(PlayerCam.transform.position, CamTargetTrans.position) < 0.5F * pScripts.pScale )
                {
                    isFirstPersonCloseEnough = true;
                    HideMeshesForFP(true);
                }
                PlayerCam.transform.position = Vector3.Lerp(PlayerCam.transform.position, CamTargetTrans.position, TargeCamPosLerpSpeedTarget * Time.fixedDeltaTime);
            }else
            {

                PlayerCam.transform.position = CamTargetTrans.position;
            }
            
            PlayerCam.transform.rotation = Quaternion.Lerp(PlayerCam.transform.rotation, CamTargetTrans.rotation, TargeCamRotLerpSpeedTarget * Time.fixedDeltaTime);
        }

        if (isFirstPerson2)
        {
            if (!isFirstPersonCloseEnough)
            {
                if (Vector3.Distance(PlayerCam.transform.position, CamTargetTrans.position) < 0.5F * pScripts.pScale)
                {
                    isFirstPersonCloseEnough = true;
                    HideMeshesForFP(true);
                }
                PlayerCam.transform.position = Vector3.Lerp(PlayerCam.transform.position, CamTargetTrans.position, TargeCamPosLerpSpeedTarget * Time.fixedDeltaTime);
            }
            else
            {

                PlayerCam.transform.position = CamTargetTrans.position;
            }

            PlayerCam.transform.rotation = Quaternion.Lerp(PlayerCam.transform.rotation, CamTargetTrans.rotation, TargeCamRotLerpSpeedTarget * Time.fixedDeltaTime);
        }

        // FOV is eased in every mode except the sniper and ostrich cases, which return before
        // reaching here.
        PlayerCam.fieldOfView = Mathf.Lerp(PlayerCam.fieldOfView,  cam_fov_target, TargeCamFOVLerpSpeedTarget * Time.fixedDeltaTime);
    }
    void PlayerChangeCam()
    {
        // Each button is checked separately; if several are pressed in the same frame, each setter
        // runs in order and the last one, third person, wins.
        if (Input.GetButtonDown("FirstPersonView"))
        {
            SetViewFirstPerson1();
        }
        if (Input.GetButtonDown("FirstPersonView2"))
        {
            SetViewFirstPerson2();
        }
        if (Input.GetButtonDown("ThirdPersonView"))
        {
            SetViewThirdPerson();
        }

    }

    void UNetVersion() { }

    /// <summary>
    /// Writes nothing and reports false, so this component sends no state over the network.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        bool is_written = false;

        return is_written;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {

    }
}
