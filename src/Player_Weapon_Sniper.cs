/*
 * Drives a networked sniper rifle on a player. Update shows or hides the weapon model to match the
 * equipped item name, then reads fire, zoom and reload input for the local player only. Shots, dry
 * fires and reload stages run locally first, then go through a Command to the server and a
 * ClientRpc to every client, where copies that are not the local player replay the same method so
 * effects match. Reload is a timed state spread across frames: isReloading and reloadStartTime
 * start it, ReloadStart runs once behind hasStartedReload, and ReloadFinish runs after reloadTime
 * seconds. Ammo counts change on the owning client and are then pushed to the server.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class Player_Weapon_Sniper : NetworkBehaviour {

	public GameObject weaponGM;
	public Camera scopeCam;
	public Transform handTargetL;
	public Transform handTargetR;
	public Transform bulletSpawnTrans;
	public Transform shellEjectSpawnTrans;
	public Transform muzzleFlashTrans;
	public GameObject bulletPrefab;
	public MeshRenderer[] muzzleFlashes;
	/// <summary>
	/// Index chosen in Shoot and read again in HideMuzzleFlashes, so the renderer switched off is
	/// the same one that was switched on.
	/// </summary>
	int muzFlashSelector;
	public Light MuzzleFlashLight;
	public GameObject shellPrefab;
	public GameObject bulletClientTracerPrefab;
	public Collider[] col;
	Rigidbody rb;
	public Transform ZoomedCamTargetTrans;
	public GameObject spriteFlash;
	public Collider[] colToDisableForLocalPlayer;
	public GameObject lenseMeshWithRT;

	/// <summary>
	/// Original parent and local pose of the weapon model, captured in Start. Reload moves the gun
	/// onto a hand transform, and ReloadFinish and CancelReload restore these values.
	/// </summary>
	Transform weaponGMStartParrent;
	Vector3 weaponGMStartLocalPos;
	Vector3 weaponGMStartLocalEulerRot;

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

	public bool isZoomed;
	/// <summary>
	/// Spare rounds outside the clip. With the defaults (28 spare, 7 loaded, clip of 7) the player
	/// has 35 shots in total.
	/// </summary>
	public int ammo = 28;
	public int ammoInClip = 7;
	public int clipSize = 7;
	/// <summary>
	/// Seconds between shots, not shots per second: Shoot schedules CanFireAgainDelay after this
	/// delay.
	/// </summary>
	float rate_of_fire = 1.4f;
	public bool isReadyToShoot = true;
	bool isReadyToDryFire = true;
	public bool isReloading;
	/// <summary>
	/// Seconds that must pass after reloadStartTime before Reload calls ReloadFinish.
	/// </summary>
	float reloadTime = 3.4f;
	bool hasStartedReload;
	float reloadStartTime;

	Player_ScriptsRef pScripts;


	void Awake()
	{
		pScripts = GetComponent<Player_ScriptsRef> ();
	}


	// Use this for initialization
	void Start () {
	
		weaponGMStartParrent = weaponGM.transform.parent;
		weaponGMStartLocalPos = weaponGM.transform.localPosition;
		weaponGMStartLocalEulerRot = weaponGM.transform.localEulerAngles;

		// Only the owning player's copy switches these colliders off; remote copies keep them.
		if (isLocalPlayer)
		{
			foreach (Collider col in colToDisableForLocalPlayer)
			{
				col.enabled = false;
			}
		}

		// The lens stays hidden until Equip, which shows it only for the local player.
		lenseMeshWithRT.SetActive(false);

		rb = GetComponent<Rigidbody> ();
		
		pScripts = GetComponent<Player_ScriptsRef> ();

		if (!isLocalPlayer)
		{
			scopeCam.enabled = false;
		}

		weaponGM.SetActive (false);

	}

	// Update is called once per frame
	void Update () {
		
		// Equip runs only on a change, detected by comparing against weaponGM.activeSelf. When
		// another item is equipped the method returns here, so no input is read.
		if (pScripts.playerPickupItemsScript.EquipedItem == "Sniper") {
			if (!weaponGM.activeSelf) {
				
				Equip (true);
			}
		} else {
			if (weaponGM.activeSelf) {
				
				Equip (false);
			}

			return;
		}


		if (isLocalPlayer) {


			// While the player is piloting, meleeing or throwing, everything below is skipped,
			// including reload progress. The reload timer still counts on Time.time, so a long
			// block can let a reload finish on the first frame afterwards.
			if (pScripts.playerVehiclesScript.isBiplanePilot || pScripts.playerMeleeScript.isMelee || pScripts.playerMeleeScript.isPunchCockedBack || pScripts.playerThrowGrenadeScript.isThrowingGrenade) {
				return;
			}
			// Advances any pending reload before this frame's input is read.
			Reload ();


			if (Input.GetButtonDown ("Fire1")) {

				//Ammo not in clip, no more spare ammo
				if (ammo == 0 && ammoInClip == 0) {
					// Only shows a message. The empty-clip branch below still runs.
					pScripts.levelSettingsToPlayerScript.ToolTip ("Out of ammo! Press X to drop weapon.", 3, 1);
				}

				//Fire
				if (ammoInClip > 0) {

					if (isReadyToShoot) {
						if (Input.GetButton ("Run") && isZoomed) { //Will allow for bullet cam to follow bullet
							Shoot (true, bulletSpawnTrans.position, bulletSpawnTrans.rotation);
						} else {
							Shoot (false, bulletSpawnTrans.position, bulletSpawnTrans.rotation);
						}
					}
				//Reload
				} else {


					// Throttles the dry-fire click; DryFire clears this flag again 0.4 seconds
					// later.
					if (isReadyToDryFire) {
						DryFire ();
					}

					// Pulling the trigger on an empty clip starts a reload automatically, but
					// leaves reloadStartTime alone if a reload is already running.
					if (!isReloading) {
						isReloading = true;
						reloadStartTime = Time.time;

					}

				}


			}

			//INPUT ZOOM
			if (Input.GetButtonDown ("Fire2") && !isReloading) {
				// Zoom is refused while reloading because ReloadStart drops the zoom when the gun
				// moves to the hand.
				if (!isZoomed) {
					pScripts.playerCamScript.CamTargetTrans = ZoomedCamTargetTrans;
					isZoomed = true;

					//TooltTip
					pScripts.levelSettingsToPlayerScript.ToolTip ("Hold Left Shift while firing for bullet cam.", 3f, 10);

				} else {
					pScripts.playerCamScript.ResetCamTargetTrans ();
					isZoomed = false;
				}
			}

			//INPUT RELOAD
			if (Input.GetButtonDown ("Reload") && ammoInClip < clipSize) {
				// Unlike the automatic path, a manual reload press restarts reloadStartTime even
				// when a reload is already running.
				isReloading = true;
				reloadStartTime = Time.time;
			}

		}


	}

	public void PlayReloadSound(int start1_finish2)
	{
		// 1 selects the start clip and 2 the finish clip. Any other value replays whatever clip is
		// currently assigned.
		if (start1_finish2 == 1) {
			reloadAudioSource.clip = reloadClipStart;
		}
		else if (start1_finish2 == 2) { //finish
			reloadAudioSource.clip = reloadClipFinish;
		}


		reloadAudioSource.volume = Random.Range (0.7f, 1f);
		reloadAudioSource.pitch = Random.Range (0.78f, 1.1f);
		reloadAudioSource.Play ();
	}

	/// <summary>
	/// Equipping shows the model, hands the IK targets to the animator and shows the HUD for the
	/// local player. Unequipping reverses this, cancels a running reload and drops zoom.
	/// </summary>
	public void Equip (bool _Equip) {
	
		if (_Equip) {

			if (isLocalPlayer){
				lenseMeshWithRT.SetActive(true);
			}

			weaponGM.SetActive (true);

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
			
			if (isLocalPlayer) {
				pScripts.levelSettingsToPlayerScript.AmmoHudSet.SetActive (false);

				//to allow swapping weapon in the middle of reload
				if (isReloading){
					CancelReload ();
				}
			}


			pScripts.playerAnimScript.ikTargetLeftHand = null;
			pScripts.playerAnimScript.ikTargetRightHand = null;

			if (isZoomed) {
				pScripts.playerCamScript.ResetCamTargetTrans ();
				isZoomed = false;
			}

			if (isLocalPlayer){
				lenseMeshWithRT.SetActive(false);
			}

			weaponGM.SetActive (false);
		}

	}

	/// <summary>
	/// Restores IK weights and the gun's pose and clears all reload state without touching ammo.
	/// The local copy relays through CmdReloadCancel, and RpcReloadCancel skips the local player so
	/// the work is not done twice there.
	/// </summary>
	public void CancelReload()
	{
		if (isLocalPlayer) {
			CmdReloadCancel();
		}
		pScripts.playerAnimScript.playAnim ("Reload", false);
		pScripts.playerAnimScript.ikWeightLeftHand = 1f;
		pScripts.playerAnimScript.ikWeightRightHand = 1f;
		pScripts.playerAnimScript.HeadWeight = 1f;

		weaponGM.transform.parent = weaponGMStartParrent;
		weaponGM.transform.localPosition = weaponGMStartLocalPos;
		weaponGM.transform.localEulerAngles = weaponGMStartLocalEulerRot;

		isReloading = false;
		reloadStartTime = 0;
		hasStartedReload = false;
		isReadyToShoot = true;
	}

	void Reload()
	{

		if (isReloading) {
			// Firing stays blocked for the whole reload; ReloadFinish or CancelReload allow it
			// again.
			if (isReadyToShoot) {
				isReadyToShoot = false;
			}

			ReloadStart ();



			if (reloadStartTime > 0.1f) { //To account for Server Slowness
				// Example: a start at 10.0 with reloadTime 3.4 finishes on the first frame after
				// 13.4.
				if (Mathf.Abs(Time.time - reloadStartTime)  > reloadTime) {
					ReloadFinish ();
				}
			}

		} else {

			// When no reload is running, stops a reload animation that is still flagged as
			// playing.
			if (pScripts.playerAnimScript.playReload) {
				pScripts.playerAnimScript.playAnim ("Reload", false);
			}
		}

	}

	/// <summary>
	/// Restores the gun pose and IK if the component is disabled mid-reload.
	/// </summary>
	void OnDisable()
	{
		if (isReloading) {
			CancelReload ();
		}
	}

	void ReloadStart()
	{

		// Reload calls this every frame, so this flag limits the work to the first call.
		if (hasStartedReload) { //only perform once
			return;
		}

		//Cancel Zoom incase Player is reloading and zoomed, Gun geo is attached to Hand
		if (isLocalPlayer) {
			
			CmdReloadStart ();


			pScripts.playerCamScript.ResetCamTargetTrans ();
			isZoomed = false;


			// With no spare ammo, the local copy refreshes the spare count and returns before any
			// sound, animation or reparenting.
			if (ammo <= 0) { //Out of ammo overall
				pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString ();
				pScripts.levelSettingsToPlayerScript.ammoInClipText.text.ToString ();
				return;
			}
		}

		PlayReloadSound (1); //start sound
		pScripts.playerAnimScript.playAnim ("Reload", true);

		// Zero IK weights let the reload animation drive the arms while the gun follows the hand
		// transform.
		pScripts.playerAnimScript.ikWeightLeftHand = 0;
		pScripts.playerAnimScript.ikWeightRightHand = 0;
		pScripts.playerAnimScript.HeadWeight = 0;


		//Reparent Gun to hand
		weaponGM.transform.parent = pScripts.playerThrowGrenadeScript.grenadeInHandTrans;

		hasStartedReload = true;
	}

	/// <summary>
	/// Runs on every copy for the visuals; only the local copy moves rounds and clears the reload
	/// state.
	/// </summary>
	void ReloadFinish()
	{

		PlayReloadSound (2);
		pScripts.playerAnimScript.playAnim ("Reload", false);

		pScripts.playerAnimScript.ikWeightLeftHand = 1;
		pScripts.playerAnimScript.ikWeightRightHand = 1;
		pScripts.playerAnimScript.HeadWeight = 1f;

		//Reparent Gun out of hand
		weaponGM.transform.parent = weaponGMStartParrent;
		weaponGM.transform.localPosition = weaponGMStartLocalPos;
		weaponGM.transform.localEulerAngles = weaponGMStartLocalEulerRot;
		hasStartedReload = false; //on every copy, so the next reload start plays again


		if (isLocalPlayer) {

			CmdReloadFinished ();

			// Example: clip of 7 with 2 loaded and 10 spare moves 5 rounds, leaving 7 loaded and 5
			// spare. With only 3 spare, the else branch gives 5 loaded and 0 spare.
			if (ammo >= clipSize - ammoInClip) {
				//could have been a reload in the middle so have to account for this.

				int diffAmmoInClip = clipSize - ammoInClip;
				ammoInClip = clipSize;
				ammo -= diffAmmoInClip;

				pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString ();
				pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString ();
			} else if (ammo > 0) {
				ammoInClip += ammo;
				ammo = 0;
				pScripts.levelSettingsToPlayerScript.ammoText.text = ammo.ToString ();
				pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString ();
			}

			//Send current Ammo to Server if localPlayer is not Server
			if (!isServer){
				// A host already holds these counts, so only a remote client sends them.
				CmdSetAmmoForServer(ammo, ammoInClip);
			}

			// Remote copies never set isReloading through the network, so only the local copy
			// needs this reset.
			isReloading = false;
			reloadStartTime = 0;
			isReadyToShoot = true;

		}

	}

	void DryFire()
	{

		if (isLocalPlayer) {
			CmdDryFire ();
		}
		pScripts.playerFaceAnimScript.PlayFaceAnimCall ("Angry", 0.7f);

		reloadAudioSource.clip = dryFireClip;

		reloadAudioSource.volume = Random.Range (0.6f, 0.8f);
		reloadAudioSource.pitch = Random.Range (0.8f, 1.1f);
		reloadAudioSource.Play ();

		isReadyToDryFire = false;
		// Allows another dry-fire click after 0.4 seconds.
		Invoke ("SetIsReadyToDryFireToTrue", 0.4f);
	}

	void SetIsReadyToDryFireToTrue()
	{
		isReadyToDryFire = true;
	}

	/// <summary>
	/// The local copy spawns the real bullet, spends a round and starts the fire cooldown; remote
	/// copies spawn only a tracer. Recoil, flashes, sound and the shell casing run on every copy.
	/// </summary>
	void Shoot(bool _isBulletCam, Vector3 _bulletPos, Quaternion _bulletRot)
	{
		if (isLocalPlayer) {
			CmdShoot (_bulletPos, _bulletRot);

			GameObject bullet = Instantiate (bulletPrefab, _bulletPos, _bulletRot) as GameObject;
			bullet.SetActive (true);

			ammoInClip--;
			pScripts.levelSettingsToPlayerScript.ammoInClipText.text = ammoInClip.ToString ();
			isReadyToShoot = false;
			Invoke ("CanFireAgainDelay", rate_of_fire);

			if (_isBulletCam) {
				// Bullet cam points the camera at the bullet and detaches the player camera from
				// its parent so it can follow.
				pScripts.playerCamScript.BulletCamTargetTrans = bullet.GetComponent<Weapon_Bullet> ().bulletCamTrans;
				pScripts.playerCamScript.PlayerCam.transform.parent = null;
			}


		} else { //client player

			GameObject bulletClient = Instantiate (bulletClientTracerPrefab, _bulletPos, _bulletRot) as GameObject;
			bulletClient.SetActive (true);
		}

		pScripts.playerHelmetWobbleScript.WobbleHelmet ();
		pScripts.playerFaceAnimScript.PlayFaceAnimCall ("Angry", 0.7f);
		pScripts.playerWeapRecoilScript.Recoil (2.5f);

		MuzzleFlashLight.enabled = true;

		// The integer form of Random.Range excludes the upper bound, giving an index from 0 to
		// Length minus 1.
		muzFlashSelector = Random.Range (0, muzzleFlashes.Length);
		muzzleFlashes [muzFlashSelector].enabled = true;
		muzzleFlashes [muzFlashSelector].transform.localScale = new Vector3 (Random.Range (1.2f, 1.5f), Random.Range (1.2f, 1.5f), Random.Range (1.2f, 1.5f));
		muzzleFlashes [muzFlashSelector].transform.localEulerAngles = new Vector3 (0f, 0f, Random.Range (-300, 300));

		if (Camera.main != null) { //Sometimes playing solo levels it wips out when NextWaveManager kills all Enemies and this makes Player fire
			spriteFlash.transform.LookAt(Camera.main.transform.position, Vector3.up);
			float spriteScale = Random.Range (0.9f, 1.2f);
			spriteFlash.transform.localScale = new Vector3 (spriteScale, spriteScale, spriteScale);
			spriteFlash.SetActive (true);
		}
		// Flashes are visible for only 0.03 seconds.
		Invoke ("HideMuzzleFlashes", 0.03f);

		PlayAudioShoot ();

		GameObject shell = Instantiate (shellPrefab, shellEjectSpawnTrans.position, shellEjectSpawnTrans.rotation);
		Rigidbody shellRB = shell.GetComponent<Rigidbody> ();
		shellRB.AddRelativeForce (0.28f, 0.3f, 0f, ForceMode.Impulse);
		shellRB.AddRelativeTorque (Random.Range (10f, 20f), Random.Range (10f, 20f), Random.Range (10f, 20f), ForceMode.Impulse);
		// The shell starts with the player's body velocity so it does not lag behind a moving
		// shooter.
		shellRB.velocity = rb.velocity;
	}

	void PlayAudioShoot()
	{
		shootAudioSource.clip = shootClip;

		shootAudioSource.volume = Random.Range (0.6f, 0.8f);
		shootAudioSource.pitch = Random.Range (0.8f, 1.1f);

		// Linear rolloff makes the shot silent beyond 90 units.
		shootAudioSource.rolloffMode = AudioRolloffMode.Linear;
		shootAudioSource.maxDistance = 90;
		shootAudioSource.Play ();
	}

	void HideMuzzleFlashes()
	{
		MuzzleFlashLight.enabled = false;
		muzzleFlashes [muzFlashSelector].enabled = false;
		spriteFlash.SetActive (false);
	}

	void CanFireAgainDelay()
	{
		isReadyToShoot = true;
	}

	/// <summary>
	/// Runs on the server. The server's own clip count drops only when the shooter is not the
	/// host's local player, because a host already spent the round in Shoot.
	/// </summary>
	[Command]
	void CmdShoot(Vector3 _bulletPos, Quaternion _bulletRot)
	{
		RpcShoot (_bulletPos, _bulletRot);

		if (!isLocalPlayer) {
			ammoInClip--;
		}
	}
	[ClientRpc]
	void RpcShoot(Vector3 _bulletPos, Quaternion _bulletRot){

		// The shooting client already ran Shoot locally, so it skips the replay.
		if (!isLocalPlayer) {
			Shoot (false, _bulletPos, _bulletRot);
		}
	}

	/// <summary>
	/// Each reload stage uses the same relay: the owner calls the Command, and the server
	/// broadcasts to all clients, where every copy except the owner replays the stage.
	/// </summary>
	[Command]
	void CmdReloadStart()
	{
		RpcReloadStart ();
	}

	[ClientRpc]
	void RpcReloadStart()
	{
		if (!isLocalPlayer) {
			ReloadStart ();
		}
	}

	[Command]
	void CmdReloadFinished()
	{
		RpcReloadFinished ();
	}

	[ClientRpc]
	void RpcReloadFinished()
	{
		if (!isLocalPlayer) {
			ReloadFinish ();
		}
	}

	[Command]
	void CmdReloadCancel()
	{
		RpcReloadCancel ();
	}

	[ClientRpc]
	void RpcReloadCancel()
	{
		if (!isLocalPlayer) {
			CancelReload ();
		}
	}

	/// <summary>
	/// Overwrites the server copy's counts with the values the owning client computed in
	/// ReloadFinish.
	/// </summary>
	[Command]
	void CmdSetAmmoForServer(int _ammo, int _ammoInClip)
	{
		ammo = _ammo;
		ammoInClip = _ammoInClip;
	}

	/// <summary>
	/// Relays the dry-fire click and face animation to the other copies of this player.
	/// </summary>
	[Command]
	void CmdDryFire()
	{
		RpcDryFire ();
	}
	[ClientRpc]
	void RpcDryFire(){

		if (!isLocalPlayer) {
			DryFire ();
		}
	}

}
