/*
 * Syncs a joining player's round clock with the server: the local player sends a command on start,
 * the server reads its own level settings' minutes and seconds, and a client RPC writes them into
 * the local level settings.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_GetRoundTimeFromServer : NetworkBehaviour
{
    private _LevelSettingsToPlayer levelSettingsToPlayerScript;



    void Start()
    {
        levelSettingsToPlayerScript = FindObjectOfType<_LevelSettingsToPlayer>();
        if (isLocalPlayer)
        {
            //ask server for round time
            CmdTellClientsRoundTime();
        }


    }

    [Command]
    public void CmdTellClientsRoundTime()
    {
        _LevelSettingsToPlayer serverLevelSettings = FindObjectOfType<_LevelSettingsToPlayer>();

        RpcTellClientsRoundTime(serverLevelSettings.minutesRemaining, 
                                                    serverLevelSettings.secondsCounter);

    }


    [ClientRpc]
    void RpcTellClientsRoundTime(int _mins, int _seconds)
    {
        // The RPC reaches this player object on every client, but only its owner overwrites its
        // timer, so other clients keep their own counters.
        if (isLocalPlayer)
        {
            _LevelSettingsToPlayer clientLevelSettings = FindObjectOfType<_LevelSettingsToPlayer>();

            clientLevelSettings.minutesRemaining = _mins;
            clientLevelSettings.secondsCounter = _seconds;
        }

    }
}
