using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The player's hit reports: the weapons apply a hit on the shooter's own copy, then report it
/// here. The commands apply it on the server through the scripts that do the work, and the rpcs
/// repeat the visible effect on the other copies.
/// </summary>
public class Player_Shoot_secondAttempt : NetworkBehaviour {

	/// <summary>
	/// Set in Awake from this object's Player_ScriptsRef; Update and several rpcs reach this
	/// player's other scripts through it.
	/// </summary>
	private Player_ScriptsRef pScripts;

	//Moved to the hand for punches and grenades, then back to the weapon holder
	public Transform RecoilBaseTrans;
	//Base damage of the older bullets
	public int damage = 25;
	//True while the equipped firearm is aimed
	public bool isAiming;

	//Effects shown on the other copies
	public GameObject[] bloodHitPrefabs;
	public GameObject bulletHolePrefab;
	public GameObject bulletHoleNoSoundPrefab;
	public GameObject bulletHoleBiplanePrefab;
	public GameObject metalHitEffectPrefab;

	void Awake () {
		pScripts = GetComponent<Player_ScriptsRef> ();
	}

	void Update () {
		// Recomputed every frame from the four zoom flags, so a value written from elsewhere, as
		// RpcLaserSightOff does, lasts only until this copy's next Update.
		isAiming = pScripts.playerWeaponAKScript.isZoomed || pScripts.playerWeaponM4Script.isZoomed
			|| pScripts.playerWeaponSniperScript.isZoomed || pScripts.playerBazookaScript.isZoomed;
	}

	[Command]
	public void CmdTellServerWhoWasShot (string _shooterName, string _playerShotName, int _damage, Vector3 _force) {
		GameObject playerShot = GameObject.Find (_playerShotName);
		GameObject shooter = GameObject.Find (_shooterName);
		if (playerShot == null) {
			return;
		}
		// Distance in whole units, rounded: 12.6 apart gives 13; it stays 0 when the shooter is
		// not found, and the damage is still applied.
		int bulletDist = 0;
		if (shooter != null) {
			bulletDist = Mathf.RoundToInt (Vector3.Distance (shooter.transform.position, playerShot.transform.position));
		}
		playerShot.GetComponent<Player_Health> ().TakeDamage (_damage, _shooterName, bulletDist, 0, 0, _force);
	}

	[Command]
	public void CmdHeadOff (string _playerName, Vector3 _force) {
		// Only relays: every client runs RpcHeadOff on its copy of this object, which looks up the
		// named player in its own scene.
		RpcHeadOff (_playerName, _force);
	}

	[ClientRpc]
	void RpcHeadOff (string _playerName, Vector3 _force) {
		GameObject player = GameObject.Find (_playerName);
		if (player != null) {
			player.GetComponent<Player_Death> ().HeadOff (_force);
		}
	}

	[Command]
	public void CmdKnockOverPlayerAndApplyForce (string _playerName, Vector3 _force, Vector3 _pos) {
		GameObject player = GameObject.Find (_playerName);
		if (player != null) {
			// The rpc is sent through the target's own component, so on each client it runs on the
			// target's copy, where pScripts holds the target's scripts.
			player.GetComponent<Player_Shoot_secondAttempt> ().RpcKnockOverPlayerAndApplyForce (_force, _pos);
		}
	}

	[ClientRpc]
	public void RpcKnockOverPlayerAndApplyForce (Vector3 _force, Vector3 _pos) {
		// Runs on every copy, the target owner's included, since there is no isLocalPlayer check
		// here.
		pScripts.playerMovementScript.KnockOverPlayerAndAddforce (_force, _pos);
	}

	[Command]
	public void CmdCharacterBloodEffect (Vector3 _localPos, Vector3 _normal, string _colliderName, int _bloodPrefabIndex) {
		RpcCharacterBloodEffect (_localPos, _normal, _colliderName, _bloodPrefabIndex);
	}

