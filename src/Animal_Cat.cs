/*
 * Makes a server-controlled cat follow a player who comes within 4 units, stopping at its own
 * random distance of 0.6 to 3.2. A two-second scan picks the target and then cancels itself, and
 * Update pushes the cat toward that target every frame. A five-second check marks the cat as stuck
 * while it is more than 5 units away, and only then do its server-side collisions break building
 * pieces.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Animal_Cat : NetworkBehaviour
{
    public Transform TargetTrans;

    public bool isFollowing;

    public bool isStuck;
    public bool hasStartedStuckTimer;

    public float timeStartedFollowing;


    public Vector3 lastPos;

    private Rigidbody rb;



    public PlayerMovement[] PlayersInScene;

    float followDist = 2f;
    //.......................................................

    void Start()
    {
        //only want the server to control these!
        if (!isServer)
        {
            this.enabled = false;
        }

        // The float overload gives each cat a different stopping distance, replacing the field's
        // default of 2.
        followDist = Random.Range(0.6f, 3.2f);
        rb = GetComponent<Rigidbody>();
        InvokeRepeating("ScanningForTargets", 2f, 2f);

        //used so that this AI can get unstuck
        InvokeRepeating("CheckIfStuck", 5, 5);
    }

    void Update()
    {
        if (isFollowing)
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

        // Every 5 s, being more than 5 units from the target sets isStuck.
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

        // Scanning needs PlayersInScene to be assigned, even though the loop uses
        // FindObjectsOfType.
        if(PlayersInScene == null){return;}

        foreach (PlayerMovement pm in FindObjectsOfType<PlayerMovement>())
        {
            // The loop does not break, so with several players within 4 units the last one
            // enumerated is followed.
            if (Vector3.Distance(pm.gameObject.transform.position, transform.position) < 4f)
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

                // Force is added only below speed 3.5. The deltaTime factor keeps the push near
                // 1000 per second.
                if (rb.velocity.magnitude < 3.5f)
                {
                    //move forward
                    rb.AddRelativeForce(Vector3.forward * 1000f * Time.deltaTime, ForceMode.Acceleration);
                }
            }
        }
        else
        {
            // Restarts the cancelled scan when the target disappears.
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

        // Building pieces break only while the stuck check holds.
        if(isStuck)
        {
            if(col.collider.tag == "BBreakPiece")
            {
                col.collider.GetComponent<Envi_BreakBuildingPiece>().parentBuildingScript.CmdBreakSpecificPiece(col.collider.name);
            }
        }
		
    }

}
