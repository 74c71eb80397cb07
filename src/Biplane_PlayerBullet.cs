/*
 * Moves a player's bullet in fixed raycast steps, applies the effects of whatever it first
 * strikes, and sends matching commands to the server through the shooter's
 * Player_Shoot_secondAttempt script. On a hit, each FireBullet step checks tag cases in order.
 * Each handled case pins the bullet to the hit point and sets bulletHasHit so later cases are
 * skipped. If nothing is hit, the step advances the bullet, waits 1/14 s and starts the next step
 * as a new coroutine. Update trails the tracer behind the bullet and destroys both objects once
 * the tracer reaches the impact point.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Biplane_PlayerBullet : MonoBehaviour
{

    /// <summary>
    /// These are the layers the step raycast can hit; anything outside the mask is passed through.
    /// </summary>
    public LayerMask mask;


    //bullet firing
    private int bulletIterations;
    private Vector3 bulletStartPos;
    private float bulletDist;
    private float bulletDrop;
    private bool bulletHasHit;

    [SerializeField]
    private GameObject Player;
    [SerializeField]
    private Player_Shoot_secondAttempt ShootersPlayerScript;


    private int doDamageOf = 90;
    private float bulletIterDist = 1.0f; //iteration per meter
    private float bulletIterWait = 1.0f; //iterations per second
    private float bulletTracerMetersPerSecond = 1.0f;
    private float bulletSpeed = 14f; //When firing using this script, do not use a rigidbody to translate the projectile forwards
    private int maxBulletIterations = 400;
    private float maxBulletDist = 400.0f; //max dist

    [SerializeField]
    private GameObject bulletTracer;
    private Vector3 bulletTracerTrargetPos;

    [SerializeField]
    private GameObject BulletHolePrefab;
    [SerializeField]
    private GameObject ImpactFragmentsPrefab;
    [SerializeField]
    private GameObject ImpactFragmentsBiplanePrefab;

    private float distCamToTracer;

    void Start()
    {

    }

    private void Awake()
    {
        // Recorded before the first step moves the bullet; range is measured from here to the
        // tracer.
        bulletStartPos = transform.position;
        bulletTracer.transform.parent = null;

        IterateBullet();
    }


    // Update is called once per frame
    private void Update()
    {
        bulletDist = Vector3.Distance(bulletStartPos, bulletTracer.transform.position);
        // Tracer speed is 1 * 14 * 1 * 14 = 196 m/s, equal to the bullet's 14 m step every 1/14 s.
        bulletTracer.transform.position = Vector3.MoveTowards(bulletTracer.transform.position, transform.position, bulletTracerMetersPerSecond * bulletSpeed * bulletIterDist * (bulletSpeed) * Time.deltaTime);

        if (bulletHasHit)
        {
            if (Vector3.Distance(bulletTracer.transform.position, transform.position) < 0.1f)
            {
                Destroy(gameObject);
                Destroy(bulletTracer);
            }
        }


        bulletTracer.transform.localScale = new Vector3(2.0f, 2.0f, 30.0f);
    }

    private void FixedUpdate()
    {

        

    }

    IEnumerator FireBullet()
    {
        // Each step covers bulletIterDist * bulletSpeed = 14 m, so one cast spans exactly the
        // distance the bullet is about to jump.
        RaycastHit _hit;

        //raycast
        if (Physics.Raycast(transform.position, transform.forward, out _hit, bulletIterDist * bulletSpeed, mask))
        {
            if (_hit.collider.tag == "PlayerHitboxes" && bulletHasHit == false)
            {
                Player_Hitboxes _hitBox = _hit.collider.GetComponent<Player_Hitboxes>();
                string _name = _hitBox.playerID.transform.name;

                // Damage is 90 times the hitbox multiplier, clamped to 70..999 and rounded: a
                // multiplier of 2 gives 180, and 0.5 gives 45, which is raised to 70. The
                // knockback sent to the server is 300 / 15 = 20 along the bullet's forward axis.
                ShootersPlayerScript.CmdTellServerWhoWasShot((Player.transform.name), _name, Mathf.RoundToInt(Mathf.Clamp((doDamageOf * _hitBox.DamageMultiplier), 70, 999)), 300 * transform.forward / 15);
                // The local push on the hit body's parent Rigidbody uses the full 300 impulse at
                // the hit point.
                _hit.collider.GetComponentInParent<Rigidbody>().AddForceAtPosition(300 * transform.forward, _hit.point, ForceMode.Impulse);

                transform.position = _hit.point;
                bulletHasHit = true;
            }


            if (_hit.collider.tag == "AIHitboxes" && bulletHasHit == false)
            {
                // The AI is killed locally at once, and the same kill with the same 20-unit force
                // is sent to the server by the AI's name.
                _hit.collider.GetComponent<Player_Hitboxes>().playerID.GetComponent<AI_Player_Death>().AIPlayerDie(300 * transform.forward / 15, 0);
                ShootersPlayerScript.CmdShootAIPlayer(_hit.collider.GetComponent<Player_Hitboxes>().playerID.name, 300 * transform.forward / 15, 0);
                transform.position = _hit.point;
                bulletHasHit = true;
            }


            if (bulletHasHit == false)
            {
                if (_hit.collider.tag == "Tree")
                {
                    // Trees take the base 90 damage locally only; no server command is sent for
                    // them here.
                    _hit.collider.GetComponentInParent<Environment_Tree>().DamageTree(doDamageOf);
                    transform.position = _hit.point;
                    bulletHasHit = true;
                }
            }

            

            if (bulletHasHit == false)
            {
                // Weapon hits ask the server to knock the gun from its owner but leave
                // bulletHasHit false. The generic case below therefore still leaves a hole and
                // stops the bullet.
                if (_hit.collider.tag == "WeaponM4")
                {
                if (_hit.collider.gameObject.GetComponent<Weapon_M4>().isOwned)
                {
                        ShootersPlayerScript.CmdShootGunOutOfHand(_hit.collider.gameObject.GetComponent<Weapon_M4>().Owner.name, _hit.collider.gameObject.name, 2);
                }
                }
            }

            if (bulletHasHit == false)
            {
                if (_hit.collider.tag == "WeaponAL47")
                {
                if (_hit.collider.gameObject.GetComponent<Weapon_M4>().isOwned)
                {
                        ShootersPlayerScript.CmdShootGunOutOfHand(_hit.collider.gameObject.GetComponent<Weapon_M4>().Owner.name, _hit.collider.gameObject.name, 2);
                }
                }
            }



            if (bulletHasHit == false)
            {
                if (_hit.collider.tag == "BBreakPiece")
                {
                    // Building pieces take double damage, 180, both locally and through the server
                    // command sent with the piece's name.
                    _hit.collider.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(doDamageOf * 2);

                    ShootersPlayerScript.CmdBreakableObjectGeneric(_hit.collider.name, (doDamageOf * 2), 0);

                    GameObject bulletHole = Instantiate(BulletHolePrefab, _hit.point, Quaternion.LookRotation(_hit.normal));
                    GameObject impactFragments = Instantiate(ImpactFragmentsBiplanePrefab, _hit.point, Quaternion.LookRotation(_hit.normal));
                    // The hole is parented before its local position is read, so the command sends
                    // a position relative to the struck collider, along with the normal and that
                    // collider's name.
                    bulletHole.transform.parent = _hit.collider.transform;

                    ShootersPlayerScript.CmdBulletHolesBiplane(bulletHole.transform.localPosition, _hit.normal, _hit.collider.transform.name);

                    //adjust scale x y z randomizer
                    float _scaleRand = Random.Range(2.8f, 4.2f);
                    float _rotRand = Random.Range(-200.0f, 200.0f);
                    // One random value drives both decals: a roll of 3.0 adds 3.0 to each hole
                    // axis and 4.5 to each fragment axis, and both share the same random spin.
                    bulletHole.transform.localScale += new Vector3(_scaleRand, _scaleRand, _scaleRand);
                    bulletHole.transform.localEulerAngles += new Vector3(0, 0, _rotRand);

                    //adjust
                    impactFragments.transform.localScale += new Vector3(_scaleRand * 1.5f, _scaleRand * 1.5f, _scaleRand * 1.5f);
                    impactFragments.transform.localEulerAngles += new Vector3(0, 0, _rotRand);

                    _hit.rigidbody.AddForceAtPosition(300 * transform.forward, _hit.point, ForceMode.Impulse);

                    ShootersPlayerScript.CmdAddForceByName(_hit.collider.gameObject.name, 300 * transform.forward);

                    transform.position = _hit.point;
                    bulletHasHit = true;
                }
            }

            if (bulletHasHit == false)
            {
                // Weapon and Animal tags fall through untouched, leaving bulletHasHit false, so
                // the bullet keeps stepping past them.
                if (_hit.collider.tag != "Weapon")
                {
                    if (_hit.collider.tag != "Animal")
                    {
                        if (_hit.collider.tag == "Vehicle")
                        {

                            string _vehiName = _hit.collider.transform.name;
                            // Vehicle damage adds speed to a fixed share of base damage: at 30
                            // m/s, 30 * 1.7 = 51, plus 90 * 0.4 = 36, gives 87.
                            int _biplaneVelocity = Mathf.RoundToInt(_hit.collider.GetComponentInParent<Rigidbody>().velocity.magnitude * 1.7f);
                            ShootersPlayerScript.CmdTellServerBiplaneWasShot(_vehiName, Mathf.RoundToInt((doDamageOf * 0.4f) + _biplaneVelocity));

                            _hit.rigidbody.AddForceAtPosition(300 * transform.forward, _hit.point, ForceMode.Impulse);

                            transform.position = _hit.point; 
                            // This case does not end the block: the code below still applies the
                            // Rigidbody push and leaves a hole on the vehicle.
                            bulletHasHit = true;
                        }

                        
                        

                        // Generic surfaces are pushed only when the struck collider has its own
                        // Rigidbody.
                        if (_hit.collider.GetComponent<Rigidbody>() != null)
                        {
                            _hit.rigidbody.AddForceAtPosition(300 * transform.forward, _hit.point, ForceMode.Impulse);
                        }

                        GameObject bulletHole = Instantiate(BulletHolePrefab, _hit.point, Quaternion.LookRotation(_hit.normal));
                        GameObject impactFragments = Instantiate(ImpactFragmentsBiplanePrefab, _hit.point, Quaternion.LookRotation(_hit.normal));
                        bulletHole.transform.parent = _hit.collider.transform;

                        ShootersPlayerScript.CmdBulletHolesBiplane(bulletHole.transform.localPosition, _hit.normal, _hit.collider.transform.name);

                        //adjust scale x y z randomizer
                        float _scaleRand = Random.Range(2.8f, 4.2f);
                        float _rotRand = Random.Range(-200.0f, 200.0f);
                        bulletHole.transform.localScale += new Vector3(_scaleRand, _scaleRand, _scaleRand);
                        bulletHole.transform.localEulerAngles += new Vector3(0, 0, _rotRand);

                        //adjust
                        impactFragments.transform.localScale += new Vector3(_scaleRand * 1.5f, _scaleRand * 1.5f, _scaleRand * 1.5f);
                        impactFragments.transform.localEulerAngles += new Vector3(0, 0, _rotRand);

                        transform.position = _hit.point;
                        bulletHasHit = true;
                    }
                }
            }


            
        }

        //add directional translation
        if (bulletHasHit == false)
        {
            bulletTracerTrargetPos = transform.position;
            transform.Translate(0, 0, bulletIterDist * bulletSpeed);

            transform.localEulerAngles += new Vector3(1 * (bulletDist / maxBulletDist) * bulletDrop, 0, 0);
            bulletTracer.transform.localEulerAngles += new Vector3(1 * (bulletDist / maxBulletDist) * bulletDrop, 0, 0);

            
        }



        //wait some ms then iterate again

        yield return new WaitForSeconds(bulletIterWait / bulletSpeed);

        // The range check runs after the wait; yield break stops this step from scheduling another
        // once the bullet is destroyed.
        if (bulletDist > maxBulletDist )
        {
            Destroy(gameObject);
            Destroy(bulletTracer);
            yield break;
        }

        // Each step runs as a fresh coroutine rather than a loop, so state carries over between
        // steps only through the fields.
        IterateBullet();
    }

    void IterateBullet()
    {
        StartCoroutine(FireBullet());
    }
}
