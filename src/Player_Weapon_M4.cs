/*
 * Drives an equippable rifle for a networked player. Each frame, Update checks whether the pickup
 * script reports "M4" as the equipped item and shows or hides the weapon to match. For the owning
 * player, Update also turns Fire1, Fire2 and Reload input into shooting, zooming and reloading.
 * Each action runs locally first; then a Command asks the server to send a ClientRpc, so every
 * other copy of this player replays the same visuals and sounds. Ammo counts change only on the
 * owner, and the server copy is kept in step by CmdShoot and CmdSetAmmoForServer.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Player_Weapon_M4 : NetworkBehaviour {

	public GameObject weaponGM;

	public Transform handTargetL;
	public Transform handTargetR;
    public Transform bulletSpawnTrans;
    public Transform shellEjectSpawnTrans;
    public Transform muzzleFlashTrans;

	public GameObject bulletPrefab;

	public MeshRenderer[] muzzleFlashes;

	/// <summary>
	/// Index of the flash mesh shown by the last Shoot. HideMuzzleFlashes reads it to turn that
	/// same mesh off, so it must keep its value between the two calls.
	/// </summary>
	private int muzFlashSelector;

	public Light MuzzleFlashLight;

	public GameObject shellPrefab;

	public GameObject bulletClientTracerPrefab;

	/// <summary>
	/// Weapon colliders that Equip sets to ignore every collider under this player, so the held gun
	/// does not push its own owner.
	/// </summary>
	public Collider[] col;

    private Rigidbody rb;

	public Transform ZoomedCamTargetTrans;

	public Transform laserTrans;
	public GameObject spriteFlash;

	public Collider[] colToDisableForLocalPlayer;

	/// <summary>
	/// Parent and local pose captured in Start. ReloadFinish and CancelReload restore them after
	/// ReloadStart has reparented the weapon to the grenade hand.
	/// </summary>
	private Transform weaponGMStartParrent;
	private Vector3 weaponGMStartLocalPos;
	private Vector3 weaponGMStartLocalEulerRot;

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

	public GameObject ammoHudSet;
	public Text ammoText;
	public Text ammoInClipsTexts;

	public int ammo = 90;
	public int ammoInClip = 30;
	public int clipSize = 30;

	public AudioSource ShotOutOfHandsAudioSource;

    /// <summary>
    /// Seconds between automatic shots while Fire1 is held. Shoot clears isReadyToShoot, and
    /// CanFireAgainDelay sets it again after this delay, which gives about 11 shots per second.
    /// </summary>
    private float rate_of_fire = 0.09f;

    public bool isReadyToShoot = true;
	private bool canPlayDryFireSound = true;
	private bool isReadyToDryFire = true;

	public bool isZoomed = false;
	public bool isReloading = false;
	private bool hasStartedReload = false;
	private float reloadTime = 3.4f;
	/// <summary>
	/// Time.time when a reload was requested. Zero means no reload is pending, so Reload requires a
	/// value above 0.1 before finishing.
	/// </summary>
	private float reloadStartTime;

	private Player_ScriptsRef pScripts;

	void Awake () {
		pScripts = GetComponent<Player_ScriptsRef> ();
	}

    void Start() {

		weaponGMStartParrent = weaponGM.transform.parent;
		weaponGMStartLocalPos = weaponGM.transform.localPosition;
		weaponGMStartLocalEulerRot = weaponGM.transform.localEulerAngles;

		// Only the owner disables these colliders; other clients keep them on for this player.
		if (isLocalPlayer) {
			foreach (Collider _col in colToDisableForLocalPlayer) {
				_col.enabled = false;
			}
		}
        rb = GetComponent<Rigidbody>();
		LaserSight (false);
		weaponGM.SetActive (false);
    }

	void Update () {

		// Equip runs only when the state changes, because it reapplies the collision ignores and
		// plays the pickup sound each time.
		if (pScripts.playerPickupItemsScript.EquipedItem == "M4") {
			if (!weaponGM.activeSelf) {
				Equip (true);
			}
		} else {
			if (weaponGM.activeSelf) {
				Equip (false);
			}
			return;
		}

		// Input handling is for the owner only; remote copies act only through the Rpc methods
		// below.
		if (isLocalPlayer) {
			if (pScripts.playerVehiclesScript.isBiplanePilot) {
				return;
			}
			if (pScripts.playerMeleeScript.isMelee || pScripts.playerMeleeScript.isPunchCockedBack || pScripts.playerThrowGrenadeScript.isThrowingGrenade) {
				return;
			}
			// Runs before firing is checked, so a pending reload has already cleared
			// isReadyToShoot in this frame.
			Reload ();
			if (Input.GetButton ("Fire1")) {
				if (ammo == 0 && ammoInClip == 0) {
					pScripts.levelSettingsToPlayerScript.ToolTip ("Out of ammo! Press X to drop weapon.", 3.0f, 1);
				}
				if (ammoInClip > 0) {
					if (isReadyToShoot) {
						Shoot (false);
					}
				} else {
					// With an empty magazine, the weapon clicks dry at most every 0.4 seconds and
					// requests a reload. With no reserve either, ReloadStart only refreshes the
					// counts, and after reloadTime ReloadFinish clears the flags without changing
					// the counts.
					if (isReadyToDryFire) {
						DryFire ();
					}
					if (!isReloading) {
						isReloading = true;
						reloadStartTime = Time.time;
					}
				}
			}

			// Fire2 toggles zoom: in third person the camera moves to the aiming target, the
			// field-of-view target changes, and the laser is shown to all players.
			if (Input.GetButtonDown ("Fire2")) {
				if (!isZoomed) {
					if (pScripts.playerCamScript.isThirdPerson) {
						pScripts.playerCamScript.CamTargetTrans = pScripts.playerCamScript.CamTrans3P_aiming;
					}
					pScripts.playerCamScript.cam_fov_target = pScripts.playerCamScript.CamZoomFOV;
					LaserSight (true);
					isZoomed = true;
				} else {
					pScripts.playerCamScript.ResetCamTargetTrans ();
					LaserSight (false);
					isZoomed = false;
				}
			}

			// A manual reload is accepted only when the magazine is not full.
			if (Input.GetButtonDown ("Reload") && ammoInClip < clipSize) {
				isReloading = true;
				reloadStartTime = Time.time;
			}
		}
	}

	/// <summary>
	/// Sets the laser locally. The owner also forwards the state so RpcLaserSight applies it on
	/// other clients; those copies do not forward it again because they are not the local player.
	/// </summary>
	public void LaserSight(bool _on) {
		if (_on) {
			laserTrans.gameObject.SetActive (true);
		} else {
			laserTrans.gameObject.SetActive (false);
		}
		if (isLocalPlayer) {
			CmdLaserSight (_on);
		}
	}

	public void Equip (bool _Equip) {
		if (_Equip) {
			weaponGM.SetActive (true);
			// Each weapon collider is paired with every collider found under this player's
			// hierarchy.
			foreach (Collider _col1 in col) {
				foreach (Collider _col2 in GetComponentsInChildren<Collider>()) {
					Physics.IgnoreCollision (_col1, _col2);
				}
			}
			isReadyToShoot = true;
			pScripts.playerPickupItemsScript.PlayPickupSound ("M4");
			pScripts.playerAnimScript.ikTargetLeftHand = handTargetL;
			pScripts.playerAnimScript.ikTargetRightHand = handTargetR;
			if (isLocalPlayer) {
				pScripts.levelSettingsToPlayerScript.AmmoHudSet.SetActive (true);
				pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString ();
				pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString ();
			}
		} else {
			laserTrans.gameObject.SetActive (false);
			if (isLocalPlayer) {
				pScripts.levelSettingsToPlayerScript.AmmoHudSet.SetActive (false);
				// An unfinished reload is cancelled so the weapon goes back to its saved parent
				// before being hidden.
				if (isReloading) {
					CancelReload ();
				}
			}
			pScripts.playerAnimScript.ikTargetLeftHand = null;
			pScripts.playerAnimScript.ikTargetRightHand = null;
			if (isZoomed) {
				pScripts.playerCamScript.ResetCamTargetTrans ();
				isZoomed = false;
			}
			weaponGM.SetActive (false);
		}
	}


	/// <summary>
	/// 1 selects the start clip and 2 the finish clip; any other value replays the clip already
	/// assigned.
	/// </summary>
	public void PlayReloadSound (int start1_finish2) {
		if (start1_finish2 == 1) {
			reloadAudioSource.clip = reloadClipStart;
		}
		if (start1_finish2 == 2) {
			reloadAudioSource.clip = reloadClipFinish;
		}
		reloadAudioSource.volume = Random.Range (0.7f, 1f);
		reloadAudioSource.pitch = Random.Range (0.78f, 1.1f);
		reloadAudioSource.Play ();
	}

	/// <summary>
	/// Aborts a reload on any copy, and the owner also broadcasts it. Every copy stops the
	/// animation, restores the IK and head weights, and puts the weapon back at the pose saved in
	/// Start. Clearing reloadStartTime and hasStartedReload lets the next reload start from
	/// scratch.
	/// </summary>
	public void CancelReload () {
		if (isLocalPlayer) {
			CmdReloadCancel ();
		}
		pScripts.playerAnimScript.playAnim ("Reload", false);
		pScripts.playerAnimScript.ikWeightLeftHand = 1;
		pScripts.playerAnimScript.ikWeightRightHand = 1;
		pScripts.playerAnimScript.HeadWeight = 1;
		weaponGM.transform.parent = weaponGMStartParrent;
		weaponGM.transform.localPosition = weaponGMStartLocalPos;
		weaponGM.transform.localEulerAngles = weaponGMStartLocalEulerRot;
		isReloading = false;
		reloadStartTime = 0;
		hasStartedReload = false;
		isReadyToShoot = true;
	}

	/// <summary>
	/// Called each frame by the owner. While a reload is pending, it keeps shooting disabled,
	/// starts the reload once, and finishes it after reloadTime has passed. For example, with
	/// reloadStartTime at 10.0, the finish comes on the first frame after 13.4.
	/// </summary>
	void Reload () {
		if (isReloading) {
			if (isReadyToShoot) {
				isReadyToShoot = false;
			}

			ReloadStart ();

			if (reloadStartTime > 0.1f && Mathf.Abs (Time.time - reloadStartTime) > reloadTime) {
				ReloadFinish ();
			}
		} else if (pScripts.playerAnimScript.playReload) {
			pScripts.playerAnimScript.playAnim ("Reload", false);
		}
	}

	/// <summary>
	/// Disabling the object mid-reload cancels the reload so the weapon is not left parented to the
	/// grenade hand.
	/// </summary>
	void OnDisable () {
		if (isReloading) {
			CancelReload ();
		}
	}

	/// <summary>
	/// Runs once per reload, guarded by hasStartedReload. The owner broadcasts the start and drops
	/// zoom. Every copy then plays the start sound and animation, releases hand IK and head weight,
	/// and parents the weapon to the grenade hand so it follows the animation.
	/// </summary>
	void ReloadStart () {
		if (hasStartedReload) {
			return;
		}
		if (isLocalPlayer) {
			CmdReloadStart ();
			pScripts.playerCamScript.ResetCamTargetTrans ();
			isZoomed = false;

			if (ammo <= 0) {
				pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString ();
				pScripts.levelSettingsToPlayerScript.ammoInClipText.text.ToString ();
				return;
			}
		}
		PlayReloadSound (1);
		pScripts.playerAnimScript.playAnim ("Reload", true);
		pScripts.playerAnimScript.ikWeightLeftHand = 0;
		pScripts.playerAnimScript.ikWeightRightHand = 0;
		pScripts.playerAnimScript.HeadWeight = 0;
		weaponGM.transform.parent = pScripts.playerThrowGrenadeScript.grenadeInHandTrans;
		hasStartedReload = true;
	}

	void ReloadFinish () {
		pScripts.playerAnimScript.playAnim ("Reload", false);
		pScripts.playerAnimScript.ikWeightLeftHand = 1;
		pScripts.playerAnimScript.ikWeightRightHand = 1;
		pScripts.playerAnimScript.HeadWeight = 1;
		weaponGM.transform.parent = weaponGMStartParrent;
		weaponGM.transform.localPosition = weaponGMStartLocalPos;
		weaponGM.transform.localEulerAngles = weaponGMStartLocalEulerRot;
		PlayReloadSound (2);
		hasStartedReload = false; //on every copy, so the next reload start plays again
		// Only the owner changes ammo and clears the reload flags; remote copies only restore the
		// pose and play the sound.
		if (isLocalPlayer) {
			CmdReloadFinished ();
			// Refill example: with clipSize 30, ammoInClip 12 and ammo 50, 18 rounds move over,
			// giving 30 and 32. With ammo 5, the else branch gives 17 and 0.
			if (ammo >= clipSize - ammoInClip) {
				int ammoTakenFromAmmo = clipSize - ammoInClip;
				ammoInClip = clipSize;
				ammo -= ammoTakenFromAmmo;
				pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString ();
				pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString ();

			} else if (ammo > 0) {
				ammoInClip += ammo;
				ammo = 0;
				pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString ();
				pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString ();

			}

			// A host owner is already the server copy, so only a remote owner sends its counts.
			if (!isServer) {
				CmdSetAmmoForServer (ammo, ammoInClip);
			}

			isReloading = false;
			reloadStartTime = 0;
			isReadyToShoot = true;
		}
	}

	/// <summary>
	/// Plays the empty click and face animation on every copy, and the owner also broadcasts it.
	/// isReadyToDryFire blocks repeats until the Invoke resets it 0.4 seconds later.
	/// </summary>
	void DryFire () {
		if (isLocalPlayer) {
			CmdDryFire ();
		}
		pScripts.playerFaceAnimScript.PlayFaceAnimCall ("Angry", 0.7f);

		reloadAudioSource.clip = dryFireClip;
		reloadAudioSource.volume = Random.Range(0.6f, 0.8f);
		reloadAudioSource.pitch = Random.Range(0.8f, 1.1f); 
		reloadAudioSource.Play();
		isReadyToDryFire = false;
		Invoke ("SetIsReadyToDryFireToTrue", 0.4f);
	}

	void SetIsReadyToDryFireToTrue () {
		isReadyToDryFire = true;
	}

	/// <summary>
	/// The owner spawns a real bullet, spends a round and starts the fire-rate delay; other copies
	/// spawn only a tracer. Every copy then plays the same effects: recoil and wobble, one randomly
	/// chosen and scaled muzzle flash that is hidden after 0.03 seconds, the shot sound, and an
	/// ejected shell.
	/// </summary>
	void Shoot (bool _isBulletCam) {


        if (isLocalPlayer)
        { 
			CmdShoot ();
            GameObject bullet = (GameObject)Instantiate(bulletPrefab, bulletSpawnTrans.position, bulletSpawnTrans.rotation);
			bullet.SetActive (true);


			ammoInClip--;
			pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString ();

			isReadyToShoot = false;
            Invoke ("CanFireAgainDelay", rate_of_fire);

			if (_isBulletCam) {
				pScripts.playerCamScript.BulletCamTargetTrans = bullet.GetComponent<Weapon_Bullet> ().bulletCamTrans;
			}
		} else {
			GameObject bullet = (GameObject)Instantiate(bulletClientTracerPrefab, bulletSpawnTrans.position, bulletSpawnTrans.rotation);
			bullet.SetActive (true);



		}

		pScripts.playerHelmetWobbleScript.WobbleHelmet ();


		pScripts.playerFaceAnimScript.PlayFaceAnimCall ("Angry", 0.7f);

		pScripts.playerWeapRecoilScript.Recoil (1);


		MuzzleFlashLight.enabled = true;
		muzFlashSelector = Random.Range (0, muzzleFlashes.Length);
		muzzleFlashes [muzFlashSelector].enabled = true;

		muzzleFlashes [muzFlashSelector].transform.localScale = new Vector3 (Random.Range (1.2f, 1.5f), 
			Random.Range (1.2f, 1.5f), 
			Random.Range (1.2f, 1.5f)); 
		muzzleFlashes [muzFlashSelector].transform.localEulerAngles = new Vector3 (0, 90, Random.Range (-300, 300));

		// The sprite flash is shown only when a main camera exists for it to face.
		if (Camera.main != null) {
			spriteFlash.transform.LookAt (Camera.main.transform.position, Vector3.up);
			float _newSpriteFlashScale = Random.Range (0.5f, 0.7f);
			spriteFlash.transform.localScale = new Vector3(_newSpriteFlashScale, _newSpriteFlashScale, _newSpriteFlashScale);
			spriteFlash.SetActive (true);
		}

		Invoke ("HideMuzzleFlashes", 0.03f);
            
		 
		PlayAudioShoot();

		GameObject shell = (GameObject)Instantiate(shellPrefab, shellEjectSpawnTrans.position, shellEjectSpawnTrans.rotation);
		Rigidbody _rb = shell.GetComponent<Rigidbody> ();
		_rb.AddRelativeForce (0.28f, 0.3f, 0, ForceMode.VelocityChange);
		_rb.AddRelativeTorque(Random.Range(10f,20f), Random.Range(10f,20f), Random.Range(10f,20f), ForceMode.VelocityChange);
		// Giving the shell the player's velocity makes it inherit the player's motion. The force
		// and torque queued above are added on top during the next physics step.
		_rb.velocity = rb.velocity;
	}

	void PlayAudioShoot() {
		shootAudioSource.clip = shootClip;
		shootAudioSource.volume = Random.Range(0.6f, 0.8f);
		shootAudioSource.pitch = Random.Range(0.8f, 1.1f); 
		// Linear rolloff to 90 units makes the shot silent beyond that distance.
		shootAudioSource.rolloffMode = AudioRolloffMode.Linear;
		shootAudioSource.maxDistance = 90;
		shootAudioSource.Play();
	}

	void HideMuzzleFlashes() {
		MuzzleFlashLight.enabled = false;
		muzzleFlashes [muzFlashSelector].enabled = false;
		spriteFlash.SetActive (false);
	}

	void CanFireAgainDelay () {
		isReadyToShoot = true;
	}

	IEnumerator DryFireSoundDelay () {
		canPlayDryFireSound = false;
		yield return new WaitForSeconds (0.3f);
		canPlayDryFireSound = true;
	}

	/// <summary>
	/// Runs on the server and triggers the replay on all clients. When the shooter is a remote
	/// client, it also mirrors the magazine count on the server copy; a host owner has already
	/// decremented its count in Shoot.
	/// </summary>
	[Command]
	void CmdShoot() {
		RpcShoot ();
		if (!isLocalPlayer) {
			ammoInClip--;
		}
	}

	[ClientRpc]
	void RpcShoot () {
		if (!isLocalPlayer) {
			Shoot (false);
		}
	}

	/// <summary>
	/// Reload start, finish and cancel each follow the same relay: an owner Command, then a server
	/// ClientRpc, then every copy except the owner runs the local method so its animation and
	/// weapon pose match.
	/// </summary>
	[Command]
	void CmdReloadStart() {
		RpcReloadStart ();
	}

	[ClientRpc]
	void RpcReloadStart () {
		if (!isLocalPlayer) {
			ReloadStart ();
		}
	}

	[Command]
	void CmdReloadFinished() {
		RpcReloadFinished ();
	}

	[ClientRpc]
	void RpcReloadFinished () {
		if (!isLocalPlayer) {
			ReloadFinish ();
		}
	}

	[Command]
	void CmdReloadCancel() {
		RpcReloadCancel ();
	}

	[ClientRpc]
	void RpcReloadCancel () {
		if (!isLocalPlayer) {
			CancelReload ();
		}
	}

	[Command]
	void CmdSetAmmoForServer (int _ammo, int _ammoInClip) {
		ammo = _ammo;
		ammoInClip = _ammoInClip;
	}

	[Command]
	void CmdLaserSight(bool _on) {
		RpcLaserSight (_on);
	}

	[ClientRpc]
	void RpcLaserSight (bool _on) {
		if (!isLocalPlayer) {
			LaserSight (_on);
		}
	}

	[Command]
	void CmdDryFire() {
		RpcDryFire ();
	}

	[ClientRpc]
	void RpcDryFire () {
		if (!isLocalPlayer) {
			DryFire ();
		}
	}
}
