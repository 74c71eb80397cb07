/*
 * Drives a server-side chasing enemy. A repeating two-second scan picks a player within 100 units,
 * Update pushes the rigidbody toward that player every frame, and a five-second check marks the
 * enemy as stuck while it is still more than 5 units away. The isFollowing flag is the shared
 * switch: the scan runs only while it is false and cancels itself once it sets it, and losing the
 * target in FlollowTarget clears it and restarts the scan. On the server, collisions hurt players
 * and, while the enemy is stuck, break building pieces.
 */
using UnityEngine;
using UnityEngine.Networking;
//Script that will enable the AI to follow the player and try to kill them.
public class AI_CoopEnemy : NetworkBehaviour
{
    public Transform TargetTrans;

    public bool isFollowing;

    public bool isStuck;
    public bool hasStartedStuckTimer;

    public float timeStartedFollowing;


    public Vector3 lastPos;

    private Rigidbody rb;

    public bool isDead;

    public PlayerMovement[] PlayersInScene;

    float followDist = 0.1f;
    //.......................................................

    void Start()
    {
        //only want the server to control these!
        if (!isServer)
        {
            // Start does not return here, so the rigidbody is still fetched and both repeating
            // invokes are still scheduled on clients.
            this.enabled = false;
        }
        rb = GetComponent<Rigidbody>();
        InvokeRepeating("ScanningForTargets", 2f, 2f);

        //used so that this AI can get unstuck
        InvokeRepeating("CheckIfStuck", 5, 5);
    }

    void Update()
    {
        if (isFollowing && !isDead)
        {
            FlollowTarget();
        }
    }

    void CheckIfStuck()
    {
        if (!isFollowing)
        {
            return;
        }

        // A destroyed target ends following here without restarting the scan.
        if(TargetTrans == null)
        {
            isFollowing = false;
            return;
        }

        // Checked every 5 s: still being more than 5 units from the target counts as stuck, and
        // that lets OnCollisionEnter break building pieces in the way.
        if (Vector3.Distance(transform.position, TargetTrans.position) > 5)
        {
            isStuck = true;
        }
        else
        {
            isStuck = false;
        }


    }
    //......................................................
    void ScanningForTargets()
    {
        if (isFollowing)
        {
            return;
        }

        // The scan needs PlayersInScene to be assigned, although the loop below finds players
        // through FindObjectsOfType rather than that array.
        if(PlayersInScene == null){return;}

        // The loop does not stop at the first match, so when several players are within 100 units
        // the last one enumerated becomes the target.
        foreach (PlayerMovement pm in FindObjectsOfType<PlayerMovement>())
        {
            if (Vector3.Distance(pm.gameObject.transform.position, transform.position) < 100)
            {
                TargetTrans = pm.transform;
                isFollowing = true;
                CancelInvoke("ScanningForTargets");
                timeStartedFollowing = Time.time;
            }
        }
    }


    void FlollowTarget()
    {

        if (TargetTrans != null)
        {
            if (Vector3.Distance(TargetTrans.position, transform.position) > followDist)
            {
                transform.LookAt(TargetTrans.position);

                // Force is added only while speed is below 3.5, which caps the chase.
                // ForceMode.Acceleration ignores mass, and the deltaTime factor keeps the push
                // near 1000 per second at any frame rate.
                if (rb.velocity.magnitude < 3.5f)
                {
                    //move forward
                    rb.AddRelativeForce(Vector3.forward * 1000f * Time.deltaTime, ForceMode.Acceleration);
                }
            }
        }
        else
        {
            // This restarts the scan that was cancelled when this target was chosen.
            if (isFollowing)
            {
                InvokeRepeating("ScanningForTargets", 2f, 2f);
            }
            isFollowing = false;
        }
    }
    //.................................................
    void OnCollisionEnter(Collision col)
    {
        if (!isServer)
        {
            return;
        }

        if (isDead)
        {
            return;
        }

        if (col.collider.tag == "Player")
        {
            // Any collider tagged Player is expected to carry Player_Health, and each contact
            // deals 10 damage.
            col.collider.GetComponent<Player_Health>().TakeDamage(10, "Falling", 0, 0, 0, new Vector3(0, 0, 0)); //small damage to the player
        }

        if(isStuck)
        {
            if(col.collider.tag == "BBreakPiece")
            {
                // The parent building identifies which piece to break by the collider's name.
                col.collider.GetComponent<Envi_BreakBuildingPiece>().parentBuildingScript.CmdBreakSpecificPiece(col.collider.name);
            }
        }

		
    }

}
