/*
 * Lets the local player press F2 to have the server create an AI player that follows this player,
 * then spawn it on all clients.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_SpawnBot : NetworkBehaviour {

	public GameObject aiPlayerPrefab;
	public GameObject playerPrefab;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (isLocalPlayer && Input.GetKeyDown (KeyCode.F2)) {
			CmdSpawnAIPlayer ();
		}
	}

	[Command]
	void CmdSpawnAIPlayer(){
		GameObject botPlayer;
		// Starts 3 units above this player with its rotation, and gets the transform and its name
		// before being spawned.
		botPlayer = (GameObject)Instantiate (aiPlayerPrefab, transform.position+new Vector3(0,3,0), transform.rotation);
		botPlayer.GetComponent<AI_Player_Movement> ().moveToTargetTrans = transform;
		botPlayer.GetComponent<AI_Player_Movement> ().nameOfTransToFollow = transform.name;
		NetworkServer.Spawn (botPlayer);
	}

}
