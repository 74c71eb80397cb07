/*
 * Runs a networked round. The server loads friendly fire, capture limit, round length and game
 * mode from PlayerPrefs, and the mode, friendly-fire flag, minutes left and both team scores are
 * synced to clients. Every instance ticks a once-a-second countdown into the round-time text,
 * while only the server checks for the round's end. CTFChangeScore adds points on the server
 * behind a five-second lockout and ends the game once either team reaches the capture limit.
 * Ending switches every player camera off in favour of the scene camera, then stops the host
 * twenty seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GAMEMODE : NetworkBehaviour
{
    [SyncVar]
    public string serverGameMode = string.Empty;
    [SyncVar]
    public bool serverFriendlyFire;

    /// <summary>
    /// In minutes; Update compares it, times 60, against elapsed seconds.
    /// </summary>
    public float serverRoundTime = 99;
    [SyncVar]
    public int minutesRemaining = 99;
    public int secondsCounter = 60;
    public int serverFlagCaptureLimit = 99;

    [SyncVar (hook = "OnTeam1Score")]
    public int CTF_SCORE_TEAM1;
    [SyncVar(hook = "OnTeam2Score")]
    public int CTF_SCORE_TEAM2;
    public int CTF_CAPSTOWIN = 3;

    private Text team1ScoreText;
    private Text team2ScoreText;
    private Text roundTimeText;
    private bool isGameEnding;
    private bool canScoreAgain = true;
    private float startTime;

    private void Awake()
    {
    }

    private void Start()
    {
        roundTimeText = GameObject.Find("Text RoundTime").GetComponent<Text>();
        team1ScoreText = GameObject.Find("Text Team1").GetComponent<Text>();
        team2ScoreText = GameObject.Find("Text Team2").GetComponent<Text>();

        if (isServer)
        {           
            // A missing key reads as 0, so friendly fire defaults to off.
            if (PlayerPrefs.GetInt("FriendlyFire_0off_1on") == 0)
                serverFriendlyFire = false;
            else
                serverFriendlyFire = true;

            serverFlagCaptureLimit = PlayerPrefs.GetInt("serverFlagCapLimit");
            // No defaults are passed for these two keys, so missing values read as 0. With a round
            // time of 0, Update ends the game on the server's first frame.
            serverRoundTime = PlayerPrefs.GetFloat("serverRoundTime");
            serverGameMode = PlayerPrefs.GetString("dropdownGameMode", "DM");
            // For a round time of 10 this gives 9, and RoundTimer then shows 9:60, 9:59 … 9:01,
            // 8:60, and so on.
            minutesRemaining = Mathf.RoundToInt(serverRoundTime) - 1;
            startTime = Time.time;
        }

        // Runs on clients too, so each machine counts down and writes its own round-time text.
        InvokeRepeating("RoundTimer", 1, 1);
    }

    private void Update()
    {
        if (!isServer)
        {
            return;
        }

        if (!isGameEnding)
        {
            // Compares against time since the round started, so a 10-minute round ends 600 s
            // after this scene's Start.
            if (Time.time - startTime >= serverRoundTime * 60)
            {
                // EndGame sets isGameEnding before its first yield, so later frames skip this
                // branch.
                StartCoroutine(EndGame());
            }
        }
    }

    private void RoundTimer()
    {
        // Pads single-digit seconds, so 5 seconds shows as 9:05.
        if (secondsCounter < 10)
        {
            roundTimeText.text = minutesRemaining.ToString() + ":0" + secondsCounter.ToString();
        }
        else
        {
            roundTimeText.text = minutesRemaining.ToString() + ":" + secondsCounter.ToString();
        }

        secondsCounter--;

        if (secondsCounter == 0)
        {
            minutesRemaining--;
            secondsCounter = 60;
        }
    }

    /// <summary>
    /// In UNet a hooked SyncVar is not assigned automatically on clients, so the hook stores the
    /// value before updating the text.
    /// </summary>
    private void OnTeam1Score(int _score)
    {
        CTF_SCORE_TEAM1 = _score;
        team1ScoreText.text = CTF_SCORE_TEAM1.ToString();
    }

    private void OnTeam2Score(int _score)
    {
        CTF_SCORE_TEAM2 = _score;
        team2ScoreText.text = CTF_SCORE_TEAM2.ToString();
    }

    public void CTFChangeScore(int _teamnumber, int _pointsScored)
    {
        if (!isServer) //ONLY SERVER CAN REGISTER POINTS
            return;

        // A capture within five seconds of the previous one adds nothing, but the limit check
        // below still runs.
        if (canScoreAgain)
        {
            // A team number other than 1 or 2 adds no points yet still starts the lockout.
            if (_teamnumber == 1)
            {                
                CTF_SCORE_TEAM1 = CTF_SCORE_TEAM1 + _pointsScored;
                team1ScoreText.text = CTF_SCORE_TEAM1.ToString();
            }
            if (_teamnumber == 2)
            {
                CTF_SCORE_TEAM2 = CTF_SCORE_TEAM2 + _pointsScored;
                team2ScoreText.text = CTF_SCORE_TEAM2.ToString();
            }
            StartCoroutine(DelayCapPoint());
        }

        // Uses >=, so with a limit of 3 the third capture ends the game.
        if (CTF_SCORE_TEAM1 >= serverFlagCaptureLimit || CTF_SCORE_TEAM2 >= serverFlagCaptureLimit)
            StartCoroutine(EndGame());
    }

    private IEnumerator DelayCapPoint()
    {
        canScoreAgain = false;
        yield return new WaitForSeconds(5);
        canScoreAgain = true;
    }

    IEnumerator EndGame()
    {
        Debug.Log("END GAME");
        isGameEnding = true;
        CmdEndGame();

        // Holds the scene-camera view for 20 seconds before the host shuts down.
        yield return new WaitForSeconds(20);

        // Looked up by name, so the scene needs an object called _NetworkManager.
        GameObject.Find("_NetworkManager").GetComponent<NetworkManager>().StopHost();
    }

    [Command]
    private void CmdEndGame()
    {
        RpcEndGame();
        // Each player camera and its audio listener are turned off before the scene camera's
        // listener is turned on.
        Player_Team[] players = FindObjectsOfType<Player_Team>();
        foreach (Player_Team player in players)
        {
            player.gameObject.GetComponent<Player_Camera>().PlayerCam.GetComponent<AudioListener>().enabled = false;
            player.gameObject.GetComponent<Player_Camera>().PlayerCam.gameObject.SetActive(false);
        }
        Scene_PlayerSpawner playerSpawner = FindObjectOfType<Scene_PlayerSpawner>();
        playerSpawner.SceneCamera.SetActive(true);
        playerSpawner.SceneCamera.GetComponent<AudioListener>().enabled = true;
    }

    [ClientRpc]
    private void RpcEndGame()
    {
        // The same camera switch as CmdEndGame, applied on each client.
        Player_Team[] players = FindObjectsOfType<Player_Team>();
        foreach (Player_Team player in players)
        {
            player.gameObject.GetComponent<Player_Camera>().PlayerCam.GetComponent<AudioListener>().enabled = false;
            player.gameObject.GetComponent<Player_Camera>().PlayerCam.gameObject.SetActive(false);
        }
        Scene_PlayerSpawner playerSpawner = FindObjectOfType<Scene_PlayerSpawner>();
        playerSpawner.SceneCamera.SetActive(true);
        playerSpawner.SceneCamera.GetComponent<AudioListener>().enabled = true;
    }
}
