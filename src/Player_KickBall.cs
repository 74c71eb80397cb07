using UnityEngine;
using UnityEngine.Networking;

public class Player_KickBall : NetworkBehaviour {

    Player_ScriptsRef pScripts;

    bool isDelaying;

	// Use this for initialization
	void Start () {

        pScripts = GetComponent<Player_ScriptsRef>();

        // Only the local player detects its own kicks. A disabled component still gets its
        // collision callbacks, so OnCollisionEnter checks isLocalPlayer as well.
        if (!isLocalPlayer)
        {
            enabled = false;
        }

    }
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnCollisionEnter(Collision _col)
    {
        // After a kick, contacts are ignored for 0.2 seconds so that one touch gives one impulse.
        if(isDelaying || !isLocalPlayer)
        {
            return;
        }

        if (_col.collider.CompareTag("Ball"))
        {
            if (isServer)
            {
                // The impulse is one tenth of the player's velocity plus 2 along the player's
                // facing direction.
                _col.collider.attachedRigidbody.AddForce(pScripts.rb.velocity * .1f + transform.forward * 2, ForceMode.Impulse);

                isDelaying = true;
                Invoke("SetIsDelayingFalse", 0.2f);
            }
            else
            {
                // Clients cannot move the server's ball directly, so they send the ball's name and
                // the force they computed to the server.
                CmdKickBall(_col.collider.attachedRigidbody.name, (pScripts.rb.velocity * .1f + transform.forward * 2));

                isDelaying = true;
                Invoke("SetIsDelayingFalse", 0.2f);
            }
        }
    }

    [Command]
    public void CmdKickBall(string _name, Vector3 _force)
    {
        var _go = GameObject.Find(_name);
        // The name lookup is global, so the tag check keeps the command to objects tagged Ball.
        if (_go == null || !_go.CompareTag("Ball"))
        {
            return;
        }

        var _rb = _go.GetComponent<Rigidbody>();
        if (_rb != null)
        {
            _rb.AddForce(_force, ForceMode.Impulse);
        }
    }

    void SetIsDelayingFalse()
    {
        isDelaying = false;
    }

}
