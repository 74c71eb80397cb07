/*
 * Mirrors a player's transform parent across the network by object name: the owning client sends a
 * command, the server applies it and relays a ClientRpc, and each copy resolves the name with
 * GameObject.Find, leaving the parent unchanged if nothing matches.
 */
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(channel = 0, sendInterval = 0.1f)]
public class Player_ManageParenting : NetworkBehaviour {

    [Command]
    public void CmdParentByName(string _parentName)
    {
        // A host's own player already holds its parent, so the server reparents only remote
        // players.
        if(!isLocalPlayer)
        {
            GameObject _parentGo = GameObject.Find(_parentName);

            if (_parentGo != null)
            {
                transform.parent = _parentGo.transform;
            }
        }

        RpcParentByName(_parentName);
    }

    [ClientRpc]
    public void RpcParentByName(string _parentName)
    {
        if (isLocalPlayer)
        {
            return;
        }

        GameObject _parentGo = GameObject.Find(_parentName);

        if (_parentGo != null)
        {
            transform.parent = _parentGo.transform;
        }
    }

    [Command]
    public void CmdParentToNull()
    {
        RpcParentToNull();

        if (!isLocalPlayer)
        {
            transform.parent = null;
        }
    }

    [ClientRpc]
    public void RpcParentToNull()
    {
        if (isLocalPlayer)
        {
            return;
        }

        transform.parent = null;
    }

    /// <summary>
    /// Lets the server make the owning client resend its current parent through the same commands.
    /// </summary>
    [ClientRpc]
    public void RpcHaveLocalPlayerBrodcastParent()
    {
        if(isLocalPlayer)
        {
            if (transform.parent == null)
            {
                CmdParentToNull();
            }
            else
            {
                CmdParentByName(transform.parent.name);
            }
        }
    }

}
