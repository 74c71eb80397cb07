using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Lets an admin on a client load levels: the level's load buttons are scene objects, whose
/// commands only the host can send, so they go through this player's own commands.
/// </summary>
public class Player_Admin : NetworkBehaviour {

	private Player_ScriptsRef pScripts;
	private bool buttonsSet = false;

	void Awake () {
		pScripts = GetComponent<Player_ScriptsRef> ();
	}

	public void SetButtonsForAdmin () {
		if (buttonsSet) {
			return;
		}
		buttonsSet = true;
		pScripts.levelSettingsToPlayerScript.buttonLoadLobby.onClick.AddListener (CmdAdminLoadLobby);
		pScripts.levelSettingsToPlayerScript.buttonLoadDesertTownCTF.onClick.AddListener (CmdAdminLoadDesertTownCTF);
	}

	[Command]
	void CmdAdminLoadLobby () {
		pScripts.levelSettingsToPlayerScript.CmdLoadLevelLobby ();
	}

	[Command]
	void CmdAdminLoadDesertTownCTF () {
		pScripts.levelSettingsToPlayerScript.CmdLoadLevelDesertTownCTF ();
	}
}
