/*
 * Runs the bazooka for one networked player: it polls the equipped item each frame to show or hide
 * the weapon. On the owning client it turns input into firing, dry-firing, zooming and timed
 * reloads. Every visible action runs locally first and is then relayed through a Command and
 * ClientRpc pair, which replays it only on the copies that are not the local player. Ammo counts
 * are kept on the owning client and pushed to the server after each reload. Explosions run damage,
 * force and knockdown checks on the shooter's client, which asks the server to apply them to other
 * players.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Player_Weapon_Bazooka : NetworkBehaviour {
    public GameObject weaponGM;
    public Transform handTargetL; //where hand goes to, left hand
    public Transform handTargetR; //where hand goes to, right hand
    public Transform bulletSpawnTrans; //where shots spawn
    public Transform muzzleFlashTrans; //where flashes spawn
    public GameObject bulletPrefab; //for height offset as well
    public Light MuzzleFlashLight; //it turns on and off
    public GameObject bulletClientTracerPrefab; //what client side bullet looks like

    public Collider[] col; //gun Colliders of the gunGM
    public Transform ZoomedCamTargetTrans;

    public GameObject spriteFlash;

    public Collider[] colToDisableForLocalPlayer;

    public GameObject ExplosionPrefab;

    /// <summary>
    /// Used as the OverlapSphere radius, as the falloff radius of every explosion impulse, and,
    /// plus 2 (so 7), as the server's range check on damage requests.
    /// </summary>
    private float explotionRadius = 5;

    /// <summary>
    /// Shared buffer, overwritten by every explosion pass on this component.
    /// </summary>
    private Collider[] hitColliders;

    public LayerMask explotionMask;
    public LayerMask lineCastMask;

    public int ammo = 5;
    public int ammoInClip = 1;
    public int clipSize = 1; //how much goes into the clip, determined my smaller number out of ammo and clipsize

    /// <summary>
    /// Passed to Invoke after each local shot, so the next shot is possible no sooner than 1.4
    /// seconds later.
    /// </summary>
    private float rate_of_fire = 1.4f; //how quickly this weapon can shot in seconds between shots

    public bool isZoomed; //am i zoomed?

    public bool isReadyToShoot = true; //is the player ready to shoot yes or no
    public bool isReloading;
    private bool hasStartedReload;
    private bool isReadyToDryFire = true;
    public bool isBeingCarriedByRocket;
    
    /// <summary>
    /// Measured against reloadStartTime in Reload(); ReloadFinish runs once more than 3.4 seconds
    /// have passed.
    /// </summary>
    private float reloadTime = 3.4f; //adjust this to be slightly less then anim
    private float reloadStartTime; // used like this (Time.time)
    
    /// <summary>
    /// Start stores the weapon's rest parent and pose. ReloadStart moves the weapon onto a hand
    /// bone, and ReloadFinish and CancelReload put it back from these values.
    /// </summary>
    private Transform weaponGMStartParrent; //they are used for when the weapon goes to the hand while reloading
    private Vector3 weaponGMStartLocalPos; //they are used for when the weapon goes to the hand while reloading
    private Vector3 weaponGMStartLocalEulerRot; //they are used for when the weapon goes to the hand while reloading

    [SerializeField]
    private AudioSource shootAudioSource;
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

    /// <summary>
    /// Suffix counter for rocket names. Names must match on every machine because rockets are later
    /// found with GameObject.Find.
    /// </summary>
    private int uniqueRocketNameIntInter;

    private Player_ScriptsRef pScripts;
    
    void Awake() {
        pScripts = GetComponent<Player_ScriptsRef>();
    }

    // Use this for initialization
    void Start() {
        // These are read before SetActive(false) so that the rest pose comes from the prefab as
        // placed.
        weaponGMStartParrent = weaponGM.transform.parent;
        weaponGMStartLocalPos = weaponGM.transform.localPosition;
        weaponGMStartLocalEulerRot = weaponGM.transform.localEulerAngles;
        
        // On the owning client these colliders are switched off. Remote copies keep them.
        if (isLocalPlayer) { //only on local player
            foreach (Collider c in colToDisableForLocalPlayer) { 
                c.enabled = false;
            }
        }
        pScripts = GetComponent<Player_ScriptsRef>();

        // The weapon starts hidden, and Update shows it once the equipped item is "Bazooka".
        weaponGM.SetActive(false);
    }

    void Update() {
        // Runs on every copy of the player, so equipping and unequipping show up for remote
        // players too. The rest of Update is skipped while the bazooka isn't equipped.
        if(pScripts.playerPickupItemsScript.EquipedItem == "Bazooka") {
            if(!weaponGM.activeSelf) {
                Equip(true);
            }
        } else {
            if(weaponGM.activeSelf) {
                Equip(false);
            }
            return;
        }
                
        if (isLocalPlayer) {
            // All bazooka input is ignored while piloting the biplane, meleeing, cocking a punch
            // or throwing a grenade, and an in-progress reload isn't advanced either.
            if (pScripts.playerVehiclesScript.isBiplanePilot || //no control while flying biplane or melee attacks
                pScripts.playerMeleeScript.isMelee ||
                pScripts.playerMeleeScript.isPunchCockedBack ||
                pScripts.playerThrowGrenadeScript.isThrowingGrenade)
                return;

            // Called every frame so a started reload can run its timer and finish even when no
            // button is pressed.
            Reload();
                         
            if (Input.GetButtonDown("Fire1")) {
                if (ammo == 0 && ammoInClip == 0) {
                    pScripts.levelSettingsToPlayerScript.ToolTip("Out of ammo! Press X to drop weapon.", 3, 1);
                }

                if (ammoInClip > 0) { //make sure we have ammo
                    if (isReadyToShoot) { //make sure we are ready to shoot based on fire rate
                        // The name is built from the player object's name and the counter. For
                        // example, the first shots of a player named P give Pr0, Pr1 and so on.
                        // After Pr99 the counter is set to 0 and then incremented, so the cycle
                        // continues from Pr1.
                        string uniqueRocketName = transform.name + "r" + uniqueRocketNameIntInter.ToString();
                        if (uniqueRocketNameIntInter == 99) uniqueRocketNameIntInter = 0;
                        uniqueRocketNameIntInter += 1;

                        //is player holding run and zoomed in while shooting?
                        if (Input.GetButton("Run") && isZoomed) {
                            // Shooting while holding Run and zoomed makes the camera follow the
                            // rocket (see Shoot). Otherwise it is a normal shot.
                            Shoot(true, bulletSpawnTrans.position, bulletSpawnTrans.rotation, uniqueRocketName); //shooting fast
                        } else Shoot(false, bulletSpawnTrans.position, bulletSpawnTrans.rotation, uniqueRocketName);

                        // Shoot has already decremented ammoInClip. With the default clipSize of
                        // 1, every shot empties the clip, so every shot starts an automatic
                        // reload.
                        if (ammoInClip < clipSize) { //if clip isn't full, reload when fired
                            isReloading = true;
                            reloadStartTime = Time.time;
                        }
                    }
                } else {
                    // Dry fire is limited to once per 0.4 seconds by DryFire's own Invoke.
                    if (isReadyToDryFire) {
                        DryFire();
                    }

                    // The check keeps repeated clicks during a reload from restarting the reload
                    // timer.
                    if (!isReloading) {
                        isReloading = true; //relaod if out of ammo in clip
                        reloadStartTime = Time.time;
                    }
                }
            }

            if (Input.GetButtonDown("Fire2")) {
                // Zoom can't be toggled during a reload, and ReloadStart already forces zoom off.
                if(!isReloading) {
                    if (!isZoomed) {
                        pScripts.playerCamScript.CamTargetTrans = ZoomedCamTargetTrans;
                        isZoomed = true;
                    } else {
                        pScripts.playerCamScript.ResetCamTargetTrans();
                        isZoomed = false;
                    }
                }
            }

            // A manual reload only starts when the clip is below clipSize. Pressing again
            // mid-reload resets reloadStartTime and so restarts the 3.4 second timer.
            if (Input.GetButtonDown("Reload")) {
                if (ammoInClip < clipSize) {
                    isReloading = true;
                    reloadStartTime = Time.time;
                }
            }
        }//---end of isLocalPlayer --------------------------------------
    }

    /// <summary>
    /// An argument of 1 picks the start clip and 2 the finish clip. Any other value replays
    /// whichever clip was set last.
    /// </summary>
    public void PlayReloadSound(int start1_finish2) {
        if(start1_finish2 == 1) {
            reloadAudioSource.clip = reloadClipStart;
        }
        if (start1_finish2 == 2) {
            reloadAudioSource.clip = reloadClipFinish;
        }

        // Random volume and pitch vary repeated reload sounds.
        reloadAudioSource.volume = Random.Range(0.7f, 1.0f);
        reloadAudioSource.pitch = Random.Range(0.78f, 1.1f);
        reloadAudioSource.Play();
    }

    /// <summary>
    /// Called from Update on every copy whenever the equipped item and the weapon's visibility
    /// disagree.
    /// </summary>
    public void Equip(bool _Equip) {
        if(_Equip) {
            //enable weapon
            weaponGM.SetActive(true);

            // Firing is re-enabled on equip, in case the weapon was put away while a fire delay or
            // reload had it off.
            isReadyToShoot = true;

            pScripts.playerPickupItemsScript.PlayPickupSound("M4");

            pScripts.playerAnimScript.ikTargetLeftHand = handTargetL; //where hand goes to, left hand ik
            pScripts.playerAnimScript.ikTargetRightHand = handTargetR; //where hand goes to, right hand ik

            if (isLocalPlayer) {
                // A 0.7 multiplier slows the carrier. Equip(false) restores it to 1.
                pScripts.playerMovementScript.moveSpeedMultiplyer = 0.7f; //slowest ex: m4 base move with m4 = 0.3 + 0.7 = 1

                pScripts.levelSettingsToPlayerScript.AmmoHudSet.SetActive(true);
                pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();
                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
            }
        } else {
            //disable weapon
            if (isLocalPlayer) {
                pScripts.levelSettingsToPlayerScript.AmmoHudSet.SetActive(false);
                pScripts.playerMovementScript.moveSpeedMultiplyer = 1;

                // A reload in progress is cancelled so the weapon goes back to its rest parent
                // before being hidden, and so remote copies are told to cancel too.
                if (isReloading) CancelReload();
            }

            pScripts.playerAnimScript.ikTargetLeftHand = null;
            pScripts.playerAnimScript.ikTargetRightHand = null;

            // This runs on every copy, so a zoomed camera target is reset even where it was never
            // set.
            if (isZoomed) {
                pScripts.playerCamScript.ResetCamTargetTrans();
                isZoomed = false;
            }

            //disable weapon
            weaponGM.SetActive(false);
        }
    }

    //player_melee script also has parallel script of this name -- cancel reload so we don't bug out during melee or when used as carweapon
    public void CancelReload() {
        // Only the owner relays the cancel. Remote copies reach this method through
        // RpcReloadCancel, which skips the local player, so the cancel isn't sent twice.
        if (isLocalPlayer) CmdReloadCancel();
        pScripts.playerAnimScript.playAnim("Reload", false);
        pScripts.playerAnimScript.ikWeightLeftHand = 1;
        pScripts.playerAnimScript.ikWeightRightHand = 1;
        pScripts.playerAnimScript.HeadWeight = 1f;
        // Undoes the reparenting to the hand bone that ReloadStart did, restoring the stored rest
        // parent and pose.
        weaponGM.transform.parent = weaponGMStartParrent;
        weaponGM.transform.localPosition = weaponGMStartLocalPos;
        weaponGM.transform.localEulerAngles = weaponGMStartLocalEulerRot;
        isReloading = false;
        reloadStartTime = 0;
        hasStartedReload = false;
        isReadyToShoot = true;
    }

    /// <summary>
    /// Called each frame from Update on the owning client only. Remote copies start and finish
    /// reloads through the RPCs instead.
    /// </summary>
    void Reload() {
        if (isReloading) {
            // Firing stays blocked for the whole reload. ReloadFinish or CancelReload turns it
            // back on.
            if (isReadyToShoot) isReadyToShoot = false;
            
            ReloadStart();

            // The check skips the timer while reloadStartTime is still at its reset value of 0.
            // For example, a start at 10.0 finishes on the first frame after 13.4.
            if (reloadStartTime > 0.1f) {
                if (Mathf.Abs(Time.time - reloadStartTime) > reloadTime) ReloadFinish();
            }
        } else {
            // When not reloading, a reload animation still flagged as playing is stopped, for
            // example after the weapon was re-equipped.
            if (pScripts.playerAnimScript.playReload) {
                pScripts.playerAnimScript.playAnim("Reload", false);
            }
        }
    }

    /// <summary>
    /// A reload in progress is cancelled when the component or object is disabled, so the weapon
    /// isn't left parented to the hand bone.
    /// </summary>
    void OnDisable() {
        if(isReloading) CancelReload();
    }

    //client and hosting version
    void ReloadStart(){       
        // Reload() calls this every frame of a reload, so the flag makes the body run once per
        // reload. ReloadFinish and CancelReload clear the flag.
        if (hasStartedReload) { return; } //this function can occur many times but will only run once
        if (isLocalPlayer) {
            CmdReloadStart();            
            pScripts.playerCamScript.ResetCamTargetTrans();
            isZoomed = false;

            // With no reserve ammo the method returns before hasStartedReload is set. The command
            // and camera reset therefore repeat on each frame of this reload, and no animation
            // plays.
            if (ammo <= 0) { //make sure we have ammo
                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
                pScripts.levelSettingsToPlayerScript.ammoInClipText.text.ToString();
                return; //out of ammo
            }
        }

        PlayReloadSound(1);
        pScripts.playerAnimScript.playAnim("Reload", true);
        pScripts.playerAnimScript.ikWeightLeftHand = 0f;
        pScripts.playerAnimScript.ikWeightRightHand = 0f;
        pScripts.playerAnimScript.HeadWeight = 0f; //even if local player we need this
        // Hand IK weights drop to 0 so the reload animation drives the hands, and the weapon is
        // parented to the hand bone so it moves with them.
        weaponGM.transform.parent = pScripts.playerThrowGrenadeScript.grenadeInHandTrans; //set free parrent of gun to hand bone to animate with reload anim

        hasStartedReload = true; 
    }

    //client and hosting version
    void ReloadFinish(){      
        // Runs on the owner when the timer expires and on remote copies through RpcReloadFinished.
        // Only the owner changes ammo counts and reload flags.
        PlayReloadSound(2);
        pScripts.playerAnimScript.playAnim("Reload", false);
        pScripts.playerAnimScript.ikWeightLeftHand = 1;
        pScripts.playerAnimScript.ikWeightRightHand = 1;
        pScripts.playerAnimScript.HeadWeight = 1f;
        weaponGM.transform.parent = weaponGMStartParrent; //set gun parrnet back to org one
        weaponGM.transform.localPosition = weaponGMStartLocalPos;
        weaponGM.transform.localEulerAngles = weaponGMStartLocalEulerRot;
        hasStartedReload = false; //on every copy, so the next reload start plays again
        if (isLocalPlayer) {
            CmdReloadFinished();
            // Example with clipSize 1, ammoInClip 0 and ammo 5: ammoNeeded is 1, the clip becomes
            // 1 and ammo becomes 4. With ammo 0, neither branch changes anything and the reload
            // just ends.
            if (ammo >= clipSize) { //if got enough in clip
                int ammoNeeded = clipSize - ammoInClip; //clipSize == 10, ammoInClip == 5 for ex.
                ammoInClip = clipSize; //ammoInClip == 10
                ammo -= ammoNeeded;
                pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
                pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();
            } else { //if got less then we need in clip
                if (ammo > 0) {
                    ammoInClip = ammo; //there for clip size becomes our ammo
                    ammo = 0;
                    pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString();
                    pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString();
                }
            }
            // A non-host client holds the authoritative counts, so it copies them to its
            // server-side instance here. On the host both are the same object.
            if (!isServer) CmdSetAmmoForServer(ammo, ammoInClip); //hosting take care of it in previous line

            isReloading = false;
            reloadStartTime = 0;
            isReadyToShoot = true; //must be reset or the weapon won't fire again
        }
    }

    /// <summary>
    /// Face animation and sound play on every copy. Only the owner relays the dry fire to others.
    /// </summary>
    void DryFire() {
        if (isLocalPlayer) CmdDryFire();
        pScripts.playerFaceAnimScript.PlayFaceAnimCall("Angry", 0.7f);
        reloadAudioSource.clip = dryFireClip;
        reloadAudioSource.volume = Random.Range(0.6f, 0.8f);
        reloadAudioSource.pitch = Random.Range(0.8f, 1.1f);
        reloadAudioSource.Play();

        isReadyToDryFire = false;
        // The flag is re-enabled by name after 0.4 seconds.
        Invoke("SetIsReadyToDryFireToTrue", 0.4f);
    }

    void SetIsReadyToDryFireToTrue() {
        isReadyToDryFire = true;
    }

    //client and hosting version
    private void Shoot(bool _isBulletCam, Vector3 _bulletPos, Quaternion _bulletRot, string _uniqueRocketName) {
        // The owner spawns the real rocket, spends ammo and starts the fire-rate delay. Remote
        // copies reached through RpcShoot only spawn the visual tracer under the same name, so
        // later lookups by name find the right object everywhere.
        if (isLocalPlayer) { //if local player take care of it all
            CmdShoot(_bulletPos, _bulletRot, _uniqueRocketName); //let everyone else know

            GameObject newBullet = Instantiate(bulletPrefab, _bulletPos, _bulletRot) as GameObject; //make a local copy for the player
            newBullet.transform.name = _uniqueRocketName;
            newBullet.SetActive(true); //sets it to active then gets brought into play

            ammoInClip--; //decriment be one 
            pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString(); //set is ui
            isReadyToShoot = false; //prep for delay to set up for delay
            Invoke("CanFireAgainDelay", rate_of_fire); //start the delay

            //makes camera attach to bullet! :)
            if (_isBulletCam) {
                // The camera is unparented from the player and follows the rocket's camera
                // transform.
                pScripts.playerCamScript.BulletCamTargetTrans = newBullet.GetComponent<Weapon_Rocket>().bulletCamTrans;
                pScripts.playerCamScript.PlayerCam.transform.parent = null;
            }
        } else { //if not local player spawn the client side tracer
            GameObject newBullet = Instantiate(bulletClientTracerPrefab, _bulletPos, _bulletRot) as GameObject; //make a local copy for the player
            newBullet.transform.name = _uniqueRocketName;
            newBullet.SetActive(true); //sets it to active then gets brought into play
        }

        // Helmet wobble, face animation, recoil and sound run on every copy for both branches.
        pScripts.playerHelmetWobbleScript.WobbleHelmet();
        pScripts.playerFaceAnimScript.PlayFaceAnimCall("Angry", 0.7f);
        pScripts.playerWeapRecoilScript.Recoil(2.5f);

        PlayAudioShoot();
    }

    /// <summary>
    /// Linear rolloff up to 90 units, with random volume and pitch per shot.
    /// </summary>
    private void PlayAudioShoot() {
        shootAudioSource.clip = shootClip;
        shootAudioSource.volume = Random.Range(0.6f, 0.8f);
        shootAudioSource.pitch = Random.Range(0.8f, 1.1f);
        shootAudioSource.rolloffMode = AudioRolloffMode.Linear;
        shootAudioSource.maxDistance = 90;
        shootAudioSource.Play();
    }

    private void HideMuzzleFlashes() {
        // Turns off both the muzzle flash light and the flash sprite.
        MuzzleFlashLight.enabled = false;
        spriteFlash.SetActive(false);
    }

    /// <summary>
    /// Invoked rate_of_fire seconds after a local shot.
    /// </summary>
    void CanFireAgainDelay() {
        isReadyToShoot = true;
    }

    //------------------------------------- Networks Commands and Rpcs, Calls -------------

    #region ShootSync - fire a bullet and show muzzle flare, CLIENT INFO

    [Command]
    void CmdShoot(Vector3 _bulletPos, Quaternion _bulletRot, string _uniqueRocketName) { //client send this to server
        // On the server instance of a remote client's player, ammoInClip is decremented to mirror
        // the client. On the host's own player, Shoot already did it.
        RpcShoot(_bulletPos, _bulletRot, _uniqueRocketName); //host sends this to everyone else
        if (!isLocalPlayer) ammoInClip--; //decriment be one //we only need to do this for clients
    }

    /// <summary>
    /// The local player skips this because it already ran Shoot with the real rocket.
    /// </summary>
    [ClientRpc]
    void RpcShoot(Vector3 _bulletPos, Quaternion _bulletRot, string _uniqueRocketName) { //host sends RPC srv calls a rpc all non-local players recieve this
        if (!isLocalPlayer) Shoot(false, _bulletPos, _bulletRot, _uniqueRocketName);
    }
    #endregion ShootSync - fire a bullet and show muzzle flare, CLIENT INFO

    #region ReloadSync - start and finish reload animations and play sounds from transformation of gun from regular to hand hold

    /// <summary>
    /// The start, finish and cancel pairs below all follow the same pattern: the owner has already
    /// acted, the server broadcasts, and only non-local copies replay the method.
    /// </summary>
    [Command]
    void CmdReloadStart() {
        RpcReloadStart(); //srv send this to all - except client should have already done this in reload() func
    }

    [ClientRpc]
    void RpcReloadStart() {
        if (!isLocalPlayer) ReloadStart();
    }

    [Command]
    void CmdReloadFinished() {
        RpcReloadFinished();
    }

    [ClientRpc]
    void RpcReloadFinished() {
        if (!isLocalPlayer) ReloadFinish();
    }

    [Command]
    void CmdReloadCancel() {
        RpcReloadCancel();
    }

    [ClientRpc]
    void RpcReloadCancel() {
        if (!isLocalPlayer) CancelReload();
    }

    //NOTE this deals with the ammo counts on this server, because local client has its own
    //information and updates itself as well as the server, i.e. decrementing ammo in clip (ammoInCip) when shooting,
    //and increments ammoInClip and decrements ammo when reloading, so this function resets the srv version to the
    //local copy
    [Command]
    void CmdSetAmmoForServer(int _ammo, int _ammoInClip) {
        // Overwrites the server copy with the client's values after a reload. It isn't called on
        // the host.
        this.ammo = _ammo;
        this.ammoInClip = _ammoInClip;
    }

    /// <summary>
    /// Dry fire follows the same relay pattern, so remote players hear the click.
    /// </summary>
    [Command]
    void CmdDryFire() {
        RpcDryFire();
    }

    [ClientRpc]
    void RpcDryFire() {
        if (!isLocalPlayer) DryFire();
    }
    #endregion ReloadSync - start and finish reload animations and play sounds from transformation of gun from regular to hand hold

    #region ExplosionSync
    /// <summary>
    /// Entry point on the shooter's side. It spawns the explosion effect, runs damage and force
    /// locally, then relays the explosion so other clients show it through RpcExplode.
    /// </summary>
    public void Explode(Vector3 _pos, string _rocketName, string nameOfplayerWhoShotThisRocket) {
        GameObject grenadeBoom = Instantiate(ExplosionPrefab, _pos, Quaternion.Euler(Vector3.zero)) as GameObject;
        ExplodeLocalPlayerSide(_pos, nameOfplayerWhoShotThisRocket);
        CmdExplode(_pos, _rocketName);
    }

    /// <summary>
    /// Only the shooter's client runs this. Effects on other players go through server commands,
    /// and world objects are changed directly here.
    /// </summary>
    void ExplodeLocalPlayerSide(Vector3 _pos, string nameOfplayerWhoShotThisRocket) {
        bool didHitPlayer = false;
        // Example: everything on explotionMask within 5 units of the blast.
        hitColliders = Physics.OverlapSphere(_pos, explotionRadius, explotionMask);

        foreach (var hitCol in hitColliders) {
            // One player can have several hitbox colliders. CanAcceptDamageFrom decides per hitbox
            // whether damage from this shooter is taken.
            if (hitCol.CompareTag("PlayerHitboxes")) {
                
                Player_Hitboxes hitbox = hitCol.GetComponent<Player_Hitboxes>();
                if (hitbox.hitBoxPScripts.playerHitBoxLimitScript.CanAcceptDamageFrom(nameOfplayerWhoShotThisRocket)) {

                    bool canSeeExplosion = false;
                    // The line starts 0.15 above the blast point and ends at the hit player's root
                    // transform. Anything on lineCastMask in between blocks damage, force and
                    // knockdown for that player.
                    if (!Physics.Linecast(_pos + new Vector3(0, 0.15f, 0), hitCol.GetComponent<Player_Hitboxes>().hitBoxPScripts.transform.position, lineCastMask)) canSeeExplosion = true;

                    if (canSeeExplosion) { //if the player that is getting hit can see the hit
                        float distFromExp = Vector3.Distance(hitCol.transform.position, _pos);
                        CmdAddExplosionForceToHitPlayer(hitbox.playerID.name, 400, _pos, explotionRadius);

                        // Damage falls off as 150 over distance. For example, 3 units gives 50, 1
                        // unit gives 150 and 0.5 gives 300. Force and the damage command are still
                        // sent when friendly fire zeroes the damage.
                        int damageToAdd = Mathf.RoundToInt(150 / Vector3.Distance(hitCol.gameObject.transform.position, _pos));
                        // With friendly fire off, a teammate gets 0 damage. The shooter is on
                        // their own team, so they also get 0.
                        if(!pScripts.levelSettingsToPlayerScript.friendlyFire && pScripts.playerTeamScript.team1or2 == hitbox.hitBoxPScripts.playerTeamScript.team1or2) {
                            damageToAdd = 0;
                        }

                        // The only difference within 1.1 units is damageEffectID 1 instead of 0.
                        // The 2 marks the cause as a grenade-type blast.
                        if (Vector3.Distance(hitCol.gameObject.transform.position, _pos) < 1.1f) { //if close enough deliver full blast rocket damage
                            //point blank 1.1 feet or less
                            CmdMakePlayerCallTakeDamageFromServer(hitbox.playerID.name, damageToAdd, nameOfplayerWhoShotThisRocket, 0, 2, 1, _pos);
                        } else {
                            //outside point blank 1.1 feet
                            CmdMakePlayerCallTakeDamageFromServer(hitbox.playerID.name, damageToAdd, nameOfplayerWhoShotThisRocket, 0, 2, 0, _pos);
                        }

                        // The knockdown uses the hitbox collider's own distance, so it applies up
                        // to 4 units, closer than the 5 unit damage radius.
                        if(distFromExp < 4) {
                            pScripts.playerShootScript.CmdKnockOverPlayerAndApplyForce(hitbox.playerID.name, _pos, Vector3.zero);
                        }
                    }
                }
                // This is set for any player hitbox, even one that was refused or hidden, so the
                // generic rigidbody push below skips player colliders.
                didHitPlayer = true;
            }

            // AI hitboxes in range die outright, with no distance falloff or line of sight check.
            if(hitCol.tag == "AIHitboxes") {
                hitCol.GetComponent<Player_Hitboxes>().playerID.GetComponent<AI_Player_Death>().AIPlayerDie(_pos, 2);
            }
            
            if (hitCol.tag == "BBreakPiece") { //work of BuildingBreaking3
                // Same 150 over distance falloff as for players. For example, a piece 2 units away
                // takes 75.
                int damageToAdd = Mathf.RoundToInt(150 / Vector3.Distance(hitCol.gameObject.transform.position, _pos)); //closer you are the more damage, weapons will do different damage
                hitCol.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(damageToAdd); 
                hitCol.GetComponent<Rigidbody>().AddExplosionForce(100, _pos, explotionRadius, 0, ForceMode.Impulse);
            }

            // The flag is reset at the end of each iteration, so this only concerns the current
            // collider.
            if (!didHitPlayer && hitCol.attachedRigidbody != null)
                hitCol.attachedRigidbody.AddExplosionForce(100, _pos, explotionRadius, 0, ForceMode.Impulse);
            
            
            if(hitCol.tag == "Tree") {
                // Trees use 600 over distance. For example, 4 units gives 150 damage.
                int damageToAdd = Mathf.RoundToInt((600) / Vector3.Distance(hitCol.gameObject.transform.position, _pos));
                hitCol.GetComponentInParent<Environment_Tree>().DamageTree(damageToAdd);
            }

            if (hitCol.tag == "Vehicle") {
                string vehicleName = hitCol.transform.name;
                // Vehicles use 50 over distance. For example, 2 units gives 25, which is reported
                // to the server by vehicle name.
                int damageToVehicle = Mathf.RoundToInt(50 / Vector3.Distance(hitCol.gameObject.transform.position, _pos));
                // The command is sent through this player's own object, found by its name.
                GameObject.Find(transform.name).GetComponent<Player_Shoot_secondAttempt>().CmdTellServerBiplaneWasShot(vehicleName, damageToVehicle);
                hitCol.attachedRigidbody.AddExplosionForce(100, _pos, explotionRadius, 0, ForceMode.Impulse);
            }
            didHitPlayer = false;
        }
    }

    /// <summary>
    /// The server finds the target player by name and has its Player_ThrowGrenade component
    /// broadcast the impulse. An unknown name does nothing.
    /// </summary>
    [Command]
    void CmdAddExplosionForceToHitPlayer(string _playerToApplyForceTo, float _force, Vector3 _explosionPos, float explosionRadius) {
        GameObject playerID = GameObject.Find(_playerToApplyForceTo);
        if (playerID != null) {
            playerID.GetComponent<Player_ThrowGrenade>().CallRpcAddExplosionForceToHitPlayer(_force, _explosionPos, explosionRadius);
        }
    }

    /// <summary>
    /// Applies the impulse to this player's rigidbody on every copy that receives it.
    /// </summary>
    [ClientRpc]
    public void RpcAddExplosionForceToHitPlayer(float _force, Vector3 _explosionPos, float explosionRadius) {
        pScripts.rb.AddExplosionForce(_force, _explosionPos, explosionRadius, 0, ForceMode.Impulse);
    }

    /// <summary>
    /// Runs on the server. _addForceToRagdoll carries the explosion position, which is also used
    /// for the range check below.
    /// </summary>
    [Command]
    void CmdMakePlayerCallTakeDamageFromServer(string _nameOfPlayerToTakeDamage, int _damage, string _damagerID, int _bulletDist, int _causeOfDamageID_2grenade, int _damageEffectID, Vector3 _addForceToRagdoll) {
        GameObject playerIDSrv = GameObject.Find(_nameOfPlayerToTakeDamage);
        //the server takes a blast only from its shooter (this player, or the one whose rocket carried it) and on a player within its reach
        if ((_damagerID != transform.name && _damagerID != pScripts.playerPushedByRocketScript.playerWhoShotTheRocket) || _damage < 0
            || (playerIDSrv != null && Vector3.Distance(playerIDSrv.transform.position, _addForceToRagdoll) > explotionRadius + 2)) return;
        // The range check is skipped when no player has the name, and that case only logs.
        if(playerIDSrv != null) {
            playerIDSrv.GetComponent<Player_Health>().TakeDamage(_damage, _damagerID, _bulletDist, _causeOfDamageID_2grenade, _damageEffectID, _addForceToRagdoll);
        } else { DebugConsole.Log("CmdMakePlayerCallTakeDamageFromServer failded because player to damage by name not found"); }
    }

    /// <summary>
    /// Remote clients show the blast here. They damage break pieces and push vehicles, but they do
    /// nothing to players, AI or trees.
    /// </summary>
    void ExplodeClientSide(Vector3 _pos, string _rocketName) {
        GameObject grenadeBoom = Instantiate(ExplosionPrefab, _pos, Quaternion.Euler(new Vector3(0,0,0))) as GameObject;

        hitColliders = Physics.OverlapSphere(_pos, explotionRadius, explotionMask);

        foreach (var hitCol in hitColliders) {
            if (hitCol.tag == "BBreakPiece") { //work of BuildingBreaking3
                int damageToAdd = Mathf.RoundToInt(150 / Vector3.Distance(hitCol.gameObject.transform.position, _pos)); //closer you are the more damage, weapons will do different damage
                hitCol.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(damageToAdd);
                hitCol.GetComponent<Rigidbody>().AddExplosionForce(100, _pos, explotionRadius, 0, ForceMode.Impulse);
            }

            if (hitCol.tag == "Vehicle") {
                hitCol.attachedRigidbody.AddExplosionForce(100, _pos, explotionRadius, 0, ForceMode.Impulse);
            }
        }
    }

    /// <summary>
    /// Relays the owner's explosion to all clients.
    /// </summary>
    [Command]
    void CmdExplode(Vector3 _pos, string _rocketName) {
        RpcExplode(_pos, _rocketName);
    }

    [ClientRpc]
    void RpcExplode(Vector3 _pos, string _rocketName) {
        //make sure local player doesnt run cause he already ran the rocket/LocalExplode  function
        if (isLocalPlayer) return;

        ExplodeClientSide(_pos, _rocketName);

        // On remote clients the rocket or tracer with this name is removed here, since the owner's
        // Explode doesn't destroy it on other machines.
        GameObject rocketGameObject = GameObject.Find(_rocketName);

        //NOTE this is a work around to getting rid of rockets, that where not destroyed
        //for the host for some reason, this makes ever none local client run the rockets DestroyRocketShotInAir
        if (rocketGameObject != null) {
            rocketGameObject.GetComponent<Weapon_Rocket>().DestroyRocketShotInAir();
        }
    }

    /// <summary>
    /// The server finds the rocket owner's player object by name and sends the RPC through that
    /// object's bazooka component. The RPC then runs on the owner's object on every client.
    /// </summary>
    [Command]
    public void CmdShootLiveRocketOutOfAir(string _RocketName, string _playerWhoOwnsRocket) {
        GameObject playerID = GameObject.Find(_playerWhoOwnsRocket);
        if(playerID != null) {
            playerID.GetComponent<Player_Weapon_Bazooka>().RpcShootLiveRocketOutOfAir(_RocketName);
        }
    }

    [ClientRpc]
    public void RpcShootLiveRocketOutOfAir(string _RocketName) {
        // Every client removes its copy of the rocket. Only the owner's client then runs Explode,
        // whose CmdExplode shows the blast on everyone else.
        GameObject rocketGameObject = GameObject.Find(_RocketName);

        if(rocketGameObject != null) {
            rocketGameObject.GetComponent<Weapon_Rocket>().DestroyRocketShotInAir();
            //only the owner explodes it; the others see it through RpcExplode
            if (isLocalPlayer) Explode(rocketGameObject.transform.position, _RocketName, transform.name); //make local copy of whats happening, then rpc to client side of biplane
        }
    }
    #endregion ExplosionSync
}
