/*
 * Sends a team 1 flag back to its base. The server clears the base's isStolen flag, and every
 * client turns the flag's physics and colliders back on. Each client then detaches the flag and
 * places it on the base's attach point.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Flag_Team1 : NetworkBehaviour {

    [HideInInspector]
    public GameObject flagBase1;

    private void Start()
    {
        // The base is found by object name, so the scene object must be named
        // FlagBaseTeam1_Prefab.
        flagBase1 = GameObject.Find("FlagBaseTeam1_Prefab");
    }

    [Command]
    public void CmdReturnFlag()
    {
        if (!isServer) return;

        flagBase1.GetComponent<Flag_Base_Team1>().isStolen = false;
        RpcReturnFlag();
    }

    [ClientRpc]
    void RpcReturnFlag()
    {
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Collider>().enabled = true;
        foreach (Collider col in GetComponentsInChildren<Collider>())
        {
            col.enabled = true;
        }
        // Detaches the flag from whatever held it, so it stops following that object.
        transform.parent = null;
        transform.position = flagBase1.GetComponent<Flag_Base_Team1>().flagAttachTrans.position;
        transform.rotation = flagBase1.GetComponent<Flag_Base_Team1>().flagAttachTrans.rotation;
    }
}
