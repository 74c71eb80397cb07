/*
 * Handles an AI character's death. Start tags every collider under BonesParent as AI hit boxes.
 * AIPlayerDie runs once: it turns the body into a pushed ragdoll, stops its movement and schedules
 * network destruction 10 seconds later.
 */
using UnityEngine;
using UnityEngine.Networking;

public class AI_Player_Death : NetworkBehaviour
{
    public GameObject BonesParent;
    bool isDead;
	//.......................................................
	
	void Start()
	{
		Collider[] colArray = BonesParent.GetComponentsInChildren<Collider>();
		
		foreach (Collider c in colArray)
		{
			c.tag = "AIHitboxes";
		}

	}

    
    /// <summary>
    /// The isDead guard makes later hits do nothing. The root colliders are disabled and the
    /// rigidbody made kinematic so only the ragdoll reacts, and the bones are untagged so they stop
    /// counting as AI hit boxes.
    /// </summary>
    public void AIPlayerDie(Vector3 _addForceToRagdoll, int _damageID_2Grenade)
    {
        if(isDead)
        {
            return;
        }
        GetComponent<BoxCollider>().enabled = false;
        GetComponent<CapsuleCollider>().enabled = false;
        GetComponent<Rigidbody>().isKinematic = true;

        GetComponent<AI_Player_Movement>().enabled = false;
        // This also clears the movement script's repeating distance check.
        GetComponent<AI_Player_Movement>().CancelInvoke();

        Invoke("CmdDestroyObject", 10);

        GetComponent<Player_Ragdoll>().AddForceToRagdoll(_addForceToRagdoll, _damageID_2Grenade);

        Collider[] colArray = BonesParent.GetComponentsInChildren<Collider>();

        foreach (Collider c in colArray)
        {
            c.tag = "Untagged";
        }

        isDead = true;
    }

	//###################################
	//####### Start of Command###########
	[Command]
	void CmdDestroyObject ()
	{
        NetworkServer.Destroy(this.gameObject);

		
	}
}
