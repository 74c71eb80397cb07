using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

/// <summary>
/// After death the local player counts down, then this player is removed and the level adds a new
/// one (its respawn watcher waits for this object to be gone).
/// </summary>
public class Player_Respawn : NetworkBehaviour {

	public GameObject[] hitboxGM;
	public int respawnSeconds = 5;

	private Player_ScriptsRef pScripts;
	private bool isCountingDown = false;

	void Awake () {
		pScripts = GetComponent<Player_ScriptsRef> ();
	}

	public void StartRespawnCountdown () {
		if (isCountingDown) {
			return;
		}
		isCountingDown = true;
		StartCoroutine (RespawnCountdown ());
	}

	IEnumerator RespawnCountdown () {
		_LevelSettingsToPlayer levelSettings = pScripts.levelSettingsToPlayerScript;
		for (int i = respawnSeconds; i > 0; i--) {
			levelSettings.respawnCountdownText.text = "Respawn in " + i;
			yield return new WaitForSeconds (1f);
		}
		levelSettings.respawnCountdownText.text = string.Empty;

		levelSettings.SpawnPlayerWhenThisObejctIsNull = gameObject;
		levelSettings.SpawnPlayerWhenThisObejctIsNullBool = true;
		CmdRemovePlayer ();
	}

	[Command]
	void CmdRemovePlayer () {
		// The parts that were detached from the player at Start go with it.
		Destroy (GetComponent<Player_Death> ().Head);
		Destroy (pScripts.playerMovementScript.grabLedgeLHandTrans.gameObject);
		Destroy (pScripts.playerMovementScript.grabLedgeRHandTrans.gameObject);
		Destroy (pScripts.playerCamScript.playersPermBulletCamHitTrans.gameObject);
		Destroy (pScripts.playerCamScript.PlayerCam.gameObject);
		Destroy (pScripts.playerCamScript.camLookAtLerpToTrans.gameObject);
		NetworkServer.Destroy (gameObject);
	}
}