	[ClientRpc]
	void RpcCharacterBloodEffect (Vector3 _localPos, Vector3 _normal, string _colliderName, int _bloodPrefabIndex) {
		// The owner's client skips it; only the other copies create the effect.
		if (isLocalPlayer) return;
		Transform col = FindTrans (_colliderName);
		if (col == null) return;
		// The index must lie within bloodHitPrefabs. Parenting comes before localPosition, so
		// _localPos is taken relative to the collider and the blood moves with it.
		GameObject blood = (GameObject)Instantiate (bloodHitPrefabs [_bloodPrefabIndex], col.position, Quaternion.LookRotation (_normal));
		blood.transform.parent = col;
		blood.transform.localPosition = _localPos;
		if (pScripts.levelSettingsToPlayerScript.bloodEffects) {
			// Random.Range with ints excludes the maximum, so 3 to 7 bubbles; the bloodEffects
			// setting is read on each receiving copy.
			blood.GetComponent<Player_bloodHitEffect> ().SpawnBloodBubbles (Random.Range (3, 8), 1f);
		}
	}

	[Command]
	public void CmdBulletHoles (Vector3 _localPos, Vector3 _normal, string _colliderName, bool _playSound) {
		RpcBulletHoles (_localPos, _normal, _colliderName, _playSound);
	}

	[ClientRpc]
	void RpcBulletHoles (Vector3 _localPos, Vector3 _normal, string _colliderName, bool _playSound) {
		if (isLocalPlayer) return;
		// _playSound picks the hole prefab with sound or the silent one.
		PlaceHole (_playSound ? bulletHolePrefab : bulletHoleNoSoundPrefab, _localPos, _normal, _colliderName);
	}

	[Command]
	public void CmdBulletHolesBiplane (Vector3 _localPos, Vector3 _normal, string _colliderName) {
		RpcBulletHolesBiplane (_localPos, _normal, _colliderName);
	}

	[ClientRpc]
	void RpcBulletHolesBiplane (Vector3 _localPos, Vector3 _normal, string _colliderName) {
		if (isLocalPlayer) return;
		PlaceHole (bulletHoleBiplanePrefab, _localPos, _normal, _colliderName);
	}

	// Holes are sent as a position local to the named collider, so they stay on moving objects.
	void PlaceHole (GameObject _prefab, Vector3 _localPos, Vector3 _normal, string _colliderName) {
		Transform col = FindTrans (_colliderName);
		if (col == null) return;
		GameObject hole = (GameObject)Instantiate (_prefab, col.position, Quaternion.LookRotation (_normal));
		hole.transform.parent = col;
		hole.transform.localPosition = _localPos;
	}

	[Command]
	public void CmdMetalHitEffect (Vector3 _pos, Vector3 _normal) {
		RpcMetalHitEffect (_pos, _normal);
	}

	[ClientRpc]
	void RpcMetalHitEffect (Vector3 _pos, Vector3 _normal) {
		if (isLocalPlayer) return;
		// Placed at the world position and not parented, unlike holes and blood.
		Instantiate (metalHitEffectPrefab, _pos, Quaternion.LookRotation (_normal));
	}

	[Command]
	public void CmdAddForceByName (string _objectName, Vector3 _force) {
		// Server only, with no rpc: the impulse goes to the first Rigidbody on the named object or
		// its parents, checked from the object itself upward.
		Transform obj = FindTrans (_objectName);
		if (obj == null) return;
		Rigidbody rb = obj.GetComponentInParent<Rigidbody> ();
		if (rb != null) {
			rb.AddForce (_force, ForceMode.Impulse);
		}
	}

	[Command]
	public void CmdShootAIPlayer (string _aiName, Vector3 _force, int _damageID) {
		RpcShootAIPlayer (_aiName, _force, _damageID);
	}

	[ClientRpc]
	void RpcShootAIPlayer (string _aiName, Vector3 _force, int _damageID) {
		if (isLocalPlayer) return;
		// Runs on each copy but the owner's; an object without AI_Player_Death is left alone.
		GameObject ai = GameObject.Find (_aiName);
		if (ai != null && ai.GetComponent<AI_Player_Death> () != null) {
			ai.GetComponent<AI_Player_Death> ().AIPlayerDie (_force, _damageID);
		}
	}

	[Command]
	public void CmdBreakableObjectGeneric (string _objectName, int _damage, int _kind) {
		RpcBreakableObjectGeneric (_objectName, _damage, _kind);
	}

