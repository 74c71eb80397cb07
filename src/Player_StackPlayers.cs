/*
 * Holds another player's object and a has-player-on-head flag, without logic.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_StackPlayers : NetworkBehaviour 
{
	public GameObject playerOnMyHead;
	public bool hasPlayerOnHead;

	// Use this for initialization
	void Start () 
	{

	}

}
