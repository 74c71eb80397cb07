using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Server-driven lift that visits checkpointTransfrorms in order after StartLift, stopping at the
/// last one and syncing each new target to clients.
/// </summary>
public class PlatformMoveToCheckpoints : NetworkBehaviour 
{
    public Transform[] checkpointTransfrorms;
    [HideInInspector]
    public Transform moveToTargetTrans;
    public GameObject objectToMove;
    private int i = 0;
    public float speed = 7;
    public bool isStarted = false;
    public float radiousToCheckForRider = 2;

    private void Awake()
    {
    }
	
	private void FixedUpdate () 
    {
        // Runs on server and clients alike so motion looks smooth between target changes.
        MovePlatformFixed();
        //if the platform is at the position change targets
        if (isServer)
        {
           SetTargets();
        }
	}
    //move this object towards the target position slowly
    private void MovePlatformFixed()
    {
        //if there is no target return 
        if(moveToTargetTrans == null)
        {
            return;
        }
        //else move towards the tarrget
        objectToMove.transform.position = Vector3.MoveTowards(objectToMove.transform.position, moveToTargetTrans.position, speed * Time.fixedDeltaTime);
    }
    //set the targets/destinations for the lift
    private void SetTargets()
    {
        if (moveToTargetTrans == null)
        {
            return;
        }
     
        // MoveTowards lands exactly on the target, so this small threshold is reached within a
        // step once arrived.
        if (Vector3.Distance(objectToMove.transform.position, moveToTargetTrans.position) < 0.01f)
        {
            i += 1;
            if (i == checkpointTransfrorms.Length)
            {
                // Clearing isStarted first means the lift never loops; after the last checkpoint
                // it always stops and resets to index 0.
                isStarted = false;
                if (isStarted)
                {
                    i = 0;
                }
                else
                {
                    i = 0;
                    moveToTargetTrans = null;
                    return;
                }
            }
            //change target
            moveToTargetTrans = checkpointTransfrorms[i];

            // Sends the server position along so clients snap to it, correcting drift before
            // heading to the next checkpoint.
            RpcChangeTarget(i, objectToMove.transform.position);
        }
    }
    private bool CheckIfPassengerIsStillOnBoard()
    {
        bool isPassengerOnBoard = false;

        Player_Team[] players = FindObjectsOfType<Player_Team>();
        for (int i = 0; i < players.Length; i += 1)
        {
            // Any single player within radiousToCheckForRider counts as a rider.
            if (Vector3.Distance(players[i].transform.position, objectToMove.transform.position) < radiousToCheckForRider)
            {
                isPassengerOnBoard = true;
            }
        }
        return(isPassengerOnBoard);
    }
    private void OnTriggerEnter(Collider col)
    {
        if(col.CompareTag("Player"))
        {
            // Assumes the player collider has an attached Rigidbody carrying
            // Player_StartMovingPlatforms.
            Player_StartMovingPlatforms p = col.attachedRigidbody.gameObject.GetComponent<Player_StartMovingPlatforms>();
            p.pmtcScript = this;
        }
    }
    private void OnTriggerExit(Collider col)
    {
        if (col.CompareTag("Player"))
        {
            Player_StartMovingPlatforms p = col.attachedRigidbody.gameObject.GetComponent<Player_StartMovingPlatforms>();
            p.pmtcScript = null;
            p.playerShouldUnParentFromLift = true;
        }
    }
    [ClientRpc]
    private void RpcChangeTarget(int _i, Vector3 _pos)
    {
        objectToMove.transform.position = _pos;
        moveToTargetTrans = checkpointTransfrorms[_i];
    }

    //Call from the player, should sell this function to players crossing this object
    public void StartLift()
    {
        i = 0;
        moveToTargetTrans = checkpointTransfrorms[0];
        isStarted = true;
        
        // A restart begins again at the first checkpoint, on the server and the clients alike.
        RpcChangeTarget(i, objectToMove.transform.position);
    }
}
