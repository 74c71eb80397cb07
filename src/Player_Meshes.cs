/*
 * Chooses which soldier body meshes a networked player shows, based on its team number. Each copy
 * polls Player_Team in Update until the team is 1 or 2, then shows the matching set once. The
 * owning client also reports "US" or "Rebel" to the server through a Command. The server sets the
 * synced playerModel, and the hook on every client then calls SetPlayerMeshes again. Every switch
 * first hides all four soldier LOD arrays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class Player_Meshes : NetworkBehaviour {

	[SerializeField]
	GameObject[] usSoliderLOD0;
	
	[SerializeField]
	GameObject[] usSoliderLOD1;
	
	[SerializeField]
	GameObject[] rebelSoliderLOD0;
	
	[SerializeField]
	GameObject[] rebelSoliderLOD1;
	
	[SerializeField]
	GameObject[] weaponAK47_LOD0;
	
	[SerializeField]
	GameObject[] weaponAK47_LOD1;
	
	[SerializeField]
	GameObject[] weaponM4_LOD0;
	
	[SerializeField]
	GameObject[] weaponM4_LOD1;
	
	[SerializeField]
	Material matTeam1;

	[SerializeField]
	Material matTeam2;
	
	public GameObject aviatorMask;

	public Transform aviatorMaskAttachTrans;
	
	public bool isWearingAviatorMask = false;
	
	public bool isWearingHelmet = false;

	public GameObject helmet;
	
	
	
	Player_Team playerTeamScript;
	
	/// <summary>
	/// Set once the team meshes have been applied, so Update stops polling; a team value other than
	/// 1 or 2 leaves it false.
	/// </summary>
	bool teamMeshSynced;
	
	/// <summary>
	/// Written only on the server. With a hook, UNet does not assign the new value on clients, so
	/// OnPlayerModelChanged stores it itself.
	/// </summary>
	[SyncVar(hook="OnPlayerModelChanged")]
	public string playerModel = string.Empty;
	
	void Start () {
		
		playerTeamScript = GetComponent<Player_Team>();
		
		playerModel = string.Empty;
		
		//deactivate All Players at the beginning
		deactivatePlayerMeshes ();
		
		
		if (isLocalPlayer) {
			
			StartCoroutine(MakeSureCharacterModelSentToServer());
		}

	}
	
	void Update (){
		
		if (teamMeshSynced == false  ) {
			
			if (playerTeamScript.team1or2 == 1) {
				
				SetPlayerMeshes("US");
				teamMeshSynced = true;
				
			}
			
			if (playerTeamScript.team1or2 == 2) {
				
				SetPlayerMeshes("Rebel");
				teamMeshSynced = true;
				
			}
		}
	}
	
	
	
	/// <summary>
	/// A name other than "US", "Rebel" or "Hitboxes" leaves every soldier mesh hidden. "Hitboxes"
	/// shows the Player_Respawn hitbox renderers instead, tinted matTeam1 or matTeam2 by team.
	/// </summary>
	public void SetPlayerMeshes(string PlayerMeshes_US_or_Rebel) {

		deactivatePlayerMeshes ();

		
		if (PlayerMeshes_US_or_Rebel == "US") {
			
			foreach (GameObject go in usSoliderLOD0) {
				
				if (go != null) {
					go.SetActive (true);
				}
			}
		}
		
		if (PlayerMeshes_US_or_Rebel == "Rebel") {
			
			foreach (GameObject go in rebelSoliderLOD0) {
				
				go.SetActive (true);
				
			}
			
		}
		
		if (PlayerMeshes_US_or_Rebel == "Hitboxes"){
			
			foreach (GameObject go in GetComponent<Player_Respawn>().hitboxGM) {
				
				go.GetComponent<MeshRenderer>().enabled = true;
				
				if (playerTeamScript.team1or2 == 1) {
					
					go.GetComponent<Renderer>().material = matTeam1;
				
				}
				
				if (playerTeamScript.team1or2 == 2) {
					
					go.GetComponent<Renderer>().material = matTeam2;
					
				}
				
			}
			
		}
		
		
		
	}
	
	


	/// <summary>
	/// Weapon arrays and hitboxes are not changed here.
	/// </summary>
	void deactivatePlayerMeshes() {
		
		
		foreach (GameObject go in usSoliderLOD0) {
			
			if (go != null) {
				
				go.SetActive (false); 
			}
			
		}
		
		foreach (GameObject go in usSoliderLOD1) {
			
			go.SetActive (false);
		}
		
		foreach (GameObject go in rebelSoliderLOD0) {
			
			go.SetActive (false);
		}
		
		foreach (GameObject go in rebelSoliderLOD1) {
			
			go.SetActive (false);
		}
		
		
	}
	
	
	void OnPlayerModelChanged (string _newPlayerModel){
		
		playerModel = _newPlayerModel;
		
		SetPlayerMeshes(playerModel);
		
	}
	
	/// <summary>
	/// Runs on the server, where assigning the SyncVar sends the value to all clients.
	/// </summary>
	[Command]
	
	public void CmdTellServerOfModelChange (string _playerID , string _playerModel) {
		
		playerModel = _playerModel;
	}
	
	
	/// <summary>
	/// Sends the model at 0.2 s and again 0.8 s later. If the team is still neither 1 nor 2, the
	/// current playerModel is sent unchanged, which is empty right after Start.
	/// </summary>
	IEnumerator MakeSureCharacterModelSentToServer() {
		
		yield return new WaitForSeconds (0.2f);
		
		if (GetComponent<Player_Team>().team1or2 == 1) {
			
			playerModel = "US";
		}
		
		if (GetComponent<Player_Team>().team1or2 == 2){
			
			playerModel = "Rebel";
		}
		
		CmdTellServerOfModelChange(transform.name, playerModel);
		
		yield return new WaitForSeconds (0.8f);
		
		
		if (GetComponent<Player_Team>().team1or2 == 1) {
			
			playerModel = "US";
		}
		
		if (GetComponent<Player_Team>().team1or2 == 2){
			
			playerModel = "Rebel";
		}
		
		CmdTellServerOfModelChange(transform.name, playerModel);
	}


}
