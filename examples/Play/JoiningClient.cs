// A client that joins the level the host is in. One process is the host (DESIGN.md), so the start
// plays the joining client's machine: the host adds the client's player for a new connection, as
// the network adds any connection's player, and the client sends for it what its own Player_ID
// and Player_Spawn send for a local player (name, team, the team's kit and model) and where it
// stands. It answers the server's connection tests. When its player dies, it counts down as
// Player_Respawn does, removes the player and adds a new one at its team's spawn.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class JoiningClient : MonoBehaviour
{
    static int lastConnectionId;

    string playerName;
    int team;
    NetworkConnection conn;
    Player_ScriptsRef player;
    bool respawning;

    /// <summary>Joins with the name, on team 1 (green) or 2 (red), standing at the point; returns the player.</summary>
    public static Player_ScriptsRef Join(string name, int team, Vector3 at)
    {
        if (!NetworkServer.active || FindObjectOfType<_LevelSettingsToPlayer>() == null) throw new ArgumentException("no hosted level to join");
        JoiningClient client = new GameObject("Client " + name).AddComponent<JoiningClient>();
        client.playerName = name;
        client.team = team;
        client.conn = new NetworkConnection { connectionId = ++lastConnectionId, address = "client " + name };
        client.StartCoroutine(client.AddPlayer(at));
        return client.player;
    }

    IEnumerator AddPlayer(Vector3 at)
    {
        conn.playerControllers.Clear();
        NetworkManager.singleton.OnServerAddPlayer(conn, 0);
        player = conn.playerControllers[0].gameObject.GetComponent<Player_ScriptsRef>();
        GameObject go = player.gameObject;
        Debug.Log(playerName + " plays " + go.name);
        // The client sends once its player has started there.
        yield return null;
        _LevelSettingsToPlayer ls = player.levelSettingsToPlayerScript;
        go.SendMessage("CmdSetPlayerCustomName", playerName);
        go.SendMessage("CmdTeamSync", team);
        if (team == 1) player.playerPickupItemsScript.EquipHelmet();
        if (!ls.isLobby)
        {
            player.playerPickupItemsScript.CmdEquipItemsForNewlySpawnedCharacter(team == 1 ? "M4" : "AK");
            player.GetComponent<Player_Meshes>().CmdTellServerOfModelChange(go.name, team == 1 ? "US" : "Rebel");
        }
        go.transform.position = at;
        go.transform.localEulerAngles = (team == 1 ? ls.spawnBoundsTeam1MeshRend : ls.spawnBoundsTeam2MeshRend).transform.localEulerAngles;
        go.SendMessage("CmdProvidePlayerPosXToServer", at.x);
        go.SendMessage("CmdProvidePlayerPosYToServer", at.y);
        go.SendMessage("CmdProvidePlayerPosZToServer", at.z);
        go.SendMessage("CmdProvideRotYToServer", go.transform.eulerAngles.y);
    }

    void Update()
    {
        if (player == null) return;
        // The server's connection test reaches this client's player: it answers.
        if (player.levelSettingsToPlayerScript.playerBeingTestedForConn == player.name) player.gameObject.SendMessage("CmdSendConnTestResult", player.name);
        if (!player.playerHealthScript.isDead || respawning) return;
        respawning = true;
        StartCoroutine(Respawn());
    }

    IEnumerator Respawn()
    {
        yield return new WaitForSeconds(player.playerRespawnScript.respawnSeconds);
        player.gameObject.SendMessage("CmdRemovePlayer");
        yield return StartCoroutine(AddPlayer(player.levelSettingsToPlayerScript.RayCastForPlayerSpawnPos("team" + team)));
        respawning = false;
    }
}
