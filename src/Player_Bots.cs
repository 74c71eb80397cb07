using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The player's side of the friend bots: a punched bot turns on its attacker, and a bot's
/// question reaches the player it asks.
/// </summary>
public class Player_Bots : NetworkBehaviour {

	private Player_ScriptsRef pScripts;

	void Awake () {
		pScripts = GetComponent<Player_ScriptsRef> ();
	}

	[Command]
	public void CmdHaveFriendBotAttackPlayer (string _attackerName, string _botName) {
		GameObject botGM = GameObject.Find (_botName);
		GameObject attacker = GameObject.Find (_attackerName);
		if (botGM == null || attacker == null || botGM.GetComponent<friendBot> () == null) {
			return;
		}
		friendBot bot = botGM.GetComponent<friendBot> ();
		// A running conversation would reset the bot when it times out.
		bot.StopAllCoroutines ();
		bot.targetsPscripts = attacker.GetComponent<Player_ScriptsRef> ();
		bot.isSeekAndDestroy = true;
		attacker.GetComponent<Player_Bots> ().RpcSetFrindBotTargetPscripts (_botName);
	}

	[ClientRpc]
	public void RpcSetFrindBotTargetPscripts (string _botName) {
		GameObject botGM = GameObject.Find (_botName);
		if (botGM != null) {
			botGM.GetComponent<friendBot> ().targetsPscripts = pScripts;
		}
	}

	[ClientRpc]
	public void RpcAskPlayerToRespondToQuestion (string _botName) {
		if (!isLocalPlayer) {
			return;
		}
		GameObject botGM = GameObject.Find (_botName);
		if (botGM != null) {
			pScripts.levelSettingsToPlayerScript.ToolTip ("Press T to answer " + botGM.GetComponent<friendBot> ().botsName + "'s question.", 3, 1);
		}
	}
}
