/*
 * Runs an enemy that notices a player within 20 units, walks toward them until 8 units away, keeps
 * its gun pointed at them and fires a tracer at most once a second. A two-second repeating scan
 * picks the target and then cancels itself. While following, Update moves, aims and shoots in that
 * order, so each tracer spawns with the rotation the gun was given that same frame. Losing the
 * target clears following and restarts the scan, and collisions on the server break building
 * pieces.
 */
using UnityEngine;
using UnityEngine.Networking;
//Script that will enable the AI to follow the player and try to kill them.
public class AI_Gunner : NetworkBehaviour
{
    public GameObject gun;

    public Transform TargetTrans;

    public bool isFollowing;

    private Rigidbody rb;

    private bool isReadyToFire;

    public Transform shellEjectSpawnTrans;

    public Transform muzzleFlashTrans;

    public GameObject m4BulletPrefab;

    public GameObject muzzleFlashPrefab;

    public GameObject ShellPrefab;

    public GameObject m4BulletClientTracerPrefab;

    //.......................................................
    //........Start of Start.................................
    void Start()
    {       
        rb = GetComponent<Rigidbody>();
        // Start has no server check here, so the scan is scheduled on every instance.
        InvokeRepeating("ScanningForTargets", 2f, 2f);

    }
    //........Start of Update.........................
    void Update()
    {
        if (isFollowing)
        {
            FlollowTarget();

            AimAtTarget();

            ShootTarget();
        }
    }
    //......................................................
    void ScanningForTargets()
    {
        if (isFollowing)
        {
            return;
        }

        foreach (PlayerMovement pm in FindObjectsOfType<PlayerMovement>())
        {
            if (Vector3.Distance(pm.gameObject.transform.position, transform.position) < 20)
            {
                TargetTrans = pm.transform;
                isFollowing = true;
                // Arming here lets the first shot go out on the next Update after a target is
                // found.
                isReadyToFire = true;
                CancelInvoke("ScanningForTargets");
            }
        }
    }


    void FlollowTarget()
    { 
        
            if(TargetTrans != null)
            {
                // The body stops moving and turning inside 8 units, so the gunner holds range
                // while it keeps aiming and shooting.
                if (Vector3.Distance(TargetTrans.position, transform.position) > 8f)
                {
                    transform.LookAt(TargetTrans.position);
                
                    if (rb.velocity.magnitude < 1.5f)
                    {
                        //move forward
                        rb.AddRelativeForce(Vector3.forward * 1000f * Time.deltaTime, ForceMode.Acceleration);
                    }
                }
            }
            else
            {
                if (isFollowing)
                {
                    InvokeRepeating("ScanningForTargets", 2f, 2f);
                }
                isFollowing = false;
            }

        
    }

    void AimAtTarget()
    {
        if(TargetTrans != null)
        {
                // Only the gun object turns here, so aiming still works inside the 8-unit stop
                // distance where the body no longer turns.
                gun.transform.LookAt(TargetTrans.position);
        }
    }
    

    void ShootTarget()
    {
        if(TargetTrans!=null){

            if (isReadyToFire) //should fire
            {	       

                // The tracer copies the gun's position and rotation, so its direction is whatever
                // AimAtTarget set this frame.
                GameObject currBulletClone = Instantiate(m4BulletClientTracerPrefab, gun.transform.position, gun.transform.rotation) as GameObject;
                currBulletClone.SetActive(true);

                // Disarming and re-arming through a 1 s Invoke limits fire to one tracer per
                // second.
                isReadyToFire = false;
		        Invoke("DelayIsReadyToFire", 1f);
            }

	    }
        else
        {
            // With no target the gun stays disarmed until a scan finds a new target and re-arms
            // it.
            isReadyToFire = false;
        }
    }
    void DelayIsReadyToFire ()
    {
        isReadyToFire = true;
    }

    //.................................................
    void OnCollisionEnter(Collision col)
    {
        if (!isServer)
        {
            return;
        }

        // Any building piece it hits breaks, with no stuck check.
        if (col.collider.tag == "BBreakPiece")
        {
            col.collider.GetComponent<Envi_BreakBuildingPiece>().parentBuildingScript.CmdBreakSpecificPiece(col.collider.name);
        }
		
    }
}
