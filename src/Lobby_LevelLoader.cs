using UnityEngine;
using UnityEngine.Networking;

//Manages the level loader pads, constantly searches for players on pads
public class Lobby_LevelLoader : NetworkBehaviour {

	//Level Pads
	public GameObject LvlPad_DM_Test;
	public GameObject LvlPad_CTF_Test;
	public GameObject LvlPad_Town_CTF;
	public GameObject LvlPad_Coop_Test;

    //Save Network Manager Script
    NetworkManager netManagerScript;

	//SetActive - I wanna make 100 percent sure I am not loading a bunch of pad levels
	bool isLoadingLevel;

	//Distance from a pad that counts as standing on it
	float distFromPadToLoad = 2.2f;

	//Start - Func
	void Start () {

		//SERVER
		if (!isServer) {
			// Pad checks and level changes run only on the server.
			this.enabled = false;
			return;
		}

		//Invokes
		InvokeRepeating("CheckNumOfPlayersVsConnections", 30.0f, 30.0f);
		// Distance is polled ten times a second; the player-count check runs every 30 s.
		InvokeRepeating ("CheckPlayerDistToLvlPads", 0.1f, 0.1f);

        //Network
        netManagerScript = GameObject.Find("_NetworkManager").GetComponent<NetworkManager>();

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	//Loading Level... from Pad
	[Command] void CmdServerChangeLevel(string _lvlName) {

		//Load
		netManagerScript.ServerChangeScene(_lvlName);

	}


	//Count the connections to see if we are not all on the pads - make sure we are in the lobby
	void CheckNumOfPlayersVsConnections() {

		Player_Team[] teams = FindObjectsOfType<Player_Team>();

		//If Our Number is different - return to... lobby
		if(teams.Length != netManagerScript.numPlayers) {
			// Any mismatch between spawned teams and connected players sends everyone back to the
			// lobby.
			netManagerScript.ServerChangeScene("Level0_Lobby");
		}

		//If we have no Players... put us back in lobby
		else if(teams.Length < 1) {
			netManagerScript.ServerChangeScene("Level0_Lobby");
		}
	}

	//Checking player dist to the level pad
	void CheckPlayerDistToLvlPads() {

		// Stops repeated scene changes while one is under way.
		if(isLoadingLevel) { return; }

		//Get All Players
		Player_Team[] teams = FindObjectsOfType<Player_Team>();

		//Return If we don't have enough people
		if(teams.Length < 1) {
			return;
		}

		//We need at least HALF of the players - this will change during my testing
		float numToPass = Mathf.Clamp(teams.Length / 2, 1, 3);
        if(teams.Length >= 4) {
            numToPass = 2;
        }

		//Players Dist Numb
		int numOfPlayersOnPad = 0;

		//Get Dist - compare to pads
		foreach(Player_Team playTeamScript in teams) {

			//If we are primarily on the Town Pad - Load Into Town
			if(Vector3.Distance(playTeamScript.transform.position, LvlPad_Town_CTF.transform.position) < distFromPadToLoad) {
				// Only the Town pad is checked; the other pads never trigger a load.
				numOfPlayersOnPad++;
			}

		}

        //If we found enough players on the pad
        if(numOfPlayersOnPad >= numToPass) {

            //All Connections Not Ready
            NetworkServer.SetAllClientsNotReady();

            // Clients are marked not ready before the scene change is requested.
            CmdServerChangeLevel("Level1_Town_CTF");
            isLoadingLevel = true;
        }
        numOfPlayersOnPad = 0; //Reset my player number
    }
}
