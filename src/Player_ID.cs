using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Names the player object after its netId, so that every copy has the same unique name (players
/// are found by name everywhere), and holds the name the player chose.
/// </summary>
public class Player_ID : NetworkBehaviour {

	[SyncVar]
	public string playerCustomName;

	// These run when the player is spawned, before any Start reads the name.
	public override void OnStartServer () {
		SetIdentity ();
	}

	public override void OnStartClient () {
		SetIdentity ();
	}

	public override void OnStartLocalPlayer () {
		playerCustomName = PlayerPrefs.GetString ("Player Name", "Player");
		CmdSetPlayerCustomName (playerCustomName);
	}

	[Command]
	void CmdSetPlayerCustomName (string _name) {
		playerCustomName = _name;
	}

	void SetIdentity () {
		transform.name = "Player " + netId;
	}
}
