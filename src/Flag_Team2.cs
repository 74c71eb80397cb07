/*
 * Does the same for team 2. The server clears the team 2 base's isStolen flag, and each client
 * re-enables the flag's physics and colliders. Each client then unparents the flag and places it
 * at that base's attach point.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Flag_Team2 : NetworkBehaviour {

    [HideInInspector]
    public GameObject flagBase2;

    private void Start()
    {
        // Found by name, so the base object must be named FlagBaseTeam2_Prefab.
        flagBase2 = GameObject.Find("FlagBaseTeam2_Prefab");
    }

    [Command]
    public void CmdReturnFlag()
    {
        if (!isServer) return;

        flagBase2.GetComponent<Flag_Base_Team2>().isStolen = false;
        RpcReturnFlag();
    }

    [ClientRpc]
    void RpcReturnFlag()
    {
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Collider>().enabled = true;
        foreach(Collider col in GetComponentsInChildren<Collider>())
        {
            col.enabled = true;
        }
        // Unparenting first stops the flag from following whatever was carrying it.
        transform.parent = null;
        transform.position = flagBase2.GetComponent<Flag_Base_Team2>().flagAttachTrans.position;
        transform.rotation = flagBase2.GetComponent<Flag_Base_Team2>().flagAttachTrans.rotation;
    }
}
