/*
 * Runs a networked charge-and-release punch for a player. While the melee or empty-handed fire
 * button is held, Update calls CockbackPunch each frame to build punchPower. On release,
 * PunchRight plays the swing and, on the local player only, schedules the box cast. It also
 * schedules StopPunchAnim, which then schedules SetIsMeleeFalse to restore IK weights, re-parent
 * the recoil transform and zero the power. Cast hits are applied locally and relayed through
 * Commands. CmdPunch on the server recomputes damage and knockback from clamped values, and the
 * ClientRpcs replay animation, sound and effects on the non-local copies.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Player_Melee: NetworkBehaviour {

	public LayerMask meleeMask;

	/// <summary>
	/// Charge level, kept between 0.2 and 2 while charging and set to 0 by SetIsMeleeFalse; it
	/// scales swing volume, hit force and every damage value below.
	/// </summary>
	private float punchPower;

	public Transform handBoneLeft, handBoneRight;

	public bool isMelee;
	/// <summary>
	/// Set true by a hit branch that already pushed or handled the object, so the generic rigidbody
	/// push at the end of the loop is skipped for that hit.
	/// </summary>
	private bool hasHit;

	public bool isPunchCockedBack;

	private Player_Animation playerAnimScript;

	public AudioSource meleeAudioSource;
	public AudioClip ClipPunchRight, ClipPunchRightHit;

	public GameObject punchHitEffectsPrefab;

	private	Player_ThrowGrenade playerTHrowGrenadeScript;
	private	PlayerMovement 	playerMovementScript;
	private	Player_Shoot_secondAttempt 	playerShootScript;
	private Player_PickupItems playerItemScript;
	private	Player_Health	playerHealthScrip;
    private Player_HelmetWobble playerHelmetWobbleScript;
    private	Player_ScriptsRef			pScripts;

	bool canPunchAgain = true;

	
	//------------------------------- Start
	void Start () {
		pScripts 				= GetComponent <Player_ScriptsRef>	();
        playerHelmetWobbleScript = GetComponent<Player_HelmetWobble>();
        playerTHrowGrenadeScript= GetComponent <Player_ThrowGrenade> ();
		playerAnimScript		= GetComponentInChildren <Player_Animation>();
		playerMovementScript	= GetComponent <PlayerMovement>	();
		playerShootScript		= GetComponent <Player_Shoot_secondAttempt> ();
		playerItemScript 		= GetComponent <Player_PickupItems>	();
		playerHealthScrip		= GetComponent <Player_Health>		();
	}
	
	
	//------------------------------- Update
	void Update ()
	{
		if(isLocalPlayer)
		{
			// A biplane pilot cannot punch at all.
			if(pScripts.playerVehiclesScript.isBiplanePilot)
				return;

			if(Input.GetButton("Melee") && !isMelee && !playerTHrowGrenadeScript.isThrowingGrenade &&
				playerItemScript.EquipedItem != "Bazooka"  && canPunchAgain) 
			{
				CockbackPunch();
			}
			
			// Releasing Melee does not require isPunchCockedBack, unlike the Fire1 release below.
			if (Input.GetButtonUp("Melee") && !isMelee)
			{
				PunchRight();
				canPunchAgain = true;
			}


			
			// Fire1 only starts a punch when nothing is equipped.
			if( Input.GetButton("Fire1") && !isMelee && !playerTHrowGrenadeScript.isThrowingGrenade
				&& playerItemScript.EquipedItem == "None" && canPunchAgain) 
			{
				CockbackPunch();
			}
			
			if (Input.GetButtonUp("Fire1") && !isMelee&&
				!playerTHrowGrenadeScript.isThrowingGrenade && isPunchCockedBack)
			{
				PunchRight();
				canPunchAgain = true;
			}

		}

	}

	void CockbackPunch() {

		// Charges at 5.5 per second. From 0, the first frame clamps up to 0.2, and reaching the 2
		// cap from 0.2 takes about 1.8 / 5.5 ≈ 0.33 s of holding.
		punchPower += 5.5f * Time.deltaTime;

		punchPower = Mathf.Clamp(punchPower,0.2f,2f);

		// Power keeps charging on every held frame, but the setup below runs only once per
		// cock-back.
		if(isPunchCockedBack)
			return;

		if(pScripts.playerWeaponM4Script.isReloading)
			pScripts.playerWeaponM4Script.CancelReload();
		
		if(pScripts.playerWeaponAKScript.isReloading)
			pScripts.playerWeaponAKScript.CancelReload();
		
		if(pScripts.playerWeaponSniperScript.isReloading)
			pScripts.playerWeaponSniperScript.CancelReload();

		if(pScripts.playerBazookaScript.isReloading)
			pScripts.playerBazookaScript.CancelReload();

		playerMovementScript.isAiming = false;
		playerMovementScript.aimingOn = false;

		if(playerItemScript.hasWeaponM4){
		}
	
		if(playerItemScript.hasWeaponAK47){
		}

		// Only the owner sends this. Remote copies run CockbackPunch through RpcPunchAnim, where
		// isLocalPlayer is false, so the Command is not sent again.
		if(isLocalPlayer)
			CmdPunchAnim(1);

		playerAnimScript.playAnim ("PunchCockBack",true);
		
		GetComponent <Player_FaceAnimation>().PlayFaceAnimCall ("Angry",3f);

		// The left-hand IK weight is kept while hanging from a ledge. The right hand is always
		// released.
		if( !pScripts.playerMovementScript.isGrabbingLedge )
			pScripts.playerAnimScript.ikWeightLeftHand 	= 0;
		pScripts.playerAnimScript.ikWeightRightHand 	= 0;

		isPunchCockedBack = true;

		// The recoil base follows the left hand until SetIsMeleeFalse puts it back under
		// WeaponHolder.
		pScripts.playerShootScript.RecoilBaseTrans.parent = handBoneLeft;

	}
	
	

	
	public void PunchRight()
	{

		// Volume is punchPower / 2, so 0.1 to 1 for a charged punch. The swing sound plays even
		// for a dead player, because the death check comes after it.
		meleeAudioSource.clip = ClipPunchRight;
		meleeAudioSource.volume = punchPower/2;
		meleeAudioSource.pitch = Random.Range(0.8f,1.2f);
		meleeAudioSource.Play();


		if(playerHealthScrip.isDead)
			return;

		canPunchAgain = false;

        playerHelmetWobbleScript.WobbleHelmet();

		isMelee = true;
		
		playerAnimScript.playAnim ("PunchRight",true);
		GetComponent <Player_FaceAnimation>().PlayFaceAnimCall ("Angry",1f);

		if(isLocalPlayer)
			CmdPunchAnim(2);

		// The 0.07 s delay lets the swing animation start before the cast.
		if(isLocalPlayer) //so the same player only does the raycast once
			Invoke ("PunchRightRaycast",0.07f);

		// isMelee stays true for about 0.15 + 0.3 = 0.45 s, through StopPunchAnim and then
		// SetIsMeleeFalse, which blocks new punches.
		Invoke("StopPunchAnim", 0.15f);

		// Shows the tooltip when the punch was released below 1.7 charge.
		if(isLocalPlayer && punchPower < 1.7f)
			pScripts.levelSettingsToPlayerScript.ToolTip("Hold Punch button to charge punch.",3f,20);

	}

	//------------------------------- Punch Raycast
	void PunchRightRaycast ()  {
		
		// Sweeps a 0.2-unit cube 0.7 × pScale along WeaponHolder's forward, against meleeMask
		// only. Every collider on the path is returned, so one punch can affect several objects.
		RaycastHit[] hits = Physics.BoxCastAll(	GetComponent <PlayerMovement>().WeaponHolder.transform.position,	
		                                       	new Vector3(0.1f,0.1f,0.1f),		
												GetComponent <PlayerMovement>().WeaponHolder.transform.forward,
		                                       transform.rotation,	
		                                       	0.7f * pScripts.pScale,		
												meleeMask);
		
		foreach (RaycastHit hit in hits) {

			hasHit = false;

			// Sound and effect run locally and are also relayed. The matching Rpcs skip the local
			// player so it does not get them twice.
			PlayHitSound(punchPower);
			CmdPlayPunchHitSound(punchPower);
			
			InstantiatePunchHitEffects(hit.point);
			CmdInstantiatePunchHitEffects(hit.point);

			if (hit.collider.tag == "PlayerHitboxes") {
			
				Player_Hitboxes hitscript = hit.collider.GetComponent<Player_Hitboxes> ();

				// Damage is sent only if the target's hitbox limiter accepts this attacker's name.
				// The same-team tooltip is only a message, since CmdPunch decides team damage on
				// the server.
				if( hitscript.hitBoxPScripts.playerHitBoxLimitScript.CanAcceptDamageFrom(transform.name) ) {
					if(pScripts.levelSettingsToPlayerScript.isCTF && hit.collider.GetComponent <Player_Hitboxes> ().playerID.GetComponent<Player_Team>().team1or2 == pScripts.playerTeamScript.team1or2)
						pScripts.levelSettingsToPlayerScript.ToolTip("Same Team!",3f,1);

					// The force is 300 × pScale × punchPower, for example 600 at scale 1 and full
					// charge. CmdPunch derives the damage from it.
					CmdPunch 	(transform.name, 
				                 	hit.collider.GetComponent <Player_Hitboxes>().playerID.name,
				                 	pScripts.playerMovementScript.WeaponHolder.transform.forward * 300 * pScripts.pScale * punchPower,
				                 	punchPower);
			
				}

				hasHit = true;

			}

			if(hit.collider.tag == "AIHitboxes") 
			{
				// AI force is divided by 25, so a punch at charge 1 gives a force of 12 along
				// forward.
				hit.collider.GetComponent <Player_Hitboxes>().playerID.GetComponent <AI_Player_Death>().AIPlayerDie(GetComponent <PlayerMovement>().WeaponHolder.transform.forward * 300 * punchPower / 25, 0);
				GetComponent <Player_Shoot_secondAttempt>().CmdShootAIPlayer(hit.collider.GetComponent <Player_Hitboxes>().playerID.name,
				                                                                 GetComponent <PlayerMovement>().WeaponHolder.transform.forward * 300 * punchPower / 25,
				                                                                 0);
			}

			if(hit.collider.CompareTag("ShootPlayerItem")) 
			{
				pScripts.playerPickupItemsScript.CmdItemShotOutOfHands(hit.collider.GetComponentInParent<PlayerMovement>().gameObject.name , 
				                                                         transform.forward * 30 * pScripts.pScale * punchPower,hit.point);
			}

			if(hit.collider.tag == "BBreakPiece") {
				
				// Building damage is 17 × pScale × power, rounded, for example 34 at scale 1 and
				// charge 2.
				hit.collider.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(Mathf.RoundToInt(17 * pScripts.pScale * punchPower));
				GetComponent <Player_Shoot_secondAttempt>().CmdBreakableObjectGeneric(hit.collider.name, Mathf.RoundToInt(17 * pScripts.pScale * punchPower), 0);
					
				
				hit.rigidbody.AddForceAtPosition(GetComponent <PlayerMovement>().WeaponHolder.transform.forward * 80 * punchPower, 
				                                 hit.point,ForceMode.Impulse);
				
				hasHit = true;
			}
			
			// Tree damage is 50 × pScale × power, for example 10 for a minimal 0.2 charge.
			if(hit.collider.tag == "Tree") 
				hit.collider.GetComponentInParent<Environment_Tree>().DamageTree(Mathf.RoundToInt(50 * pScripts.pScale * punchPower));

			
			if(hit.collider.tag == "Vehicle") 
			{
				
				string vehiclename = hit.collider.transform.name;
				playerShootScript.CmdTellServerBiplaneWasShot(vehiclename, Mathf.RoundToInt(40 * pScripts.pScale * punchPower));
				
			}
			
			if(hit.collider.CompareTag("Ball")) 
			{
				
				pScripts.playerKickBallScript.CmdKickBall(hit.collider.attachedRigidbody.name, 
                                                              GetComponent <PlayerMovement>().WeaponHolder.transform.forward * 10 * pScripts.pScale * punchPower); 
				hasHit = true;
			}
			
			if(hit.collider.CompareTag("FriendBot")) 
			{
				
				pScripts.playerBotsScript.CmdHaveFriendBotAttackPlayer(transform.name, hit.collider.attachedRigidbody.gameObject.name);
				
			}
			
			// The AI, item, tree, vehicle and friend-bot branches do not set hasHit, so those hits
			// still get this push if they have a rigidbody.
			if(!hasHit)
				if (hit.rigidbody != null) {
                    hit.rigidbody.AddForce(GetComponent <PlayerMovement>().WeaponHolder.transform.forward *
						100 * punchPower, ForceMode.Impulse);
				
					GetComponent <Player_Shoot_secondAttempt>().CmdAddForceByName(hit.collider.gameObject.name, 
					                                            												   GetComponent <PlayerMovement>().WeaponHolder.transform.forward *
					                                                                                                   100 * pScripts.pScale * punchPower);
				}
		}
		
	}

	[Command]
	private void CmdInstantiatePunchHitEffects(Vector3 _pos)
	{
		RpcInstantiatePunchHitEffects(_pos);
	}
	[ClientRpc]
	private void RpcInstantiatePunchHitEffects(Vector3 _pos)
	{
		// The owner already spawned the effect in InstantiatePunchHitEffects.
		if(isLocalPlayer)
			return;
		
		Instantiate(punchHitEffectsPrefab,_pos,transform.rotation);
	}

	private void InstantiatePunchHitEffects(Vector3 _pos)
	{
		Instantiate(punchHitEffectsPrefab,_pos,transform.rotation);
	}

	private void PlayHitSound(float _punchPower)
	{
		meleeAudioSource.clip = ClipPunchRightHit;
		meleeAudioSource.volume = _punchPower/2;
		meleeAudioSource.pitch = Random.Range(0.8f,1.2f);
		meleeAudioSource.Play();
	}

	
	/// <summary>
	/// Runs 0.15 s after PunchRight and clears both animation flags.
	/// </summary>
	public void StopPunchAnim()
	{
		playerAnimScript.playAnim ("PunchCockBack",false);
		playerAnimScript.playAnim ("PunchRight",false);
		Invoke("SetIsMeleeFalse",0.3f);
	}
	
	public void SetIsMeleeFalse()
	{
		isMelee = false;
		isPunchCockedBack = false;
		playerAnimScript.ikWeightLeftHand = 1;
		playerAnimScript.ikWeightRightHand = 1;
		playerAnimScript.LookIKWeight = 1;
		playerAnimScript.BodyWeight = 0.3f;
		playerAnimScript.HeadWeight = 1;
		playerAnimScript.ClampWeight = 1;
		
		// Re-parents the recoil base under WeaponHolder and snaps it to WeaponHolder's pose,
		// undoing CockbackPunch's move to the left hand.
		GetComponent <Player_Shoot_secondAttempt>().RecoilBaseTrans.parent = GetComponent <PlayerMovement>().WeaponHolder.transform;
		GetComponent <Player_Shoot_secondAttempt>().RecoilBaseTrans.position = GetComponent <PlayerMovement>().WeaponHolder.transform.position;
		GetComponent <Player_Shoot_secondAttempt>().RecoilBaseTrans.rotation = GetComponent <PlayerMovement>().WeaponHolder.transform.rotation;
		
		punchPower = 0f;
	}


	//CMDS RPCS
	[Command]
	private void CmdPunch(string _nameOfAttacker, string _nameOfWhoWasHit, Vector3 _addForceVec3,float _punchPower)
	{
		// The server replaces the sender-supplied attacker name with its own object's name. It
		// also clamps power and force, so damage stays within 300 × pScale × 2 / 14.
		_nameOfAttacker = transform.name;
		_punchPower = Mathf.Clamp(_punchPower, 0.2f, 2f);
		_addForceVec3 = Vector3.ClampMagnitude(_addForceVec3, 300 * pScripts.pScale * _punchPower);

		if(GameObject.Find(_nameOfWhoWasHit) == null || GameObject.Find(_nameOfAttacker) == null)
			return;

		Player_ScriptsRef attackerScript = GameObject.Find(_nameOfAttacker).GetComponent<Player_ScriptsRef>();
		Player_ScriptsRef targetScript 	 = GameObject.Find(_nameOfWhoWasHit).GetComponent<Player_ScriptsRef>();

		// Damage is force magnitude / 14. At scale 1, charge 2 gives 600 / 14 ≈ 43 and charge 1
		// gives 21, and TakeDamage receives at most 45.
		int damageAmount = Mathf.RoundToInt(_addForceVec3.magnitude / 14);

		// With friendly fire on, any target is damaged. Otherwise only a target on the other team
		// is damaged.
		if(pScripts.levelSettingsToPlayerScript.friendlyFire) {
			
			targetScript.playerHealthScript.TakeDamage(Mathf.Clamp(damageAmount,0,45),_nameOfAttacker,0,0,0, _addForceVec3/25);
		}
		else{
		
			if(targetScript.playerTeamScript.team1or2 != attackerScript.playerTeamScript.team1or2)
			{
				targetScript.playerHealthScript.TakeDamage(	Mathf.Clamp(damageAmount,0,45) 	,	_nameOfAttacker	,
			                                              0,0,0,	_addForceVec3/25);
			
			}

		}

		// Heavy hits, above 25 damage (charge of about 1.2 or more at scale 1), knock the target
		// over with half the force and send a zero push. Lighter hits push through RpcPunch
		// instead. Both happen whether or not damage was dealt.
		if( damageAmount > 25 )
		{
			RpcPunch(_nameOfAttacker, _nameOfWhoWasHit,Vector3.zero,_punchPower);
			
			targetScript.playerShootScript.RpcKnockOverPlayerAndApplyForce(_addForceVec3/2, 
                                                                               pScripts.playerMovementScript.WeaponHolder.transform.position);
		}
		else {
			RpcPunch(_nameOfAttacker, _nameOfWhoWasHit,_addForceVec3,_punchPower);
		}
	}
	
	[ClientRpc]
	private void RpcPunch(string _nameOfAttacker, string _nameOfWhoWasHit, Vector3 _addForceVec3,float _punchPower)
	{
		GameObject getIfNotNull = GameObject.Find(_nameOfWhoWasHit);

		if(getIfNotNull == null)
			return;

			// Applies the impulse to the hit player's Rigidbody on every client.
			getIfNotNull.GetComponent<Rigidbody>().AddForce(_addForceVec3,ForceMode.Impulse);
	}

	[Command]
	private void CmdPunchAnim(int _1_CockBack_2_Punch)
	{
		RpcPunchAnim(_1_CockBack_2_Punch);
	}
	
	[ClientRpc]
	private void RpcPunchAnim(int _1_CockBack_2_Punch)
	{
		// The owner already ran the animation locally before sending the Command.
		if(isLocalPlayer)
			return;

		// 1 replays the cock-back and 2 replays the punch. Any other value does nothing.
		if(_1_CockBack_2_Punch == 1)
			CockbackPunch();

		if(_1_CockBack_2_Punch == 2)
			PunchRight();
	}
	
	[Command]
	private void CmdPlayPunchHitSound(float _punchPower)
	{
		RpcPlayPunchHitSound(_punchPower);
	}

	[ClientRpc]
	private void RpcPlayPunchHitSound(float _punchPower)
	{
		// The owner already played this sound in PunchRightRaycast.
		if(isLocalPlayer)
			return;
		
		PlayHitSound(_punchPower);
	}
}
