/*
 * Moves a bullet in fixed steps rather than every frame. Awake records the start position,
 * detaches the tracer and starts FireBullet. FireBullet casts a ray one step ahead and handles a
 * hit according to the collider's tag; if nothing is hit, it moves the bullet forward, tilts it
 * down, waits, and starts itself again. FixedUpdate moves the separate tracer object toward the
 * bullet so the visible trail lags behind. Update destroys both objects once the bullet has hit
 * and the tracer is within 0.1 of it. Network effects go through commands on the shooter's
 * Player_Shoot_secondAttempt.
 */
using UnityEngine;
using System.Collections;

public class Player_Bullet : MonoBehaviour {


	public LayerMask mask;

	int bulletIterations;
	Vector3 bulletStartPos;
	float bulletDist;
	bool bulletHasHit = false;

	/// <summary>
	/// With the default speed, one step is 1 * 14.9 = 14.9 metres.
	/// </summary>
	float bulletIterDist = 1f; //bullets only hit stuff that crosses its path with every iteration, not every frame ( not every frame - every 1, 2 or more  bullet speed units/  metres per secon d for multiplayer dedicated )
	float bulletIterWait = 1f;
	float bulletTracerMetersPerSecond = 1; //tracer bullets dont hit stuff - just look cool - this it how fast they catch up in to the puny bullet
	float bulletSpeed = 14.9f; //how many metres per second the bullet travels

	int maxBulletIterations = 1000;
	/// <summary>
	/// Compared against bulletDist, which is measured from the start position to the tracer, not to
	/// the bullet.
	/// </summary>
	float maxBulletDist = 350;

	/// <summary>
	/// The degrees of downward tilt added per step once bulletDist reaches maxBulletDist; the
	/// amount grows with distance until then.
	/// </summary>
	float bulletDrop = 4;

	//PLAYER TO SHOOT
	[SerializeField]
	GameObject Player; //the player shooting this bullet

	[SerializeField]
	Player_Shoot_secondAttempt ShootersPlayerScript;

	//BULLET TRACER
	[SerializeField]
	GameObject bulletTracer; //the tracer bullet FOLLOWING this puny bullet 

	//BULLET TRACER
	[SerializeField]
	GameObject bulletTracerMesh;

	Vector3 bulletTracerTrargetPos;

	//BULLET HOLE PARTICLE 
	[SerializeField]
	GameObject BulletHolePrefab;

	//BULLET IMPACT FRAGMENTS PARTICLE
	[SerializeField]
	GameObject ImpactFragmentsPrefab;

	float distCamToTracer;

	void Start () {
		 
	}

	void Awake(){

		bulletStartPos = transform.position;
		// The tracer is unparented so it keeps its own world position and can trail behind the
		// bullet.
		bulletTracer.transform.parent = null;



		// Stepping starts in Awake, so the serialized references such as bulletTracer must already
		// be set on the prefab.
		IterateBullet();  
	}

	void Update () {
		
		if (bulletHasHit == true && Vector3.Distance(bulletTracer.transform.position, transform.position) < 0.1f) {
 
			Destroy (gameObject);
			Destroy (bulletTracer);

		}
	}

	void FixedUpdate(){
		// this is a lie, the bullet moves instantly hahaha , and the tracer just follows it
		bulletDist = Vector3.Distance (bulletStartPos, bulletTracer.transform.position);
		 
			// With defaults the tracer moves 1 * 14.9 * 14.9 * fixedDeltaTime per tick. At a
			// fixedDeltaTime of 0.02 that is about 4.44 m.
			bulletTracer.transform.position = Vector3.MoveTowards (bulletTracer.transform.position, transform.position, bulletTracerMetersPerSecond * bulletSpeed * (bulletIterDist*bulletSpeed) *Time.fixedDeltaTime);
		bulletTracerMesh.transform.localScale = new Vector3 (1, 1, 1 * (bulletSpeed));

		// The interpolation factor is 20 * fixedDeltaTime, which is 0.4 per tick at 0.02.
		bulletTracer.transform.rotation = Quaternion.Lerp(bulletTracer.transform.rotation, transform.rotation, 20 * Time.fixedDeltaTime);

	}

