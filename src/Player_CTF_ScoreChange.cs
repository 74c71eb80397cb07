/*
 * Sends a capture-the-flag score change from a client to the server, which applies it through the
 * object named GAMEMODE. The client RPC has an empty body.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_CTF_ScoreChange : NetworkBehaviour {

	void Start () {
		
	}
	
	 
	void Update () {
		
	}



	[Command]
	public void CmdCTF_ScoreChange(int _team, int _pointsToAdd){
		GameObject.Find ("GAMEMODE").GetComponent<GAMEMODE> ().CTFChangeScore (_team, _pointsToAdd);
	}

	[ClientRpc]
	public void RpcCTF_ScoreChange(int _team, int _pointsToAdd){
		
	}
}
