/*
 * Drives a rifle carried by a networked player. Each frame, every copy shows or hides the weapon
 * model to match the item the pickup script reports as equipped. The local player's copy also
 * reads the fire, zoom and reload buttons. Shooting, dry firing, the laser toggle and reload
 * start, finish and cancel run locally first, then go to the server as commands, and the server
 * relays each one to all clients as an RPC. Every RPC handler skips the local player so the owner
 * doesn't repeat its own effects. Reloading is a timed state kept in isReloading, reloadStartTime
 * and hasStartedReload, and it ends in a clip top-up that a non-host client reports to the server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

//====================================
//	Rifle weapon script for player gm
//====================================
public class Player_Weapon_AK : NetworkBehaviour
{
    /// <summary>
    /// The rifle model. Its active state serves as the equipped flag in Update. Start records its
    /// parent and local pose so they can be restored after a reload has moved it.
    /// </summary>
    public GameObject weaponGM;
    /// <summary>
    /// These hand targets are given to the animation script's IK on equip and cleared on unequip.
    /// </summary>
    public Transform handTargetL;
    public Transform handTargetR;
    //-bullet------
    public Transform bulletSpawnTrans; // used for setting position and rotation of the clients tracers when firing
    /// <summary>
    /// Each ejected shell spawns at this transform's position and rotation.
    /// </summary>
    public Transform shellEjectSpawnTrans;
    /// <summary>
    /// The reserve only shrinks when ReloadFinish moves rounds into the clip.
    /// </summary>
    public int ammo = 90; //number of bullets in 'ammo'
    public int ammoInClip = 30; //number of bullets in current 'clip'
    /// <summary>
    /// This is the ceiling ReloadFinish fills the clip to. The Reload button is ignored while the
    /// clip already holds this many rounds.
    /// </summary>
    public int clipSize = 30;
    public Transform muzzleFlashTrans;
    public GameObject bulletPrefab;
    /// <summary>
    /// Shoot picks one of these at random for each shot, so the array needs at least one renderer.
    /// </summary>
    public MeshRenderer[] muzzleFlashes;
    /// <summary>
    /// Stores the index chosen in Shoot so that HideMuzzleFlashes turns off the same renderer.
    /// </summary>
    private int muzFlashSelector;
    public Light MuzzleFlashLight;
    public GameObject shellPrefab;
    public GameObject bulletClientTracerPrefab; // displays a tracer on the client for effect
    /// <summary>
    /// Equip tells physics to ignore contacts between each of these and every collider under the
    /// player.
    /// </summary>
    public Collider[] col;
    /// <summary>
    /// Ejected shells take this body's velocity.
    /// </summary>
    private Rigidbody rb;
    public Transform ZoomedCamTargetTrans;
    public Transform laserTrans; // disabling and enabling this object shows and hides the laser. the rotation of this object must be set to conform to the gun

    public GameObject spriteFlash;

    /// <summary>
    /// At 0.09 s between rounds, holding Fire1 gives at most about 11 shots per second (1 / 0.09 ≈
    /// 11.1).
    /// </summary>
    private float rate_of_fire = 0.09f; // time between each bullet spawn
    /// <summary>
    /// Each shot clears this, and so does an active reload. CanFireAgainDelay, ReloadFinish,
    /// CancelReload and Equip set it again.
    /// </summary>
    public bool isReadyToShoot = true;
    /// <summary>
    /// Start disables these only on the owner's copy. Other players' copies keep them enabled.
    /// </summary>
    public Collider[] colToDisableForLocalPlayer;
    //======
    //	hud
    //======
    //-weapon_in_hands
    private Transform weaponGMStartParrent;
    /// <summary>
    /// Recorded in Start. ReloadStart reparents the weapon to the grenade hand, and ReloadFinish
    /// and CancelReload put it back using these values.
    /// </summary>
    private Vector3 weaponGMStartLocalPos;
    private Vector3 weaponGMStartLocalEulerRot;
    //-audio
    [SerializeField]
    private AudioSource shootAudioSource;
    /// <summary>
    /// The shoot source is set up again on every shot in PlayAudioShoot, not once.
    /// </summary>
    [SerializeField]
    private AudioClip shootClip;
    [SerializeField]
    private AudioSource reloadAudioSource;
    [SerializeField]
    private AudioClip reloadClipStart;
    [SerializeField]
    private AudioClip reloadClipFinish;
    [SerializeField]
    private AudioClip dryFireClip;
    private bool canPlayDryFireSound = true;
    /// <summary>
    /// DryFire clears this and an Invoke sets it back after 0.4 s, so the click plays at most about
    /// 2.5 times per second while Fire1 is held.
    /// </summary>
    private bool isReadyToDryFire = true;
    //-hud
    public GameObject ammoHudSet;
    public Text ammoText;
    public Text ammoInClipsTexts;
    public AudioSource ShotOutOfHandsAudioSource;

    /// <summary>
    /// Fire2 toggles this. ReloadStart and Equip(false) clear it after resetting the camera target.
    /// </summary>
    public bool isZoomed;
    //-reload
    public bool isReloading;
    /// <summary>
    /// Update calls ReloadStart every frame during a reload. This flag makes its sound, animation
    /// and reparenting run only once per reload.
    /// </summary>
    private bool hasStartedReload;
    /// <summary>
    /// Holds the Time.time of the reload request. A value of 0 means no reload is being timed,
    /// which is why Reload checks for more than 0.1.
    /// </summary>
    private float reloadStartTime;
    /// <summary>
    /// The number of seconds a reload lasts before ReloadFinish runs.
    /// </summary>
    private float reloadTime = 3.4f;
    /// <summary>
    /// This reference gives access to the player's other scripts. It is fetched in Awake and again
    /// in Start.
    /// </summary>
    private Player_ScriptsRef pScripts;

    /// <summary>
    /// These message ids are assigned in the static constructor. The Call methods write them into
    /// outgoing messages, and the registered handlers match incoming messages by them.
    /// </summary>
    private static int kCmdCmdShoot;
    private static int kRpcRpcShoot;
    private static int kCmdCmdLaserSight;
    private static int kRpcRpcLaserSight;
    private static int kCmdCmdReloadStart;
    private static int kRpcRpcReloadStart;
    private static int kCmdCmdReloadFinished;
    private static int kRpcRpcReloadFinished;
    private static int kCmdCmdReloadCancel;
    private static int kRpcRpcReloadCancel;
    private static int kCmdCmdSetAmmoForServer;
    private static int kCmdCmdDryFire;
    private static int kRpcRpcDryFire;



    // Use this for initialization
    void Awake()
    {
        // Fetching this in Awake means it is set before any Start or Update on this object uses
        // it.
        pScripts = GetComponent<Player_ScriptsRef>();
    }
    void Start()
    {
        // The rest pose is captured before any reload can reparent the weapon.
        weaponGMStartParrent = weaponGM.transform.parent;
        weaponGMStartLocalPos = weaponGM.transform.localPosition;
        weaponGMStartLocalEulerRot = weaponGM.transform.localEulerAngles;

        if(isLocalPlayer)
        {
            foreach(Collider col in colToDisableForLocalPlayer)
            {
                // Only the owner's copy turns these off. Other players still collide with them.
                col.enabled = false;
            }
        }

        rb = GetComponent<Rigidbody>();
        pScripts = GetComponent<Player_ScriptsRef>();
        // The laser and the model both start hidden. Update shows the model again once the pickup
        // script reports "AK".
        LaserSight(false);
        weaponGM.SetActive(false);
    }





    //====================================
    //	Update
    //====================================
    void Update()
    {
        // This runs on every copy of the player, so remote models follow each copy's own pickup
        // state.
        if (pScripts.playerPickupItemsScript.EquipedItem == "AK")
        {
            if (!weaponGM.activeSelf)//if weapon is not equiped, equip now.
            {
                Equip(true);
            }
        }
        else
        {
            if (weaponGM.activeSelf)//if weapon is not equiped but weaponGM is visable, hide now
            {
                Equip(false);
            }
            // While another item is held, nothing below runs, so no fire, zoom or reload input is
            // read.
            return;
        }

        if (isLocalPlayer)
        {
            // Input and reload handling are skipped while flying, meleeing, holding a punch or
            // throwing a grenade. Elapsed time is measured with Time.time, so a running reload
            // still counts these frames and simply finishes on the first frame after the flags
            // clear.
            if (pScripts.playerVehiclesScript.isBiplanePilot || pScripts.playerMeleeScript.isMelee || pScripts.playerMeleeScript.isPunchCockedBack || pScripts.playerThrowGrenadeScript.isThrowingGrenade) return;

            // Reload runs before the fire check. A reload that the empty-clip branch requests this
            // frame therefore begins on the next frame.
            Reload();

            //-if fire pressed----------------
            if (Input.GetButton("Fire1"))
            {
                // While Fire1 is held with both counts at zero, this tooltip is requested on every
                // frame.
                if ((ammo == 0) && (ammoInClip == 0)) pScripts.levelSettingsToPlayerScript.ToolTip("Out of ammo! Press X to drop weapon.", 3.0f, 1);

                if (ammoInClip > 0)
                {
                    // Rounds in the clip fire only once the cooldown or reload has set
                    // isReadyToShoot again.
                    if (isReadyToShoot) Shoot(false);
                }
                else//out of ammo
                {
                    // An empty clip clicks, throttled by isReadyToDryFire, and starts a reload
                    // automatically. With no reserve, ReloadStart returns before it sets
                    // hasStartedReload, so it runs each frame until ReloadFinish ends the reload
                    // 3.4 s later with no rounds moved.
                    if (isReadyToDryFire) DryFire();
                    if (!isReloading)
                    {
                        isReloading = true;
                        reloadStartTime = Time.time;
                    }
                }
            }

            //-Secondary pressed-----------
            if (Input.GetButtonDown("Fire2"))
            {
                if (isZoomed == false)
                {
                    // The aiming camera target is used only in third person. The FOV target is set
                    // in both views.
                    if (pScripts.playerCamScript.isThirdPerson)
                    {
                        pScripts.playerCamScript.CamTargetTrans = pScripts.playerCamScript.CamTrans3P_aiming;
                    }
                    pScripts.playerCamScript.cam_fov_target = pScripts.playerCamScript.CamZoomFOV;
                    // The laser is turned on here right away, and the command makes the other
                    // clients show it too.
                    LaserSight(true);
                    CallCmdLaserSight(true);
                    isZoomed = true;
                }
                else
                {
                    // Zooming out resets the camera target and hides the laser both locally and
                    // remotely.
                    pScripts.playerCamScript.ResetCamTargetTrans();
                    LaserSight(false);
                    CallCmdLaserSight(false);
                    isZoomed = false;
                }
            }
            //-Reload pressed-----------
            if (Input.GetButtonDown("Reload"))
            {
                // A full clip ignores the key. For example, at 30 of 30 nothing happens, but at 29
                // of 30 a reload starts.
                if(ammoInClip < clipSize)
                {
                    isReloading = true;
                    reloadStartTime = Time.time;
                }
            }
        }
    }
    //==============================================
    //	LaserSight
    //	switches the laser sight on and off
    //==============================================
    public void LaserSight(bool _on)
    {
        // This is called directly by the owner and by RpcLaserSight on other copies.
        if (_on)
        {
            laserTrans.gameObject.SetActive(true);
        }
        else
        {
            laserTrans.gameObject.SetActive(false);
        }
    }
    //==============================================
    //	Equip
    //==============================================
    public void Equip(bool _Equip)
    {
        // Equip(true) shows the model and sets up physics, IK and the HUD. Equip(false) undoes
        // them and cancels any reload on the owner's copy.
        if (_Equip == true)
        {
            weaponGM.SetActive(true);
            // This makes one IgnoreCollision call for each pair of weapon collider and player
            // collider. For example, 2 weapon colliders and 10 colliders under the player give 20
            // calls.
            foreach (Collider c0 in col) //cycle through all colliders of this weapon
            {
                foreach (Collider c1 in GetComponentsInChildren<Collider>()) //cycle through all colliders of the player including all children
                {
                    //ignore collision between player's mesh colliders and colliders on the rifle mesh.
                    Physics.IgnoreCollision(c0, c1, true);
                }
            }
            // Equipping always leaves the weapon ready to fire, whatever state it was left in.
            isReadyToShoot = true;
            // The pickup sound is requested with the key "M4".
            pScripts.playerPickupItemsScript.PlayPickupSound("M4");

            //-ik hands-------------
            pScripts.playerAnimScript.ikTargetLeftHand = handTargetL;
            pScripts.playerAnimScript.ikTargetRightHand = handTargetR;
            //-hud------------
            if (isLocalPlayer)
            {
                // Only the owner's HUD is shown and filled with the current counts.
                pScripts.levelSettingsToPlayerScript.AmmoHudSet.SetActive(true);
                pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();
                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
            }
        }
        if (_Equip == false)
        {
            laserTrans.gameObject.SetActive(false);
            if (isLocalPlayer)
            {
                pScripts.levelSettingsToPlayerScript.AmmoHudSet.SetActive(false);
                // Only the owner cancels here. CancelReload sends the cancel command, which makes
                // the other copies cancel through their RPC.
                if(isReloading)
                {
                    CancelReload();
                }
            }
            
            pScripts.playerAnimScript.ikTargetLeftHand = null;
            pScripts.playerAnimScript.ikTargetRightHand = null;
            // Leaving zoom restores the camera target so the camera doesn't stay on the aiming
            // view after the weapon is put away.
            if (isZoomed)
            {
                pScripts.playerCamScript.ResetCamTargetTrans();
                isZoomed = false;
            }
            // The model is hidden last, and Update reads its inactive state as not equipped.
            weaponGM.SetActive(false);
        }

    }
    //====================================
    //	PlayReloadSound
    //====================================
    public void PlayReloadSound(int start1_finish2)
    {
        // A value of 1 selects the start clip and 2 the finish clip. Any other value replays
        // whichever clip was last assigned to this source.
        if(start1_finish2 == 1) reloadAudioSource.clip = reloadClipStart;
        if (start1_finish2 == 2) reloadAudioSource.clip = reloadClipFinish;
        // Volume and pitch are randomized on each play so repeated reloads don't sound identical.
        reloadAudioSource.volume = Random.Range(0.7f, 1.0f);
        reloadAudioSource.pitch = Random.Range(0.78f, 1.1f);
        reloadAudioSource.Play();
    }
    //====================================
    //	CancelReload
    //	used if player dies during reload
    //====================================
    public void CancelReload()
    {
        // Only the owner sends the cancel command. Remote copies reach this method through
        // RpcReloadCancel, which skips the owner, so the cancel isn't sent twice.
        if(isLocalPlayer)
        {
            CallCmdReloadCancel();
        }

        // This reverses ReloadStart: it stops the animation, gives the hands and head back to IK,
        // and restores the weapon's parent and pose.
        pScripts.playerAnimScript.playAnim("Reload", false);
        pScripts.playerAnimScript.ikWeightLeftHand = 1.0f;
        pScripts.playerAnimScript.ikWeightRightHand = 1.0f;
        pScripts.playerAnimScript.HeadWeight = 1.0f;
        weaponGM.transform.parent = weaponGMStartParrent;
        weaponGM.transform.localPosition = weaponGMStartLocalPos;
        weaponGM.transform.localEulerAngles = weaponGMStartLocalEulerRot;
        isReloading = false;
        // Clearing every reload field lets the next reload request start from scratch.
        reloadStartTime = 0;
        hasStartedReload = false;
        isReadyToShoot = true;
    }
    //====================================
    //	Reload
    //====================================
    void Reload()
    {
        // Only the owner's Update calls this method. It keeps shooting blocked, starts the reload
        // once, and finishes it when the time is up.
        if (isReloading)
        {
            if (isReadyToShoot) isReadyToShoot = false;

            
            // This is safe to call every frame because hasStartedReload makes ReloadStart's
            // effects run once.
            ReloadStart();

            // Example: a reload requested at 10.0 s finishes on the first frame after 13.4 s. The
            // Mathf.Abs keeps the comparison positive.
            if((reloadStartTime > 0.1f) && (Mathf.Abs(Time.time - reloadStartTime) > reloadTime))
            {
                //do finish!
                ReloadFinish();
            }
        }
        else//not reloading
        {
            // Outside a reload, this stops a reload animation that is still flagged as playing.
            if (pScripts.playerAnimScript.playReload)//if still playing reload anim
            {
                pScripts.playerAnimScript.playAnim("Reload", false);
            }
        }
    }
    /// <summary>
    /// Disabling the component in the middle of a reload runs the cancel, so the weapon pose and IK
    /// weights are restored.
    /// </summary>
    void OnDisable()
    {
        if(isReloading)
        {
            CancelReload();
        }
    }
    /// <summary>
    /// The owner runs this from Reload, and other copies run it from RpcReloadStart. The owner-only
    /// part sends the command and leaves zoom.
    /// </summary>
    void ReloadStart()
    {
        // This early return keeps the sound, animation and reparenting to once per reload.
        if (hasStartedReload) return;
        if (isLocalPlayer)
        {
            // Sending the command before the ammo check means other copies start their reload
            // animation even when the owner has no reserve.
            CallCmdReloadStart();
            pScripts.playerCamScript.ResetCamTargetTrans();
            isZoomed = false;

            // With no reserve, only the HUD text is refreshed. The method returns before the
            // animation, sound or hasStartedReload are set.
            if (ammo <= 0)
            {
                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
                string clipCount = pScripts.levelSettingsToPlayerScript.ammoInClipText.text.ToString();
                return;
            }
        }

        PlayReloadSound(1);
        pScripts.playerAnimScript.playAnim("Reload", true);
        // IK weights of zero let the reload animation drive the hands and head instead of the
        // weapon's hand targets.
        pScripts.playerAnimScript.ikWeightLeftHand = 0.0f;
        pScripts.playerAnimScript.ikWeightRightHand = 0.0f;
        pScripts.playerAnimScript.HeadWeight = 0.0f;
        // While reloading, the weapon is parented to the grenade hand transform so it moves with
        // that hand.
        weaponGM.transform.parent = pScripts.playerThrowGrenadeScript.grenadeInHandTrans;

        hasStartedReload = true;
    }
    //==============================================
    //	ReloadFinish
    //==============================================
    void ReloadFinish()
    {
        // This runs on the owner when the reload time is up and on other copies through
        // RpcReloadFinished. The pose restore matches CancelReload.
        PlayReloadSound(2);
        pScripts.playerAnimScript.playAnim("Reload", false);
        pScripts.playerAnimScript.ikWeightLeftHand = 1.0f;
        pScripts.playerAnimScript.ikWeightRightHand = 1.0f;
        pScripts.playerAnimScript.HeadWeight = 1.0f;
        weaponGM.transform.parent = weaponGMStartParrent;
        weaponGM.transform.localPosition = weaponGMStartLocalPos;
        weaponGM.transform.localEulerAngles = weaponGMStartLocalEulerRot;
        // On every copy, so the next reload start plays again.
        hasStartedReload = false;

        if (isLocalPlayer)
        {
            // The finish command goes out before the ammo change, so other copies finish their
            // animation whatever this top-up moves.
            CallCmdReloadFinished();

            // Enough in reserve to fill the clip tops it up to clipSize. Example: 90 reserve and
            // 12 in the clip moves 18 rounds, leaving 72 and 30; less adds all that is left.
            if (ammo >= clipSize - ammoInClip)
            {
                int ammoDiff = clipSize - ammoInClip;
                ammoInClip = clipSize;
                ammo -= ammoDiff;

                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
                pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();
            }
            else if (ammo > 0)
            {
                ammoInClip += ammo;
                ammo = 0;

                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
                pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();
            }
            // On the host, this copy is already the server's, so only a remote client sends its
            // counts.
            if (!isServer)
            {
                CallCmdSetAmmoForServer(ammo, ammoInClip);
            }

            // Only the local player clears the rest of the reload state here; remote copies take
            // it from the start, finish and cancel calls.
            isReloading = false;
            // Setting reloadStartTime back to zero stops Reload from timing again until a new
            // request sets it.
            reloadStartTime = 0.0f;
            isReadyToShoot = true;
        }
    }

    //==============================================
    //	DryFire
    //	played when player is out of ammo
    //==============================================
    void DryFire()
    {
        // The owner sends the command, and other copies run this method through RpcDryFire.
        if(isLocalPlayer)
        {
            CallCmdDryFire();
        }
        
        pScripts.playerFaceAnimScript.PlayFaceAnimCall("Angry", 0.7f);

        // The dry-fire click shares reloadAudioSource with the reload sounds, so playing it
        // replaces any reload clip that is playing.
        reloadAudioSource.clip = dryFireClip;
        reloadAudioSource.volume = Random.Range(0.6f, 0.8f);
        reloadAudioSource.pitch = Random.Range(0.8f, 1.1f);
        reloadAudioSource.Play();

        isReadyToDryFire = false;
        // Invoke finds the method by its name string, so renaming SetIsReadyToDryFireToTrue needs
        // this string changed to match.
        Invoke("SetIsReadyToDryFireToTrue", 0.4f);
    }
    //==============================================
    //	SetIsReadyToDryFireToTrue
    //	DryFire has a delay before it can be played
    //	again.This allows enough time for the sound
    //	to finish
    //==============================================
    void SetIsReadyToDryFireToTrue()
    {
        isReadyToDryFire = true;
    }

    //==============================================
    //	Shoot
    //	spawns a bullet on the client and calls a
    //	command because the shoot function will only
    //	run on the server and affect isServer objects.
    //	calling the cmd allows the server to spawn
    //	the bullet.
    // _isBulletCam:	if have bullet cam follow bullet until it has a collision. (set this true when you wish to have the bullet cam follow the projectile)
    //==============================================
    void Shoot(bool _isBulletCam)
    {
        // Only the owner spawns the real bullet, spends a round and starts the fire cooldown. The
        // command then makes the other copies show the shot.
        if (isLocalPlayer)
        {
            CallCmdShoot();
            //spawn local player's affecting bullet.
            GameObject bullet = Instantiate(bulletPrefab, bulletSpawnTrans.position, bulletSpawnTrans.rotation);
            bullet.SetActive(true);

            // The clip is decremented only on the owner. The server copy of a remote player
            // decrements in CmdShoot instead.
            ammoInClip--;
            pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();

            isReadyToShoot = false;
            // After rate_of_fire seconds, CanFireAgainDelay sets isReadyToShoot again. It is
            // called by its name string.
            Invoke("CanFireAgainDelay", rate_of_fire);

            if(_isBulletCam)
            {
                // The bullet camera needs a Weapon_Bullet component on the bullet prefab. Update
                // always passes false.
                pScripts.playerCamScript.BulletCamTargetTrans = bullet.GetComponent<Weapon_Bullet>().bulletCamTrans;
            }
        }
        else//other players will not see tracers that the main player spawned, so the client should spawn a tracer.
        {
            // Remote copies reach this branch through RpcShoot and spawn only a visual tracer.
            // Their ammo counts are not changed.
            GameObject bullet = Instantiate(bulletClientTracerPrefab, bulletSpawnTrans.position, bulletSpawnTrans.rotation);
            bullet.SetActive(true);
        }

        //-play recoil------------
        pScripts.playerHelmetWobbleScript.WobbleHelmet();
        pScripts.playerFaceAnimScript.PlayFaceAnimCall("Angry", 0.7f);
        pScripts.playerWeapRecoilScript.Recoil(1.0f);
        //-muz flash----------
        MuzzleFlashLight.enabled = true;
        // The integer Random.Range excludes its maximum, so the index runs from 0 to Length - 1.
        muzFlashSelector = Random.Range(0, muzzleFlashes.Length);//randomise the selected muzzle flash for more effect
        muzzleFlashes[muzFlashSelector].enabled = true;
        muzzleFlashes[muzFlashSelector].transform.localScale = new Vector3(Random.Range(1.2f, 1.5f), Random.Range(1.2f, 1.5f), Random.Range(1.2f, 1.5f));
        // The integer overload gives a whole-degree roll from -300 to 299 around the flash's local
        // Z axis.
        muzzleFlashes[muzFlashSelector].transform.localEulerAngles = new Vector3 (0.0f, 90.0f, Random.Range(-300, 300));
        // When there is no main camera, the sprite flash is skipped because there is nothing to
        // face.
        if(Camera.main != null)
        {
            spriteFlash.transform.LookAt(Camera.main.transform.position, Vector3.up);
            float spriteFlashSize = Random.Range(0.5f, 0.7f);
            spriteFlash.transform.localScale = new Vector3(spriteFlashSize, spriteFlashSize, spriteFlashSize);
            spriteFlash.SetActive(true);
        }
        // The flash is hidden after 0.03 s. That is shorter than the 0.09 s cooldown, so on the
        // owner each flash is gone before the next shot picks a new one.
        Invoke("HideMuzzleFlashes", 0.03f);

        //-audio---------
        PlayAudioShoot();

        //-spawn shell---------
        GameObject shell = Instantiate(shellPrefab, shellEjectSpawnTrans.position, shellEjectSpawnTrans.rotation);
        Rigidbody shellRB = shell.GetComponent<Rigidbody>();
        // The impulse is applied in the shell's own space, so ejection follows the spawn
        // transform's rotation.
        shellRB.AddRelativeForce(0.28f, 0.3f, 0.0f, ForceMode.Impulse);//eject from the gun
        shellRB.AddRelativeTorque(Random.Range(10.0f, 20.0f), Random.Range(10.0f, 20.0f), Random.Range(10.0f, 20.0f), ForceMode.Impulse);//a little spin
        // The shell takes the player body's velocity so that it doesn't appear to lag behind while
        // the player moves.
        shellRB.velocity = rb.velocity; //give the shell the same velocity as the gun

    }
    //==============================================
    //	PlayAudioShoot
    //==============================================
    void PlayAudioShoot()
    {
        shootAudioSource.clip = shootClip;
        shootAudioSource.volume = Random.Range(0.6f, 0.8f);
        shootAudioSource.pitch = Random.Range(0.8f, 1.1f);
        // With linear rolloff and a maxDistance of 90, the shot fades evenly to silence at 90
        // units from the source.
        shootAudioSource.rolloffMode = AudioRolloffMode.Linear;
        shootAudioSource.maxDistance = 90.0f;
        shootAudioSource.Play();
    }
    //==============================================
    //	HideMuzzleFlashes
    //==============================================
    void HideMuzzleFlashes()
    {
        MuzzleFlashLight.enabled = false;
        // This turns off the renderer that the most recent Shoot enabled.
        muzzleFlashes[muzFlashSelector].enabled = false;
        spriteFlash.SetActive(false);
    }
    //==============================================
    //	CanFireAgainDelay
    //==============================================
    void CanFireAgainDelay()
    {
        // This is the target of the Invoke in Shoot. It is found by name.
        isReadyToShoot = true;
    }
    //==============================================
    //	DryFireSoundDelay
    //==============================================
    IEnumerator DryFireSoundDelay()
    {
        // This coroutine clears the flag, waits 0.3 s and sets it again.
        canPlayDryFireSound = false;
        yield return new WaitForSeconds(0.3f);
        canPlayDryFireSound = true;
    }
    //==============================================
    //	CmdShoot
    //==============================================
    [Command]
    void CmdShoot()
    {
        // The server relays the shot to every client. The owner's RPC handler skips it.
        CallRpcShoot();
        // Only the server's copy of a remote player's object spends a round here. Example: a
        // client's 30-round clip drops to 29 on the server. The host's own copy already
        // decremented in Shoot.
        if (!isLocalPlayer) ammoInClip--;
    }
    //==============================================
    //	RpcShoot
    //==============================================
    [ClientRpc]
    void RpcShoot()
    {
        // The owner already ran Shoot locally, so only other copies replay it and spawn a tracer.
        if (isLocalPlayer == false)
        {
            Shoot(false); // bullet
        }
    }


    //==============================================
    //	CmdLaserSight
    //==============================================
    [Command]
    void CmdLaserSight(bool _on)
    {
        // The server passes the laser state to all clients.
        CallRpcLaserSight(_on);
    }
    //==============================================
    //	RpcLaserSight
    //==============================================
    [ClientRpc]
    void RpcLaserSight(bool _on)
    {
        if (isLocalPlayer == false)
        {
            // Remote copies mirror the owner's laser state.
            LaserSight(_on);
        }
    }

    //==============================================
    //	CmdReloadStart
    //==============================================
    [Command]
    void CmdReloadStart()
    {
        // The server relays the reload start to all clients.
        CallRpcReloadStart();
    }
    //==============================================
    //	RpcReloadStart
    //==============================================
    [ClientRpc]
    void RpcReloadStart()
    {
        if (isLocalPlayer == false)
        {
            //start reload
            ReloadStart();
        }
    }
    //==============================================
    //	CmdReloadFinished
    //==============================================
    [Command]
    void CmdReloadFinished()
    {
        // The server relays the end of the reload to all clients.
        CallRpcReloadFinished();
    }

    //==============================================
    //	RpcReloadFinish
    //==============================================
    [ClientRpc]
    void RpcReloadFinished()
    {
        if (isLocalPlayer == false)
        {
            // On a remote copy, ReloadFinish only restores the pose and plays the sound, because
            // its ammo branch is limited to the owner.
            ReloadFinish();
        }
    }
    //==============================================
    //	CmdReloadCancel
    //==============================================
    [Command]
    void CmdReloadCancel()
    {
        // The server relays the cancel to all clients.
        CallRpcReloadCancel();
    }

    //==============================================
    //	RpcReloadCancel
    //==============================================
    [ClientRpc]
    void RpcReloadCancel()
    {
        if (isLocalPlayer == false)
        {
            // The remote copy restores its pose. Because isLocalPlayer is false there,
            // CancelReload does not send the command again.
            CancelReload();
        }
    }

    [Command]
    void CmdSetAmmoForServer(int _ammo, int _ammoInClip)
    {
        // a reload only moves rounds from the reserve into the clip, so the total held can not grow
        int total = Mathf.Max(ammo, 0) + Mathf.Max(ammoInClip, 0);
        // Example: the server holds 0 in reserve and 5 in the clip, so the total is 5. A claim of
        // 90 and 30 becomes a clip of min(30, 5) = 5 and a reserve of 0.
        ammoInClip = Mathf.Clamp(_ammoInClip, 0, Mathf.Min(clipSize, total));
        ammo = Mathf.Clamp(_ammo, 0, total - ammoInClip);
    }

    //==============================================
    //	CmdDryFire
    //==============================================
    [Command]
    void CmdDryFire()
    {
        // The server relays the dry-fire click to all clients.
        CallRpcDryFire();
    }

    //==============================================
    //	RpcDryFire
    //==============================================
    [ClientRpc]
    void RpcDryFire()
    {
        if (isLocalPlayer == false)
        {
            // Remote copies play the click and the angry face without sending the command again.
            DryFire();
        }
    }


#region UNity_Generated_Method
    void UNetVersion()
    {}
    /// <summary>
    /// This is the server-side entry for the shoot command. It refuses to run when no server is
    /// active.
    /// </summary>
    protected static void InvokeCmdCmdShoot(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdShoot called on client.");
            return;
        }
        ((Player_Weapon_AK)obj).CmdShoot();
    }
    /// <summary>
    /// It reads the single boolean that CallCmdLaserSight wrote after the netId.
    /// </summary>
    protected static void InvokeCmdCmdLaserSight(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdLaserSight called on client.");
            return;
        }
        ((Player_Weapon_AK)obj).CmdLaserSight(reader.ReadBoolean());
    }
    /// <summary>
    /// This is the server-side entry for the reload start command.
    /// </summary>
    protected static void InvokeCmdCmdReloadStart(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdReloadStart called on client.");
            return;
        }
        ((Player_Weapon_AK)obj).CmdReloadStart();
    }
    /// <summary>
    /// This is the server-side entry for the reload finish command.
    /// </summary>
    protected static void InvokeCmdCmdReloadFinished(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdReloadFinished called on client.");
            return;
        }
        ((Player_Weapon_AK)obj).CmdReloadFinished();
    }
    /// <summary>
    /// This is the server-side entry for the reload cancel command.
    /// </summary>
    protected static void InvokeCmdCmdReloadCancel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdReloadCancel called on client.");
            return;
        }
        ((Player_Weapon_AK)obj).CmdReloadCancel();
    }
    /// <summary>
    /// The two values are read in the order CallCmdSetAmmoForServer writes them, reserve first and
    /// clip second. Changing the order on one side only would swap them.
    /// </summary>
    protected static void InvokeCmdCmdSetAmmoForServer(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSetAmmoForServer called on client.");
            return;
        }
        ((Player_Weapon_AK)obj).CmdSetAmmoForServer((int)reader.ReadPackedUInt32(), (int)reader.ReadPackedUInt32());
    }
    /// <summary>
    /// This is the server-side entry for the dry-fire command.
    /// </summary>
    protected static void InvokeCmdCmdDryFire(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDryFire called on client.");
            return;
        }
        ((Player_Weapon_AK)obj).CmdDryFire();
    }
    /// <summary>
    /// A client that is also the server runs CmdShoot directly. Any other client builds a message
    /// and sends it.
    /// </summary>
    public void CallCmdShoot()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdShoot called on server.");
            return;
        }

        NetworkWriter writer;

        // On the host, no message is built, because the command method can run directly in the
        // same process.
        if (isServer)
        {
            CmdShoot();
            return;
        }
        writer = new NetworkWriter();
        // The message starts with two shorts, 0 and 5, then the command id, then this object's
        // netId. All the Call methods for commands share this layout.
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdShoot);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        // This is sent on channel 0 under the command's name.
        SendCommandInternal(writer, 0, "CmdShoot");
    }
    public void CallCmdLaserSight(bool _on)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdLaserSight called on server.");
            return;
        }

        NetworkWriter writer;

        if (isServer)
        {
            // Running the command directly on the host still relays the laser state to the other
            // clients through CallRpcLaserSight.
            CmdLaserSight(_on);
            return;
        }
        writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdLaserSight);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        // The argument comes after the netId, which is where InvokeCmdCmdLaserSight reads it.
        writer.Write(_on);
        SendCommandInternal(writer, 0, "CmdLaserSight");
    }
    public void CallCmdReloadStart()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdReloadStart called on server.");
            return;
        }

        NetworkWriter writer;

        if (isServer)
        {
            // On the host, the reload start goes straight to the RPC relay.
            CmdReloadStart();
            return;
        }
        writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdReloadStart);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdReloadStart");
    }
    public void CallCmdReloadFinished()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdReloadFinished called on server.");
            return;
        }

        NetworkWriter writer;

        if (isServer)
        {
            // On the host, the reload finish goes straight to the RPC relay.
            CmdReloadFinished();
            return;
        }
        writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdReloadFinished);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdReloadFinished");
    }
    public void CallCmdReloadCancel()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdReloadCancel called on server.");
            return;
        }

        NetworkWriter writer;

        if (isServer)
        {
            // On the host, the cancel goes straight to the RPC relay.
            CmdReloadCancel();
            return;
        }
        writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdReloadCancel);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdReloadCancel");
    }
    public void CallCmdSetAmmoForServer(int _ammo, int _ammoInClip)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSetAmmoForServer called on server.");
            return;
        }

        NetworkWriter writer;

        if (isServer)
        {
            // On the host, the clamp in CmdSetAmmoForServer runs directly. ReloadFinish only makes
            // this call when it is not the server.
            CmdSetAmmoForServer(_ammo, _ammoInClip);
            return;
        }
        writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdSetAmmoForServer);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        // The counts are written as packed unsigned values and cast back to int when read.
        writer.WritePackedUInt32((uint)_ammo);
        writer.WritePackedUInt32((uint)_ammoInClip);
        SendCommandInternal(writer, 0, "CmdSetAmmoForServer");
    }
    public void CallCmdDryFire()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDryFire called on server.");
            return;
        }

        NetworkWriter writer;

        if (isServer)
        {
            // On the host, the dry fire goes straight to the RPC relay.
            CmdDryFire();
            return;
        }
        writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)5);
        writer.WritePackedUInt32((uint)kCmdCmdDryFire);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendCommandInternal(writer, 0, "CmdDryFire");
    }
    /// <summary>
    /// This is the client-side entry for the shoot RPC. It refuses to run when no client is active.
    /// </summary>
    protected static void InvokeRpcRpcShoot(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcShoot called on server.");
            return;
        }
        ((Player_Weapon_AK)obj).RpcShoot();
    }
    /// <summary>
    /// It reads the boolean that CallRpcLaserSight wrote after the netId.
    /// </summary>
    protected static void InvokeRpcRpcLaserSight(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcLaserSight called on server.");
            return;
        }
        ((Player_Weapon_AK)obj).RpcLaserSight(reader.ReadBoolean());
    }
    /// <summary>
    /// This is the client-side entry for the reload start RPC.
    /// </summary>
    protected static void InvokeRpcRpcReloadStart(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcReloadStart called on server.");
            return;
        }
        ((Player_Weapon_AK)obj).RpcReloadStart();
    }
    /// <summary>
    /// This is the client-side entry for the reload finish RPC.
    /// </summary>
    protected static void InvokeRpcRpcReloadFinished(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcReloadFinished called on server.");
            return;
        }
        ((Player_Weapon_AK)obj).RpcReloadFinished();
    }
    /// <summary>
    /// This is the client-side entry for the reload cancel RPC.
    /// </summary>
    protected static void InvokeRpcRpcReloadCancel(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcReloadCancel called on server.");
            return;
        }
        ((Player_Weapon_AK)obj).RpcReloadCancel();
    }
    /// <summary>
    /// This is the client-side entry for the dry-fire RPC.
    /// </summary>
    protected static void InvokeRpcRpcDryFire(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcDryFire called on server.");
            return;
        }
        ((Player_Weapon_AK)obj).RpcDryFire();
    }
    /// <summary>
    /// Only a running server may broadcast. The message layout matches the commands except that the
    /// second short is 2.
    /// </summary>
    public void CallRpcShoot()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcShoot called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcShoot);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        // SendRPCInternal sends the message to the clients on channel 0.
        SendRPCInternal(writer, 0, "RpcShoot");
    }
    /// <summary>
    /// This broadcasts the laser state, with the boolean written after the netId.
    /// </summary>
    public void CallRpcLaserSight(bool _on)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcLaserSight called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcLaserSight);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        writer.Write(_on);
        SendRPCInternal(writer, 0, "RpcLaserSight");
    }
    /// <summary>
    /// This broadcasts the reload start to every client.
    /// </summary>
    public void CallRpcReloadStart()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcReloadStart called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcReloadStart);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcReloadStart");
    }
    /// <summary>
    /// This broadcasts the reload finish to every client.
    /// </summary>
    public void CallRpcReloadFinished()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcReloadFinished called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcReloadFinished);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcReloadFinished");
    }
    /// <summary>
    /// This broadcasts the reload cancel to every client.
    /// </summary>
    public void CallRpcReloadCancel()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcReloadCancel called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcReloadCancel);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcReloadCancel");
    }
    /// <summary>
    /// This broadcasts the dry-fire click to every client.
    /// </summary>
    public void CallRpcDryFire()
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcDryFire called on client.");
            return;
        }

        NetworkWriter writer = new NetworkWriter();
        writer.Write((short)0);
        writer.Write((short)2);
        writer.WritePackedUInt32((uint)kRpcRpcDryFire);
        writer.Write(GetComponent<NetworkIdentity>().netId);
        SendRPCInternal(writer, 0, "RpcDryFire");
    }

    /// <summary>
    /// Each id is paired with its Invoke handler here, so an incoming message carrying that id
    /// reaches the right method. The ids written by the Call methods must match the ones registered
    /// here.
    /// </summary>
    static Player_Weapon_AK()
    {
        kCmdCmdShoot = -510493232;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Player_Weapon_AK), kCmdCmdShoot, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdShoot));
        kCmdCmdLaserSight = -832430463;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Player_Weapon_AK), kCmdCmdLaserSight, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdLaserSight));
        kCmdCmdReloadStart = -438789318;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Player_Weapon_AK), kCmdCmdReloadStart, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdReloadStart));
        kCmdCmdReloadFinished = -82486630;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Player_Weapon_AK), kCmdCmdReloadFinished, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdReloadFinished));
        kCmdCmdReloadCancel = -1192807774;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Player_Weapon_AK), kCmdCmdReloadCancel, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdReloadCancel));
        kCmdCmdSetAmmoForServer = 538850987;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Player_Weapon_AK), kCmdCmdSetAmmoForServer, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdSetAmmoForServer));
        kCmdCmdDryFire = -1091079182;
        NetworkBehaviour.RegisterCommandDelegate(typeof(Player_Weapon_AK), kCmdCmdDryFire, new NetworkBehaviour.CmdDelegate(InvokeCmdCmdDryFire));
        kRpcRpcShoot = -762359878;
        NetworkBehaviour.RegisterRpcDelegate(typeof(Player_Weapon_AK), kRpcRpcShoot, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcShoot));
        kRpcRpcLaserSight = 1326313175;
        NetworkBehaviour.RegisterRpcDelegate(typeof(Player_Weapon_AK), kRpcRpcLaserSight, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcLaserSight));
        kRpcRpcReloadStart = 2057754020;
        NetworkBehaviour.RegisterRpcDelegate(typeof(Player_Weapon_AK), kRpcRpcReloadStart, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcReloadStart));
        kRpcRpcReloadFinished = -1508569104;
        NetworkBehaviour.RegisterRpcDelegate(typeof(Player_Weapon_AK), kRpcRpcReloadFinished, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcReloadFinished));
        kRpcRpcReloadCancel = -1109375624;
        NetworkBehaviour.RegisterRpcDelegate(typeof(Player_Weapon_AK), kRpcRpcReloadCancel, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcReloadCancel));
        kRpcRpcDryFire = 1678209884;
        NetworkBehaviour.RegisterRpcDelegate(typeof(Player_Weapon_AK), kRpcRpcDryFire, new NetworkBehaviour.CmdDelegate(InvokeRpcRpcDryFire));
        // The behaviour is registered under its class name with 0 as the second argument.
        NetworkCRC.RegisterBehaviour("Player_Weapon_AK", 0);
    }

    // datasync

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        // No state is synced through serialization. Everything travels as commands and RPCs, so
        // this reports that nothing was written.
        bool wrote = false;
        return wrote;
    }

    /// <summary>
    /// Nothing is serialized, so there is nothing to read back.
    /// </summary>
    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
#endregion
}
