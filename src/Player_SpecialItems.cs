using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

/// <summary>
/// Shows a guitar object on a player for every client once the local player holds G, U, I, T, A and
/// R together.
/// </summary>
public class Player_SpecialItems : NetworkBehaviour
{
	public GameObject matthewsGuitar;

	bool setGuitarDelay;



	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
		Guitar();
	}

	void Guitar()
	{
		if (isLocalPlayer && Input.GetKey (KeyCode.G) && Input.GetKey (KeyCode.U) && Input.GetKey (KeyCode.I) && Input.GetKey (KeyCode.T) && Input.GetKey (KeyCode.A) && Input.GetKey (KeyCode.R) && !setGuitarDelay)
		{

			CmdMatthewsGuitar (this.transform.name);
			StartCoroutine (SetGuitarCommandDelay ());
		}

	}



	//Command to activate the guitar on other players
	[Command]
	void CmdMatthewsGuitar(string _playerID)
	{
		// The player's object name is passed on so each client finds the same player by name.
		RpcMatthewsGuitar (_playerID);
	}

	//function for the guitar
	[ClientRpc]
	void RpcMatthewsGuitar(string _playerID)
	{
		// If the name is not found on a client, nothing is shown there.
		GameObject _player = GameObject.Find (_playerID);
		if (_player != null) 
		{
			_player.GetComponent<Player_SpecialItems> ().matthewsGuitar.SetActive (true);
		}
	}

	#region Guitar
	IEnumerator SetGuitarCommandDelay()
	{
		// Blocks a new command for one second, so holding the keys sends at most one per second.
		setGuitarDelay = true;

		yield return new WaitForSeconds (1f);

		setGuitarDelay = false;

	}

	#endregion
}
