/*
 * Simulates a bullet in timed steps: each step casts a ray one step length ahead, and on a hit
 * applies tag-specific damage, forces, effects and server commands through the shooter's scripts.
 * It can then carry on through the surface with less damage, up to bulletHitCountMax surfaces.
 * Awake starts the loop by calling IterateBullet, which calls FireBullet, which reschedules
 * IterateBullet with Invoke until the cap is reached. A detached tracer is chased toward the
 * bullet in Update, which destroys both once the cap is reached and the tracer has caught up.
 * FireBullet destroys both once the tracer is past maxBulletDist. RayCastExitHole marks the far
 * side of a penetrated surface.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.NetworkSystem;

public class Weapon_Bullet : MonoBehaviour {
	
	/// <summary>
	/// Origin for the range check: bulletDist is measured from here to the tracer, not to the
	/// bullet itself.
	/// </summary>
	Vector3 bulletStartPos;
	float bulletDist;
	
	public float maxBulletDist = 600;
	/// <summary>
	/// One step covers bulletIterDist * bulletSpeed units, which is 15.7 with the defaults.
	/// </summary>
	float bulletIterDist = 1f;
	
	/// <summary>
	/// Steps are bulletIterWait / bulletSpeed seconds apart: 1 / 15.7 is about 0.0637 s, so the
	/// bullet moves about 246.5 units per second.
	/// </summary>
	float bulletIterWait = 1f;
	public float bulletSpeed = 15.7f;

	public float bulletDrop = 1.7f;
	
	public LayerMask mask;

	[SerializeField]
	GameObject bulletTracerMesh;
	/// <summary>
	/// Update moves the tracer at (this * bulletSpeed) * (bulletIterDist * bulletSpeed) units per
	/// second, 246.49 with the defaults, which matches the bullet's stepping rate.
	/// </summary>
	float bulletTracerMetersPerSecond = 1;
	Vector3 bulletTracerTrargetPos;
	
	[SerializeField]
	GameObject BulletHolePrefab;
	[SerializeField]
	GameObject BulletHoleNoSoundPrefab;
	
	[SerializeField]
	GameObject ImpactFragmentsPrefab;
	
	[SerializeField]
	GameObject bloodCharacterHitPrefab;

	
	[SerializeField]
	Transform ExitHoleRayCastTrans;
	
	
	/// <summary>
	/// True when the last step stopped at a surface. The next step then pushes past it and cuts
	/// damage, and within one step it lets only the first matching tag branch run.
	/// </summary>
	bool bulletHasHit = false;
	int bulletHitCount = 0;
	/// <summary>
	/// Once bulletHitCount reaches this, stepping stops and Update destroys the bullet when the
	/// tracer catches up. A value of 0 means the bullet never takes a step.
	/// </summary>
	public int bulletHitCountMax = 5;
	
	
	
	
	public int damage = 80;
	
	public float forceMultiplier = 2f;
	
	public bool knocksPlayerOver;
	
	[SerializeField]
	GameObject metalHitEffectPrefab;

	Vector3 posAtStartOfIteration;
	
	/// <summary>
	/// A tracer dummy stops on surfaces like a real bullet but applies no damage, forces, effects
	/// or commands, and is the only kind that plays the whizz sound.
	/// </summary>
	public bool isClientTracerDummy = false;
	public bool isServerBullet;
	
	/// <summary>
	/// Scale of the tracer mesh: pScale for player bullets, and 1 for server bullets.
	/// </summary>
	private float scale = 1;
	/// <summary>
	/// Point where the first-hit sound state was last set. Impact sounds come back once the bullet
	/// is more than 14 units from it.
	/// </summary>
	private Vector3 lastPosOfSoundPlayed = Vector3.zero;
	
	public AudioSource bulletWizzAudio;
	public int bloodPrefsIndex;
	public float bloodPartcleForceMultiplier = 1;

	
	public int minBloodParticlesToSpawn = 2;
	public int maxBloodParticlesToSpawn = 3;



	/// <summary>
	/// Chooses between the bullet-hole prefab with sound and the one without. It starts true, so
	/// the first impact always gets the sounding one.
	/// </summary>
	bool canPlaySoundOnImpactYet = true;

	/// <summary>
	/// Cleared after the first step whose ray hits anything, so the bullet camera is moved to a hit
	/// view only once.
	/// </summary>
	public bool isCamStillFollowingBullet = true;


	public GameObject Player;
	public Player_Shoot_secondAttempt ShootersPlayerScript;

	public Player_Camera playerCamScript;
	public Player_ScriptsRef pScripts;

	public Transform bulletCamTrans;


	public GameObject bulletTracer;


	
	/// <summary>
	/// For non-server bullets this reads pScripts.pScale, so pScripts must be non-null by the time
	/// Awake runs.
	/// </summary>
	void Awake(){
		if(!isServerBullet){

			// Damage and force both scale with the shooter's pScale: with pScale 0.5, damage 80
			// becomes 40.
			forceMultiplier = forceMultiplier * pScripts.pScale;
			damage = (Mathf.RoundToInt (damage * pScripts.pScale));

			scale = pScripts.pScale;
		}
		else{
			scale = 1;
		}



		bulletStartPos = transform.position;
		// Detached so the tracer does not jump with each step of the bullet but is moved smoothly
		// toward it in Update.
		bulletTracer.transform.parent = null;
		// Runs the first step at once; later steps are scheduled by FireBullet through Invoke.
		IterateBullet ();



		if(isClientTracerDummy){

			// Linear rolloff with maxDistance 21 limits the whizz to listeners near the path, and
			// the random volume and pitch vary each shot.
			bulletWizzAudio.rolloffMode = AudioRolloffMode.Linear;
			bulletWizzAudio.maxDistance = 21;
			bulletWizzAudio.volume = Random.Range (0.8f, 1f);
			bulletWizzAudio.pitch = Random.Range (1.8f, 2f);
			bulletWizzAudio.Play ();
		}
	}
	
	void Update () {
		
		// Because range is measured to the tracer, the range check lags behind the bullet by
		// however far the tracer trails.
		bulletDist = (Vector3.Distance (bulletStartPos, bulletTracer.transform.position));
		bulletTracer.transform.position = Vector3.MoveTowards (bulletTracer.transform.position, transform.position
		                                                       ,(bulletTracerMetersPerSecond 
		                                                                     * bulletSpeed) * 
		                                                       (bulletIterDist 
		                                                                    * bulletSpeed) * Time.deltaTime);

		
		// Destroys the bullet only after the hit cap is reached and the tracer has come within 1.1
		// units, so the tracer visibly reaches the final impact.
		if( bulletHitCount >= bulletHitCountMax &&
		   Vector3.Distance(bulletTracer.transform.position, transform.position) < 1.1){
			Destroy (gameObject);
			Destroy (bulletTracer);
		}

		
		// The tracer mesh is stretched along z by bulletSpeed, giving a streak 15.7 times longer
		// than wide at the default speed.
		bulletTracerMesh.transform.localScale = new Vector3 (scale, scale, (scale * bulletSpeed));
		
		// Eases the tracer's facing toward the bullet's, so it follows each small pitch drop
		// smoothly.
		bulletTracer.transform.rotation = Quaternion.Lerp (bulletTracer.transform.rotation, transform.rotation, 20 * Time.deltaTime);
		
	}
	
	
	/// <summary>
	/// Runs one step: it handles any previous hit, casts the step ray, reacts by the hit collider's
	/// tag, moves the bullet or parks it at the hit point, and schedules the next step.
	/// </summary>
	void FireBullet(){

		// The nudge of 0.1 units starts the new ray past the surface just hit. Each penetration
		// divides damage by 1.37 with rounding: 80 becomes 58, then 42, then 31.
		if(bulletHasHit){
			if( bulletHitCount < bulletHitCountMax){
				transform.position = (transform.position + transform.forward * 0.1f);	
				damage = Mathf.RoundToInt( damage / 1.37f);
			}
		}
		bulletHasHit = false;
		
		// Re-enables the impact sound once the bullet is more than 14 units from where the
		// first-hit state was last recorded.
		if(bulletHitCount > 0 && Vector3.Distance ( lastPosOfSoundPlayed, transform.position) > 14){
			canPlaySoundOnImpactYet = true;
		}
		
		// Kept so that after a hit, the distance actually covered in this step can set the delay
		// to the next one.
		posAtStartOfIteration = transform.position;
		
		
		RaycastHit hitInfo;
		// Only layers in mask are tested, and the ray covers exactly one step length, so anything
		// beyond it is left for the next step.
		if(Physics.Raycast (transform.position, transform.forward, out hitInfo, bulletIterDist * bulletSpeed, mask)){
		
			
			if(!isClientTracerDummy){


				
				
				// Player hit: compares teams, sends damage, knock-over and head-off commands,
				// pushes the hit body locally, and spawns a blood effect that is also sent to the
				// server.
				if(!bulletHasHit && hitInfo.collider.tag == "PlayerHitboxes"){	
					
					if(isServerBullet){
						
						
					}
					else{
						Player_Hitboxes pHitBoxScript = hitInfo.collider.GetComponent<Player_Hitboxes>();
						Player_ScriptsRef targeopScript = pHitBoxScript.playerID.GetComponent<Player_ScriptsRef>();

						bool isFriendlyFire = false;
						// Friendly fire is decided by comparing the two players' team1or2 values.
						// With friendlyFire off, a same-team hit sends 0 damage but still applies
						// forces and blood.
						if(pScripts.playerTeamScript.team1or2 == targeopScript.playerTeamScript.team1or2){
							isFriendlyFire = true;
						}

						bool friendlyFire = pScripts.levelSettingsToPlayerScript.friendlyFire;

						int _damage = damage;
						if(!friendlyFire && isFriendlyFire){
							_damage = 0;
						}

						// In CTF the same-team tooltip shows whether or not friendly fire is on.
						if(pScripts.levelSettingsToPlayerScript.isCTF && isFriendlyFire){
							pScripts.levelSettingsToPlayerScript.ToolTip("Same Team!", 3, 1);
						}


						string playertoShootName = pHitBoxScript.playerID.transform.name;

						// The head-off command needs a multiplier of 2 and doubled damage over
						// 100, that is _damage above 50. It holds for 80 and for 58 after one
						// penetration, but not for 42.
						if(pHitBoxScript.DamageMultiplier == 2 && _damage * pHitBoxScript.DamageMultiplier > 100){
							ShootersPlayerScript.CmdHeadOff(playertoShootName, 50 * transform.forward);
						}
						if(knocksPlayerOver){
							ShootersPlayerScript.CmdKnockOverPlayerAndApplyForce(playertoShootName, (50 * transform.forward * forceMultiplier), hitInfo.point);
						}
						
						
						// The sent damage is _damage times the hitbox multiplier, rounded. The
						// force is a third of 50 * forward, scaled by forceMultiplier.
						ShootersPlayerScript.CmdTellServerWhoWasShot(Player.transform.name, playertoShootName
						            , Mathf.RoundToInt(_damage * pHitBoxScript.DamageMultiplier), (50 * transform.forward / 3) * forceMultiplier);
						
						
						// Expects a Rigidbody on the hitbox or one of its parents, and pushes it
						// locally with an unscaled impulse.
						hitInfo.collider.GetComponentInParent<Rigidbody>().AddForceAtPosition(50 * transform.forward, hitInfo.point, ForceMode.Impulse);
						
						GameObject thisBloodEffect = (GameObject)Instantiate (bloodCharacterHitPrefab, hitInfo.point, Quaternion.LookRotation(hitInfo.normal));

						if(pScripts.levelSettingsToPlayerScript.bloodEffects){
							thisBloodEffect.GetComponent<Player_bloodHitEffect>().SpawnBloodBubbles(Random.Range (minBloodParticlesToSpawn, maxBloodParticlesToSpawn), bloodPartcleForceMultiplier);
						}
						// Parented to the hit collider so that its local position, sent together
						// with the collider's name, places the same effect on the server side.
						thisBloodEffect.transform.parent = hitInfo.collider.transform;

						ShootersPlayerScript.CmdCharacterBloodEffect(thisBloodEffect.transform.localPosition, hitInfo.normal, 
						                                                 hitInfo.collider.transform.name, bloodPrefsIndex);
						
						float _scale = Random.Range (0.03f, 0.032f);
						float _zRotate = Random.Range (-200f, 200f);
						thisBloodEffect.transform.localScale = thisBloodEffect.transform.localScale + new Vector3(_scale, _scale, _scale);
						thisBloodEffect.transform.localEulerAngles = thisBloodEffect.transform.localEulerAngles + new Vector3(0, 0, _zRotate);

						
						// The blood object is still created and its command still sent when blood
						// effects are off; only the local copy is removed.
						if(!pScripts.levelSettingsToPlayerScript.bloodEffects){
							Destroy (thisBloodEffect);
						}
						
						
						
						
						
					}
					
					// Every handled hit parks the bullet at the hit point, flags the hit, counts
					// it and probes for an exit mark; the next step then continues from just past
					// this point.
					transform.position = hitInfo.point;
					
					bulletHasHit = true;
					
					bulletHitCount++;
					
					
					RayCastExitHole();
				}
				
				
				
				
				// Same as a player hit but with no damage, and force is applied and sent only when
				// the collider has a Rigidbody.
				if(!bulletHasHit && hitInfo.collider.tag == "BleedsWhenShot"){	
					
					if(isServerBullet){
						
					}
					else{

						if(hitInfo.rigidbody != null){
							hitInfo.rigidbody.AddForce(transform.forward * 50 * forceMultiplier, ForceMode.Impulse);
							ShootersPlayerScript.CmdAddForceByName(hitInfo.collider.name, (transform.forward * 50 * forceMultiplier));
					
						}
						
						
						GameObject thisBloodEffectCharacter = (GameObject)Instantiate (bloodCharacterHitPrefab, hitInfo.point, Quaternion.LookRotation(hitInfo.normal));


						
						if(pScripts.levelSettingsToPlayerScript.bloodEffects){
							thisBloodEffectCharacter.GetComponent<Player_bloodHitEffect>().SpawnBloodBubbles(Random.Range (minBloodParticlesToSpawn, maxBloodParticlesToSpawn), bloodPartcleForceMultiplier);
						}
						
						thisBloodEffectCharacter.transform.parent = hitInfo.collider.transform;
						
						ShootersPlayerScript.CmdCharacterBloodEffect(thisBloodEffectCharacter.transform.localPosition, hitInfo.normal, 
						                                                 hitInfo.collider.transform.name, bloodPrefsIndex);
						
						float _scale = Random.Range (0.03f, 0.032f);
						float _zRotate = Random.Range (-200f, 200f);
						thisBloodEffectCharacter.transform.localScale = thisBloodEffectCharacter.transform.localScale + new Vector3(_scale, _scale, _scale);
						thisBloodEffectCharacter.transform.localEulerAngles = thisBloodEffectCharacter.transform.localEulerAngles + new Vector3(0, 0, _zRotate);
						
						
						if(!pScripts.levelSettingsToPlayerScript.bloodEffects){
							Destroy (thisBloodEffectCharacter);
						}
						
						
						
						
					}
					
					transform.position = hitInfo.point;
					
					bulletHasHit = true;
					
					bulletHitCount++;
					
					
					RayCastExitHole();
				}
				
				
				
				// Shooting a belt grenade explodes it for an enemy, or for a teammate only when
				// friendly fire is on. A teammate's grenade with friendly fire off is left alone
				// but still stops this step.
				if(!bulletHasHit && hitInfo.collider.CompareTag ("BeltGrenade")){	
					
					if(isServerBullet){
						
					}
					else{


						Player_ScriptsRef targeopScript = hitInfo.collider.GetComponentInParent<Player_ScriptsRef>();

						bool isFriendlyFire = false;
						if(pScripts.playerTeamScript.team1or2 == targeopScript.playerTeamScript.team1or2){
							isFriendlyFire = true;
						}
						
						bool friendlyFire = pScripts.levelSettingsToPlayerScript.friendlyFire;

						if(isFriendlyFire){
							if(friendlyFire){
								pScripts.playerThrowGrenadeScript.CallCmdExplodeBletGrenade
								(Player.transform.name, targeopScript.transform.name);

								pScripts.levelSettingsToPlayerScript.ToolTip("You shot a grenade on " + hitInfo.collider.GetComponentInParent<Player_ID>().playerCustomName + "'s belt!"
								                                             , 3, 1);
							}
						}
						else if(!isFriendlyFire){
							pScripts.playerThrowGrenadeScript.CallCmdExplodeBletGrenade
								(Player.transform.name, targeopScript.transform.name);
							pScripts.levelSettingsToPlayerScript.ToolTip("You shot a grenade on " + hitInfo.collider.GetComponentInParent<Player_ID>().playerCustomName + "'s belt!"
							                                             , 3, 1);
						}
					}
					
					transform.position = hitInfo.point;
					
					bulletHasHit = true;
					
					bulletHitCount++;
					
					
					RayCastExitHole();
				}
				
				
				
				
				
				// Sends a command to destroy the rocket in flight, using the rocket object's name
				// and its owner's name.
				if(!bulletHasHit && hitInfo.collider.CompareTag ("LiveRocket")){	
					
					if(isServerBullet){
						
					}
					else{

						ShootLiveRocketOutOfAir shootLiveRocket = hitInfo.collider.GetComponent<ShootLiveRocketOutOfAir>();


						pScripts.playerBazookaScript.CmdShootLiveRocketOutOfAir
						(shootLiveRocket.RocketGM.name, shootLiveRocket.pScripts.name);

					}
					
					transform.position = hitInfo.point;
					
					bulletHasHit = true;
					
					bulletHitCount++;

					
					RayCastExitHole();
				}
				
				
				
				
				
				
				
				// An AI player is killed locally at once and the same kill is sent to the server,
				// with a third of 50 * forward as force.
				if(!bulletHasHit && hitInfo.collider.tag == "AIHitboxes"){	
					
					if(isServerBullet){
						
						
					}
					else{
						
						hitInfo.collider.GetComponent <Player_Hitboxes>().playerID.GetComponent<AI_Player_Death>().AIPlayerDie(50 * transform.forward / 3, 0);
						ShootersPlayerScript.CmdShootAIPlayer(hitInfo.collider.GetComponent <Player_Hitboxes>().playerID.name,
						                                         50 * transform.forward / 3, 0);
						
					}
					
					transform.position = hitInfo.point;
					
					bulletHasHit = true;
					
					bulletHitCount++;
					
					
					RayCastExitHole();
				}
				
				
				
				
				
				// Bumps and shows the co-op kill count, marks the enemy dead, and clears its tag
				// so later bullets cannot count it again. It is tossed upward and destroyed after
				// 5 seconds.
				if(!bulletHasHit && hitInfo.collider.tag == "CoopEnemy"){	
					
					if(isServerBullet){
						
						
					}
					else{
						
						_LevelSettingsToPlayer lvlSetToPlayerScr = FindObjectOfType <_LevelSettingsToPlayer>();
						
						lvlSetToPlayerScr.COOPEnemiesKilledCount = lvlSetToPlayerScr.COOPEnemiesKilledCount + 1;
						lvlSetToPlayerScr.COOP_EnemiesKilledText.text = lvlSetToPlayerScr.COOPEnemiesKilledCount.ToString();
						
						
						
						
						hitInfo.collider.GetComponentInParent <AI_CoopEnemy>().isDead = true;
						hitInfo.collider.tag = "Untagged";
						
						hitInfo.collider.GetComponentInParent<Rigidbody>().AddForce(new Vector3(0, UnityEngine.Random.Range (5,10), 0), ForceMode.Impulse);
						Destroy (hitInfo.collider.gameObject, 5);
						
						
					}
					
					transform.position = hitInfo.point;
					
					bulletHasHit = true;
					
					bulletHitCount++;
					
					
					RayCastExitHole();
				}
				
				
				
				
				// Knocks the item out of the holder's hands and shows a metal spark. This branch
				// and the Ball branch skip RayCastExitHole.
				if(!bulletHasHit && hitInfo.collider.CompareTag ("ShootPlayerItem")){	
					
					if(isServerBullet){
						
						
					}
					else{
						
						Player.GetComponent<Player_PickupItems>().CmdItemShotOutOfHands
						(hitInfo.collider.GetComponentInParent<PlayerMovement>().gameObject.name, transform.forward * 50 * forceMultiplier, hitInfo.point);
						
						
						GameObject thisHitEffectMetal = (GameObject)Instantiate (metalHitEffectPrefab, hitInfo.point, Quaternion.LookRotation(hitInfo.normal));

						ShootersPlayerScript.CmdMetalHitEffect(hitInfo.point, hitInfo.normal);
						
						
					}
					
					transform.position = hitInfo.point;
					
					bulletHasHit = true;
					
					bulletHitCount++;
					
					
				}
				
				
				
				
				if(!bulletHasHit && hitInfo.collider.CompareTag ("Ball")){	
					
					if(isServerBullet){
						
						
					}
					else{
						// The ball gets a much smaller push, 10 rather than 50 times forward,
						// scaled by forceMultiplier.
						pScripts.playerKickBallScript.CmdKickBall
							(hitInfo.collider.attachedRigidbody.name, (transform.forward * 10) * forceMultiplier);
						
					}
					
					transform.position = hitInfo.point;
					
					bulletHasHit = true;
					
					bulletHitCount++;
					
					
				}
				
				
				
				
				
				
				
				
				
				
				
				
				
				if(!bulletHasHit && hitInfo.collider.tag == "BBreakPiece"){	
					
					if(isServerBullet){
						
						
					}
					else{

						// The piece takes the current damage, already reduced by any earlier
						// penetrations.
						hitInfo.collider.GetComponent<Envi_BreakBuildingPiece>().DamagePiece((damage));
						
						ShootersPlayerScript.CmdBreakableObjectGeneric(hitInfo.collider.name, damage, 0);


						GameObject thisFrag1 = (GameObject)Instantiate(ImpactFragmentsPrefab, hitInfo.point, Quaternion.LookRotation (hitInfo.normal));
						
						float _scale = Random.Range (0.8f, 1.2f);
						float _zRotate = Random.Range (-200f, 200f);
						
						// The first impact, or one more than 14 units from the last sound point,
						// uses the sounding hole prefab. Others use the silent one and send false.
						if(canPlaySoundOnImpactYet){
							GameObject thisBulletHole = (GameObject)Instantiate(BulletHolePrefab, hitInfo.point, Quaternion.LookRotation (hitInfo.normal));
							thisBulletHole.transform.parent = hitInfo.collider.transform;
							
							thisBulletHole.transform.localScale = thisBulletHole.transform.localScale + new Vector3(_scale, _scale, _scale);
							thisBulletHole.transform.localEulerAngles = thisBulletHole.transform.localEulerAngles + new Vector3(0, 0, _zRotate);
							
							ShootersPlayerScript.CmdBulletHoles(thisBulletHole.transform.localPosition, 
							                                        hitInfo.normal, hitInfo.collider.transform.name, true);
							
							
						}
						else{
							GameObject thisBulletHole = (GameObject)Instantiate(BulletHoleNoSoundPrefab, hitInfo.point, Quaternion.LookRotation (hitInfo.normal));
							thisBulletHole.transform.parent = hitInfo.collider.transform;
							
							thisBulletHole.transform.localScale = thisBulletHole.transform.localScale + new Vector3(_scale, _scale, _scale);
							thisBulletHole.transform.localEulerAngles = thisBulletHole.transform.localEulerAngles + new Vector3(0, 0, _zRotate);
							
							ShootersPlayerScript.CmdBulletHoles(thisBulletHole.transform.localPosition, 
							                                        hitInfo.normal, hitInfo.collider.transform.name, false);
						}
						
						thisFrag1.transform.localScale = thisFrag1.transform.localScale + new Vector3(_scale, _scale, _scale);
						thisFrag1.transform.localEulerAngles = thisFrag1.transform.localEulerAngles + new Vector3(0, 0, _zRotate);;



						// Uses hitInfo.rigidbody directly, so breakable pieces are expected to
						// carry a Rigidbody.
						hitInfo.rigidbody.AddForceAtPosition(50 * transform.forward * forceMultiplier
						                                     , hitInfo.point, ForceMode.Impulse);
						
						ShootersPlayerScript.CmdAddForceByName(hitInfo.collider.gameObject.name, 50 * transform.forward * forceMultiplier);
						
					}
					
					transform.position = hitInfo.point;
					
					bulletHasHit = true;
					
					bulletHitCount++;
					
					RayCastExitHole();
				}
				
				
				
				
				
				// Tree holes always use the sounding prefab, and the tree takes the current damage
				// through a server command.
				if(!bulletHasHit && hitInfo.collider.tag == "Tree"){	
					
					if(isServerBullet){
						
						
						
					}
					else{
						GameObject thisBulletHole = (GameObject)Instantiate(BulletHolePrefab, hitInfo.point, Quaternion.LookRotation (hitInfo.normal));
						GameObject thisFrag1 = (GameObject)Instantiate(ImpactFragmentsPrefab, hitInfo.point, Quaternion.LookRotation (hitInfo.normal));
						
						
						
						thisBulletHole.transform.parent = hitInfo.collider.transform;
						
						ShootersPlayerScript.CmdBulletHoles(thisBulletHole.transform.localPosition, 
						                                        hitInfo.normal, hitInfo.collider.transform.name, true);


						float _scale = Random.Range (0.8f, 1.2f);
						float _zRotate = Random.Range (-200f, 200f);
						
						thisBulletHole.transform.localScale = thisBulletHole.transform.localScale + new Vector3(_scale, _scale, _scale);
						thisBulletHole.transform.localEulerAngles = thisBulletHole.transform.localEulerAngles + new Vector3(0, 0, _zRotate);
						
						thisFrag1.transform.localScale = thisFrag1.transform.localScale + new Vector3(_scale, _scale, _scale);
						thisFrag1.transform.localEulerAngles = thisFrag1.transform.localEulerAngles + new Vector3(0, 0, _zRotate);;
						
						
						ShootersPlayerScript.CmdDamageTree(hitInfo.collider.GetComponentInParent<Environment_Tree>().gameObject.name, damage);
						
					}
					
					transform.position = hitInfo.point;
					
					bulletHasHit = true;
					
					bulletHitCount++;
					
					RayCastExitHole();
				}
				
				
				
				
				
				// Catch-all for every other tag. Weapon and Animal colliders match no branch, so
				// bulletHasHit stays false and the bullet steps on as if nothing was there.
				if(!bulletHasHit && hitInfo.collider.tag != "Weapon" && hitInfo.collider.tag != "Animal"){
					
					if(hitInfo.collider.tag == "Vehicle"){
						
						if(isServerBullet){
								
						}
						else{
							string vehicleName = hitInfo.collider.transform.name;
							// Vehicle damage adds 1.5 times the vehicle's speed: at 20 units/s
							// with damage 80, the sent value is 80 + 30 = 110.
							int velocityDamage = Mathf.RoundToInt(hitInfo.collider.GetComponentInParent<Rigidbody>().velocity.magnitude * 1.5f);
							ShootersPlayerScript.CmdTellServerBiplaneWasShot(vehicleName, Mathf.RoundToInt ((damage + velocityDamage)));
						}
					}
					
					
					if(isServerBullet){
						
					}
					else{
					
						if(hitInfo.rigidbody != null){
							hitInfo.rigidbody.AddForceAtPosition(transform.forward * 50 * forceMultiplier, hitInfo.point, ForceMode.Impulse);
							ShootersPlayerScript.CmdAddForceByName(hitInfo.collider.gameObject.name, (transform.forward * 50 * forceMultiplier));
					
						}
						
						float _scale = Random.Range (0.8f, 1.2f);
						float _zRotate = Random.Range (-200f, 200f);
						
						if(canPlaySoundOnImpactYet){
							GameObject thisBulletHole = (GameObject)Instantiate(BulletHolePrefab, hitInfo.point, Quaternion.LookRotation (hitInfo.normal));
							thisBulletHole.transform.parent = hitInfo.collider.transform;
							
							thisBulletHole.transform.localScale = thisBulletHole.transform.localScale + new Vector3(_scale, _scale, _scale);
							thisBulletHole.transform.localEulerAngles = thisBulletHole.transform.localEulerAngles + new Vector3(0, 0, _zRotate);
							
							ShootersPlayerScript.CmdBulletHoles(thisBulletHole.transform.localPosition, 
							                                        hitInfo.normal, hitInfo.collider.transform.name, true);
							
							
						}
						else{
							GameObject thisBulletHole = (GameObject)Instantiate(BulletHoleNoSoundPrefab, hitInfo.point, Quaternion.LookRotation (hitInfo.normal));
							thisBulletHole.transform.parent = hitInfo.collider.transform;
							
							thisBulletHole.transform.localScale = thisBulletHole.transform.localScale + new Vector3(_scale, _scale, _scale);
							thisBulletHole.transform.localEulerAngles = thisBulletHole.transform.localEulerAngles + new Vector3(0, 0, _zRotate);
							
							ShootersPlayerScript.CmdBulletHoles(thisBulletHole.transform.localPosition, 
							                                        hitInfo.normal, hitInfo.collider.transform.name, false);


						}
						
						GameObject thisFrag1 = (GameObject)Instantiate(ImpactFragmentsPrefab, hitInfo.point, Quaternion.LookRotation (hitInfo.normal));
						
						thisFrag1.transform.localScale = thisFrag1.transform.localScale + new Vector3(_scale, _scale, _scale);
						thisFrag1.transform.localEulerAngles = thisFrag1.transform.localEulerAngles + new Vector3(0, 0, _zRotate);;
						
					}
					
					transform.position = hitInfo.point;
					
					bulletHasHit = true;
					
					bulletHitCount++;
					
					RayCastExitHole();
					
					
					// Terrain uses up every remaining hit at once, so the bullet never passes
					// through the ground.
					if(hitInfo.collider.tag == "Terrain"){
						bulletHitCount = bulletHitCountMax;
					}
					
					
				}
				

				// On the first step whose ray hits anything, the shooter's bullet camera is moved
				// to a fixed point 2 units back along the path, facing as bulletCamTrans does.
				if(isCamStillFollowingBullet && !isServerBullet){

					if(playerCamScript.BulletCamTargetTrans != null){	
						playerCamScript.playersPermBulletCamHitTrans.position = transform.position + -transform.forward * 2;
						playerCamScript.playersPermBulletCamHitTrans.rotation = bulletCamTrans.rotation;
						playerCamScript.BulletCamTargetTrans = playerCamScript.playersPermBulletCamHitTrans;
						playerCamScript.SetBulletCamHit();
					}

					isCamStillFollowingBullet = false;
				}

			}
			else{
				// A tracer dummy only stops at surfaces and counts them, so its path and end match
				// the real bullet without repeating any effect.
				transform.position = hitInfo.point;
				
				bulletHasHit = true;
				
				bulletHitCount++;
				
				if(hitInfo.collider.tag == "Terrain"){
					bulletHitCount = bulletHitCountMax;
				}
			}
			
		}
		
		// While the count is 1 this runs on every step, so the sound anchor follows the bullet and
		// the impact sound stays off.
		if(!isClientTracerDummy){
			
			if(bulletHitCount == 1){ //first hit
				lastPosOfSoundPlayed = transform.position;
				canPlaySoundOnImpactYet = false;
				
			}
		}
		

		
		
		// No hit: move one full step along local z, then pitch the nose down in proportion to
		// distance flown. At 300 of 600 units with drop 1.7, that is 0.85 degrees per step.
		if(!bulletHasHit){
			
			bulletTracerTrargetPos = transform.position;
			
			transform.Translate (0, 0, bulletIterDist * bulletSpeed);
			
			
			transform.localEulerAngles += new Vector3(1 * (bulletDist/maxBulletDist) * bulletDrop, 0, 0);
			
			
			// The next step comes after the normal step delay of about 0.0637 s.
			Invoke ("IterateBullet", bulletIterWait / bulletSpeed);
		}
		else{
			// For example, a hit 7.85 units into a 15.7-unit step waits about 0.0637 * 0.5, or
			// 0.0318 s.
			float thisHitDist = Vector3.Distance (posAtStartOfIteration, transform.position);
			
			// After a hit the bullet went thisHitDist of its step, and waits that share of a step.
			Invoke ("IterateBullet", bulletIterWait / bulletSpeed * (thisHitDist / bulletSpeed));
		}
		
		
		// bulletDist comes from Update, so the range cut-off uses the tracer's distance from the
		// start.
		if(bulletDist > maxBulletDist){
			Destroy (gameObject);
			Destroy (bulletTracer);
		}
	}
	
	/// <summary>
	/// Stops the step chain once the cap is reached. Each step raises bulletHitCount by at most one
	/// or sets it straight to the cap, so it cannot skip past the cap.
	/// </summary>
	void IterateBullet(){
		
		if(bulletHitCount != bulletHitCountMax){
			FireBullet ();
		}
	}
	
	
	
	/// <summary>
	/// Marks the far side of a penetrated surface. Nothing is marked once the cap is reached, since
	/// the bullet goes no further.
	/// </summary>
	void RayCastExitHole(){
		
		if(bulletHitCount == bulletHitCountMax){
			return;
		}
		
		RaycastHit hitInfoExit;
		
		// Looks only 2 units ahead of ExitHoleRayCastTrans, so surfaces thicker than that get no
		// exit mark.
		if(Physics.Raycast (ExitHoleRayCastTrans.position, ExitHoleRayCastTrans.forward, out hitInfoExit, 2, mask)){
			
			
			// Flesh gets a blood effect that is also sent to the server, and is removed locally
			// when blood effects are off.
			if(hitInfoExit.collider.tag == "PlayerHitboxes" || hitInfoExit.collider.tag == "BleedsWhenShot"){
				
				
				
				GameObject thisBloodEffect = (GameObject)Instantiate (bloodCharacterHitPrefab, hitInfoExit.point, Quaternion.LookRotation(hitInfoExit.normal));
				
				if(pScripts.levelSettingsToPlayerScript.bloodEffects){
					thisBloodEffect.GetComponent<Player_bloodHitEffect>().SpawnBloodBubbles(Random.Range (minBloodParticlesToSpawn, maxBloodParticlesToSpawn), bloodPartcleForceMultiplier);
				}
				
				thisBloodEffect.transform.parent = hitInfoExit.collider.transform;
				
				ShootersPlayerScript.CmdCharacterBloodEffect(thisBloodEffect.transform.localPosition, hitInfoExit.normal, 
				                                                 hitInfoExit.collider.transform.name, bloodPrefsIndex);
				
				float _scale = Random.Range (0.03f, 0.032f);
				float _zRotate = Random.Range (-200f, 200f);
				thisBloodEffect.transform.localScale = thisBloodEffect.transform.localScale + new Vector3(_scale, _scale, _scale);
				thisBloodEffect.transform.localEulerAngles = thisBloodEffect.transform.localEulerAngles + new Vector3(0, 0, _zRotate);
				
				
				if(!pScripts.levelSettingsToPlayerScript.bloodEffects){
					Destroy (thisBloodEffect);
				}
				
				
				
				
				
			}
			else{
				
				// Any other surface gets a hole and fragments. The hole is always sent with false,
				// so exit holes use the silent form.
				GameObject thisBulletHole = (GameObject)Instantiate(BulletHolePrefab, hitInfoExit.point, Quaternion.LookRotation (hitInfoExit.normal));
				
				
				GameObject thisFrag1 = (GameObject)Instantiate(ImpactFragmentsPrefab, hitInfoExit.point, Quaternion.LookRotation (hitInfoExit.normal));
				
				
				thisBulletHole.transform.parent = hitInfoExit.collider.transform;
				
				
				ShootersPlayerScript.CmdBulletHoles(thisBulletHole.transform.localPosition, 
				                                        hitInfoExit.normal, hitInfoExit.collider.transform.name, false);
				float _scale = Random.Range (0.8f, 1.2f);
				float _zRotate = Random.Range (-200f, 200f);
				
				thisBulletHole.transform.localScale = thisBulletHole.transform.localScale + new Vector3(_scale, _scale, _scale);
				thisBulletHole.transform.localEulerAngles = thisBulletHole.transform.localEulerAngles + new Vector3(0, 0, _zRotate);
				
				thisFrag1.transform.localScale = thisFrag1.transform.localScale + new Vector3(_scale, _scale, _scale);
				thisFrag1.transform.localEulerAngles = thisFrag1.transform.localEulerAngles + new Vector3(0, 0, _zRotate);;
				
				
				
				
			}	
		}		
	}
}
