/*
 * Lets the local player shove rigidbodies with the H key. A small box cast from beside the weapon
 * holder finds the target, and the owner applies an impulse immediately. The owner then sends the
 * hit point, force and object name to the server. The server repeats the push unless it is the
 * pusher's own host, and relays it by name to clients. Clients skip the push when they are the
 * pusher or the server, so each machine applies the impulse once.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_Push : NetworkBehaviour
{
    Player_ScriptsRef pScripts;
    private bool isReadyToPush = true;
    public LayerMask mask;

    void Start()
    {
        pScripts = GetComponent<Player_ScriptsRef>();
    }

    void Update()
    {
        if (isLocalPlayer == true && Input.GetKeyDown(KeyCode.H) && isReadyToPush == true)
        {
            PushRaycast();
        }
    }

    void PushRaycast()
    {
        RaycastHit hit;
        // Box with half-extents 0.1, offset 0.2 to the left of the weapon holder, cast up to 0.7
        // units forward.
        if (Physics.BoxCast(GetComponent<PlayerMovement>().WeaponHolder.transform.position + -GetComponent<PlayerMovement>().WeaponHolder.transform.right * 0.2f, new Vector3(0.1f, 0.1f, 0.1f),
            GetComponent<PlayerMovement>().WeaponHolder.transform.forward, out hit, transform.rotation, 0.7f, mask))
        {
            Rigidbody rb = hit.rigidbody;

            // A hit without a Rigidbody is neither pushed nor sent to the server.
            if (rb != null)
            {
                // The impulse scales with mass/2, so the velocity change is always 12.5 × forward.
                // For example, mass 4 gives an impulse of 50, divided by 4 to give 12.5.
                Vector3 pushForce = GetComponent<PlayerMovement>().WeaponHolder.transform.forward * 25 * (rb.mass / 2);
                rb.AddForceAtPosition(pushForce, hit.point, ForceMode.Impulse);

                // Other machines find the target by name, so GameObject.Find takes the first
                // object with that name.
                CmdPush(hit.point, pushForce, hit.collider.name);
            }
        }
    }

    [Command]
    void CmdPush(Vector3 _pushPosPoint, Vector3 _pushDirectionForce, string _nameOfObjectPushed)
    {
        RpcPush(_pushPosPoint, _pushDirectionForce, _nameOfObjectPushed);

        // On a host the pusher already applied the force locally, so only the relay is needed.
        if (isLocalPlayer == true)
            return;

        // If no object with that name exists on this machine, the push is dropped without a
        // message.
        GameObject pushedGM = GameObject.Find(_nameOfObjectPushed);

        if (pushedGM == null)
        {
            return;
        }

        if (pushedGM.GetComponent<Rigidbody>() != null)
        {
            pushedGM.GetComponent<Rigidbody>().AddForceAtPosition(_pushDirectionForce, _pushPosPoint, ForceMode.Impulse);
        }
    }

    [ClientRpc]
    void RpcPush(Vector3 _pushPosPoint, Vector3 _pushDirectionForce, string _nameOfObjectPushed)
    {
        // The server already pushed in CmdPush; a host is also a client and skips it here.
        if (isLocalPlayer == true || isServer == true)
            return;

        GameObject pushedGM = GameObject.Find(_nameOfObjectPushed);

        if (pushedGM == null)
        {
            return;
        }

        if (pushedGM.GetComponent<Rigidbody>() != null)
        {
            pushedGM.GetComponent<Rigidbody>().AddForceAtPosition(_pushDirectionForce, _pushPosPoint, ForceMode.Impulse);
        }
    }
}
