/*
 * Flies a rocket in steps chained with Invoke, box-casting each step's segment and speeding up to
 * a cap, while a detached tracer follows in Update. On the shooting client a hit pushes a nearby
 * player, explodes at once on a vehicle, or stops the rocket so Update explodes it when the tracer
 * arrives. A client dummy only shows the path and disappears on impact.
 */
using UnityEngine;

public class Weapon_Rocket : MonoBehaviour
{
    public LayerMask mask;
    Vector3 bulletStartPos;
    float bulletDist;
    bool bulletHasHit;
    public int bloodPrefsIndex;
    Vector3 posAtStartOfIteration;

    public bool isClientTracerDummy;

    public Player_Shoot_secondAttempt playerShootScript;
    public Player_Camera playerCamScript;
    public Player_ScriptsRef pScripts;

    public Transform bulletCamTrans;

    public GameObject bulletTracer;
    [SerializeField]
    GameObject bulletTracerMesh;
    Vector3 bulletTracerTrargetPos;

    float bulletIterDist = 1;
    float bulletIterWait = 1;
    float bulletTracerMetersPerSecond = 1;
    float bulletSpeed = 3;
    float speedUpRate = 0.5f;
    /// <summary>
    /// Speed starts at 3 and rises by 0.5 per step until it reaches 10, so steps grow 3, 3.5, 4 …
    /// 10 m while the wait between them shrinks from 1/3.5 to 1/10 s.
    /// </summary>
    float maxRocketSpeed = 10;
    public float maxBulletDist = 600;
    float bulletDrop = 1.5f;
    public int damage = 80;
    public float forceMultiplier = 2;
    public float bulletTracerScale = 1;
    public bool isCamStillFollowingBullet = true;

    [SerializeField]
    GameObject bloodCharacterHitPrefab;
    /// <summary>
    /// Set after a vehicle hit has already exploded, so Update does not explode a second time.
    /// </summary>
    bool isExploded = false;

    // Use this for initialization
    void Awake()
    {
        //scale the rocket
        transform.localScale *= pScripts.pScale;
        
        bulletStartPos = transform.position;
        // The tracer is unparented so it trails freely; every teardown must destroy it separately.
        bulletTracer.transform.parent = null;
        IterateBullet();
    }

    // Update is called once per frame
    void Update()
    {
        bulletDist = Vector3.Distance(bulletStartPos, bulletTracer.transform.position);
        // The tracer chases at bulletSpeed squared meters per second, 12.25 at speed 3.5.
        bulletTracer.transform.position = Vector3.MoveTowards(bulletTracer.transform.position, transform.position, bulletTracerMetersPerSecond * bulletSpeed * (bulletIterDist * bulletSpeed) * Time.deltaTime);
        if (bulletHasHit && Vector3.Distance(bulletTracer.transform.position, transform.position) < 0.1)
        {
            //$$ Only explode if we are the shooter
            if (isClientTracerDummy == false)
            {
                if (isExploded == false)
                {
                    // Explodes at the stop point, passing the rocket's and shooter's names.
                    pScripts.playerBazookaScript.Explode(transform.position, transform.name, pScripts.name);
                }
            }
            Destroy(gameObject);
            Destroy(bulletTracer);
        }
        bulletTracer.transform.rotation = Quaternion.Lerp(bulletTracer.transform.rotation, transform.rotation, 20 * Time.deltaTime);
    }

    public void DestroyRocketShotInAir()
    {
        // Removes the rocket mid-flight with no explosion.
        Destroy(gameObject);
        Destroy(bulletTracer);
    }

    void FireBullet()
    {
        posAtStartOfIteration = transform.position;

        //Boxcast
	    if (Physics.BoxCast(transform.position, new Vector3(0.02f, 0.02f, 0.02f), transform.forward, out RaycastHit hit, transform.rotation, bulletIterDist * bulletSpeed, mask))
        {
            // A hit from the 4 cm box swept over this step is acted on only by the shooter; a
            // dummy only stops.
            if (isClientTracerDummy == false)
            {
                //has hit the player:
                if (Vector3.Distance(bulletStartPos, hit.point) < 8 && hit.collider.CompareTag("PlayerHitboxes"))
                {
                    // Only player hits within 8 m of launch get here; farther ones fall through
                    // and stop the rocket like any other hit.
                    Player_Hitboxes hitbox = hit.collider.GetComponent<Player_Hitboxes>();

                    if (hitbox.hitBoxPScripts.playerPushedByRocketScript.isPlayerBeingPushedByRocket == false)
                    {
                        //Pass control to the next player and bullet path:
                        pScripts.playerPushedByRocketScript.CmdPushPlayerByRocket(transform.name,
                                                                         hitbox.playerID.name,
                                                                        hit.point,
                                                                        transform.forward,
                                                                        pScripts.name);

                        // Pushing the player takes over from this rocket, so it is removed without
                        // exploding.
                        Destroy(gameObject);
                        Destroy(bulletTracer);
                    }
                    //Sometimes players are stuck being pushed, so if they hit someone else - just explode:
                    else
                    {
                        transform.position = hit.point;
                        bulletHasHit = true;
                    }
                }

                //it is a vehicle: - direct hit
                if (bulletHasHit == false && hit.collider.CompareTag("Vehicle"))
                {
                    // Vehicles explode at the hit point at once; the block below then also stops
                    // the rocket there.
                    pScripts.playerBazookaScript.Explode(hit.point, transform.name, pScripts.name);
                    isExploded = true;
                }

                // Any other hit, including a distant player, stops the rocket where Update will
                // explode it.
                if (bulletHasHit == false)
                {
                    transform.position = hit.point;
                    bulletHasHit = true;
                }
            }

            //We arent the shooter, so just show rocket path, hit point, and destroy when it hits
            else
            {
                transform.position = hit.point;
                bulletHasHit = true;
            }
        }

        if (bulletHasHit == false)
        {
            bulletTracerTrargetPos = transform.position;
            transform.Translate(0, 0, bulletIterDist * bulletSpeed); // move forward
            // Drop is a fixed 1.5 degrees per step, whatever the distance.
            transform.localEulerAngles += new Vector3(1 * bulletDrop, 0, 0); // rotate downWards
            if (bulletSpeed < maxRocketSpeed)
            {
                bulletSpeed += speedUpRate;
            }
            // The next step is scheduled only while the rocket flies, so a hit ends the chain. The
            // delay uses the speed after this step's increase.
            Invoke("IterateBullet", bulletIterWait / bulletSpeed);
        }

        // Range is measured to the tracer, so the rocket is removed once the tracer passes 600 m.
        if (bulletDist > maxBulletDist)
        {
            Destroy(gameObject);
            Destroy(bulletTracer);
        }
    }

    void IterateBullet()
    {
        FireBullet();
    }
}
