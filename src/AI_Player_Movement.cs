/*
 * Walks an AI character toward a target found by name. A SyncVar hook resolves the name to a
 * transform, a repeating distance check sets three flags, and Update acts on those flags every
 * frame. Within 5 units the character stops pushing forward and its walk animation and sound turn
 * off; farther away they turn back on.
 */
using UnityEngine;
using UnityEngine.Networking;

public class AI_Player_Movement : NetworkBehaviour
{
    public Transform moveToTargetTrans;

    public Transform lookAtTargetTrans;

    bool isMoveForward;

    bool isLookingAt;

    bool isMovingTo;

    private Rigidbody rb;

    public Player_Animation animScript;

    float dist;

    [SyncVar(hook = "NameOfTransChange")]
    public string nameOfTransToFollow;
    //..............................................
    void Start()
    {
        // Random.Range with integer arguments returns 1 to 4, so each character rechecks on its
        // own whole-second period, and the first check runs at once.
        InvokeRepeating("CheckDistToTarget", 0, Random.Range(1, 5));

        rb = GetComponent<Rigidbody>();

        if (animScript == null)
        {
            animScript = GetComponentInChildren<Player_Animation>();
        }

        isLookingAt = true;
        isMoveForward = true;
        isMovingTo = true;

        animScript.playAnim("Walk", true);
        animScript.PlaySound(0, true);
    }
    //...............................................
    void Update()
    {        
        if (isMoveForward)
        {
            MoveForward();
        }
        if (isLookingAt)
        {
            LookAtTarget();
        }
        if (isMovingTo)
        {
            RotateTowardsMoveToTarget();
        }
    }
    //...............................................
    //................. Sync Var Hook Methods
    void NameOfTransChange(string _name)
    {
        // A UNET SyncVar hook must assign the field itself, or the new value is lost locally.
        nameOfTransToFollow = _name;
        // If no object has that name, the previous target is kept.
        if (GameObject.Find(_name) != null)
        {
            moveToTargetTrans = GameObject.Find(_name).transform;
        }
    }
    //...............................................
    //................. Start of Movement Methods
    public void MoveForward()
    {
        // Forward force of 600 per second is added only while speed is below 3.
        if (rb.velocity.magnitude < 3f)
        {
            rb.AddRelativeForce(Vector3.forward * 600f * Time.deltaTime, ForceMode.Acceleration);
        }
    }
    //...............................................
    public void RotateTowardsMoveToTarget()
    {
        //move towards it
        if (moveToTargetTrans != null)
        {
            Vector3 tempPos = moveToTargetTrans.position;

            // Setting the target's height to the character's own makes LookAt turn the body only
            // about the vertical axis, so it never tilts.
            tempPos.y = transform.position.y;

            transform.LookAt(tempPos);
        }
    }
    //...............................................
    public void LookAtTarget()
    {
        if (lookAtTargetTrans != null)
        {
        }
    }
    //...............................................
    //...............Start of dist manager
    void CheckDistToTarget()
    {
        // With no target all three flags clear, and Update does nothing until a later check finds
        // one.
        if (moveToTargetTrans == null)
        {
            isMoveForward = false;
            isLookingAt = false;
            isMovingTo = false;
            return;
        }
        isLookingAt = true;
        isMovingTo = true;
        dist = Vector3.Distance(transform.position, moveToTargetTrans.position);
        // For example, at 7 units walking resumes; at 4 it stops, but the body still turns toward
        // the target because isMovingTo stays true.
        if (dist < 5)
        {
            isMoveForward = false;
            animScript.playAnim("Walk", false);
            animScript.PlaySound(0, false);
        }
        else
        {
            isMoveForward = true;
            animScript.playAnim("Walk", true);
            animScript.PlaySound(0, true);
        }
    }
}
