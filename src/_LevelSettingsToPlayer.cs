/*
 * Runs one networked match level: on Start it loads menu and server settings from PlayerPrefs,
 * finds and wires the HUD and menu objects, and starts the repeating timers for the round clock,
 * player lists, biplane respawns, the multicast announce and the dropped-player checks. Update
 * reads the menu and dev keys, respawns a waiting player, and on the server ends the round when
 * its time runs out. Commands and ClientRpcs carry scene changes, spawns, name changes,
 * end-of-game screens and a settings snapshot between server and clients, while SyncVar hooks keep
 * scores, caps-to-win, names and friendly fire shown on every client. Team number 1 is Green and 2
 * is Red throughout.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Networking;
using System.Net;
using System.Net.Sockets;
using System.Text;


/// <summary>
/// One instance per level holds the level's mode flags (lobby, DM, team DM, CTF, co-op), its spawn
/// points and prefabs, and references to the HUD objects, so that other scripts can read shared
/// state such as friendlyFire, team1or2 or bloodEffects from it and call its public helpers for
/// spawn positions, tool tips and kill or score updates.
/// </summary>
public class _LevelSettingsToPlayer : NetworkBehaviour
{
    public NetworkManager netManager;

    int server_port = 5000;
    /// <summary>
    /// Destination port for the server's multicast announce; StartBroadcast sends to group_address
    /// on this port.
    /// </summary>
    int startup_port = 5100;
    /// <summary>
    /// Multicast group that the server's UdpClient joins and sends its announce to.
    /// </summary>
    IPAddress group_address = IPAddress.Parse("224.0.0.224");
    private EmailTextComments emailScript;
    public MeshRenderer spawnBoundsTeam0MeshRend;
    public MeshRenderer spawnBoundsTeam1MeshRend;
    public MeshRenderer spawnBoundsTeam2MeshRend;
    private string server_ip;
    UdpClient udp_client;
    IPEndPoint remote_end;
    /// <summary>
    /// Set on the first StartBroadcast tick so that the UdpClient and end point are built once and
    /// reused on every later 0.5 second tick.
    /// </summary>
    bool startBrodcastHasRun;
    bool clientStartHasRun;

    public bool isDevMode;
    public bool isAdmin;

    public Transform[] spawnPointsTeam0;
    public Transform[] spawnPointsTeam1;
    public Transform[] spawnPointsTeam2;
    public Transform spawnPointBiplane1;
    public Transform spawnPointBiplane2;
    public Transform[] spawnPointTreeSeeds;
    public Camera SceneCamera;

    public GameObject OstrichPrefab;
    public GameObject biplanePrefab;
    public GameObject parachutePrefab;
    public GameObject aviatorPrefab;
    public GameObject cloudPrefab;
    int maxNumOfClouds = 6;
    private int numOfClouds;

    public GameObject ParaCratePrefab;
    /// <summary>
    /// Cap checked by the para crate coroutine; since the check is "&lt;=" and the count starts at
    /// 0, up to 21 crates are spawned (counts 0 to 20).
    /// </summary>
    int maxNumOfParaCrate = 20;
    private int numOfParaCrate;
    public int paraCrateXmin = -10;
    public int paraCrateXmax = 10;
    public int paraCrateYmin = 10;
    public int paraCrateYmax = 15;
    public int paraCrateZmin = -10;
    public int paraCrateZmax = 10;
    public int paraCratetSpawnTimeMin = 10;
    public int paraCratetSpawnTimeMax = 15;



    //LEVEL SETTINGS: SET VIA CHECKBOXES IN INSPECTOR

    [HideInInspector]
    public Button spawnButtonDM;
    
    public bool isLobby;
    public bool isDM;
    public bool isTeamDM;
    public bool isCTF;
    public bool isCoOp;
    public bool isSpawningBiplanes;
    public int MaxNumOfBiplanes = 2;
    /// <summary>
    /// Which biplane spawn point was used last (1 or 2, 0 before any), so that
    /// ShouldServerRespawnAnotherAirplane alternates between the two when both exist.
    /// </summary>
    private int biplaneLastSpawn1or2;
    public bool isSpawningClounds;
    public bool isSpawningParaCrates;
    public bool isSpawningTrees;



    //GAME MODE SETTINGS
    [SyncVar]
    public string gameMode = string.Empty;
    /// <summary>
    /// The hook updates the "Flags To Win" text on clients when the server changes this value.
    /// </summary>
    [SyncVar(hook = "flagCapsToWinSV")]
    public int flagCapsToWin;

    //SETTINGS FROM PLAYERPREFS
    [HideInInspector]
    public float serverRoundTime = 99;
    [HideInInspector]
    public int minutesRemaining = 99;
    [HideInInspector]
    public int secondsCounter = 60;
    [HideInInspector]
    public bool isFirstTimeSpawning = true;
    [HideInInspector]
    public bool escapePressed;
    [HideInInspector]
    public int serverFlagCaptureLimit = 99;
    [HideInInspector]
    public string serverGameMode = string.Empty;



    //PlayerPref SETTINGS

    [SyncVar(hook = "playerNameSV")]
    public string playerName = "Player";
    public bool bloodEffects = true;

    [SyncVar(hook = "friendlyFireSV")]
    public bool friendlyFire = true;


    //UI VARIABLES HIDE IN INSPECTOR
    [HideInInspector]
    public GameObject CanvasEscapeMenu;
    [HideInInspector]
    public Text ammoText;
    [HideInInspector]
    public Text ammoInClipText;
    public GameObject AmmoHudSet;
    [HideInInspector]
    public GameObject CoinHudSet;
    [HideInInspector]
    public Text CoinText;
    public GameObject TreeSeedHudSet;
    public Text TreeSeedText;
    public Text GrenadeText;
    public GameObject GrenadeHudSet;
    [HideInInspector]
    public Text serverIpText;
    [HideInInspector]
    public GameObject localPlayer;
    [HideInInspector]
    public Slider playerMouseSensitivity;
    [HideInInspector]
    public Slider biplaneMouseSensitivity;
    public Slider audioVolumeSlider;
    [HideInInspector]
    public Text playerMouseText;
    [HideInInspector]
    public Text biplaneMouseText;
    /// <summary>
    /// 1 is Green, 2 is Red; set by the team buttons or by the mode branches in Start, and read by
    /// the score hooks to pick the right music and tool tip.
    /// </summary>
    [HideInInspector]
    public int team1or2;
    [HideInInspector]
    public GameObject GreenTeamButton;
    [HideInInspector]
    public GameObject RedTeamButton;
    [HideInInspector]
    public GameObject PlayerHUD;
    [HideInInspector]
    public GameObject CtfHUD;
    [HideInInspector]
    public Text playerListGreenText;
    [HideInInspector]
    public Text playerListRedText;

    // hud info
    [HideInInspector]
    public int kills;
    [HideInInspector]
    public Text killsText;



    // game score=====================
    // int of flag captures, out of 3 for ctf

    [SyncVar(hook = "OnTeam1Score")]
    public int CTF_SCORE_TEAM1;
    [HideInInspector]
    [SyncVar(hook = "OnTeam2Score")]
    public int CTF_SCORE_TEAM2;
    [HideInInspector]
    public int CTF_CAPSTOWIN = 3;
    /// <summary>
    /// Cleared for 5 seconds by DelayCapPoint after each capture, so repeated capture calls in that
    /// window add no points.
    /// </summary>
    [HideInInspector]
    private bool canScoreAgain = true;
    [HideInInspector]
    private Text team1ScoreText;
    [HideInInspector]
    private Text team2ScoreText;

    // round time==========================
    [HideInInspector]
    private Text roundTimeText;
    /// <summary>
    /// Set by EndGame so that the per-frame round-time check in Update triggers it only once;
    /// CmdBackToLobby clears it.
    /// </summary>
    [HideInInspector]
    private bool isGameEnding;

    // overlay hud text (hide in editor)

    [HideInInspector]
    public Text causeOfDeathText;
    [HideInInspector]
    public Text respawnCountdownText;
    [HideInInspector]
    public Text healthText;
    [HideInInspector]
    public Text reloadingText;
    [HideInInspector]
    public Text latencyText;
    [HideInInspector]
    public Text fpsText;
    [HideInInspector]
    public GameObject CanvasDM;

    [HideInInspector]
    public GameObject CanvasCOOP;
    [HideInInspector]
    public Text COOP_EnemiesKilledText;
    [SyncVar(hook = "OnCOOPEnemiesKilledCountChange")]
    public int COOPEnemiesKilledCount = 0;

    /// <summary>
    /// Set together with SpawnPlayerWhenThisObejctIsNull; RespawnPlayer polls every frame and adds
    /// a player once that object has been destroyed, then clears the flag.
    /// </summary>
    [HideInInspector]
    public bool SpawnPlayerWhenThisObejctIsNullBool;
    [HideInInspector]
    public GameObject SpawnPlayerWhenThisObejctIsNull;

    [HideInInspector]
    public GameObject CanvasDebug;
    public GameObject CanvasToolTip;
    public Text toolTipText;
    [HideInInspector]
    public Text DebugText1;
    [HideInInspector]
    public Text DebugText2;
    [HideInInspector]
    public Text DebugText3;
    [HideInInspector]
    public Text DebugText4;
    /// <summary>
    /// Time.time at the end of Start; Update compares against it to end the round after
    /// serverRoundTime minutes.
    /// </summary>
    float startTime = 0;
    [HideInInspector]
    public Flag_Base_Team1 flagBaseTeam1Script;
    [HideInInspector]
    public Flag_Base_Team2 flagBaseTeam2Script;
    public AudioSource musicPosAudioS;
    public AudioSource musicNegAudioS;

    /// <summary>
    /// Smoothed frame time for the FPS readout, updated only while the escape menu is open.
    /// </summary>
    private float deltaTime;

    //first time loading
    public bool isFirstTimeLoading;
    public InputField inputFieldPlayerName;
    public Toggle toggleBloodEffects;

    public Button buttonFirstTimeLoadOk;
    public Toggle toggleToolTips;

    public Text pingText;
    public NetworkClient nClient;
    public Button exitToMenuButton;

    public GameObject serverSettingsButtonSet;
    public Text serverIPText;

    public Button buttonLoadLobby;
    public Button buttonLoadDesertTownCTF;


    //round time
    public Text textflagCapsToWin;
    public Text textRoundTime;
    public Slider sliderRoundTime;
    public Slider sliderFlagCapsToWin;
    public Toggle toggleFriedlyFire;
    //load level settings
    bool isLoadingLevel;

    public ParticleSystem particleSysGenImpact;

    public GameObject canvasEndGame;
    public GameObject endGameGreenWinsText;
    public GameObject endGameRedWinsText;
    public GameObject endGameTieText;

    public Text flagsToWinText;
    public Text playerListTextPrefab;

    //test vars for disconnected players
    public int checkPlayersForConnIterator = 0;
    /// <summary>
    /// "Pass" means no player is being tested; otherwise it holds the GameObject name of the player
    /// whose connection test is pending, and checkPlayersForConnIterator is that player's index in
    /// the current Player_TestForConnection array.
    /// </summary>
    public string playerBeingTestedForConn = "Pass";
    /// <summary>
    /// Rate limit that the server adjusts by player count; the hook and
    /// RpcSyncHUDServerSettingsForNewClients both copy it to clients, where
    /// LimitMaxUpdatesSentPerSecond uses it.
    /// </summary>
    [SyncVar(hook = "maxNetUpdatesSentEachSecSV")]
    private float maxNetUpdatesSentEachSec = 20;
    public bool canSendNetUpdate = true;
    /// <summary>
    /// Time.time of the last frame on which canSendNetUpdate became true.
    /// </summary>
    private float lastNetUpdatesSentTime;

    /// <summary>
    /// Order matters here: all GameObject.Find lookups run before the HUD canvases are deactivated
    /// near the end, because Find does not return inactive objects, and
    /// SetServerSettingsFromPlayerPrefs runs before RoundTimer starts so that minutesRemaining is
    /// already set.
    /// </summary>
    void Start()
    {
        netManager = GameObject.Find("_NetworkManager").GetComponent<NetworkManager>();



        // Only the server holds the email component; CmdEmail uses it.
        if (isServer)
        {
            emailScript = GetComponent<EmailTextComments>();
        }



        // The spawn bounds meshes only define volumes for RayCastForPlayerSpawnPos, so they are
        // hidden at start but their bounds stay usable.
        spawnBoundsTeam0MeshRend.enabled = false;
        spawnBoundsTeam1MeshRend.enabled = false;
        spawnBoundsTeam2MeshRend.enabled = false;


        //Set UI variables by player input
        nClient = GameObject.Find("_NetworkManager").GetComponent<NetworkManager>().client;
        // Each UI control writes its value back to PlayerPrefs through these listeners, so the
        // blocks below only need to read prefs once at start.
        inputFieldPlayerName.onEndEdit.AddListener(OnInputFieldPlayerNameChange);
        buttonFirstTimeLoadOk.onClick.AddListener(OnButtonOk);
        exitToMenuButton.onClick.AddListener(OnExitToMenuClick);
        sliderRoundTime.onValueChanged.AddListener(OnSliderRoundTimeChanged);
        sliderFlagCapsToWin.onValueChanged.AddListener(OnSliderFlagCaptureLimitChange);
        buttonLoadLobby.onClick.AddListener(LoadLevelLobby);
        buttonLoadDesertTownCTF.onClick.AddListener(LoadLevelDesertTownCTF);
        toggleBloodEffects.onValueChanged.AddListener(OnToggleBloodEffectsChange);
        toggleToolTips.onValueChanged.AddListener(OnToggleToolTipChange);
        audioVolumeSlider.onValueChanged.AddListener(OnAudioVolumeSliderChanged);
        toggleFriedlyFire.onValueChanged.AddListener(OnToggleFriedlyFireChanged);

        // Each setting follows the same pattern: if the key exists, push it into the field and the
        // UI control; if not, write a default so later reads (such as
        // SetServerSettingsFromPlayerPrefs) find a value.
        if (PlayerPrefs.HasKey("serverFlagCapLimit"))
        {
            flagCapsToWin = PlayerPrefs.GetInt("serverFlagCapLimit");
            sliderFlagCapsToWin.value = PlayerPrefs.GetInt("serverFlagCapLimit");
            textflagCapsToWin.text = "Flag Capture Limit: " + PlayerPrefs.GetInt("serverFlagCapLimit");
            flagsToWinText.text = flagCapsToWin + " Flags To Win";
        }
        else
        {
            // On first run the slider's inspector value becomes the stored flag capture limit.
            PlayerPrefs.SetInt("serverFlagCapLimit", Mathf.RoundToInt(sliderFlagCapsToWin.value));
            textflagCapsToWin.text = "Flag Capture Limit: " + Mathf.RoundToInt(sliderFlagCapsToWin.value);
            flagsToWinText.text = flagCapsToWin + " Flags To Win";
        }
        if (PlayerPrefs.HasKey("serverRoundTime"))
        {
            serverRoundTime = PlayerPrefs.GetFloat("serverRoundTime");
            sliderRoundTime.value = PlayerPrefs.GetFloat("serverRoundTime");
            textRoundTime.text = "Round Time: " + PlayerPrefs.GetFloat("serverRoundTime") + " Minutes";
        }
        else
        {
            PlayerPrefs.SetFloat("serverRoundTime", sliderRoundTime.value);
            textRoundTime.text = "Round Time: " + sliderRoundTime.value + " Minutes";
        }

        // Stored as an int, 1 for on and 0 for off; a missing key defaults to on.
        if (PlayerPrefs.HasKey("FriendlyFire_0off_1on"))
        {
            if (PlayerPrefs.GetInt("FriendlyFire_0off_1on") == 1)
            {
                toggleFriedlyFire.isOn = true;
                friendlyFire = true;
            }
            else
            {
                toggleFriedlyFire.isOn = false;
                friendlyFire = false;
            }
        }
        else
        {
            PlayerPrefs.SetInt("FriendlyFire_0off_1on", 1);
            toggleFriedlyFire.isOn = true;
            friendlyFire = true;
        }


        if (PlayerPrefs.HasKey("ToolTip"))
        {
            if (PlayerPrefs.GetInt("ToolTip") == 1)
            {
                CanvasToolTip.SetActive(true);
            }
            else
            {
                CanvasToolTip.SetActive(false);
            }
        }
        else
        {
            PlayerPrefs.SetInt("ToolTip", 1);
            CanvasToolTip.SetActive(true);
        }

        // A stored name is applied to the input field and, when a local player already exists,
        // sent to the server so other players see it.
        if (PlayerPrefs.HasKey("Player Name"))
        {
            playerName = PlayerPrefs.GetString("Player Name");
            inputFieldPlayerName.GetComponentInChildren<Text>().text = PlayerPrefs.GetString("Player Name");
            inputFieldPlayerName.GetComponentInChildren<Text>().fontSize = 14;
            if (localPlayer != null)
            {
                CmdChangePlayerName(playerName, localPlayer.name);
            }
        }
        else
        {
            PlayerPrefs.SetString("Player Name", playerName);
        }
        if (PlayerPrefs.HasKey("BloodEffects_0off_1on"))
        {
            if (PlayerPrefs.GetInt("BloodEffects_0off_1on") == 1)
            {
                toggleBloodEffects.isOn = true;
                bloodEffects = true;
            }
            else
            {
                toggleBloodEffects.isOn = false;
                bloodEffects = false;
            }
        }
        else
        {
            PlayerPrefs.SetInt("BloodEffects_0off_1on", 1);
            toggleBloodEffects.isOn = true;
            bloodEffects = true;
        }


        startTime = Time.time;
        // Lookups by scene object name; each must match an active object in the level, or the
        // GetComponent calls that follow will fail.
        CanvasDebug = GameObject.Find("CanvasDebug");

        //health and other hud text
        latencyText = GameObject.Find("Ping Text").GetComponent<Text>();
        fpsText = GameObject.Find("Text FPS").GetComponent<Text>();


        CoinHudSet = GameObject.Find("Coin set");
        CoinText = GameObject.Find("Coin Text").GetComponent<Text>();

        TreeSeedHudSet = GameObject.Find("TreeSeed set");
        TreeSeedText = GameObject.Find("TreeSeed Text").GetComponent<Text>();

        //Canvas DM
        CanvasDM = GameObject.Find("CanvasDM");

        CanvasCOOP = GameObject.Find("CanvasCOOP");
        COOP_EnemiesKilledText = GameObject.Find("Text COOPEnemiesKilledCount").GetComponent<Text>();

        spawnButtonDM = GameObject.Find("Button SpawnDM").GetComponent<Button>();
        spawnButtonDM.onClick.AddListener(SpawnPlayerDM);

        reloadingText = GameObject.Find("Reloading Text").GetComponent<Text>();
        healthText = GameObject.Find("Health Text").GetComponent<Text>();
        // Both respawnCountdownText and reloadingText are looked up by the same object name, so
        // they point at one Text.
        respawnCountdownText = GameObject.Find("Reloading Text").GetComponent<Text>();
        causeOfDeathText = GameObject.Find("CaseOfDeath Text").GetComponent<Text>();

        // ctf score green/red players
        //ctf hud
        CtfHUD = GameObject.Find("CanvasCTF");
        playerListGreenText = GameObject.Find("Player List Green Text").GetComponent<Text>();
        playerListRedText = GameObject.Find("Player List Red Text").GetComponent<Text>();

        // player and biplanes is canvashud
        PlayerHUD = GameObject.Find("CanvasHUD");
        GreenTeamButton = GameObject.Find("Green Team");
        RedTeamButton = GameObject.Find("Red Team");

        GrenadeHudSet = GameObject.Find("Grenade HUD Set");

        ammoText = GameObject.Find("Ammo Text").GetComponent<Text>();
        ammoInClipText = GameObject.Find("Clips Text").GetComponent<Text>();
        // Ammo, grenade and other HUD sets start hidden and are shown by other scripts when they
        // apply.
        AmmoHudSet.SetActive(false);

        //Escape Menu
        biplaneMouseText = GameObject.Find("Text biplane mouse").GetComponent<Text>();
        playerMouseText = GameObject.Find("Text player mouse").GetComponent<Text>();

        killsText = GameObject.Find("Kills Text").GetComponent<Text>();

        //escape menu
        CanvasEscapeMenu = GameObject.Find("CanvasEscapeMenu");
        playerMouseSensitivity = GameObject.Find("Slider player sens").GetComponent<Slider>();
        biplaneMouseSensitivity = GameObject.Find("Slider biplane sens").GetComponent<Slider>();
        playerMouseSensitivity.onValueChanged.AddListener(OnPlayerMouseSliderChanged);
        biplaneMouseSensitivity.onValueChanged.AddListener(OnBiplaneMouseSliderChanged);
        // Sensitivity sliders are only set when a stored value exists; otherwise they keep their
        // inspector values until first changed.
        if (PlayerPrefs.HasKey("biplaneMouseSensitivity"))
        {
            biplaneMouseSensitivity.value = PlayerPrefs.GetFloat("biplaneMouseSensitivity");
            biplaneMouseText.text = "Biplane Mouse Sensitivity " + PlayerPrefs.GetFloat("biplaneMouseSensitivity").ToString("F2");
        }

        if (PlayerPrefs.HasKey("AudioVolume"))
        {
            audioVolumeSlider.value = PlayerPrefs.GetFloat("AudioVolume");
            AudioListener.volume = PlayerPrefs.GetFloat("AudioVolume");
        }
        else
        {
            PlayerPrefs.SetFloat("AudioVolume", 1);
            audioVolumeSlider.value = 1;
        }

        if (PlayerPrefs.HasKey("playerMouseSensitivity"))
        {
            playerMouseSensitivity.value = PlayerPrefs.GetFloat("playerMouseSensitivity");
            playerMouseText.text = "Player Mouse Sensitivity " + PlayerPrefs.GetFloat("playerMouseSensitivity").ToString("F2");
        }

        if (PlayerPrefs.HasKey("isFirstTimeSpawning"))
        {
            if (PlayerPrefs.GetInt("isFirstTimeSpawning") == 1)
            {
                isFirstTimeSpawning = true;
            }
        }
        // When the key holds 1 the first-load flag is raised, and in either case it is lowered
        // again one second later by SetIsFirstTimeLoadingFalse.
        if (PlayerPrefs.HasKey("isFirstTimeLoading"))
        {
            if (PlayerPrefs.GetInt("isFirstTimeLoading") == 1)
            {
                isFirstTimeLoading = true;
            }
            Invoke("SetIsFirstTimeLoadingFalse", 1.0f);
        }

        GrenadeHudSet.SetActive(false);
        
        if (isServer)
        {
                // Every 5 seconds, starting after 5, the server tops the biplane count back up to
                // MaxNumOfBiplanes.
                InvokeRepeating("ShouldServerRespawnAnotherAirplane", 5, 5);
        }

        GreenTeamButton.GetComponent<Button>().onClick.AddListener(SpawnPlayerGreen);
        RedTeamButton.GetComponent<Button>().onClick.AddListener(SpawnPlayerRed);
        PlayerHUD.GetComponent<Canvas>().enabled = false;
        // Refreshes the team lists every 0.2 seconds until the player picks a team, when
        // SpawnPlayerGreen or SpawnPlayerRed cancels it.
        InvokeRepeating("UpdatePlayerLists", 0.2f, 0.2f);

        roundTimeText = GameObject.Find("Text RoundTime").GetComponent<Text>();
        team1ScoreText = GameObject.Find("Text Team1").GetComponent<Text>();
        team2ScoreText = GameObject.Find("Text Team2").GetComponent<Text>();

        // Loads server-side settings and minutesRemaining before the 1 second RoundTimer starts,
        // so its first tick shows the stored round length.
        SetServerSettingsFromPlayerPrefs();
        InvokeRepeating("RoundTimer", 1.0f, 1.0f);
        //hud
        PlayerHUD.GetComponent<Canvas>().enabled = true;
        // The canvas component is enabled here but the whole object is deactivated, so later
        // SetActive(true) calls show the HUD with its canvas already on.
        PlayerHUD.SetActive(false);
        GrenadeHudSet.SetActive(false);
        CanvasEscapeMenu.SetActive(false);
        CtfHUD.SetActive(false);
        CanvasDM.SetActive(false);
        CanvasDebug.SetActive(false);
        CanvasCOOP.SetActive(false);
        canvasEndGame.SetActive(false);
        endGameGreenWinsText.SetActive(false);
        endGameRedWinsText.SetActive(false);
        endGameTieText.SetActive(false);

        // Only the server sees the server settings buttons at start; the dev key combo in Update
        // can show them to others.
        if (isServer)
        {
            serverSettingsButtonSet.SetActive(true);
        }
        else
        {
            serverSettingsButtonSet.SetActive(false);
        }


        // The para crate coroutine runs only on the server and then keeps rescheduling itself.
        if (isSpawningParaCrates)
        {
            //start paracrate spawner
            if (isServer)
            {
                CallParaCratepawner();
            }
        }

        // Spawns one biplane at each configured point at level start; later top-ups come from
        // ShouldServerRespawnAnotherAirplane.
        if (isSpawningBiplanes)
        {
            if (spawnPointBiplane1 != null)
            {
                CmdSpawnBiplane(spawnPointBiplane1.position, spawnPointBiplane1.rotation);
            }
            if (spawnPointBiplane2 != null)
            {
                CmdSpawnBiplane(spawnPointBiplane2.position, spawnPointBiplane2.rotation);
            }
        }

        // Lobby: friendly fire on, a random team, the scene camera turned off, and a player added
        // at once unless this instance runs as a dedicated server (isDedicatedServer pref 1).
        if (isLobby)
        {
            friendlyFire = true;
            // Integer Random.Range excludes the upper bound, so this yields 1 or 2.
            team1or2 = Random.Range(1, 3);
            if (team1or2 == 3)
            {
                Debug.LogError("team 3 selected");
            }


            SceneCamera.GetComponent<AudioListener>().enabled = false;
            SceneCamera.enabled = false;

            if (ClientScene.ready && PlayerPrefs.GetInt("isDedicatedServer") == 0)
            {
                ClientScene.AddPlayer(ClientScene.readyConnection, 0);
            }

            // A default or empty name opens the escape menu with the name field enlarged and
            // focused so the player enters one; OnInputFieldPlayerNameChange shrinks it back and
            // closes the menu.
            if (playerName == "Player" || playerName == ("Player Name") || playerName == string.Empty)
            {
                escapePressed = true;
                DisplayEscapeMenu(escapePressed);
                inputFieldPlayerName.GetComponent<RectTransform>().localScale = new Vector3(2.5f, 2.5f, 2.5f);
                inputFieldPlayerName.ActivateInputField();
            }

            if (isServer)
            {
                // This runs after SetServerSettingsFromPlayerPrefs, so it overrides the stored
                // round time for the lobby; Update also skips the round end check while isLobby is
                // true.
                serverRoundTime = 9999;
            }
        }

        if (isDM)
        {
            friendlyFire = true;
            // As in the lobby, this gives 1 or 2.
            team1or2 = Random.Range(1, 3);
            if (team1or2 == 3)
            {
                Debug.LogError("team 3 selected");
            }
            if (ClientScene.ready && PlayerPrefs.GetInt("isDedicatedServer") == 0)
            {
                ClientScene.AddPlayer(ClientScene.readyConnection, 0);
            }
        }

        // Co-op puts every player on team 1 with friendly fire off and shows the co-op kill
        // counter.
        if (isCoOp)
        {
            CanvasCOOP.SetActive(true);
            friendlyFire = false;
            team1or2 = 1;
            if (ClientScene.ready && PlayerPrefs.GetInt("isDedicatedServer") == 0)
            {
                ClientScene.AddPlayer(ClientScene.readyConnection, 0);
            }
        }

        // CTF needs the two flag base objects in the scene and leaves the cursor free so a team
        // button can be clicked before spawning.
        if (isCTF)
        {
            flagBaseTeam1Script = GameObject.Find("FlagBaseTeam1_Prefab").GetComponent<Flag_Base_Team1>();
            flagBaseTeam2Script = GameObject.Find("FlagBaseTeam2_Prefab").GetComponent<Flag_Base_Team2>();
            playerListGreenText.enabled = true;
            playerListRedText.enabled = true;
            CtfHUD.SetActive(true);
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        if (isSpawningClounds)
        {
            GameObject go = Instantiate(cloudPrefab, new Vector3(0, 0, 0), Quaternion.Euler(0, 0, 0));
        }


        // Reset here so that the round clock in Update starts from the end of setup.
        startTime = Time.time;


        // BroadCast
        if (isServer)
        {
            // The server announces itself every 0.5 seconds on the multicast group.
            InvokeRepeating("StartBroadcast", 0.5f, 0.5f);
        }

        if (isServer)
        {
            // Every 10 seconds the server adjusts its send rate and looks for players that may
            // have dropped.
            InvokeRepeating("ServerCheckForDroppedPlayers", 10, 10);
        }
    }

    /// <summary>
    /// Runs on every instance; keys are read locally, while the scene change and round end checks
    /// are guarded by isServer.
    /// </summary>
    void Update()
    {
        // canSendNetUpdate is true on at most one frame per 1/maxNetUpdatesSentEachSec seconds and
        // is read by other scripts to throttle their sends.
        canSendNetUpdate = LimitMaxUpdatesSentPerSecond();

        // Holding Tab shows the escape menu and releasing it hides it; Escape in EscapeMenu
        // toggles it instead.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            escapePressed = true;
            DisplayEscapeMenu(true);
        }
        if (Input.GetKeyUp(KeyCode.Tab))
        {
            escapePressed = false;
            DisplayEscapeMenu(false);
        }

        // Key 6 starts a connection test cycle on the server by hand; CheckNextPlayerForConn
        // returns at once on clients.
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            CheckNextPlayerForConn();
        }

        // Holding 7, 8 and 9 and then pressing 0 toggles dev mode and admin together; on a
        // non-server client with a local player it also enables that player's admin buttons.
        if (Input.GetKey(KeyCode.Alpha7) && Input.GetKey(KeyCode.Alpha8) && Input.GetKey(KeyCode.Alpha9) && Input.GetKeyDown(KeyCode.Alpha0))
        {
            isDevMode = !isDevMode;
            isAdmin = isDevMode;
            if (isServer || isAdmin)
            {
                serverSettingsButtonSet.SetActive(true);
            }
            if (isDevMode)
            {
                DebugConsole.Log("Dev Mode On");
                if (localPlayer != null)
                {
                    if (!isServer)
                    {
                        localPlayer.GetComponent<Player_Admin>().SetButtonsForAdmin();
                    }
                }
            }
            else
            {
                DebugConsole.Log("Dev Mode Off");
            }
        }

        RespawnPlayer();
        if (isServer)
        {
            // F12 on the server sends every client to the lobby scene and reloads the stored
            // server settings.
            if (Input.GetKeyDown(KeyCode.F12))
            {
                NetworkServer.SetAllClientsNotReady();
                GameObject.Find("_NetworkManager").GetComponent<NetworkManager>().ServerChangeScene("Level0_Lobby");
                SetServerSettingsFromPlayerPrefs();
            }

            if (isLobby == false)
            {
                if (isGameEnding == false)
                {
                    // serverRoundTime is in minutes, so a value of 10 ends the round 600 seconds
                    // after startTime.
                    if (Time.time - startTime >= serverRoundTime * 60)
                    {
                        EndGame();
                    }
                }
            }
        }
        // Called last so that the Tab handling above and the Escape toggle inside it both act in
        // the same frame.
        EscapeMenu();
    }

    [Command]
    public void CmdLoadLevelLobby()
    {
        LoadLevelLobby();
    }

    /// <summary>
    /// Also used as the lobby button's listener; isLoadingLevel ensures repeated clicks start only
    /// one scene change.
    /// </summary>
    void LoadLevelLobby()
    {
        if (!isServer)
        {
            if (isAdmin)
            {
                return;
            }
        }
        if (isLoadingLevel)
        {
            return;
        }
        // Marking all clients not ready before ServerChangeScene lets them reload into the new
        // scene together.
        NetworkServer.SetAllClientsNotReady();
        GameObject.Find("_NetworkManager").GetComponent<NetworkManager>().ServerChangeScene("Level0_Lobby");
        SetServerSettingsFromPlayerPrefs();
        isLoadingLevel = true;
    }

    [Command]
    public void CmdLoadLevelDesertTownCTF()
    {
        LoadLevelDesertTownCTF();
    }

    /// <summary>
    /// Only the server changes to the CTF scene; on clients the button does nothing.
    /// </summary>
    void LoadLevelDesertTownCTF()
    {
        if (!isServer)
        {
            return;
        }
        if (isLoadingLevel)
        {
            return;
        }
        NetworkServer.SetAllClientsNotReady();
        GameObject.Find("_NetworkManager").GetComponent<NetworkManager>().ServerChangeScene("Level1_Town_CTF");
        SetServerSettingsFromPlayerPrefs();
        isLoadingLevel = true;
    }

    /// <summary>
    /// The slider value (minutes) is always stored, but it only changes the live round time in the
    /// lobby; other levels read it from PlayerPrefs when the next scene loads.
    /// </summary>
    public void OnSliderRoundTimeChanged(float _float)
    {
        if (isLobby)
        {
            serverRoundTime = _float;
        }
        PlayerPrefs.SetFloat("serverRoundTime", _float);
        textRoundTime.text = "Round Time: " + _float + " Minutes";
    }

    /// <summary>
    /// Stored rounded to an int; in the lobby it also updates the SyncVar, so clients get the new
    /// value through flagCapsToWinSV.
    /// </summary>
    public void OnSliderFlagCaptureLimitChange(float _float)
    {
        if (isLobby)
        {
            flagCapsToWin = Mathf.RoundToInt(_float);
        }
        PlayerPrefs.SetInt("serverFlagCapLimit", Mathf.RoundToInt(_float));
        textflagCapsToWin.text = "Flag Capture To Win: " + Mathf.RoundToInt(_float);
    }

    /// <summary>
    /// SyncVar hook: with a hook, the synced value is only kept on the client if the hook assigns
    /// it.
    /// </summary>
    void playerNameSV(string _name)
    {
        playerName = _name;
    }

    void friendlyFireSV(bool _b)
    {
        friendlyFire = _b;
    }

    /// <summary>
    /// Hook that keeps the synced send rate on clients; the server sets it in
    /// SetNetSendRateBasedOnNumOfConnections.
    /// </summary>
    void maxNetUpdatesSentEachSecSV(float _f)
    {
        maxNetUpdatesSentEachSec = _f;
    }

    /// <summary>
    /// Turning blood effects off also destroys every object tagged "Blood" that already exists, so
    /// the change is visible at once.
    /// </summary>
    void OnToggleBloodEffectsChange(bool _bool)
    {
        if (_bool)
        {
            PlayerPrefs.SetInt("BloodEffects_0off_1on", 1);
            bloodEffects = _bool;
        }
        if (!_bool)
        {
            PlayerPrefs.SetInt("BloodEffects_0off_1on", 0);
            bloodEffects = _bool;
            foreach (GameObject blood in GameObject.FindGameObjectsWithTag("Blood"))
            {
                Destroy(blood);
            }
        }
    }

    /// <summary>
    /// Stores the choice and then asks the server to broadcast its current settings to all clients.
    /// </summary>
    public void OnToggleFriedlyFireChanged(bool _bool)
    {
        if (_bool)
        {
            PlayerPrefs.SetInt("FriendlyFire_0off_1on", 1);
            friendlyFire = _bool;
        }
        if (!_bool)
        {
            PlayerPrefs.SetInt("FriendlyFire_0off_1on", 0);

            friendlyFire = _bool;
        }
        CmdSyncHUDServerSettingsForNewClients();
    }

    /// <summary>
    /// Stores 1 or 0 and shows or hides the tool tip canvas to match.
    /// </summary>
    void OnToggleToolTipChange(bool _bool)
    {
        if (_bool)
        {
            PlayerPrefs.SetInt("ToolTip", 1);
        }
        if (!_bool)
        {
            PlayerPrefs.SetInt("ToolTip", 0);
        }
        CanvasToolTip.SetActive(_bool);
    }

    void OnButtonOk()
    {
        escapePressed = false;
        DisplayEscapeMenu(escapePressed);
    }

    /// <summary>
    /// Stopping both client and host covers running as a plain client and as host.
    /// </summary>
    void OnExitToMenuClick()
    {
        GameObject.Find("_NetworkManager").GetComponent<NetworkManager>().StopClient();
        GameObject.Find("_NetworkManager").GetComponent<NetworkManager>().StopHost();

    }

    /// <summary>
    /// Called when editing the name field ends: stores the name, sends it to the server if a local
    /// player exists, and closes the menu, restoring the field's normal scale.
    /// </summary>
    void OnInputFieldPlayerNameChange(string _string)
    {
        PlayerPrefs.SetString("Player Name", _string);
        playerName = _string;
        if (localPlayer != null)
        {
            CmdChangePlayerName(playerName, localPlayer.name);
        }

        escapePressed = false;
        DisplayEscapeMenu(escapePressed);
        inputFieldPlayerName.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
    }

    void SetIsFirstTimeLoadingFalse()
    {
        isFirstTimeLoading = false;
    }

    //dedicated server broadcasts for client to connect
    void StartBroadcast()
    {
        // The client and end point are created on the first call only; each later call reuses
        // them.
        if (!startBrodcastHasRun)
        {
            udp_client = new UdpClient();
            udp_client.JoinMulticastGroup(group_address);
            remote_end = new IPEndPoint(group_address, startup_port);
            startBrodcastHasRun = true;
        }

        // The ASCII text "GameServer" is the whole announce payload.
        byte[] buffer = Encoding.ASCII.GetBytes("GameServer");
        udp_client.Send(buffer, buffer.Length, remote_end);
    }

    void CallClientSceneReady()
    {
        ClientScene.Ready(NetworkManager.singleton.client.connection);
    }

    /// <summary>
    /// Hands audio and view from the scene camera to the player that is about to be added.
    /// </summary>
    void CallClientSceneAddPlayer()
    {
        SceneCamera.GetComponent<AudioListener>().enabled = false;
        SceneCamera.enabled = false;
        ClientScene.AddPlayer(ClientScene.readyConnection, 0);
    }

    /// <summary>
    /// Server only. Reads friendly fire, flag cap limit, round time and game mode from PlayerPrefs,
    /// with "DM" when no game mode is stored. minutesRemaining is one less than the rounded round
    /// time because RoundTimer counts the current minute in secondsCounter: round time 10 gives 9.
    /// </summary>
    void SetServerSettingsFromPlayerPrefs()
    {
        if (isServer)
        {
            if (PlayerPrefs.GetInt("FriendlyFire_0off_1on") == 0)
            {
                friendlyFire = false;
                toggleFriedlyFire.isOn = false;
            }
            else
            {
                friendlyFire = true;
                toggleFriedlyFire.isOn = true;
            }
            serverFlagCaptureLimit = PlayerPrefs.GetInt("serverFlagCapLimit");
            serverRoundTime = PlayerPrefs.GetFloat("serverRoundTime");
            serverGameMode = PlayerPrefs.GetString("dropdownGameMode", "DM");

            minutesRemaining = Mathf.RoundToInt(serverRoundTime) - 1;
        }

    }

    /// <summary>
    /// Escape toggles the menu; while it is open, ping, FPS, server IP and the player lists are
    /// refreshed every frame.
    /// </summary>
    void EscapeMenu()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            escapePressed = !escapePressed;
            DisplayEscapeMenu(escapePressed);
        }

        if (escapePressed)
        {
            if (nClient != null)
            {
                pingText.text = "Ping: " + nClient.GetRTT();
            }

            if (isCTF)
            {
                UpdatePlayerLists();
            }

            // Exponential average that moves 10% toward the current frame time: an average of 0.02
            // s and a frame of 0.03 s give 0.021 s, shown as about 47.6 FPS.
            deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
            float fps = 1.0f / deltaTime;
            fpsText.text = ("FPS " + fps);

            if (isServer)
            {
                serverIPText.text = "Server IP " + Network.player.ipAddress;
            }

            // In the lobby the list is rebuilt from every Player_ID's custom name each frame.
            if (isLobby)
            {
                playerListTextPrefab.text = ("Players:\n");
                foreach (Player_ID player_id in FindObjectsOfType<Player_ID>())
                {
                    playerListTextPrefab.text += player_id.playerCustomName + "\n";
                }
            }
        }
    }

    /// <summary>
    /// Shown: cursor free and escape menu on, and in CTF the team buttons and team lists replace
    /// the HUD. Hidden: cursor locked and hidden, and in CTF the HUD returns and the team selection
    /// is hidden.
    /// </summary>
    public void DisplayEscapeMenu(bool _on)
    {
        //display 
        if (_on)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            CanvasEscapeMenu.SetActive(true);
            if (isCTF)
            {
                PlayerHUD.SetActive(false);
                playerListTextPrefab.enabled = false;
                RedTeamButton.SetActive(true);
                GreenTeamButton.SetActive(true);
                playerListRedText.enabled = true;
                playerListGreenText.enabled = true;
            }
        }
        if (!_on)
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            // Guarded because this path can run before the escape menu canvas has been found.
            if (CanvasEscapeMenu != null)
            {
                CanvasEscapeMenu.SetActive(false);
            }
            if (isCTF)
            {
                PlayerHUD.SetActive(true);
                RedTeamButton.SetActive(false);
                GreenTeamButton.SetActive(false);
                playerListRedText.enabled = false;
                playerListGreenText.enabled = false;
            }
        }
    }

    /// <summary>
    /// SyncVar hook for the co-op kill count: each time it fires, the local count is raised by one
    /// and shown in the co-op HUD text.
    /// </summary>
    void OnCOOPEnemiesKilledCountChange(int _kill)
    {
        COOPEnemiesKilledCount = COOPEnemiesKilledCount + 1;
        COOP_EnemiesKilledText.text = (COOPEnemiesKilledCount).ToString();
    }

    /// <summary>
    /// Adds to the local kill count and refreshes the HUD text, such as "3 Kills".
    /// </summary>
    public void KillTextUpdate(int _numOfKillsToAdd)
    {
        kills += _numOfKillsToAdd;
        killsText.text = kills.ToString() + " Kills";
    }

    void OnPlayerMouseSliderChanged(float _val)
    {
        PlayerPrefs.SetFloat("playerMouseSensitivity", playerMouseSensitivity.value);
        if (localPlayer != null)
        {
            // Player rotate speed is the slider value times 100, so a slider at 1.5 gives 150.
            localPlayer.GetComponent<PlayerMovement>().rotateSpeed = playerMouseSensitivity.value * 100;
        }
        playerMouseText.text = "Player Mouse Sensitivity " + playerMouseSensitivity.value.ToString("F2");
    }

    /// <summary>
    /// Stores the value, passes it unscaled to the local player's vehicle script when one exists,
    /// and shows it with two decimals.
    /// </summary>
    void OnBiplaneMouseSliderChanged(float _val)
    {
        PlayerPrefs.SetFloat("biplaneMouseSensitivity", biplaneMouseSensitivity.value);
        if (localPlayer != null)
        {
            localPlayer.GetComponent<Player_Vehicles>().biplaneMouseSensitivity = biplaneMouseSensitivity.value;
        }
        biplaneMouseText.text = "Biplane Mouse Sensitivity " + biplaneMouseSensitivity.value.ToString("F2");
    }

    /// <summary>
    /// AudioListener.volume is global, so this sets the volume for all audio in the scene.
    /// </summary>
    void OnAudioVolumeSliderChanged(float _val)
    {
        PlayerPrefs.SetFloat("AudioVolume", _val);
        AudioListener.volume = _val;
    }

    /// <summary>
    /// Only active while there is no local player, such as before a team is chosen.
    /// </summary>
    void OnGUI()
    {
        if (localPlayer != null)
        {
            return;
        }

        // Q leaves the match by stopping both client and host.
        if (Input.GetKeyDown(KeyCode.Q))
        {
            GameObject.Find("_NetworkManager").GetComponent<NetworkManager>().StopClient();
            GameObject.Find("_NetworkManager").GetComponent<NetworkManager>().StopHost();
        }
        // The button only shows the hint; clicking it does nothing.
        if (GUI.Button(new Rect(Screen.width * 0.05f, Screen.height * 0.92f, 150f, 15f), "Press Q to exit to menu"))
        {
        }
    }

    // spawners =====================

    // biplane spawner
    [Command]
    void CmdSpawnBiplane(Vector3 _spawnPos, Quaternion _spawnRot)
    {
        // The isServer guard ensures only the server instantiates the biplane and network-spawns
        // it to all clients.
        if (!isServer)
        {
            return;
        }
        GameObject biplane;
        biplane = Instantiate(biplanePrefab, _spawnPos, _spawnRot) as GameObject;
        NetworkServer.Spawn(biplane);

    }

    /// <summary>
    /// Tops up biplanes to MaxNumOfBiplanes. With both points set, the first block alternates which
    /// point gets the next plane, and the point-1 and point-2 blocks after it run as well, each
    /// with its own cap check. A point only gets a plane when an existing plane is more than 10
    /// units from it, so a plane parked at the spawn blocks that point. Example with cap 2 and one
    /// plane far away: if the last spawn was at point 1, this spawns at point 2, the count becomes
    /// 2, and the later blocks return.
    /// </summary>
    void ShouldServerRespawnAnotherAirplane()
    {
        if (!isServer)
        {
            return;
        }
        if (spawnPointBiplane1 != null && spawnPointBiplane2 != null)
        {
            Biplane[] biplanes = FindObjectsOfType<Biplane>();

            // Any block that finds the cap already reached returns from the whole method, skipping
            // the blocks after it.
            if (biplanes.Length >= MaxNumOfBiplanes)
            {
                return;
            }

            if (biplaneLastSpawn1or2 == 1)
            {
                foreach (Biplane biplane in biplanes)
                {
                    if (Vector3.Distance(biplane.transform.position, spawnPointBiplane2.position) > 10)
                    {
                        // Counted again inside the loop because a spawn earlier in this loop may
                        // already have reached the cap; FindObjectsOfType sees newly instantiated
                        // planes at once.
                        biplanes = FindObjectsOfType<Biplane>();
                        if (biplanes.Length < MaxNumOfBiplanes)
                        {
                            CmdSpawnBiplane(spawnPointBiplane2.position, spawnPointBiplane2.rotation);
                            biplaneLastSpawn1or2 = 2;
                        }
                    }
                }
            }
            else
            {
                foreach (Biplane biplane in biplanes)
                {
                    if (Vector3.Distance(biplane.transform.position, spawnPointBiplane1.position) > 10)
                    {
                        biplanes = FindObjectsOfType<Biplane>();
                        if (biplanes.Length < MaxNumOfBiplanes)
                        {
                            CmdSpawnBiplane(spawnPointBiplane1.position, spawnPointBiplane1.rotation);
                            biplaneLastSpawn1or2 = 1;
                        }
                    }
                }
            }

        }

        if (spawnPointBiplane1 != null)
        {
            Biplane[] biplanes1 = FindObjectsOfType<Biplane>();

            if (biplanes1.Length >= MaxNumOfBiplanes)
            {
                return;
            }

            // With no planes at all, the loop below would not run, so this spawns the first one
            // directly.
            if (biplanes1.Length == 0)
            {
                CmdSpawnBiplane(spawnPointBiplane1.position, spawnPointBiplane1.rotation);
            }
            foreach (Biplane biplane in biplanes1)
            {
                if (Vector3.Distance(biplane.transform.position, spawnPointBiplane1.position) > 10)
                {
                    biplanes1 = FindObjectsOfType<Biplane>();
                    if (biplanes1.Length < MaxNumOfBiplanes)
                    {
                        CmdSpawnBiplane(spawnPointBiplane1.position, spawnPointBiplane1.rotation);
                    }
                }
            }
        }

        if (spawnPointBiplane2 != null)
        {
            Biplane[] biplanes2 = FindObjectsOfType<Biplane>();

            if (biplanes2.Length >= MaxNumOfBiplanes)
            {
                return;
            }

            if (biplanes2.Length == 0)
            {
                CmdSpawnBiplane(spawnPointBiplane2.position, spawnPointBiplane2.rotation);
            }
            foreach (Biplane biplane in biplanes2)
            {
                if (Vector3.Distance(biplane.transform.position, spawnPointBiplane2.position) > 10)
                {
                    biplanes2 = FindObjectsOfType<Biplane>();
                    if (biplanes2.Length < MaxNumOfBiplanes)
                    {
                        CmdSpawnBiplane(spawnPointBiplane2.position, spawnPointBiplane2.rotation);
                    }
                }
            }
        }


    }

    //cloud spawner
    [Command]
    void CmdSpawnCloud()
    {
        if (!isServer)
        {
            return;
        }

        // Integer Random.Range excludes the maximum, so X is 500 to 549, Y 120 to 219 and Z -500
        // to 499.
        GameObject go = Instantiate(cloudPrefab, new Vector3(Random.Range(500, 550), Random.Range(120, 220), Random.Range(-500, 500)), transform.rotation);
        // One factor scales all three axes, so clouds differ in size but keep similar proportions:
        // a factor of 0.5 and draws of 240, 100 and 200 give 120, 50 and 100.
        float multiplyScale = Random.Range(0.2f, 1.1f);
        go.GetComponent<Environment_Cloud>().cloudScaleX = (Mathf.RoundToInt(Random.Range(200, 280) * multiplyScale));
        go.GetComponent<Environment_Cloud>().cloudScaleY = (Mathf.RoundToInt(Random.Range(90, 120) * multiplyScale));
        go.GetComponent<Environment_Cloud>().cloudScaleZ = (Mathf.RoundToInt(Random.Range(180, 220) * multiplyScale));
        // Float Random.Range accepts the bounds in either order, so the speed falls between -0.12
        // and -0.08.
        go.GetComponent<Environment_Cloud>().cloudSpeed = Random.Range(-0.08f, -0.12f);

        // Size values are applied before NetworkServer.Spawn so the cloud has its final scale when
        // it is spawned.
        go.GetComponent<Environment_Cloud>().ApplySizeValues();
        NetworkServer.Spawn(go);

    }

    /// <summary>
    /// Server-only entry point that spawns one cloud.
    /// </summary>
    void CloudSpawner()
    {
        if (!isServer)
        {
            return;
        }
        CmdSpawnCloud();
    }

    //paracrate spawner
    [Command]
    void CmdSpawnParaCrate()
    {
        if (!isServer)
        {
            return;
        }

        // Random integer position within the inspector X, Y and Z ranges, upper bounds excluded,
        // and a random yaw between -180 and 179 degrees.
        GameObject go = Instantiate(ParaCratePrefab, new Vector3(Random.Range(paraCrateXmin, paraCrateXmax), Random.Range(paraCrateYmin, paraCrateYmax), Random.Range(paraCrateZmin, paraCrateZmax)), Quaternion.Euler(new Vector3(0, Random.Range(-180, 180), 0)));
        NetworkServer.Spawn(go);

    }

    /// <summary>
    /// One step of the crate loop: spawn one crate if under the cap, wait, then start a new
    /// coroutine for the next step. The count only grows, so after 21 crates the loop keeps waiting
    /// without spawning.
    /// </summary>
    IEnumerator ParaCratepawner()
    {
        if (numOfParaCrate <= maxNumOfParaCrate)
        {
            CmdSpawnParaCrate();
            numOfParaCrate++;
        }
        // Integer Random.Range, so with the defaults 10 and 15 the wait is 10 to 14 whole seconds.
        yield return new WaitForSeconds(Random.Range(paraCratetSpawnTimeMin, paraCratetSpawnTimeMax));
        CallParaCratepawner();
    }

    void CallParaCratepawner()
    {
        StartCoroutine(ParaCratepawner());
    }

    //player spawner
    void RespawnPlayer()
    {
        // Adds the local player once the watched object is gone; the flag is cleared even when the
        // client scene is not ready, so no retry follows.
        if (SpawnPlayerWhenThisObejctIsNullBool)
        {
            if (SpawnPlayerWhenThisObejctIsNull == null)
            {
                if (ClientScene.ready)
                {
                    ClientScene.AddPlayer(ClientScene.readyConnection, 0);

                }
                SpawnPlayerWhenThisObejctIsNullBool = false;
            }
        }
    }

    /// <summary>
    /// Team choice: set the team, hide both team buttons, add the player, hand the view to that
    /// player, stop refreshing the lists and close the menu.
    /// </summary>
    void SpawnPlayerGreen()
    {
        team1or2 = 1; // 1 is team green
        RedTeamButton.SetActive(false);
        GreenTeamButton.SetActive(false);
        if (ClientScene.ready)
        {
            ClientScene.AddPlayer(ClientScene.readyConnection, 0);
        }
        SceneCamera.GetComponent<AudioListener>().enabled = false;
        SceneCamera.enabled = false;
        PlayerHUD.GetComponent<Canvas>().enabled = true;
        // The team lists no longer refresh on a timer after spawning; EscapeMenu still refreshes
        // them each frame while the menu is open in CTF.
        CancelInvoke("UpdatePlayerLists");
        playerListRedText.enabled = false;
        playerListGreenText.enabled = false;
        CanvasEscapeMenu.SetActive(false);
    }

    void SpawnPlayerRed()
    {
        team1or2 = 2; // 2 is team red
        RedTeamButton.SetActive(false);
        GreenTeamButton.SetActive(false);
        if (ClientScene.ready)
        {
            ClientScene.AddPlayer(ClientScene.readyConnection, 0);
        }
        SceneCamera.GetComponent<AudioListener>().enabled = false;
        SceneCamera.enabled = false;
        PlayerHUD.GetComponent<Canvas>().enabled = true;
        CancelInvoke("UpdatePlayerLists");
        playerListRedText.enabled = false;
        playerListGreenText.enabled = false;
        CanvasEscapeMenu.SetActive(false);
    }

    /// <summary>
    /// Rebuilds both team lists from every Player_Team object: team 1 names go in the green list
    /// and team 2 names in the red list, one per line. A list that reads "No Players" is left
    /// unchanged until a player of that team is found.
    /// </summary>
    public void UpdatePlayerLists()
    {
        if (playerListGreenText.text != "No Players")
        {
            playerListGreenText.text = string.Empty;
        }
        if (playerListRedText.text != "No Players")
        {
            playerListRedText.text = string.Empty;
        }
        foreach (Player_Team player in FindObjectsOfType<Player_Team>())
        {
            if (player.team1or2 == 1)
            {
                if (playerListGreenText.text == "No Players")
                {

                    playerListGreenText.text = string.Empty;
                }
                playerListGreenText.text += player.gameObject.GetComponent<Player_ID>().playerCustomName + "\n";
            }
            if (player.team1or2 == 2)
            {
                if (playerListRedText.text == "No Players")
                {
                    playerListRedText.text = string.Empty;
                }
                playerListRedText.text += player.gameObject.GetComponent<Player_ID>().playerCustomName + "\n";
            }
        }
    }

    //CTF Ctf HUD handing
    void RoundTimer()
    {
        // Ticks once a second: show the time, then count down. Seconds below 10 get a leading
        // zero. With minutesRemaining 9 the first tick shows "9:60", then 9:59 down to 9:01; the
        // tick that brings the counter to 0 drops to 8 and resets to 60. Below zero minutes the
        // text becomes "00:00 Times up!".
        if (secondsCounter < 10)
        {
            roundTimeText.text = (minutesRemaining).ToString() + ":0" + secondsCounter.ToString();
        }
        else
        {
            roundTimeText.text = (minutesRemaining).ToString() + ":" + secondsCounter.ToString();
        }

        secondsCounter--;
        if (secondsCounter == 0)
        {
            minutesRemaining--;
            secondsCounter = 60;
        }
        // Only the shown text changes here; the round itself is ended by the startTime check in
        // Update.
        if (minutesRemaining < 0)
        {
            roundTimeText.text = "00:00 Times up!";
        }

    }


    /// <summary>
    /// Hook that keeps the synced value and refreshes the "Flags To Win" HUD text.
    /// </summary>
    void flagCapsToWinSV(int _int)
    {
        flagCapsToWin = _int;
        flagsToWinText.text = flagCapsToWin + " Flags To Win";
    }

    /// <summary>
    /// Hook for Green's score: updates the score text and, for any non-zero score, plays the
    /// positive music for Green players and the negative music for Red ones, with a matching tool
    /// tip.
    /// </summary>
    void OnTeam1Score(int _score)
    {
        CTF_SCORE_TEAM1 = _score;
        team1ScoreText.text = CTF_SCORE_TEAM1.ToString();

        // A score of 0 comes from a reset or the initial sync, not a capture, so no sound or tip
        // plays.
        if (CTF_SCORE_TEAM1 == 0)
        {
            return;
        }
        if (team1or2 == 1)
        {
            musicPosAudioS.Play();
            ToolTip("Your team (Green) captured an enemy flag!", 4, 1);
        }
        if (team1or2 == 2)
        {
            musicNegAudioS.Play();
            ToolTip("The enemy team (Green) captured your flag!", 4, 1);
        }
    }

    /// <summary>
    /// Same as the Green hook with the roles swapped: positive music for Red players, negative for
    /// Green.
    /// </summary>
    void OnTeam2Score(int _score)
    {
        CTF_SCORE_TEAM2 = _score;
        team2ScoreText.text = CTF_SCORE_TEAM2.ToString();
        if (CTF_SCORE_TEAM2 == 0)
        {
            return;
        }
        if (team1or2 == 1)
        {
            musicNegAudioS.Play();
            ToolTip("The enemy team (Red) captured your flag!", 4, 1);
        }
        if (team1or2 == 2)
        {
            musicPosAudioS.Play();
            ToolTip("Your team (Red) captured an enemy flag!", 4, 1);
        }
    }

    /// <summary>
    /// Server only. Adds the points to the given team unless a capture was scored in the last 5
    /// seconds, then ends the game once either team reaches serverFlagCaptureLimit. With a limit of
    /// 3 and Green on 2, one point gives 3 and calls EndGame. The SyncVar change reaches clients
    /// through OnTeam1Score or OnTeam2Score.
    /// </summary>
    public void CTFChangeScore(int _teamnumber, int _pointsScored)
    {
        if (!isServer)
        {
            return;
        }
        if (canScoreAgain)
        {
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
            // Starts the 5 second lockout against counting the same capture more than once.
            StartCoroutine(DelayCapPoint());
        }

        // Checked even during the lockout, so a score already at the limit still ends the game.
        if (CTF_SCORE_TEAM1 >= serverFlagCaptureLimit || CTF_SCORE_TEAM2 >= serverFlagCaptureLimit)
        {
            if (isServer)
            {
                EndGame();
            }
        }

    }

    IEnumerator DelayCapPoint()
    {
        canScoreAgain = false;
        yield return new WaitForSeconds(5);
        canScoreAgain = true;
    }

    /// <summary>
    /// Server only. Marks the game as ending, sends the result to all clients (Green, Red or Tie in
    /// CTF, an empty string otherwise), and returns everyone to the lobby 8 seconds later.
    /// </summary>
    void EndGame()
    {
        if (isServer)
        {
            
                isGameEnding = true;
            
            if (isCTF)
            {
                if(CTF_SCORE_TEAM1 > CTF_SCORE_TEAM2)
                {
                    CmdEndGame("Green");
                    //end game green team wins
                }
                if(CTF_SCORE_TEAM1 < CTF_SCORE_TEAM2)
                {
                    CmdEndGame("Red");
                    //end game red team wins
                }
                if(CTF_SCORE_TEAM1 == CTF_SCORE_TEAM2)
                {
                    CmdEndGame("Tie");
                    //its a tie
                }
            }
            else
            {
                CmdEndGame(string.Empty);
            }
            
            // Invoke calls the method by name, so renaming CmdBackToLobby requires changing this
            // string.
            Invoke("CmdBackToLobby", 8);
        }
    }

    /// <summary>
    /// Runs 8 seconds after EndGame: reloads the lobby for all clients, clears isGameEnding and
    /// reloads the stored settings.
    /// </summary>
    [Command]
    void CmdBackToLobby()
    {

        NetworkServer.SetAllClientsNotReady();
        GameObject.Find("_NetworkManager").GetComponent<NetworkManager>().ServerChangeScene("Level0_Lobby");
        isGameEnding = false;
        SetServerSettingsFromPlayerPrefs();
    }

    /// <summary>
    /// Relays the winner string to every client through RpcEndGame.
    /// </summary>
    [Command]
    void CmdEndGame(string _winner)
    {
        //display "Green/Red Team Wins! then return to lobby
        RpcEndGame(_winner);
    }

    /// <summary>
    /// On each client: show the end-game canvas with the matching winner text in CTF, turn off
    /// every player's camera and audio listener, show head meshes that first-person view hides, and
    /// give view and audio back to the scene camera.
    /// </summary>
    [ClientRpc]
    void RpcEndGame(string _winner)
    {
        canvasEndGame.SetActive(true);
        if (isCTF)
        {
            if (_winner == "Tie")
            {
                endGameTieText.SetActive(true);
            }
            if (_winner == "Green")
            {
                endGameGreenWinsText.SetActive(true);
            }
            if (_winner == "Red")
            {
                endGameRedWinsText.SetActive(true);
            }
        }
        foreach (Player_Team player_team in FindObjectsOfType<Player_Team>())
        {
            player_team.gameObject.GetComponent<Player_Camera>().PlayerCam.GetComponent<AudioListener>().enabled = false;
            player_team.gameObject.GetComponent<Player_Camera>().PlayerCam.gameObject.SetActive(false);
            if (player_team.gameObject.GetComponent<Player_Camera>().isFirstPerson ||
                player_team.gameObject.GetComponent<Player_Camera>().isFirstPerson2)
            {
                player_team.gameObject.GetComponent<Player_Camera>().HeadMeshesToHideInFP.SetActive(true);
            }
        }
        SceneCamera.GetComponent<AudioListener>().enabled = true;
        SceneCamera.enabled = true;
    }

    /// <summary>
    /// DM spawn from the DM canvas button: hides that canvas, shows the HUD and adds the player.
    /// </summary>
    void SpawnPlayerDM()
    {
        // Integer Random.Range(1, 2) excludes 2, so this always yields 1.
        team1or2 = Random.Range(1, 2);
        Debug.Log("team 1 or 2 " + team1or2);
        SceneCamera.GetComponent<AudioListener>().enabled = false;
        SceneCamera.enabled = false;
        CanvasDM.SetActive(false);
        PlayerHUD.SetActive(true);
        ClientScene.AddPlayer(ClientScene.readyConnection, 0);
    }

    // client sends message to server via cmd to change name
    [Command]
    void CmdChangePlayerName(string _custName, string _unipuePlayerName)
    {
        // Looks up the player by its GameObject name on the server; if none matches, the change is
        // logged and dropped.
        GameObject playerToChange = GameObject.Find(_unipuePlayerName);
        if (playerToChange == null)
        {
            DebugConsole.Log("CmdChangePlayerName in lvl settings to player script couldn't find player on server by name");
            return;
        }
        playerToChange.GetComponent<Player_ID>().playerCustomName = _custName;
    }

    /// <summary>
    /// Picks the spawn bounds by "team0", "team1" or "team2", falling back to team 0 for anything
    /// else. Up to 100 times it casts down from a random point on the top of the bounds, through
    /// the full height, and returns the first hit that has a free 1-unit box one unit above it.
    /// When every try fails it returns Vector3.zero.
    /// </summary>
    public Vector3 RayCastForPlayerSpawnPos(string _team0_team1_team2)
    {
        MeshRenderer bounds = spawnBoundsTeam0MeshRend;
        if (_team0_team1_team2 == "team0")
        {
            bounds = spawnBoundsTeam0MeshRend;
        }
        if (_team0_team1_team2 == "team1")
        {
            bounds = spawnBoundsTeam1MeshRend;
        }
        if (_team0_team1_team2 == "team2")
        {
            bounds = spawnBoundsTeam2MeshRend;
        }

        for (int r = 0; r < 100; r++)
        {
            RaycastHit hit;
            // The ray length equals the bounds' height, so it starts at the top face and ends at
            // the bottom face.
            float distance = Mathf.Abs(bounds.bounds.max.y - bounds.bounds.min.y);
            float boundsMaxX = bounds.bounds.max.x;
            float boundsMinX = bounds.bounds.min.x;
            float boundsMaxY = bounds.bounds.max.y;
            float boundsMaxZ = bounds.bounds.max.z;
            float boundsMinZ = bounds.bounds.min.z;
            Vector3 point = new Vector3(Random.Range(boundsMinX, boundsMaxX), boundsMaxY, Random.Range(boundsMinZ, boundsMaxZ));
            // The direction is this object's down axis, which matches world down only while this
            // object is not rotated.
            if (Physics.Raycast(point, -transform.up, out hit, distance))
            {
                // A box with half extents 0.5 centred 1 unit above the hit must touch no collider,
                // so the spawn spot is free of other objects.
                if (!Physics.CheckBox(hit.point + new Vector3(0, 1, 0), new Vector3(0.5f, 0.5f, 0.5f), Quaternion.Euler(Vector3.zero)))
                {
                    return hit.point + new Vector3(0, 1, 0);
                }
            }
        }
        DebugConsole.Log("didn't find a spawn");
        return Vector3.zero;
    }

    /// <summary>
    /// Shows the text only when no tip is showing, and then with a chance of 1 in the last
    /// argument: integer Random.Range(0, n) gives 0 to n-1, so n of 1 always shows and n of 4 shows
    /// a quarter of the time. The text clears after the given seconds.
    /// </summary>
    public void ToolTip(string _text, float _displaySeconds, int _oneIn___ChanceOfDisplayingThisMessage)
    {
        if (toolTipText.text != string.Empty)
        {
            return;
        }


        int roll = Random.Range(0, _oneIn___ChanceOfDisplayingThisMessage);
        if (roll == 0)
        {
            toolTipText.text = _text + " (Tool Tip)";
            // Invoke by name; the clear runs after _displaySeconds, and until then the check at
            // the top blocks new tips.
            Invoke("ToolTipClearText", _displaySeconds);
        }
    }

    public void ToolTipClearText()
    {
        toolTipText.text = string.Empty;
    }

    /// <summary>
    /// The email goes out only from a server whose isDedicatedServer pref is 1.
    /// </summary>
    [Command]
    public void CmdEmail(string _textMsg)
    {
        if (isServer && PlayerPrefs.GetInt("isDedicatedServer") == 1)
        {
            emailScript.SendEmail(_textMsg);
        }
    }

    /// <summary>
    /// Sends the server's clock, cap limit, friendly fire, both CTF scores and send rate to every
    /// client, and shows the caps-to-win tip in CTF.
    /// </summary>
    [Command]
    public void CmdSyncHUDServerSettingsForNewClients()
    {
        RpcSyncHUDServerSettingsForNewClients(minutesRemaining, secondsCounter, flagCapsToWin, friendlyFire, CTF_SCORE_TEAM1, CTF_SCORE_TEAM2, maxNetUpdatesSentEachSec);
        if(isCTF)
        {
            ToolTip("Capture " + flagCapsToWin + " flags to win!", 3, 1);
        }
    }

    //the message we're receiving is the time set by the server clock
    [ClientRpc]
    void RpcSyncHUDServerSettingsForNewClients(int _minRemaining, int _seconds, int _floatCapsTOWin, bool _FF, int ctfScoreTeam1, int ctfScoreTeam2, float _maxNetUpdatesASecond)
    {
        // The server already holds these values, so only clients copy them.
        if (isServer)
        {
            return;
        }
        else
        {
            
            CTF_SCORE_TEAM1 = ctfScoreTeam1;
            team1ScoreText.text = CTF_SCORE_TEAM1.ToString();
            CTF_SCORE_TEAM2 = ctfScoreTeam2;
            team2ScoreText.text = CTF_SCORE_TEAM2.ToString();
            friendlyFire = _FF;
            secondsCounter = _seconds;
            minutesRemaining = _minRemaining;
            // The caps-to-win value is stored in CTF_CAPSTOWIN here, while the server keeps it in
            // flagCapsToWin.
            CTF_CAPSTOWIN = _floatCapsTOWin;
            flagsToWinText.text = _floatCapsTOWin + " Flags To Win";
            maxNetUpdatesSentEachSec = _maxNetUpdatesASecond;

            if (isCTF)
            {
                ToolTip("Capture " + _floatCapsTOWin.ToString() + " flags to win!", 3, 1);
            }
        }
    }

    /// <summary>
    /// Runs 3 seconds after a connection test. If the tested name has not been set back to "Pass"
    /// by then, the player is treated as gone: its detached head, hand, camera and camera target
    /// objects are destroyed after 6 seconds, its owner connection is disconnected, and the player
    /// is network-destroyed. In every case the cycle moves on to the next player.
    /// </summary>
    void ServerRemovePlayerWithoutConnIfNoReplyIn()
    {
        if (!isServer)
        {
            return;
        }
        
        if (playerBeingTestedForConn != "Pass")
        {
            GameObject playerObject = GameObject.Find(playerBeingTestedForConn);

            if (playerObject != null)
            {
                // These objects belong to the player but are destroyed one by one, with a 6 second
                // delay, before the player object itself is removed.
                Destroy(playerObject.GetComponent<Player_Death>().Head, 6);
                Destroy(playerObject.GetComponent<PlayerMovement>().grabLedgeLHandTrans.gameObject, 6);
                Destroy(playerObject.GetComponent<PlayerMovement>().grabLedgeRHandTrans.gameObject, 6);
                Destroy(playerObject.GetComponent<Player_Camera>().playersPermBulletCamHitTrans.gameObject, 6);
                Destroy(playerObject.GetComponent<Player_Camera>().PlayerCam.gameObject, 6);
                Destroy(playerObject.GetComponent<Player_Camera>().camLookAtLerpToTrans.gameObject, 6);
                // Disconnecting the owning connection before NetworkServer.Destroy removes the
                // player's client from the server as well as its object.
                playerObject.GetComponent<NetworkIdentity>().clientAuthorityOwner.Disconnect();
                NetworkServer.Destroy(playerObject);
                
            }
        }
        checkPlayersForConnIterator++;
        CheckNextPlayerForConn();
    }

    /// <summary>
    /// Tests the player at checkPlayersForConnIterator in a fresh array; once the index passes the
    /// end, the cycle resets to index 0 and "Pass" and stops until started again.
    /// </summary>
    void CheckNextPlayerForConn()
    {
        if (!isServer)
        {
            return;
        }
        Player_TestForConnection[] player_TestConn = FindObjectsOfType<Player_TestForConnection>();

        if (checkPlayersForConnIterator < player_TestConn.Length)
        {
            
            // The name is set before the test goes out, so that an answer that comes at once counts.
            playerBeingTestedForConn = player_TestConn[checkPlayersForConnIterator].name;
            player_TestConn[checkPlayersForConnIterator].RpcTestConn();
            // A 3 second reply window before the removal check runs.
            Invoke("ServerRemovePlayerWithoutConnIfNoReplyIn", 3f);
        }
        else
        {
            checkPlayersForConnIterator = 0;
            playerBeingTestedForConn = "Pass";
        }
    }

    /// <summary>
    /// The cycle only starts when the network manager's player count differs from the number of
    /// Player_TestForConnection objects, such as a player object left behind by a lost connection.
    /// </summary>
    void ServerCheckForDroppedPlayers()
    {
        SetNetSendRateBasedOnNumOfConnections();

        Player_TestForConnection[] player_TestConn = FindObjectsOfType<Player_TestForConnection>();
        if (netManager.numPlayers != player_TestConn.Length)
        {
            CheckNextPlayerForConn();
        }
    }

    /// <summary>
    /// Returns true at most once per 1/maxNetUpdatesSentEachSec seconds: at 20 per second the gap
    /// is 0.05 s, so at 60 FPS about every third frame passes.
    /// </summary>
    public bool LimitMaxUpdatesSentPerSecond()
    {
        if (Mathf.Abs(Time.time - lastNetUpdatesSentTime) < 1 / maxNetUpdatesSentEachSec)
        {
            return false; 
        }
        else
        {
            lastNetUpdatesSentTime = Time.time;
            return true;
        }
    }

    /// <summary>
    /// Fewer than 5 players get 40 updates a second; above that, integer division gives 40 /
    /// (players / 4): 5 to 7 players give 40, 8 to 11 give 20, 12 to 15 give 13 and 16 to 19 give
    /// 10.
    /// </summary>
    void SetNetSendRateBasedOnNumOfConnections()
    {
        if (!isServer ||
            netManager == null)
        {
            return;
        }
        if (netManager.numPlayers < 5)
        {
            if (maxNetUpdatesSentEachSec != 40)
            {
                maxNetUpdatesSentEachSec = 40;
            }
            return;
        }

        // Assigned only when the value changes, so the SyncVar is not marked dirty every 10
        // seconds.
        if (maxNetUpdatesSentEachSec != 40 / (netManager.numPlayers / 4))
        {
            maxNetUpdatesSentEachSec = 40 / (netManager.numPlayers / 4);
        }
    }
}
