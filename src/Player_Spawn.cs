/*
 * Places the local player's character when it starts and keeps its team in step with the server.
 * Start reads the level settings object reached through Player_ScriptsRef. It takes the team
 * chosen there and pushes it to the server, then, for each game mode, shows the HUD, equips gear,
 * sets the model and moves to a spawn point. In CTF, the team buttons call a command that kills
 * the player on the server and tells the owning client to switch team and model, so the next spawn
 * uses the new team. Two seconds after the very first spawn, a command asks the server to resync
 * HUD settings.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class Player_Spawn : NetworkBehaviour {

	public GameObject weaponM4Prefab;
	public GameObject weaponAKPrefab;
	public GameObject usHatPrefab;
	public GameObject grenadePrefab;

	Player_Team playerTeamScript;
	Player_ScriptsRef pScripts;


	void Start(){

		// References are cached on every copy, local or not, because the commands and RPCs below
		// use them on the server and on other clients.
		pScripts = GetComponent<Player_ScriptsRef>();
		playerTeamScript = GetComponent<Player_Team>();
		if (isLocalPlayer) {
			// Lets level-wide code find the player this client controls.
			pScripts.levelSettingsToPlayerScript.localPlayer = this.gameObject;
		}

		if (!isLocalPlayer) {
			return;
		}

		if (isLocalPlayer && pScripts.levelSettingsToPlayerScript.isFirstTimeSpawning) {
			// The flag stays true for two seconds, then SetIsFirstTimeSpawningToFalse clears it
			// and sends the first-spawn command.
			Invoke ("SetIsFirstTimeSpawningToFalse", 2);
		}

		//every local clients spawn
		if (isLocalPlayer) {
			// The level settings team decides each spawn; the command copies it onto the server's
			// instance of this player.
			playerTeamScript.team1or2 = pScripts.levelSettingsToPlayerScript.team1or2;
			CmdTeamSync (playerTeamScript.team1or2);
		}
			
		// The mode flags are checked one by one, so if several were true, several blocks would run
		// in this order.
		if (pScripts.levelSettingsToPlayerScript.isLobby) {
			if (pScripts.levelSettingsToPlayerScript.team1or2 == 1) {
				pScripts.playerPickupItemsScript.EquipHelmet ();
			}

			// team0 is a shared spawn area; the yaw drawn below is an integer from -360 to 359, so
			// a draw of 90 faces the player along +X.
			transform.position = pScripts.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos ("team0");
			transform.localEulerAngles = new Vector3(0, Random.Range(-360,360),0);

			pScripts.playerPickupItemsScript.EquipItem ("None");
		}
		if (pScripts.levelSettingsToPlayerScript.isDM) {

			pScripts.levelSettingsToPlayerScript.PlayerHUD.SetActive (true);
			pScripts.levelSettingsToPlayerScript.PlayerHUD.GetComponent<Canvas>().enabled = true;

			// Team 1 gets the helmet, the M4, the US model and the team1 area, facing the same way
			// as that area's mesh. Team 2 gets the AK and the Rebel model with no helmet. Any
			// other value skips both blocks and leaves the character where it was created.
			if (pScripts.levelSettingsToPlayerScript.team1or2 == 1) {
				pScripts.playerPickupItemsScript.EquipHelmet ();
				pScripts.playerPickupItemsScript.CmdEquipItemsForNewlySpawnedCharacter("M4");
				GetComponent<Player_Meshes>().playerModel = "US";
				GetComponent<Player_Meshes>().CmdTellServerOfModelChange(transform.name,"US");
				transform.position = pScripts.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos("team1");
				transform.localEulerAngles = pScripts.levelSettingsToPlayerScript.spawnBoundsTeam1MeshRend.transform.localEulerAngles;
			}
			if (pScripts.levelSettingsToPlayerScript.team1or2 == 2) {
				pScripts.playerPickupItemsScript.CmdEquipItemsForNewlySpawnedCharacter("AK");
				GetComponent<Player_Meshes>().playerModel = "Rebel";
				GetComponent<Player_Meshes>().CmdTellServerOfModelChange(transform.name,"Rebel");
				transform.position = pScripts.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos("team2");
				transform.localEulerAngles = pScripts.levelSettingsToPlayerScript.spawnBoundsTeam2MeshRend.transform.localEulerAngles;
			}
		}

		if (pScripts.levelSettingsToPlayerScript.isCTF) {

			// The buttons belong to the level and outlive this player, so listeners from earlier
			// spawns are removed first; otherwise one click would fire once per past spawn.
			pScripts.levelSettingsToPlayerScript.GreenTeamButton.GetComponent<Button> ().onClick.RemoveAllListeners ();
			pScripts.levelSettingsToPlayerScript.RedTeamButton.GetComponent<Button> ().onClick.RemoveAllListeners ();

			pScripts.levelSettingsToPlayerScript.GreenTeamButton.GetComponent<Button>().onClick.AddListener (OnChangeTeamGreenButtonClick);
			pScripts.levelSettingsToPlayerScript.RedTeamButton.GetComponent<Button>().onClick.AddListener (OnChangeTeamRedButtonClick);

			pScripts.levelSettingsToPlayerScript.PlayerHUD.SetActive (true);
			pScripts.levelSettingsToPlayerScript.PlayerHUD.GetComponent<Canvas>().enabled = true;

			// CTF reads the team from Player_Team, which was copied from level settings above, so
			// it matches the other modes' check.
			if (playerTeamScript.team1or2 == 1) {
				pScripts.playerPickupItemsScript.EquipHelmet ();
				pScripts.playerPickupItemsScript.CmdEquipItemsForNewlySpawnedCharacter("M4");
				GetComponent<Player_Meshes>().playerModel = "US";
				GetComponent<Player_Meshes>().CmdTellServerOfModelChange(transform.name,"US");
				transform.position = pScripts.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos("team1");
				transform.localEulerAngles = pScripts.levelSettingsToPlayerScript.spawnBoundsTeam1MeshRend.transform.localEulerAngles;

			}
			if (playerTeamScript.team1or2 == 2) {
				pScripts.playerPickupItemsScript.CmdEquipItemsForNewlySpawnedCharacter("AK");
				GetComponent<Player_Meshes>().playerModel = "Rebel";
				GetComponent<Player_Meshes>().CmdTellServerOfModelChange(transform.name,"Rebel");
				transform.position = pScripts.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos("team2");
				transform.localEulerAngles = pScripts.levelSettingsToPlayerScript.spawnBoundsTeam2MeshRend.transform.localEulerAngles;

			}
		}
			
		// Co-op uses the team only for gear and model; both teams spawn in the shared team0 area
		// with a random heading.
		if (pScripts.levelSettingsToPlayerScript.isCoOp) {

			pScripts.levelSettingsToPlayerScript.PlayerHUD.SetActive (true);
			pScripts.levelSettingsToPlayerScript.PlayerHUD.GetComponent<Canvas>().enabled = true;

			if (pScripts.levelSettingsToPlayerScript.team1or2 == 1) {
				pScripts.playerPickupItemsScript.EquipHelmet ();
				pScripts.playerPickupItemsScript.CmdEquipItemsForNewlySpawnedCharacter("M4");
				GetComponent<Player_Meshes>().playerModel = "US";
				GetComponent<Player_Meshes>().CmdTellServerOfModelChange(transform.name,"US");
				transform.position = pScripts.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos("team0");
				transform.localEulerAngles = new Vector3(0, Random.Range(-360,360),0);
			}
			if (pScripts.levelSettingsToPlayerScript.team1or2 == 2) {
				pScripts.playerPickupItemsScript.CmdEquipItemsForNewlySpawnedCharacter("AK");
				GetComponent<Player_Meshes>().playerModel = "Rebel";
				GetComponent<Player_Meshes>().CmdTellServerOfModelChange(transform.name,"Rebel");
				transform.position = pScripts.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos("team0");
				transform.localEulerAngles = new Vector3(0, Random.Range(-360,360),0);
			}
		}


	}

	void Update(){

	}
		
	void SetIsFirstTimeSpawningToFalse(){
		// Only the local player reaches here, since Start returns early for other copies before
		// scheduling the Invoke.
		if (isLocalPlayer) {
			// Sends the player name, the client's round-trip time and the FPS label text as
			// strings, plus the team number.
			CmdFirstTimeSpawningCommands (pScripts.playerIDScript.playerCustomName, pScripts.levelSettingsToPlayerScript.nClient.GetRTT ().ToString (), pScripts.levelSettingsToPlayerScript.fpsText.text, pScripts.playerTeamScript.team1or2);
		}
		pScripts.levelSettingsToPlayerScript.isFirstTimeSpawning = false;
	}

	#region ConnnectionRelated

	public virtual void OnClientNotReady() {
		Debug.Log ("CLIENT NOT READY CALLED");
	}

	/// <summary>
	/// Called on client when a ready message is received from the server.
	/// </summary>
	public virtual void OnServerReady() {
		Debug.Log ("SERVER READY CALLED");
	}

	#endregion

	#region TeamClickChange
	[Command]
	void CmdTeamSync(int _team){
		// Runs on the server copy of this player, so the server knows the team this client picked.
		pScripts.playerTeamScript.team1or2 =_team;
	}


	[Command]
	void CmdChangeTeam(string _team)
	{
		//5-16-17 - to change team material and model a new spawn is needed, then force team sync
		pScripts.playerHealthScript.CmdSuicide();
		RpcChangeTeam(_team);

		//set material for host
		if (_team == "Green") {
			playerTeamScript.team1or2 = 1;
		} else {
			playerTeamScript.team1or2 = 2;
		}
	
	}

	[ClientRpc]
	void RpcChangeTeam(string _team)
	{
		// Only the owning client acts, because the choice is stored in its own level settings and
		// read by the next Start.
		if (!isLocalPlayer) {
			return;
		}

		// Clears the escape state and hides the escape menu.
		pScripts.levelSettingsToPlayerScript.escapePressed = false;
		pScripts.levelSettingsToPlayerScript.DisplayEscapeMenu(false);

		// Same mapping as the command: Green gives team 1 and the US model, anything else gives
		// team 2 and Rebel.
		if (_team == "Green") {
			pScripts.levelSettingsToPlayerScript.team1or2 = 1;
			GetComponent<Player_Meshes>().playerModel = "US";
			GetComponent<Player_Meshes>().CmdTellServerOfModelChange(transform.name,"US");
		} else {
			pScripts.levelSettingsToPlayerScript.team1or2 = 2;
			GetComponent<Player_Meshes>().playerModel = "Rebel";
			GetComponent<Player_Meshes>().CmdTellServerOfModelChange(transform.name,"Rebel");
		}
		
	}


	void OnChangeTeamGreenButtonClick()
	{
		CmdChangeTeam("Green");
	}

	void OnChangeTeamRedButtonClick()
	{
		CmdChangeTeam("Red");
	}

	#endregion

	#region Client Spawn

	[Command(channel = 0)]
	void CmdSyncCustTransObjectsIfFirstTimeSpawning(){
		if (isServer) {
			// Calls RpcSetTransToSyncVarsForClientStart on every NetworkTranform_Custom found in
			// the scene.
			foreach (NetworkTranform_Custom custTransScript in FindObjectsOfType<NetworkTranform_Custom> ()) {
				custTransScript.RpcSetTransToSyncVarsForClientStart ();
			}
		}
	}

	[Command(channel = 0)]
	void CmdFirstTimeSpawningCommands(string _playerName, string _ping, string _fps, int _teamInt){
		//sync image background colors
		pScripts.levelSettingsToPlayerScript.CmdSyncHUDServerSettingsForNewClients();
		pScripts.playerTeamScript.team1or2 = _teamInt;
	}
	#endregion

}
