/*
 * Simulates a rifle bullet as a hitscan that moves in fixed steps. Each step raycasts one segment
 * ahead and, on a hit, applies an effect chosen by the collider's tag; otherwise the bullet moves
 * forward and pitches slightly down. A detached tracer follows the stepping bullet smoothly in
 * Update. Bullet and tracer are destroyed together when the tracer reaches the hit point or passes
 * the maximum range. Damage, blood, holes, forces and kills are applied locally and also forwarded
 * through the shooter's Cmd methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Weapon_M4_Bullet : MonoBehaviour
{
    /// <summary>
    /// Layers the per-step raycast can hit; colliders on other layers are never tested.
    /// </summary>
    public LayerMask mask;
    Vector3 bulletStartPos;
    /// <summary>
    /// Distance from the spawn point to the tracer, not to the bullet. Update refreshes it each
    /// frame, and FireBullet reads it for the drop angle and the range cut-off.
    /// </summary>
    float bulletDist;
    /// <summary>
    /// Set when a tag branch stops the bullet. Every later branch checks it so one hit is handled
    /// once, it halts stepping, and it lets Update destroy the pair when the tracer catches up.
    /// </summary>
    bool bulletHasHit;

    public GameObject Player;
    /// <summary>
    /// Supplies the damage value and forwards each hit through its Cmd methods.
    /// </summary>
    public Player_Shoot_secondAttempt ShootersPlayerScript;

    float bulletIterDist = 1;
    float bulletIterWait = 1;
    float bulletTracerMetersPerSecond = 1;
    /// <summary>
    /// Each step covers bulletIterDist * bulletSpeed = 14.9 m and waits bulletIterWait /
    /// bulletSpeed ≈ 0.067 s, so the bullet advances about 222 m/s. Update moves the tracer at 1 *
    /// 14.9 * 14.9 ≈ 222 m/s to keep pace.
    /// </summary>
    float bulletSpeed = 14.9f;
    float maxBulletDist = 350;
    /// <summary>
    /// Maximum pitch per step in degrees, scaled by the share of the range already covered: at 175
    /// of 350 m each step tilts 0.5 * 4 = 2 degrees down.
    /// </summary>
    float bulletDrop = 4;

    [SerializeField]
    GameObject bulletTracer;
    [SerializeField]
    GameObject bulletTracerMesh;
    Vector3 bulletTracerTrargetPos;

    [SerializeField]
    GameObject BulletHolePrefab;
    [SerializeField]
    GameObject ImpactFragmentsPrefab;
    [SerializeField]
    GameObject bloodCharacterHitPrefab;
    public bool hasFriendlyFire = false;

    void Start()
    {
        
    }

    void Awake()
    {
        bulletStartPos = transform.position;
        // Unparenting lets the tracer trail the jumping bullet in world space, but destroying the
        // bullet then leaves the tracer behind, so every teardown destroys both.
        bulletTracer.transform.parent = null;
        IterateBullet();
    }

    void Update ()
    {
        bulletDist = Vector3.Distance(bulletStartPos, bulletTracer.transform.position);
        // The tracer glides toward the bullet's latest step position instead of jumping there.
        bulletTracer.transform.position = Vector3.MoveTowards(bulletTracer.transform.position, transform.position, bulletTracerMetersPerSecond * bulletSpeed * (bulletIterDist * bulletSpeed) * Time.deltaTime);

        // After a hit the bullet waits at the impact until the tracer is within 0.1 m, so the
        // visible streak reaches the impact before both vanish.
        if (bulletHasHit && Vector3.Distance(bulletTracer.transform.position, transform.position) < 0.1)
        {
            Destroy(gameObject);
            Destroy(bulletTracer);
        }

        bulletTracerMesh.transform.localScale = new Vector3(1, 1, (1 * bulletSpeed));
        // Eases the tracer's facing toward the bullet's, which turns downward as drop accumulates.
        bulletTracer.transform.rotation = Quaternion.Lerp(bulletTracer.transform.rotation, transform.rotation, 20 * Time.deltaTime);
    }


    IEnumerator FireBullet()
    {
        // Only the segment the coming step will cover is tested, so nothing between steps is
        // skipped.
        if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit, bulletIterDist * bulletSpeed, mask) )
        {
            //has hit the player:
            if (hit.collider.tag == "PlayerHitboxes" && bulletHasHit == false)
            {
                Player_Hitboxes hitbox = hit.collider.GetComponent<Player_Hitboxes>();

                string hitPlayerName = hitbox.playerID.transform.name;
                // Damage is the shooter's damage times the hitbox multiplier, rounded: 30 * 1.5 =
                // 45. The force sent along is a third of the local 50-unit impulse, about 16.7
                // along the bullet's direction.
                ShootersPlayerScript.CmdTellServerWhoWasShot(Player.name, hitPlayerName, Mathf.RoundToInt(ShootersPlayerScript.damage * hitbox.DamageMultiplier), 50 * transform.forward /3);

                hit.collider.GetComponentInParent<Rigidbody>().AddForceAtPosition(50 * transform.forward, hit.point, ForceMode.Impulse);

                GameObject ChBloodHit = Instantiate(bloodCharacterHitPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                // Parenting the blood effect to the hit collider keeps it attached as the body
                // moves; its local position is what gets forwarded.
                ChBloodHit.transform.parent = hit.collider.transform;

                ShootersPlayerScript.CmdCharacterBloodEffect(ChBloodHit.transform.localPosition, hit.normal, hit.collider.transform.name, 0);

                //create bigger blood sprites atm
                float bloodSpriteSizeMod = UnityEngine.Random.Range(0.03f, 0.032f);
                float bloodSpriteRotMod = UnityEngine.Random.Range(-200f, 200f);
                // Each axis grows by 0.03 to 0.032, and the sprite spins by up to 200 degrees
                // either way about its local z, so repeated hits differ.
                ChBloodHit.transform.localScale += new Vector3(bloodSpriteSizeMod, bloodSpriteSizeMod, bloodSpriteSizeMod);
                ChBloodHit.transform.localEulerAngles += new Vector3(0, 0, bloodSpriteRotMod);

                // Snapping to the hit point stops the bullet there; Update destroys it once the
                // tracer arrives.
                transform.position = hit.point;
                bulletHasHit = true;
            }

            //has hit the AI player:
            if (hit.collider.tag == "AIHitboxes" && bulletHasHit == false)
            {
                // The AI dies locally at once, and the kill is also forwarded by the hitbox
                // owner's name with the same force.
                hit.collider.GetComponent<Player_Hitboxes>().playerID.GetComponent<AI_Player_Death>().AIPlayerDie(50 * transform.forward / 3, 0);

                ShootersPlayerScript.CmdShootAIPlayer(hit.collider.GetComponent<Player_Hitboxes>().playerID.name, 50 * transform.forward / 3, 0);

                transform.position = hit.point;
                bulletHasHit = true;
            }

            //$$COOP Enemies
            if (hit.collider.tag == "CoopEnemy" && bulletHasHit == false)
            {
                // Searches the scene for the level settings object on each such hit to raise the
                // kill counter and its text.
                _LevelSettingsToPlayer coopLS = FindObjectOfType<_LevelSettingsToPlayer>();
                coopLS.COOPEnemiesKilledCount = coopLS.COOPEnemiesKilledCount + 1;
                coopLS.COOP_EnemiesKilledText.text = coopLS.COOPEnemiesKilledCount.ToString();
                hit.collider.GetComponentInParent<AI_CoopEnemy>().isDead = true;
                // Untagging the collider stops later bullets from matching this branch, so a dead
                // enemy is counted once.
                hit.collider.tag = "Untagged";
                // The int overload of Random.Range excludes its upper bound, so the upward kick is
                // 5 to 9. The collider's object is removed 5 seconds later.
                hit.collider.GetComponentInParent<Rigidbody>().AddForce(new Vector3(0, Random.Range(5, 10), 0), ForceMode.Impulse);
                Destroy(hit.collider.gameObject, 5);

                transform.position = hit.point;
                bulletHasHit = true;
            }

            // Weapon hits only knock an owned gun out of its owner's hands and leave bulletHasHit
            // false. Because these tags differ from "Weapon", the catch-all branch below then also
            // handles the hit and stops the bullet.
            if (hit.collider.tag == "WeaponM4" && bulletHasHit == false)
            {
                if (hit.collider.gameObject.GetComponent<Weapon_M4>().isOwned == true)
                {
                    ShootersPlayerScript.CmdShootGunOutOfHand(hit.collider.gameObject.GetComponent<Weapon_M4>().Owner.name,
                        hit.collider.gameObject.name, 2);
                }
            }

            //$$ if AK Is owned this will force it out of peoples hands $$
            if (hit.collider.tag == "WeaponAK47" && bulletHasHit == false)
            {
                if (hit.collider.gameObject.GetComponent<Weapon_M4>().isOwned == true)
                {
                    ShootersPlayerScript.CmdShootGunOutOfHand(hit.collider.gameObject.GetComponent<Weapon_M4>().Owner.name,
                        hit.collider.gameObject.name, 2);
                }
            }

            //breakable buildings:
            if (hit.collider.tag == "BBreakPiece" && bulletHasHit == false)
            {
                // The piece is damaged locally first, then the same damage is forwarded by the
                // piece's name.
                hit.collider.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(ShootersPlayerScript.damage);

                //TellEveryoneToDamagePiece
                ShootersPlayerScript.CmdBreakableObjectGeneric(hit.collider.name, ShootersPlayerScript.damage, 0);

                GameObject BulletHole = Instantiate(BulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal));
                GameObject ImpactFragments = Instantiate(ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                // Only the hole is parented to the hit object; the fragments stay where they
                // spawned. The hole's local position plus the object's name are forwarded so a
                // matching hole can be placed.
                BulletHole.transform.parent = hit.collider.transform;

                //TellEveryoneToCreateBulletHoles
                ShootersPlayerScript.CmdBulletHoles(BulletHole.transform.localPosition, hit.normal, hit.collider.transform.name, true);

                // One random factor from 0.8 to 1.2 is added to every scale axis of both the hole
                // and the fragments, and one random z-spin is shared by both.
                float bulletHoleSizeMod = UnityEngine.Random.Range(0.8f, 1.2f);
                float BulletHoleRotMod = UnityEngine.Random.Range(-200f, 200f);
                BulletHole.transform.localScale += new Vector3(bulletHoleSizeMod, bulletHoleSizeMod, bulletHoleSizeMod);
                BulletHole.transform.localEulerAngles += new Vector3(0, 0, BulletHoleRotMod);

                ImpactFragments.transform.localScale += new Vector3(bulletHoleSizeMod, bulletHoleSizeMod, bulletHoleSizeMod);
                ImpactFragments.transform.localEulerAngles += new Vector3(0, 0, BulletHoleRotMod);

                hit.rigidbody.AddForceAtPosition(50 * transform.forward, hit.point, ForceMode.Impulse);

                ShootersPlayerScript.CmdAddForceByName(hit.collider.gameObject.name, 50 * transform.forward);

                transform.position = hit.point;
                bulletHasHit = true;
            }

            //it is a tree:
            if (hit.collider.tag == "Tree" && bulletHasHit == false)
            {
                GameObject BulletHole = Instantiate(BulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal));
                GameObject ImpactFragments = Instantiate(ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                BulletHole.transform.parent = hit.collider.transform;

                ShootersPlayerScript.CmdBulletHoles(BulletHole.transform.localPosition, hit.normal, hit.collider.transform.name, true);

                float bulletHoleSizeMod = UnityEngine.Random.Range(0.8f, 1.2f);
                float BulletHoleRotMod = UnityEngine.Random.Range(-200f, 200f);
                BulletHole.transform.localScale += new Vector3(bulletHoleSizeMod, bulletHoleSizeMod, bulletHoleSizeMod);
                BulletHole.transform.localEulerAngles += new Vector3(0, 0, BulletHoleRotMod);

                ImpactFragments.transform.localScale += new Vector3(bulletHoleSizeMod, bulletHoleSizeMod, bulletHoleSizeMod);
                ImpactFragments.transform.localEulerAngles += new Vector3(0, 0, BulletHoleRotMod);

                // Tree damage is only forwarded by the tree's name; no tree component is damaged
                // directly here.
                ShootersPlayerScript.CmdDamageTree(hit.collider.GetComponentInParent<Environment_Tree>().gameObject.name, ShootersPlayerScript.damage);

                transform.position = hit.point;
                bulletHasHit = true;
            }

            //Shot Anything else - like walls mountains:
            if (bulletHasHit == false &&
            hit.collider.tag != "Weapon" && hit.collider.tag != "Animal")
            {
                if (hit.collider.tag == "Vehicle")
                {
                    string _name =  hit.collider.transform.name;
                    // Extra damage grows with the vehicle's speed: at 20 m/s, round(20 * 1.7) = 34
                    // is added to the shooter's damage.
                    var velocityDamage = Mathf.RoundToInt(hit.collider.GetComponentInParent<Rigidbody>().velocity.magnitude * 1.7f);
                    ShootersPlayerScript.CmdTellServerBiplaneWasShot(_name, Mathf.RoundToInt(ShootersPlayerScript.damage + velocityDamage));
                }

                // The impulse is applied only when the hit collider's own object carries a
                // Rigidbody, both locally and by name.
                if (hit.collider.GetComponent<Rigidbody>() != null)
                {
                    hit.rigidbody.AddForceAtPosition(50 * transform.forward, hit.point, ForceMode.Impulse);

                    ShootersPlayerScript.CmdAddForceByName(hit.collider.gameObject.name, 50 * transform.forward);
                }

                GameObject BulletHole = Instantiate(BulletHolePrefab, hit.point, Quaternion.LookRotation(hit.normal));
                GameObject ImpactFragments = Instantiate(ImpactFragmentsPrefab, hit.point, Quaternion.LookRotation(hit.normal));
                BulletHole.transform.parent = hit.collider.transform;

                ShootersPlayerScript.CmdBulletHoles(BulletHole.transform.localPosition, hit.normal, hit.collider.transform.name, true);

                float bulletHoleSizeMod = UnityEngine.Random.Range(0.8f, 1.2f);
                float BulletHoleRotMod = UnityEngine.Random.Range(-200f, 200f);
                BulletHole.transform.localScale += new Vector3(bulletHoleSizeMod, bulletHoleSizeMod, bulletHoleSizeMod);
                BulletHole.transform.localEulerAngles += new Vector3(0, 0, BulletHoleRotMod);

                ImpactFragments.transform.localScale += new Vector3(bulletHoleSizeMod, bulletHoleSizeMod, bulletHoleSizeMod);
                ImpactFragments.transform.localEulerAngles += new Vector3(0, 0, BulletHoleRotMod);

                transform.position = hit.point;
                bulletHasHit = true;
            }
        }

        //Keep moving:
        if (bulletHasHit == false)
        {
            // Stepping happens only while nothing was hit; after a hit the bullet stays at the
            // impact.
            bulletTracerTrargetPos = transform.position;
            transform.Translate(0, 0, bulletIterDist * bulletSpeed); // move forward
            // Drop grows with the distance travelled, so the path curves more steeply further out.
            transform.localEulerAngles += new Vector3(1 * (bulletDist / maxBulletDist) * bulletDrop, 0, 0); // rotate downWards
        }
        // The wait between steps sets the bullet's pace, and Update refreshes bulletDist during it
        // before the range check reads it.
        yield return new WaitForSeconds(bulletIterWait / bulletSpeed);
        // Past 350 m of tracer travel, bullet and tracer are removed with no hit effect, and no
        // further step is started.
        if (bulletDist > maxBulletDist)
        {
            Destroy(gameObject);
            Destroy(bulletTracer);
            yield break;
        }
        // The next step starts even after a hit; the destroy in Update stops coroutines, which
        // ends the chain.
        IterateBullet();
    }

    void IterateBullet()
    {
       // Each step is its own coroutine, started by the one before it.
       StartCoroutine(FireBullet());
    }

}
