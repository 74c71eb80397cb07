/*
 * Lets players mount an ostrich. Start stops its own colliders from colliding with its hit box
 * colliders. Entering its trigger offers the mount to a player who has no parent, and leaving the
 * trigger withdraws the offer.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Animal_Ostrich : NetworkBehaviour
{
	public int health = 200;

	public Animator anim;
	
	public Rigidbody[] colArray;
	
	public Rigidbody rb;
	
	public Collider[] hitBoxColliders;

    public Transform playterAttachTrans;
    public Transform camTransPiv;
    public Transform camTrans;

    public Collider enterTriggerCol;
    public Transform rayCastForGroundedJumpTrans;
    public LayerMask jumpMask;
	//.......................................................
	void Start()
	{
		// Collision is turned off for every pair of a collider on this object and a hit box
		// collider.
		foreach(Collider c in GetComponents<Collider>())
		{
			foreach(Collider c2 in hitBoxColliders)
			{
				Physics.IgnoreCollision(c, c2, true);
			}
		}
	}
	//.....................................................
	void Update()
	{
		
	}
	//.....................................................
	//..............Enable player can be controller
	void OnTriggerEnter (Collider _col)
	{
		if(_col.CompareTag("Player"))
		{
            Player_ScriptsRef pScripts = _col.GetComponent<Player_ScriptsRef>();

            // A player who is already parented to something is not offered this ostrich.
            if (pScripts.transform.parent == null)
            {

                // The offer is stored on the player's ride script, and OnTriggerExit clears it
                // again.
                pScripts.playerRideOstrichScript.ostrichGM = this.gameObject;
                pScripts.playerRideOstrichScript.DisplayToolTipIfLocalplayer();

            }
		}
	}
	//.....................................................
	void OnTriggerExit (Collider _col)
	{
		if(_col.CompareTag("Player"))
		{
			// Leaving the trigger clears the mount, so E outside the range does nothing; a mount
			// that another ostrich set stays.
			Player_RideOstrich playerRideOstrich = _col.GetComponent<Player_RideOstrich>();
			if(playerRideOstrich.ostrichGM == this.gameObject)
			{
				playerRideOstrich.ostrichGM = null;
			}
		}
	}
}
