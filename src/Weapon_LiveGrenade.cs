/*
 * Detonates a thrown grenade on the server after a fuse, pushes and damages everything inside a
 * 5.4-unit sphere, then has clients spawn the explosion effect. Awake schedules detonation after 3
 * s, and Start adds a 0.05 s detonation for belt grenades. Detonation queues the network destroy 2
 * s later, so a belt grenade is gone before its 3 s call runs. Damage is a constant divided by
 * distance. The thrower, found by GameObject name, supplies the friendly-fire setting and the
 * team. Remote clients repeat only the building-piece damage locally.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Weapon_LiveGrenade : NetworkBehaviour
{

    Collider[] hitColliders;

    public LayerMask explotionMask;
    public LayerMask lineCastMask;
    public GameObject grenadeFxPrefab;

    private float explotionRadius = 5.4f;
    private float fuseTime = 3;

    bool hasHit;

    public string nameOfPlayerThatThrewMe;

    public MeshRenderer[] grenadeMeshToHideAfterExploding;

    public AudioSource audioSource;

    public bool isExplodingBeltGrenade;


    Player_ScriptsRef pScripts;

    void Awake()
    {

        Invoke("GrenadeDetinate_2_ServerSide", fuseTime);

    }

    void Start()
    {


        if (isExplodingBeltGrenade)
        {
            Invoke("GrenadeDetinate_2_ServerSide", 0.05f);
        }

        Invoke("SetupPlayerWhoThrewMeScripts", 0f);
    }

    void ChangeLayerToColWithHitboxes()
    {
        gameObject.layer = 9;
    }

    void SetupPlayerWhoThrewMeScripts()
    {
         // This runs through a zero-delay Invoke from Start. Detonation reads pScripts for the
         // friendly-fire check, so it must have run by then.
         pScripts = GameObject.Find(nameOfPlayerThatThrewMe).GetComponent<Player_ScriptsRef>();

    }

    public void GrenadeDetinate_2_ServerSide()
    {

      


        // Clients also reach this through the fuse Invoke. Only the server applies effects, and
        // clients get visuals from the RPC at the end.
        if (!isServer)
        {
            return;

        }




        foreach (MeshRenderer _mesh in grenadeMeshToHideAfterExploding)
        {
            _mesh.enabled = false;
        }


        Invoke("DestroyGrenade", 2);
        hitColliders = Physics.OverlapSphere(transform.position, explotionRadius, explotionMask);


        foreach (Collider h in hitColliders)
        {

            //player hit
            if (h.CompareTag("PlayerHitboxes"))
            {
                Player_Hitboxes _h = h.GetComponent<Player_Hitboxes>();

                // If the thrower can't damage this hitbox now, it gets no force, damage or
                // knock-over.
                if (_h.hitBoxPScripts.playerHitBoxLimitScript.CanAcceptDamageFrom(nameOfPlayerThatThrewMe) == true)
                {

                    // A hit counts only if nothing on lineCastMask lies between a point 0.15 above
                    // the grenade and the hit player's root transform.
                    if (!Physics.Linecast(transform.position + new Vector3(0, 0.15f, 0), h.GetComponent<Player_Hitboxes>().hitBoxPScripts.transform.position, lineCastMask))
                    {

                        float dist = Vector3.Distance(h.transform.position, transform.position);


                        _h.hitBoxPScripts.rb.AddExplosionForce(400, gameObject.transform.position, explotionRadius, 0, ForceMode.Impulse);

                        // Damage is 150 divided by distance, rounded: 2 units gives 75 and 5 units
                        // gives 30.
                        int damage = Mathf.RoundToInt(150 / (Vector3.Distance(h.gameObject.transform.position, transform.position)));

                        // With friendly fire off, a target on the thrower's team1or2 still gets
                        // the push and knock-over but takes 0 damage.
                        if (!pScripts.levelSettingsToPlayerScript.friendlyFire)
                        {
                            if (pScripts.playerTeamScript.team1or2 == _h.hitBoxPScripts.playerTeamScript.team1or2)
                            {
                                damage = 0; 
                            }
                        }


                       

                        // Inside 1.1 units, the fifth TakeDamage argument is 1 instead of 0; all
                        // other arguments match.
                        if (Vector3.Distance(h.gameObject.transform.position, transform.position) < 1.1f)
                        {
                            _h.hitBoxPScripts.playerHealthScript.TakeDamage(damage, nameOfPlayerThatThrewMe, 0, 2, 1, gameObject.transform.position);
                        }
                        else
                        {
                            _h.hitBoxPScripts.playerHealthScript.TakeDamage(damage, nameOfPlayerThatThrewMe, 0, 2, 0, gameObject.transform.position);
                        }

                        // dist is measured to the hitbox itself, so a player whose hitbox is
                        // within 3.5 units is knocked over through a client RPC.
                        if (dist < 3.5f)
                        {
                            _h.hitBoxPScripts.playerShootScript.RpcKnockOverPlayerAndApplyForce(Vector3.zero, Vector3.zero);
                        }

                    }
                }

                // This is set for every player hitbox, even ones skipped above, so the generic
                // rigidbody push below skips player parts.
                hasHit = true;
            }



            // AI hitboxes die outright, with no distance or line-of-sight check.
            if (h.tag == "AIHitboxes")
            {

                h.GetComponent<Player_Hitboxes>().playerID.GetComponent<AI_Player_Death>().AIPlayerDie(gameObject.transform.position, 2);
            }

            if (h.tag == "BBreakPiece")
            {
                int damage = Mathf.RoundToInt(150 / (Vector3.Distance(h.gameObject.transform.position, transform.position)));

                h.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(damage);

                h.GetComponent<Rigidbody>().AddExplosionForce(100, gameObject.transform.position, explotionRadius, 0.0f, ForceMode.Impulse);
            }



            if (!hasHit)
            {

                if (h.attachedRigidbody != null)
                {


                    h.attachedRigidbody.AddExplosionForce(100, gameObject.transform.position, explotionRadius, 0.0f, ForceMode.Impulse);
                }
            }


            if (h.tag == "Tree")
            {
                // Trees take 600/distance, four times building-piece damage, so 3 units gives 200.
                int damage = Mathf.RoundToInt(600 / (Vector3.Distance(h.gameObject.transform.position, transform.position)));
                h.GetComponentInParent<Environment_Tree>().DamageTree(damage);
            }

            if(h.tag == "Vehicle")
            {
                // The vehicle is identified by its transform name. Its damage, 50/distance, goes
                // through the thrower's command call instead of being applied here.
                string biplaneName = h.transform.name;

                int damage = Mathf.RoundToInt(50 / (Vector3.Distance(h.gameObject.transform.position, transform.position)));

                GameObject.Find(nameOfPlayerThatThrewMe).GetComponent<Player_Shoot_secondAttempt>().CmdTellServerBiplaneWasShot(biplaneName, damage);

                h.attachedRigidbody.AddExplosionForce(100, gameObject.transform.position, explotionRadius, 0.0f, ForceMode.Impulse);

            }
            


            // Reset for each collider, so one player hitbox never suppresses the push on the next
            // collider.
            hasHit = false;
        }




        RpcGrenadeDetinate_2_ClientEffectsSide();
    }

    [ClientRpc]
    void RpcGrenadeDetinate_2_ClientEffectsSide()
    {
        Instantiate(grenadeFxPrefab, transform.position, Quaternion.Euler(new Vector3(0f, 0f, 0f)));


        // The host already damaged building pieces above. Only remote clients repeat that damage
        // and push, but every client, host included, spawns the effect.
        if (isServer)
        {
            return;

        }



        hitColliders = Physics.OverlapSphere(transform.position, explotionRadius, explotionMask);


        foreach (Collider h in hitColliders)
        {

            if (h.tag == "BBreakPiece")
            {
                int damage = Mathf.RoundToInt(150 / (Vector3.Distance(h.gameObject.transform.position, transform.position)));

                h.GetComponent<Envi_BreakBuildingPiece>().DamagePiece(damage);

                h.GetComponent<Rigidbody>().AddExplosionForce(100, gameObject.transform.position, explotionRadius, 0.0f, ForceMode.Impulse);
            }

        }


    }

    void DestroyGrenade()
    {

        // Invoked 2 s after detonation, and only on the server, since detonation returns early
        // elsewhere.
        NetworkServer.Destroy(gameObject);
     

    }

}
