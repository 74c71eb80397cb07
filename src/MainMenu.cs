/*
 * Runs the main menu scene. Start wires the buttons, sliders, toggles and input fields to handlers
 * that save each choice to PlayerPrefs and to fields, and it restores saved values to the widgets
 * or stores defaults. Start then chooses between dedicated-server mode, set by a command-line
 * flag, and client mode, and it schedules timed calls: matchmaker checks, master server host-list
 * refreshes, a one-time multicast listener and a fallback connect to the last saved dedicated
 * server address. Update fades in the lighting, spins the centre piece, keeps the cursor free and
 * quits on Escape. Awake and Start both stop any network session still running when the menu
 * loads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine.Networking;
using System;


public partial class MainMenu : MonoBehaviour {

	/// <summary>
	/// Start sets this to true when the "-isDedicatedServer" argument is present. It then takes the
	/// hosting branch instead of the client branch.
	/// </summary>
	public bool isDedicatedServer = false;

	/// <summary>
	/// ServerLookup fills this with the sender address of the multicast datagram it receives.
	/// </summary>
	string server_ip;

	/// <summary>
	/// StartGameClient and ServerLookup share this socket and endpoint. EndReceive overwrites
	/// remote_end with the sender's endpoint.
	/// </summary>
	UdpClient udp_client;
	IPEndPoint remote_end;

	bool startBrodcastHasRun = false;
	/// <summary>
	/// Guards StartGameClient, which is invoked every 0.1 s, so that the socket is created and
	/// bound only once.
	/// </summary>
	bool clientStartHasRun = false;

	/// <summary>
	/// When the dedicated-server flag is present, Start overwrites this with a command-line
	/// argument.
	/// </summary>
	string ExternalIP_DedServer = "203.0.113.10"; // this is still needed for the multiplayer server
	/// <summary>
	/// The game port, used both for hosting and for joining by IP.
	/// </summary>
	public int hostPort = 7777;
	/// <summary>
	/// The legacy Network server port. It is also the port for the fallback connect to the last
	/// saved dedicated server.
	/// </summary>
	public int brodcastServerIPServerPort = 7776;

	//This string is for the AddServer() Master Server refresh method
	public string currentVersionString = "plaToon 0.71b"; //Current version String or Network Patch String, this mush match from host/clients
	string masterServerListGameTypeString = "plaToonDedServer"; //Masterlist game type

	int server_port = 5000;
	/// <summary>
	/// The local port that the multicast listener binds to on every interface.
	/// </summary>
	int startup_port = 5100;
	IPAddress group_address = IPAddress.Parse("224.0.0.224");

	/// <summary>
	/// Round length in minutes. It mirrors sliderRoundTime and the "serverRoundTime" pref.
	/// </summary>
	public float serverRoundTime = 7;
	/// <summary>
	/// Holds the rounded integer value of sliderFlagCaptureLimit.
	/// </summary>
	public int serverFlagCapLimit = 3;
	/// <summary>
	/// Start loads this from prefs. The toggle handler writes only the pref, so this field keeps
	/// its loaded value.
	/// </summary>
	public int BloodEffects_0off_1on = 1;
	public int GameModeID_1DM_2CTF = 1;
	/// <summary>
	/// BackButton draws its button only while this is false.
	/// </summary>
	private bool isFirstMenu = true;
	private string playerName = "Player Name";
	private string playerModel = "US";
	private float gameVolume = 1f;
	private string serverName = "Server Name";
	public string serverToConnectToIP = "Null";
	public GameObject playerPrefab;
	/// <summary>
	/// Used as the address when no non-empty saved value exists. ButtonJoin uses the current value
	/// as networkAddress.
	/// </summary>
	private string JoinByIpIP = "192.168.0.129";

	//Event spessific variables
	public Transform spinningCenterPieceTrans;
	public NetworkManager netManager;

	//plaToon Login GUI

	public Button buttonHost;
	public Button buttonHostInternet;
	public InputField inputFieldServerName;
	public Text textServerName;
	public Button buttonJoinByIP;
	public InputField inputFieldIP;
	public Text textIP;
	public Button buttonQuit;
	public Button buttonHomepage;
	public Button supportBuy;
	public Button buttonSM_FB;
	public Button buttonSM_IG;
	public Button buttonSM_Patreon;
	public Button buttonSM_PayPalDonate;
	public Button buttonSM_Home;
	public Button buttonSM_Twitter;
	public Button buttonSM_Steam;
	public Button buttonSM_YouTube;

	public Dropdown dropdownGameMode;
	public Text textRoundTime;
	public Text textFlagCapLimit;
	public Slider sliderRoundTime; //minutes
	public Slider sliderFlagCaptureLimit;
	public Toggle toggleFriendlyFire;
	public InputField inputFieldPlayerName;
	public Text textPlayerName;
	public Button buttonPlayerModel1;
	public Button buttonPlayerModel2;
	public Toggle toggleGameModeCTF;
	public Toggle toggleGameModeDM;
	public Toggle toggleBloodEffects;

	public int FriendlyFire_0off_1on = 0; //this used for when isDeadMatch
	public bool isGameModeCTF = false;
	public bool isGameModeDM = false;

	//options
	private bool isOptionsMenu = false;
	private bool isGraphicOptionsMenu = false;
	private bool isAudioOptionsMenu = false;
	private bool isControlsOptionsMenu = false;

	/// <summary>
	/// Start finds this by object name. If no object called "Menu Character" exists, the
	/// GetComponent call on the null result throws.
	/// </summary>
	private Menu_Character menuCharacterScript;
	public int serverToConnectToPort = 0;
	public Light sun;
	public Light spotLight;
	public Light pointLight;
	public float ambiantLevel;
	/// <summary>
	/// At 0.2 per second, lightingPersentage0to1 climbs from 0 to 1 in about 5 seconds.
	/// </summary>
	private float lightingChangeSpeed = 0.2f;
	private float lightingPersentage0to1;
	private float lightingPersentage1to0 = 1f;

	public Text playDateText;

	public InputField sendMeMessageInputField;
	public Text sendMeMessageText;
	public Button sendMeMessageButton;

	/// <summary>
	/// Start overwrites any Inspector value with the EmailTextComments on this same GameObject.
	/// </summary>
	public EmailTextComments emailCommnentScript;

	/// <summary>
	/// Shown first. Clicking it swaps it for the two real host buttons.
	/// </summary>
	public Button hostButtonFirst;

	void Start () {

		// Both host buttons start hidden until OnHostButtonClick reveals them.
		buttonHost.gameObject.SetActive (false);
		buttonHostInternet.gameObject.SetActive (false);

		hostButtonFirst.onClick.AddListener (OnHostButtonClick);

		//Let's send us an email!
		emailCommnentScript = GetComponent<EmailTextComments> ();
		sendMeMessageButton.onClick.AddListener (SendMeMessage);

		playDateText.enabled = false;

		buttonHostInternet.onClick.AddListener(ButtonHostInternet);
		buttonHost.onClick.AddListener(ButtonHost);
		buttonJoinByIP.onClick.AddListener(ButtonJoin);
		buttonQuit.onClick.AddListener(ButtonQuit);
		buttonHomepage.onClick.AddListener(ButtonHomepage);
		supportBuy.onClick.AddListener (ButtonSupportBuy);
		buttonSM_FB.onClick.AddListener (ButtonSM_FB);
		buttonSM_Home.onClick.AddListener (ButtonSM_Home);
		buttonSM_IG.onClick.AddListener (ButtonSM_IG);
		buttonSM_Patreon.onClick.AddListener (ButtonSM_Patreon);
		buttonSM_Twitter.onClick.AddListener (ButtonSM_Twitter);
		buttonSM_Steam.onClick.AddListener (ButtonSM_Steam);
		buttonSM_YouTube.onClick.AddListener (ButtonSM_YouTube);
		buttonSM_PayPalDonate.onClick.AddListener (ButtonSM_PayPalDonate);

		buttonPlayerModel1.onClick.AddListener (ButtonPlayerModel1);
		buttonPlayerModel2.onClick.AddListener (ButtonPlayerModel2);

		// Caps the length of the name, server name and IP inputs, and so what the change handlers
		// can save.
		inputFieldPlayerName.characterLimit = 20;
		inputFieldServerName.characterLimit = 30;
		inputFieldIP.characterLimit = 30;

		// These listeners are added before the saved values are restored below. Assigning slider,
		// toggle or dropdown values later in Start fires them whenever the value changes, and they
		// rewrite the same prefs.
		sliderRoundTime.onValueChanged.AddListener(OnSliderRoundTimeChanged);
		dropdownGameMode.onValueChanged.AddListener(OnDropdownGameModeChange);
		toggleFriendlyFire.onValueChanged.AddListener(OnToggleFriendlyFireChange);
		toggleBloodEffects.onValueChanged.AddListener(OnToggleBloodEffectsChange);
		sliderFlagCaptureLimit.onValueChanged.AddListener(OnSliderFlagCaptureLimitChange);
		inputFieldPlayerName.onValueChanged.AddListener(OnInputFieldPlayerNameChange);
		inputFieldServerName.onValueChanged.AddListener(OnInputFieldServerNameChange);
		inputFieldIP.onValueChanged.AddListener(OnInputFieldJoinByIpIPChange);

		menuCharacterScript = GameObject.Find("Menu Character").GetComponent<Menu_Character>();

		ShowMouseCursor();
	
		// GetFloat falls back to the field default. If the key is missing, that default is saved.
		// The volume applied here is replaced later in Start for both modes.
		gameVolume = PlayerPrefs.GetFloat ("Game Volume", gameVolume);
		if (PlayerPrefs.HasKey ("Game Volume")) {
			AudioListener.volume = PlayerPrefs.GetFloat ("Game Volume");
		} else {
			PlayerPrefs.SetFloat ("Game Volume", gameVolume);
		}



		// A saved name is copied to the field, the label and the input field's child Text, and the
		// font size is set to 14. With no key, the default "Player Name" is saved.
		if (PlayerPrefs.HasKey ("Player Name")) {
			playerName = PlayerPrefs.GetString ("Player Name");
			textPlayerName.text = PlayerPrefs.GetString ("Player Name");
			inputFieldPlayerName.GetComponentInChildren<Text> ().text = PlayerPrefs.GetString ("Player Name");
			inputFieldPlayerName.GetComponentInChildren<Text>().fontSize = 14;
		} else {
			PlayerPrefs.SetString ("Player Name", playerName);
		}

		if (PlayerPrefs.HasKey ("Player Model")) {
			playerModel = PlayerPrefs.GetString ("Player Model");

			if (PlayerPrefs.GetString ("Player Model") == "US") {
			}

			if (PlayerPrefs.GetString ("Player Model") == "Rebel") {
			}

		} else {
			PlayerPrefs.SetString ("Player Model", "US");
		}

		// An empty saved string counts as missing, so the default is written back instead of
		// leaving an empty server name.
		if (PlayerPrefs.HasKey ("Server Name") && PlayerPrefs.GetString ("Server Name") != string.Empty) {
			serverName = PlayerPrefs.GetString ("Server Name");
			textServerName.text = PlayerPrefs.GetString ("Server Name");
			inputFieldServerName.GetComponentInChildren<Text> ().text = PlayerPrefs.GetString ("Server Name");
			inputFieldServerName.GetComponentInChildren<Text>().fontSize = 14;
		} else {
			PlayerPrefs.SetString ("Server Name", serverName);
		}

		// Same rule as the server name: a missing or empty saved IP is replaced by the default
		// address.
		if (PlayerPrefs.HasKey ("JoinByIpIP") && PlayerPrefs.GetString ("JoinByIpIP") != string.Empty) {
			JoinByIpIP = PlayerPrefs.GetString ("JoinByIpIP");
			textIP.text = PlayerPrefs.GetString ("JoinByIpIP");
			inputFieldIP.GetComponentInChildren<Text> ().text = PlayerPrefs.GetString ("JoinByIpIP");
			inputFieldIP.GetComponentInChildren<Text>().fontSize = 14;
		} else {
			PlayerPrefs.SetString ("JoinByIpIP", JoinByIpIP);
		}

		// With no saved limit, the slider's current value is rounded and saved. A value of 2.6,
		// for example, is stored and shown as 3.
		if (PlayerPrefs.HasKey ("serverFlagCapLimit")) {
			serverFlagCapLimit = PlayerPrefs.GetInt ("serverFlagCapLimit");
			sliderFlagCaptureLimit.value = PlayerPrefs.GetInt("serverFlagCapLimit");
			textFlagCapLimit.text = "Flag Capture Limit: " + PlayerPrefs.GetInt("serverFlagCapLimit");
		} else {
			PlayerPrefs.SetInt ("serverFlagCapLimit", Mathf.RoundToInt(sliderFlagCaptureLimit.value));
			textFlagCapLimit.text = "Flag Capture Limit: " + Mathf.RoundToInt(sliderFlagCaptureLimit.value);
		}

		if (PlayerPrefs.HasKey ("serverRoundTime")) {
			serverRoundTime = PlayerPrefs.GetFloat ("serverRoundTime");
			sliderRoundTime.value = PlayerPrefs.GetFloat("serverRoundTime");
			textRoundTime.text = "Round Time: " + PlayerPrefs.GetFloat("serverRoundTime") + " Minutes";
		} else {
			PlayerPrefs.SetFloat ("serverRoundTime", sliderRoundTime.value);
			textRoundTime.text = "Round Time: " + sliderRoundTime.value + " Minutes";
		}
	
		// Friendly fire defaults to on (1) when no pref exists. Only the toggle changes here; the
		// FriendlyFire_0off_1on field does not.
		if (PlayerPrefs.HasKey ("FriendlyFire_0off_1on")) {
			if (PlayerPrefs.GetInt ("FriendlyFire_0off_1on") == 1) {
				toggleFriendlyFire.isOn = true;
			} else {
				toggleFriendlyFire.isOn = false;
			}
		} else {
			PlayerPrefs.SetInt ("FriendlyFire_0off_1on", 1);
			toggleFriendlyFire.isOn = true;
		}



		if (PlayerPrefs.HasKey ("BloodEffects_0off_1on")) {
			BloodEffects_0off_1on = PlayerPrefs.GetInt ("BloodEffects_0off_1on");
			if (BloodEffects_0off_1on == 1) {
				toggleBloodEffects.isOn = true;
			} else {
				toggleBloodEffects.isOn = false;
			}
		} else {
			PlayerPrefs.SetInt ("BloodEffects_0off_1on", 1);
			toggleBloodEffects.isOn = true;
		}

		//GameMode
		if (PlayerPrefs.HasKey ("dropdownGameMode")) {

			// The mode is stored as "DM" or "CTF" and mapped to dropdown index 0 or 1. Any other
			// stored string leaves the dropdown as it is.
			if (PlayerPrefs.GetString ("dropdownGameMode") == "DM") {
				dropdownGameMode.value = 0;
			}
			if (PlayerPrefs.GetString ("dropdownGameMode") == "CTF") {
				dropdownGameMode.value = 1;
			}
		} else {
			PlayerPrefs.SetString ("dropdownGameMode", "DM");
		}

		// The matchmaker must be started before the repeating check, which first runs 2 s later
		// and then every 2 s.
		netManager.StartMatchMaker();
		InvokeRepeating("CheckForMatchMakerGames", 2f, 2f);

		// When the flag is found, args[1] is used as the external address after its first
		// character is removed. args[1] is the first argument after the program path.
		string[] args = System.Environment.GetCommandLineArgs();
		foreach(var item in args)
		{
			if (item == "-isDedicatedServer") {
				isDedicatedServer = true;
				var args2 = System.Environment.GetCommandLineArgs();
				String IP_string = args2[1];
				IP_string = IP_string.Remove(0,1);
				ExternalIP_DedServer = IP_string;

			}
		}

		// Dedicated mode mutes audio and hosts after 3 s. Client mode restores the volume and
		// reads the host list at 7 s, after the refresh at 1 s has requested it.
		if (isDedicatedServer) {
			PlayerPrefs.SetInt ("isDedicatedServer", 1);
			AudioListener.volume = 0f;
			Invoke("HostDedicatedServer", 3f);
		} else {
			PlayerPrefs.SetInt ("isDedicatedServer", 0);
			AudioListener.volume = gameVolume;
			Invoke ("GetDedServerIPFromIxtaTix", 7f);
		}

		// Repeats every 0.1 s, but clientStartHasRun makes only the first call do any work.
		InvokeRepeating ("StartGameClient", 0.1f, 0.1f);

		PlayerPrefs.SetInt ("isFirstTimeLoading", 1);
	
		// Asks the master server for hosts 1 s after Start and every 10 s after that.
		// GetDedServerIPFromIxtaTix reads the results.
		InvokeRepeating ("RefreshDedicatedServerList", 1f, 10f);

		// This runs once, 4 s after Start. That is before the 7 s GetDedServerIPFromIxtaTix call
		// of this session, so LastDedServerIP can only hold an address saved by an earlier run.
		Invoke("If7SecondsHasPassedAndMasterServerListNotFound", 4f);

		PlayerPrefs.SetInt ("isFirstTimeSpawning", 1);

		//Prevent Loading Menu on bad joins
		if (NetworkClient.active && NetworkServer.active) {
			netManager.StopHost();
		}
		if (Network.isServer) {
			Network.Disconnect();
		}
		if (Network.isClient) {
			netManager.StopClient();
		}

	}
		
	void Awake(){
		ShowMouseCursor();
		// Finds the NetworkManager by object name, replacing any Inspector value. Awake runs
		// before Start, so Start's StartMatchMaker call uses this instance.
		netManager = GameObject.Find("_NetworkManager").GetComponent<NetworkManager>();

		//Prevent Loading Menu on bad joins
		if (NetworkClient.active && NetworkServer.active) {
			netManager.StopHost();
		}
		if (Network.isServer) {
			Network.Disconnect();
		}
		if (Network.isClient) {
			netManager.StopClient();
		}
	}

	void sendIP(){
		DebugConsole.Log ("SendIP");
	}

	// Update is called once per frame
	void Update () {

		LightingChange ();

		if (Input.GetKeyDown (KeyCode.F12)) {
			HostDedicatedServer ();
		}

		// Turns the centre piece 30 degrees per second around Y, independent of frame rate.
		spinningCenterPieceTrans.transform.Rotate (0f, 1f * 30 * Time.deltaTime, 0f);

		//Prevent lock-down menu
		if (Application.loadedLevelName == "MainMenu") {
			Cursor.lockState = CursorLockMode.None;
			Cursor.visible = true;
		}

		//Quit Game
		if (Application.loadedLevelName == "MainMenu" && Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit ();
		}

	}


	/// <summary>
	/// Completion callback for the single BeginReceive issued by StartGameClient. The payload is
	/// discarded and only the sender address is kept. No new receive is started, so only the first
	/// datagram is handled.
	/// </summary>
	public void ServerLookup(IAsyncResult ar)
	{
		byte[] data = udp_client.EndReceive(ar, ref remote_end);
		server_ip = remote_end.Address.ToString();
	}

	/// <summary>
	/// Binds to startup_port on every interface, joins the multicast group and starts one
	/// asynchronous receive that ends in ServerLookup.
	/// </summary>
	public void StartGameClient()
	{
		if (!clientStartHasRun) {
			clientStartHasRun = true;

			// Let the multicast service discover our server
			remote_end = new IPEndPoint(IPAddress.Any, startup_port);
			udp_client = new UdpClient(remote_end);
			udp_client.JoinMulticastGroup(group_address);
			udp_client.BeginReceive(ServerLookup, null);
		}
	}

	/// <summary>
	/// The int argument is ignored; the current dropdown value is read instead. Index 0 saves "DM"
	/// and index 1 saves "CTF".
	/// </summary>
	void OnDropdownGameModeChange(int test){

		if (dropdownGameMode.value == 0) {
			PlayerPrefs.SetString ("dropdownGameMode", "DM");
		}
		if (dropdownGameMode.value == 1) {
			PlayerPrefs.SetString ("dropdownGameMode", "CTF");
		}
	}


	void OnToggleFriendlyFireChange(bool _bool){

		if (_bool == true) {
			PlayerPrefs.SetInt ("FriendlyFire_0off_1on", 1);
		}
		if (_bool == false) {
			PlayerPrefs.SetInt ("FriendlyFire_0off_1on", 0);
		}
	}

	void OnToggleBloodEffectsChange(bool _bool){

		if (_bool == true) {
			PlayerPrefs.SetInt ("BloodEffects_0off_1on", 1);
		}
		if (_bool == false) {
			PlayerPrefs.SetInt ("BloodEffects_0off_1on", 0);
		}
	}

	void OnToggleToolTipChange(bool _bool){

		if (_bool == true) {
			PlayerPrefs.SetInt ("ToolTip", 1);
		}
		if (_bool == false) {
			PlayerPrefs.SetInt ("ToolTip", 0);
		}
	}


	/// <summary>
	/// Stores the slider value unrounded. For example, 7 is shown as "Round Time: 7 Minutes".
	/// </summary>
	void OnSliderRoundTimeChanged(float _float){

		serverRoundTime = _float;
		PlayerPrefs.SetFloat ("serverRoundTime", _float);
		textRoundTime.text = "Round Time: " + _float + " Minutes";
	}

	/// <summary>
	/// Rounds to the nearest integer before storing and displaying, so 2.4 becomes 2.
	/// </summary>
	void OnSliderFlagCaptureLimitChange(float _float){

		serverFlagCapLimit = Mathf.RoundToInt(_float);
		PlayerPrefs.SetInt ("serverFlagCapLimit", Mathf.RoundToInt(_float));
		textFlagCapLimit.text = "Flag Capture Limit: " + Mathf.RoundToInt(_float);
	}

	/// <summary>
	/// Runs on every keystroke, so each partial name is saved at once.
	/// </summary>
	void OnInputFieldPlayerNameChange(string _string){
		PlayerPrefs.SetString ("Player Name", _string);
		playerName = _string;
	}

	void OnInputFieldServerNameChange(string _string){
		PlayerPrefs.SetString ("Server Name", _string);
		serverName = _string;
	}

	void OnInputFieldJoinByIpIPChange(string _string){
		PlayerPrefs.SetString ("JoinByIpIP", _string);
		JoinByIpIP = _string;
	}

	/// <summary>
	/// Starts the high-level host on hostPort, then a legacy Network server for 16 connections on
	/// the broadcast port. NAT is used when there is no public address. It then registers under the
	/// master server game type, with the version string as the comment. F12 in Update also calls
	/// this.
	/// </summary>
	void HostDedicatedServer(){

		netManager.networkPort = hostPort;
		netManager.StartHost();

		//External IP = ExternalIP_DedServer
		//Internet Port = Our 7777 port for game client connection
		//Broadcast Server IP Port = 7776 
		//Default Network Address or Last known IP address by connecting client, Port Number: 7776

		Network.InitializeServer(16, brodcastServerIPServerPort, !Network.HavePublicAddress());
		MasterServer.RegisterHost(masterServerListGameTypeString, "plaToon Public Server", currentVersionString);
	}


	void ButtonHost(){
		//DOET THIS VIA _NetworkManager
		netManager.StartHost();
	}

	/// <summary>
	/// Saves IsHost as 0, then connects as a client to the typed or saved address on hostPort.
	/// </summary>
	void ButtonJoin(){
		PlayerPrefs.SetInt ("IsHost", 0); //Join
		netManager.networkAddress = JoinByIpIP;
		netManager.networkPort = hostPort;
		netManager.StartClient();
		Debug.Log ("join method called");
	}

	void ButtonQuit(){
		// Killing the process ends it at once. Unity's quit callbacks do not run, so PlayerPrefs
		// are saved first.
		PlayerPrefs.Save();
		System.Diagnostics.Process.GetCurrentProcess().Kill();
	}

	void ButtonHomepage(){
		Application.OpenURL ("http://www.studio.example");
	}

	void ButtonSM_Twitter(){
		Application.OpenURL ("https://twitter.com/examplestudio");
	}

	void ButtonSM_FB(){
		Application.OpenURL ("https://www.facebook.com/examplestudio");
	}

	void ButtonSM_Patreon(){
		Application.OpenURL ("https://patreon.com/user?u=0000000");
	}

	void ButtonSM_IG(){
		Application.OpenURL ("https://www.instagram.com/examplestudio/");
	}

	void ButtonSM_Home(){
		Application.OpenURL ("http://www.studio.example");
	}

	void ButtonSM_Steam(){
		Application.OpenURL ("http://steamcommunity.com/sharedfiles/filedetails/?id=000000000");
	}

	void ButtonSM_YouTube(){
		Application.OpenURL ("https://www.youtube.com/playlist?list=EXAMPLE_PLAYLIST_ID");
	}

	void ButtonSM_PayPalDonate(){
		Application.OpenURL ("http://www.studio.example/about.html");
	}

	void ButtonSupportBuy(){
		Application.OpenURL ("http://sites.fastspring.com/examplestudio/instant/plaToon");
	}

	void ButtonPlayerModel1(){
		// The model buttons write only the pref. The playerModel field is set only from prefs in
		// Start.
		PlayerPrefs.SetString ("Player Model", "US");
	}
	void ButtonPlayerModel2(){
		PlayerPrefs.SetString ("Player Model", "Rebel");
	}


	void ShowMouseCursor(){
		Cursor.visible = true;
	}

	void RefreshDedicatedServerList(){
		MasterServer.RequestHostList(masterServerListGameTypeString); 
	}

	/// <summary>
	/// Writes the first IP of each listed host to the same key in turn, so the last host in the
	/// list is the one kept. An empty or null list leaves the saved address unchanged.
	/// </summary>
	void GetDedServerIPFromIxtaTix (){
		// Go through all the hosts in the host list
		if (MasterServer.PollHostList() != null) {
			foreach (var element in MasterServer.PollHostList()) {
				PlayerPrefs.SetString("LastDedServerIP", element.ip[0]);
			}
		}
	}

	void OnConnectedToServer(){
	}

	void OnFailedToConnect(NetworkConnectionError error){
		//Host doesn't respond
	}

	/// <summary>
	/// Uses the fixed port 7776 and the game type string, and passes this machine's external IP as
	/// the registration comment.
	/// </summary>
	void StartServer(string _serverName) {
		Network.InitializeServer(16, 7776, !Network.HavePublicAddress());
		MasterServer.RegisterHost(masterServerListGameTypeString, _serverName, Network.player.externalIP );
	}

	void OnServerInitialized(){
	}

	void OnDisconnectedFromServer (NetworkDisconnection info){
		// When we disconnect from the server
		Debug.Log ("Disconnected from server: " + info);
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.Confined;
	}

	void RefreshHostsList(){
		// Requests hosts of type "DM", which differs from masterServerListGameTypeString.
		MasterServer.RequestHostList("DM");
	}

	/// <summary>
	/// IMGUI drawing, so it only works when called from OnGUI. Each button turns on exactly one of
	/// the graphics and audio flags and clears the others.
	/// </summary>
	void OptionsMenu(){
		if (isOptionsMenu) {
			if (GUI.Button (new Rect (10, Screen.height / 2 - 100, 150, 25), "Graphics Options")) {
				isGraphicOptionsMenu = true;
				isAudioOptionsMenu = false;
				isControlsOptionsMenu = false;
			}

			if (GUI.Button (new Rect (10, Screen.height / 2 - 50, 150, 25), "Audio Options")) {
				isGraphicOptionsMenu = false;
				isAudioOptionsMenu = true;
				isControlsOptionsMenu = false;
			}
		}

	}
		
	public void ControlsOptions(){
		if (isControlsOptionsMenu) {

			//Mouse Sensitivity
			GUI.Label (new Rect (300, Screen.height / 2 - 125, 150, 25), "Mouse Sensitivity");
			if (GUI.Button (new Rect (300, Screen.height / 2 - 100, 150, 25), "Mouse Sensitivity")) {
			}

			GUI.Label (new Rect (300, Screen.height / 2 - 100, 150, 25), "Movement");
			GUI.Label (new Rect (300, Screen.height / 2 - 75, 150, 25), "Combat");

		}
	}

	public void GraphicsOptions(){
		if (isGraphicOptionsMenu) {

			GUI.Label(new Rect(300, Screen.height / 2 - 125, 150, 25), "Graphics Quality");
			// Six buttons 50 px apart pick quality levels 0 to 5, apply them with expensive
			// changes enabled and save the index as "Game Graphics". QualitySettings.names needs
			// at least six entries, or indexing throws.
			if (GUI.Button(new Rect(300, Screen.height / 2 - 100, 150, 25), QualitySettings.names[0])) {
				QualitySettings.SetQualityLevel(0, true);
				PlayerPrefs.SetInt("Game Graphics", 0);
			}
			if (GUI.Button(new Rect(300, Screen.height / 2 - 50, 150, 25), QualitySettings.names[1])) {
				QualitySettings.SetQualityLevel(1, true);
				PlayerPrefs.SetInt("Game Graphics", 1);
			}
			if (GUI.Button(new Rect(300, Screen.height / 2, 150, 25), QualitySettings.names[2])) {
				QualitySettings.SetQualityLevel(2, true);
				PlayerPrefs.SetInt("Game Graphics", 2);
			}
			if (GUI.Button(new Rect(300, Screen.height / 2 + 50, 150, 25), QualitySettings.names[3])) {
				QualitySettings.SetQualityLevel(3, true);
				PlayerPrefs.SetInt("Game Graphics", 3);
			}
			if (GUI.Button(new Rect(300, Screen.height / 2 + 100, 150, 25), QualitySettings.names[4])) {
				QualitySettings.SetQualityLevel(4, true);
				PlayerPrefs.SetInt("Game Graphics", 4);
			}
			if (GUI.Button(new Rect(300, Screen.height / 2 + 150, 150, 25), QualitySettings.names[5])) {
				QualitySettings.SetQualityLevel(5, true);
				PlayerPrefs.SetInt("Game Graphics", 5);
			}

		}
	}

	public void AudioOptions(){
		if (isAudioOptionsMenu) {

			GUI.Label(new Rect(Screen.width / 2, Screen.height / 2 - 20, Screen.width / 2, 25), "Audio Volume");
			// The slider covers 0 to 1 and the label shows it rounded to two places. The volume is
			// applied and saved on every draw while the audio menu is open.
			gameVolume = GUI.HorizontalSlider(new Rect(Screen.width / 2, Screen.height / 2, Screen.width / 2 - 35, 25), gameVolume, 0.0f, 1.0f);
			GUI.Label(new Rect(Screen.width - 35, Screen.height / 2 - 5, 50, 25), string.Empty + Math.Round(gameVolume, 2));
			AudioListener.volume = gameVolume;
			PlayerPrefs.SetFloat("Game Volume", gameVolume);

		}
	}

		void BackButton(){

		// Going back clears every submenu flag and returns to the first menu.
		if (!isFirstMenu) {
			if (GUI.Button (new Rect (10, Screen.height - 35, 150, 25), "Back")) {
				isFirstMenu = true;
				isOptionsMenu = false;
				isGraphicOptionsMenu = false;
				isAudioOptionsMenu = false;
				isControlsOptionsMenu = false;
			}
		}
	}

	void LightingChange(){

		// The fraction can slightly overshoot 1 on the last step. Mathf.Lerp clamps it, so the
		// lights stop at their end values.
		if (lightingPersentage0to1 < 1) {
			lightingPersentage0to1 += lightingChangeSpeed * Time.deltaTime;
		} 

		// At 2.5 s the fraction is 0.5: the sun is at 0.4 intensity and 12.5 degrees, ambient and
		// reflection are at 0.3, the spot light is at 3.75 and the point light is at 0.5.
		sun.intensity = Mathf.Lerp (0f, 0.8f, lightingPersentage0to1);
		sun.transform.localEulerAngles = new Vector3 (Mathf.Lerp (-25f, 50f, lightingPersentage0to1), sun.transform.localEulerAngles.y, sun.transform.localEulerAngles.z);

		RenderSettings.ambientIntensity = Mathf.Lerp (0f, 0.6f, lightingPersentage0to1);
		RenderSettings.reflectionIntensity = Mathf.Lerp (0f, 0.6f, lightingPersentage0to1);
		spotLight.intensity = Mathf.Lerp (6.5f, 1f, lightingPersentage0to1);
		pointLight.intensity = Mathf.Lerp (1f, 0f, lightingPersentage0to1);

	}

	void If7SecondsHasPassedAndMasterServerListNotFound(){
		// Connects only when the host list is empty, an address was saved and no legacy client
		// connection is active. It uses the broadcast port.
		if (MasterServer.PollHostList().Length == 0 && PlayerPrefs.HasKey("LastDedServerIP")) {

			if (Network.isClient) {
				return;
			}
			Network.Connect(PlayerPrefs.GetString("LastDedServerIP"), brodcastServerIPServerPort);
		}
	}

	void SendMeMessage(){

		string PlayerNameString = string.Empty;

		if (PlayerPrefs.HasKey ("Player Name")) {
			PlayerNameString = " Sent From: " + PlayerPrefs.GetString ("Player Name");
		}

		// The text is read from the Text component, with the saved name added. For example, "Hi"
		// becomes "Hi Sent From: Player Name". The label is then replaced with a thank-you.
		string message = sendMeMessageText.text + PlayerNameString;
		emailCommnentScript.SendEmail (message);

		sendMeMessageText.text = "Sent! Thank you";
	}

	/// <summary>
	/// A one-way swap: nothing in this class hides the host buttons or shows this button again.
	/// </summary>
	void OnHostButtonClick(){
		hostButtonFirst.gameObject.SetActive (false);
		buttonHost.gameObject.SetActive (true);
		buttonHostInternet.gameObject.SetActive (true);
	}
}