	[ClientRpc]
	void RpcBreakableObjectGeneric (string _objectName, int _damage, int _kind) {
		if (isLocalPlayer) return;
		GameObject piece = GameObject.Find (_objectName);
		// Only a piece with Envi_BreakBuildingPiece takes damage, and each receiving copy applies
		// that damage itself.
		if (piece != null && piece.GetComponent<Envi_BreakBuildingPiece> () != null) {
			piece.GetComponent<Envi_BreakBuildingPiece> ().DamagePiece (_damage);
		}
	}

	[Command]
	public void CmdDamageTree (string _treeName, int _damage) {
		// Unlike most hits here, this is applied on the server only, with no rpc.
		GameObject tree = GameObject.Find (_treeName);
		if (tree != null) {
			tree.GetComponent<Environment_Tree> ().DamageTree (_damage);
		}
	}

	[Command]
	public void CmdTellServerBiplaneWasShot (string _vehiclePartName, int _damage) {
		GameObject part = GameObject.Find (_vehiclePartName);
		// Other vehicles (go-carts) have no damage parts.
		if (part != null && part.GetComponent<Biplane_DamagePart> () != null) {
			part.GetComponent<Biplane_DamagePart> ().BiplanePartTakeDamage (_damage);
		}
	}

	[Command]
	public void CmdShootGunOutOfHand (string _ownerName, string _weaponName, int _source) {
		GameObject owner = GameObject.Find (_ownerName);
		GameObject weapon = GameObject.Find (_weaponName);
		if (owner == null) return;
		// Pushes from this shooter toward the weapon, or toward the owner when the weapon is not
		// found, with length 50: shooter at the origin and weapon at (0,0,2) gives (0,0,50).
		Vector3 pos = weapon != null ? weapon.transform.position : owner.transform.position;
		// The owner's Player_PickupItems gets the call on the server, with the force and the point
		// it acts at.
		owner.GetComponent<Player_PickupItems> ().CmdItemShotOutOfHands (_ownerName, (pos - transform.position).normalized * 50, pos);
	}

	[Command]
	public void CmdDoDamageToTower (int _towerID) {
		GameObject tower = GameObject.Find ("Breakable tower");
		if (tower != null) {
			// The damage is this player's damage field (25 unless changed), and the target is
			// always the active object named "Breakable tower".
			tower.GetComponent<Breakable_Tower> ().TowerTakeDamage (damage);
		}
	}

	[Command]
	public void CmdLaserSightOff (string _playerName) {
		RpcLaserSightOff (_playerName);
	}

	[ClientRpc]
	void RpcLaserSightOff (string _playerName) {
		// Runs on every copy of this object; each one looks up the named player in its own scene.
		GameObject player = GameObject.Find (_playerName);
		if (player == null) return;
		Player_ScriptsRef playerScripts = player.GetComponent<Player_ScriptsRef> ();
		// Hides both rifles' laser objects and clears both aiming flags; the shoot script's flag
		// is set again by its next Update if a weapon is still zoomed.
		playerScripts.playerWeaponAKScript.laserTrans.gameObject.SetActive (false);
		playerScripts.playerWeaponM4Script.laserTrans.gameObject.SetActive (false);
		playerScripts.playerMovementScript.isAiming = false;
		playerScripts.playerShootScript.isAiming = false;
	}

	[Command]
	public void CmdBulletTracer (Vector3 _pos, Quaternion _rot, string _shooterName, int _weaponKind, string _gunSide) {
		RpcBulletTracer (_pos, _rot, _shooterName, _weaponKind, _gunSide);
	}

	[ClientRpc]
	void RpcBulletTracer (Vector3 _pos, Quaternion _rot, string _shooterName, int _weaponKind, string _gunSide) {
		if (isLocalPlayer) return;
		// A copy of an inactive prefab starts inactive, hence the SetActive after creating it.
		GameObject tracer = (GameObject)Instantiate (pScripts.playerVehiclesScript.BiplaneBulletClientTracerPrefab, _pos, _rot);
		tracer.SetActive (true);
	}

	Transform FindTrans (string _name) {
		GameObject obj = GameObject.Find (_name);
		// Null when no active object has the name, which makes every caller above do nothing.
		return obj != null ? obj.transform : null;
	}
}