	IEnumerator FireBullet(){
		
		RaycastHit hit;
		// The ray length equals one step, so each ray covers exactly the distance the bullet will
		// move if nothing is hit.
		if (Physics.Raycast(this.transform.position, this.transform.forward, out hit, bulletIterDist * bulletSpeed, mask)){
			
			// ON HIT SOME PLAYER /////////////////////////////////////////////////////////////////////////////////////////////////////
			if (!bulletHasHit && hit.collider.tag == "PlayerHitboxes"){   
				// A hit on a player pushes the body with an impulse of 50 and stops the bullet at
				// the hit point. No damage is applied in this branch.
				hit.collider.GetComponentInParent <Rigidbody> ().AddForceAtPosition (50 * this.transform.forward, hit.point, ForceMode.Impulse); 
				Player_Hitboxes h =	hit.collider.GetComponent<Player_Hitboxes>();

				string hitplayerString = h.playerID.transform.name;
 
				this.transform.position = hit.point;
				bulletHasHit = true; 
			}

			// hit breakable wall  ///////////////////////////////////////////////////////////////////////////////////////////
			if (!bulletHasHit && hit.collider.tag == "BreakableWall"){   
				ShootersPlayerScript.CmdDoDamageToTower (1);  //1 is the towerID - a static variable in Player_ScriptsRef"CurrTowerIDFromLastRaycast" is ref to the tower(wall) hit last
 
				this.transform.position = hit.point;
				bulletHasHit = true; 
			}  


			//hit a tree ///////////////////////////////////////////////////////////////////////////////////////////
			if (!bulletHasHit && hit.collider.tag == "Tree"){   
				this.transform.position = hit.point;
				bulletHasHit = true; 
			} 

			// ON HIT SOMETHING OTHER THAN PLAYER /////////////////////////////////////////////////////////////////////////////////////////////////////
			if  (!bulletHasHit && hit.collider.tag != "PlayerHitboxes" && hit.collider.tag != "Weapon" && hit.collider.tag != "Animal") {  //hit stuff that isnt a player

				if (hit.collider.tag == "Vehicle"){
					string hitPlayerwithbiplane = hit.collider.transform.name;
					// Extra damage comes from the hit vehicle's speed. For example, 10 m/s * 1.7 =
					// 17 is added to the shooter's damage.
					int damageExtra = Mathf.RoundToInt ( hit.collider.GetComponentInParent<Rigidbody> ().velocity.magnitude * 1.7f); 
					ShootersPlayerScript.CmdTellServerBiplaneWasShot (hitPlayerwithbiplane, Mathf.RoundToInt ( ShootersPlayerScript.damage + damageExtra)); 
				}

				if (hit.collider.GetComponent<Rigidbody> () != null) {
					hit.rigidbody.AddForceAtPosition (50 * this.transform.forward, hit.point, ForceMode.Impulse); 
				}
 
				GameObject _BulletHole =  	(GameObject) Instantiate (BulletHolePrefab, hit.point, Quaternion.LookRotation (hit.normal));
				GameObject _ImpactFragments =	(GameObject) Instantiate (ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation (hit.normal));


				// The hole is parented to the hit object so it moves with it. Its local position
				// and the collider's name are then sent to the server.
				_BulletHole.transform.parent = hit.collider.transform; //parenting this bullet hole to the hit object
 
				ShootersPlayerScript.CmdBulletHoles (_BulletHole.transform.localPosition,hit.normal, hit.collider.transform.name, true );

				// The hole and the fragments get the same random size and spin. The size is added
				// to the existing scale, not multiplied.
				float randSizeAmnt = Random.Range (0.8f, 1.2f);
				float RandRotateDecal = Random.Range (-200f, 200f);
				_BulletHole.transform.localScale += new Vector3 (randSizeAmnt, randSizeAmnt, randSizeAmnt);
				_BulletHole.transform.localEulerAngles += new Vector3 (0, 0, RandRotateDecal);

				_ImpactFragments.transform.localScale += new Vector3 (randSizeAmnt, randSizeAmnt, randSizeAmnt);
				_ImpactFragments.transform.localEulerAngles += new Vector3 (0, 0, RandRotateDecal);

				//makes this bullet stop moving
				this.transform.position = hit.point;

				bulletHasHit = true; 

			} 
		}


		if (bulletHasHit == false) {

			//move tracer bullet to previous iteration of bullet position & rotation
			bulletTracerTrargetPos = this.transform.position;

			//move the bullet 
			this.transform.Translate(0, 0, bulletIterDist * bulletSpeed);   
			 
			// The tilt grows with distance. At 175 of 350 m it is 0.5 * 4 = 2 degrees per step.
			this.transform.localEulerAngles += new Vector3(1 * (bulletDist / maxBulletDist) * bulletDrop, 0, 0) ; 
 
		} 
 
	 
		// With defaults the wait is 1 / 14.9 ≈ 0.067 s per 14.9 m step, about 223 m/s overall.
		yield return new WaitForSeconds (bulletIterWait / bulletSpeed); // /bullet speed because the wait is larger on slower speed bullets

		// This check runs after every wait, including after a hit. Past 350 m, the bullet and its
		// tracer are both destroyed.
		if (bulletDist > maxBulletDist) {

			Destroy (this.gameObject);
			Destroy (bulletTracer);
			yield break;
		}
		// The next step starts as a new coroutine rather than a loop inside this one.
		IterateBullet ();
	}


	void IterateBullet(){ 

		StartCoroutine (FireBullet ());

	}  
}
