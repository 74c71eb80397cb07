/*
 * Keeps a team number synced from server to every client through a hook.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_Team : NetworkBehaviour 
{
	[SyncVar(hook = "OnTeamChange")]
	public int team1or2;


	void OnTeamChange(int _teamNumber)
	{
		team1or2 = _teamNumber;
	}
}
