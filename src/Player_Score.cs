/*
 * Keeps a player's networked score, shows the local player's kill count and a who-killed-whom
 * line, and counts whole minutes since Start. All text fields come from the level settings object
 * that Player_ScriptsRef finds in Awake.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Player_Score : NetworkBehaviour
{
    /// <summary>
    /// With a hook, UNet leaves the clients' copies unset and calls OnScoreChange instead, so the
    /// hook assigns the new value itself.
    /// </summary>
    [SyncVar(hook = "OnScoreChange")] public int player_score;

    Text playerScoreText;
    public Text causeOfDeathText;

    public float timeAlive;
    public float roundTime;

    Player_ScriptsRef pscript;

    void Start()
    {
        pscript = GetComponent<Player_ScriptsRef>();
        if (isServer)
            timeAlive = Time.time;
        if (isLocalPlayer)
        {
            playerScoreText = pscript.levelSettingsToPlayerScript.killsText;
            playerScoreText.text = pscript.levelSettingsToPlayerScript.kills.ToString() + " Kills";
        }
        causeOfDeathText = pscript.levelSettingsToPlayerScript.causeOfDeathText;
        CallRoundTime();
    }

    void Update()
    {

    }

    public void OnScoreChange(int _scoreChange)
    {
        if (isLocalPlayer)
        {
            // Adds one to the displayed kills, whatever the new score is.
            pscript.levelSettingsToPlayerScript.KillTextUpdate(1);
        }
        player_score = _scoreChange;
    }

    public void PrintCauseOfDeath(string _killer, string _killed, int _timeAlive, int _bulletDist)
    {
        causeOfDeathText.text = _killer + " killed " + _killed;
        if (_timeAlive > 0)
        {
        }
        if(_bulletDist > 0)
        {
        }


    }
    IEnumerator RoundTime()
    {        
        yield return new WaitForSeconds(60);
        // Each run schedules the next, so after 180 seconds roundTime is 3.
        roundTime++;
        CallRoundTime();
    }

    private void CallRoundTime()
    {
        StartCoroutine(RoundTime());
    }

    #region Unity Networking
    void UNetVersion() { }
    #endregion
}
