using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Lets a player choose a team, then adds a player object for this client and swaps the scene
/// camera and team lists for the player HUD.
/// </summary>
public class Scene_PlayerSpawner : NetworkBehaviour {

	public int team1or2;
	public GameObject GreenTeamButton;
	public GameObject RedTeamButton;
	public GameObject PlayerHUD;
	public bool isFirstTimeSpawning = true;
	public Transform[] TeamGreenSpawnPoints;
	public Transform[] TeamRedSpawnPoints;
	public GameObject SpawnPlayerWhenThisObejctIsNull;
	public bool SpawnPlayerWhenThisObejctIsNullBool;
	public GameObject SceneCamera;
	public Text playerListGreenText;
	public Text playerListRedText;
	public GameObject toolTip;

	// Use this for initialization
	void Start () {
		
		// Add Button Listener
		GreenTeamButton.GetComponent<Button>().onClick.AddListener(SpawnPlayerGreen);
		RedTeamButton.GetComponent<Button>().onClick.AddListener(SpawnPlayerRed);
		
		// Get spawn postions
		TeamGreenSpawnPoints = GameObject.Find("TeamGreenSpawnPoints").GetComponentsInChildren<Transform>();
		// GetComponentsInChildren includes the parent's own Transform, so each array also holds
		// the root object as a spawn point.
		TeamRedSpawnPoints = GameObject.Find("TeamRedSpawnPoints").GetComponentsInChildren<Transform>();
		
		// Apply First Spawn Gameboject
		SpawnPlayerWhenThisObejctIsNull = this.gameObject;
		
		PlayerHUD.GetComponent<Canvas>().enabled = false;
		// Refreshes the team lists once a second until the player spawns, when CancelInvoke stops
		// it.
		InvokeRepeating("UpdatePlayerLists", 1f, 1f);
	}

	void Update () {

		RespawnPlayer();
	}

	public void UpdatePlayerLists() {

		playerListGreenText.enabled = true;
		playerListRedText.enabled = true;
		
		// A list showing "No Players" is kept, and cleared only once a player of that team is
		// found; otherwise the whole list is rebuilt from scratch each tick.
		if (playerListGreenText.text != "No Players") {
			playerListGreenText.text = string.Empty;
		}
		
		if (playerListRedText.text != "No Players") {
			playerListRedText.text = string.Empty;
		}

		
		Player_Team[] AllPlayers = GameObject.FindObjectsOfType<Player_Team>();
		foreach (Player_Team p in AllPlayers) {


			// Team 1 is listed as green and team 2 as red; any other value is shown in neither
			// list.
			if (p.team1or2 == 1) {
				if (playerListGreenText.text == "No Players") {
				playerListGreenText.text = string.Empty;
				}
				playerListGreenText.text += p.gameObject.GetComponent<Player_ID>().playerCustomName + "\n";
			}
			if (p.team1or2 == 2) {
				if (playerListRedText.text == "No Players") {
					playerListRedText.text = string.Empty;
				}
				playerListRedText.text += p.gameObject.GetComponent<Player_ID>().playerCustomName + "\n";
			}
		}
	}

		public virtual void OnServerConnect(NetworkConnection conn)
		{
				Debug.Log("0");
		}
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
		{
				Debug.Log("1");
		}
		public virtual void OnClientConnect(NetworkConnection conn)
		{
				Debug.Log("2");
		}

	/// <summary>
	/// Respawns only when the flag is set and the watched object has been destroyed; the flag is
	/// then cleared so a single respawn happens per arming.
	/// </summary>
	void RespawnPlayer () {

		if (SpawnPlayerWhenThisObejctIsNullBool) {
						if (SpawnPlayerWhenThisObejctIsNull == null) {
								// With team1or2 still 0 nothing happens and the flag stays set, so
								// the check repeats every frame.
								if (team1or2 == 1) {
										SpawnPlayerGreen ();
										SpawnPlayerWhenThisObejctIsNullBool = false;
								}
								if (team1or2 == 2) {
										SpawnPlayerRed ();
										SpawnPlayerWhenThisObejctIsNullBool = false;
								}
						}
				}

	}

	void SpawnPlayerGreen() {

		team1or2 = 1;

		RedTeamButton.SetActive(false);
		GreenTeamButton.SetActive(false);

		// Asks the server to create the player object with controller id 0; the team must already
		// be set before this call.
		ClientScene.AddPlayer(0);


		// The listener is turned off first so the player's own listener does not run alongside the
		// scene camera's.
		SceneCamera.GetComponent<AudioListener>().enabled = false;
		SceneCamera.SetActive(false);
		PlayerHUD.GetComponent<Canvas>().enabled = true;
		CancelInvoke("UpdatePlayerLists");
		playerListRedText.enabled = false;
		playerListGreenText.enabled = false;
		toolTip.SetActive(false);
	}
	
	
	
	void SpawnPlayerRed() {
		
		team1or2 = 2;
		
		RedTeamButton.SetActive(false);
		GreenTeamButton.SetActive(false);
		
		ClientScene.AddPlayer(0);
		
		SceneCamera.GetComponent<AudioListener>().enabled = false;
		SceneCamera.SetActive(false);
		PlayerHUD.GetComponent<Canvas>().enabled = true;
		CancelInvoke("UpdatePlayerLists");
		playerListRedText.enabled = false;
		playerListGreenText.enabled = false;
		toolTip.SetActive(false);
	}




// ===============================================================================================================================
		private void UNetVersion()
		{
			// Even if this function is empty this empty implementation must exist!
			//
			// This is required because of a weaver bug. If a NetworkBehaviour script uses
			// OnSerialize/OnDeserialize but does not have any SyncVars then the behaviour
			// will not be included in builds because of the bug.

		}


		// This function should only be implemented in NetworkBehaviour scripts if they need to
		// Custom handle serialization of SyncVars
		// If this function is implemented, the OnDeserialize() should also
		// be Custom implemented to match it.
		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			// Nothing to sync: false tells UNET that no data was written.
			return false;
		}
		
		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
		}
	}
