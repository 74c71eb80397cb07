/*
 * Syncs a platform position over the network. The local instance sends its position to the server
 * once it has moved more than posThreshold since the last send. The server stores it in a SyncVar,
 * and other instances ease toward that value.
 */
using UnityEngine;
using UnityEngine.Networking;

public class MovingPlatform_Network : NetworkBehaviour {


	[SyncVar]
	private Vector3 syncPlatformPosition;
	private Vector3 lastPlatformPos;
	private float posThreshold = 0.03f;
	public float movementLerpRate = 15;
	
	void Start () 
	{
		lastPlatformPos = transform.position;
	}
	
	void FixedUpdate () 
	{
		
	}
	
	void Update () 
	{
		
	}
	
	void LerpPlatformPosition()
	{
		if(!isLocalPlayer)
		{
			// With a rate of 15 at 60 fps, this closes a quarter of the gap each frame.
			transform.position = Vector3.Lerp (transform.position, syncPlatformPosition, Time.deltaTime * movementLerpRate);//constant lerp if not local player
		}
	}

	
	
	
	
	
	//Command
	[Command]
	private void CmdProvidePlatformPosToServer (Vector3 _position)
	{
		syncPlatformPosition = _position;
	}
	
	//Client
	[ClientCallback]
	private void SendPlatformPosition () 
	{
		if(!NetworkClient.active)	return;
		if(isLocalPlayer && Vector3.Distance(transform.position, lastPlatformPos) > posThreshold)
		{
			CmdProvidePlatformPosToServer (transform.position);
			// Recorded only when a send happens, so small movements add up until they pass 0.03.
			lastPlatformPos = transform.position;
		}
	}
	
}
