/*
 * Runs the in-game HUD and pause menu: Escape toggles the cursor, tooltip canvas and player lists,
 * sliders save and apply mouse sensitivities, six buttons switch quality levels, and kills are
 * tallied into a label. Start finds its HUD objects by scene name and wires the UI callbacks. A
 * self-repeating coroutine samples frame rate and destroys FX-tagged objects when it runs low.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

public class SceneManager : MonoBehaviour
{
	GameObject[] ShellsBulletHolesFragments;
	GameObject CanvasToolTip;
	
	//kills
	public int kills;
	public Text killsText;
	
	//biplane spawning
	public GameObject biplaneSpawnPrefab;
	public Transform biplaneSpwanPoint;
	
	//dropDown Quality
	public Button buttonGraphics0;
	public Button buttonGraphics1;
	public Button buttonGraphics2;
	public Button buttonGraphics3;
	public Button buttonGraphics4;
	public Button buttonGraphics5;
	
	//mouse sens
	public GameObject localPlayer;
	public Slider playerMouseSensitivity;
	public Slider biplaneMouseSensitivity;
	public Text playerMouseText;
	public Text biplaneMouseText;
	
	/// <summary>
	/// Holds the sum of five frame-rate samples, not an average, until CleanScene divides it by 5.
	/// </summary>
	private float fps;
	private float averageFps;
	
	//menu
	public bool escapePressed = false;
	private bool showCuror = false;

	//ammo hud
	public Text ammoText;
	public Text ammoInClipText;
	public GameObject AmmoHudSet;
	
	//grenade hud
	public Text GrenadeText;
	public GameObject GrenadeHudSet;
	
	
	public Text serverIpText;
	
	// scene spawner script
	public Scene_PlayerSpawner playerSpawnerScript;

	void Start ()
	{
		// GameObject.Find matches by name among active objects only, so each of these HUD objects
		// must exist and be active when Start runs.
		serverIpText = GameObject.Find ("ServerIP Text").GetComponent<Text> ();
		
		//ammo text
		ammoText = GameObject.Find ("Ammo Text").GetComponent<Text> ();
		ammoInClipText = GameObject.Find ("Clips Text").GetComponent<Text> ();
		AmmoHudSet = GameObject.Find ("Ammo HUD Set");
		AmmoHudSet.SetActive (false);
		
		killsText = GameObject.Find ("Kills Text").GetComponent<Text> ();
		
		//canvas to hide show
		CanvasToolTip = GameObject.Find ("CanvasToolTip");
		
		//MOUSE SENSITIVITY CODE
		playerMouseSensitivity.onValueChanged.AddListener (OnPlayerMouseSliderChanged);
		biplaneMouseSensitivity.onValueChanged.AddListener (OnBiplaneMouseSliderChanged);
		
		// The listeners are already attached, so assigning a saved value that differs from the
		// slider's current one fires the callback, which saves it again, pushes it to localPlayer
		// and sets the label.
		if (PlayerPrefs.HasKey ("biplaneMouseSensitivity")) {
			biplaneMouseSensitivity.value = PlayerPrefs.GetFloat ("biplaneMouseSensitivity");
			biplaneMouseText.text = "Biplane Mouse Sensitivity " + (PlayerPrefs.GetFloat ("biplaneMouseSensitivity")).ToString ("F2");
		}	
		if (PlayerPrefs.HasKey ("playerMouseSensitivity")) {
			playerMouseSensitivity.value = PlayerPrefs.GetFloat ("playerMouseSensitivity");
			playerMouseText.text = "Player Mouse Sensitivity " + (PlayerPrefs.GetFloat ("playerMouseSensitivity")).ToString ("F2");
		}	
		
		// QUALITY BUTTONS	
		buttonGraphics0.GetComponentInChildren<Text> ().text = QualitySettings.names [0];
		buttonGraphics1.GetComponentInChildren<Text> ().text = QualitySettings.names [1];
		buttonGraphics2.GetComponentInChildren<Text> ().text = QualitySettings.names [2];
		buttonGraphics3.GetComponentInChildren<Text> ().text = QualitySettings.names [3];
		buttonGraphics4.GetComponentInChildren<Text> ().text = QualitySettings.names [4];
		buttonGraphics5.GetComponentInChildren<Text> ().text = QualitySettings.names [5];
		
		buttonGraphics0.onClick.AddListener (GraphicsButton0);
		buttonGraphics1.onClick.AddListener (GraphicsButton1);
		buttonGraphics2.onClick.AddListener (GraphicsButton2);
		buttonGraphics3.onClick.AddListener (GraphicsButton3);
		buttonGraphics4.onClick.AddListener (GraphicsButton4);
		buttonGraphics5.onClick.AddListener (GraphicsButton5);
		
		GrenadeHudSet.SetActive (false);
	}

	void Update ()
	{
		// menu code
		if (Input.GetKeyDown (KeyCode.Escape)) {
			// Each Escape press flips the menu state; opening frees the cursor and refreshes the
			// player lists, closing relocks the cursor and hides both list texts.
			escapePressed = !escapePressed;
			if (escapePressed == true) {
				Cursor.lockState = CursorLockMode.None;
				Cursor.visible = true;
				if (CanvasToolTip != null) {
					CanvasToolTip.SetActive (true);
				}
				playerSpawnerScript.UpdatePlayerLists ();
			} else {
				Cursor.lockState = CursorLockMode.Locked;
				Cursor.visible = false;
				if (CanvasToolTip != null) {
					CanvasToolTip.SetActive (false);
				}
				playerSpawnerScript.playerListRedText.enabled = false;
				playerSpawnerScript.playerListGreenText.enabled = false;
			}
				
		}
	}
	
	/// <summary>
	/// Adds the given count, which may be negative, and rewrites the label, for example as "3
	/// Kills".
	/// </summary>
	public void KillTextUpdate (int _numOfKillsToAdd)
	{
		kills += _numOfKillsToAdd;
		killsText.text = kills.ToString () + " Kills";
	}
	
	/// <summary>
	/// Ignores _val and reads the slider directly; the value is saved even when no local player is
	/// set yet.
	/// </summary>
	void OnPlayerMouseSliderChanged (float _val)
	{
		PlayerPrefs.SetFloat ("playerMouseSensitivity", playerMouseSensitivity.value);
		if (localPlayer != null) {
			localPlayer.GetComponent<PlayerMovement> ().playerMouseSensitivity = playerMouseSensitivity.value;
		}
		playerMouseText.text = "Player Mouse Sensitivity " + (playerMouseSensitivity.value).ToString ("F2");
	}
	
	void OnBiplaneMouseSliderChanged (float _val)
	{
		PlayerPrefs.SetFloat ("biplaneMouseSensitivity", biplaneMouseSensitivity.value);
		if (localPlayer != null) {
			localPlayer.GetComponent<Player_Vehicles> ().biplaneMouseSensitivity = biplaneMouseSensitivity.value;

		}
		biplaneMouseText.text = "Biplane Mouse Sensitivity " + (biplaneMouseSensitivity.value).ToString ("F2");
	}
	
	void GraphicsButton0 ()
	{
		// Passing true also applies the costlier setting changes.
		QualitySettings.SetQualityLevel (0, true);
	}
	
	void GraphicsButton1 ()
	{
		QualitySettings.SetQualityLevel (1, true);
	}
	
	void GraphicsButton2 ()
	{
		QualitySettings.SetQualityLevel (2, true);
	}
	
	void GraphicsButton3 ()
	{
		QualitySettings.SetQualityLevel (3, true);
	}
	
	void GraphicsButton4 ()
	{
		QualitySettings.SetQualityLevel (4, true);
	}
	
	void GraphicsButton5 ()
	{
		QualitySettings.SetQualityLevel (5, true);
	}
	
	/// <summary>
	/// Immediate-mode GUI: the button is drawn and its click tested in the same call, so this only
	/// works from OnGUI; it is skipped in the MainMenu scene.
	/// </summary>
	void GoToMainMenu ()
	{
		if (Application.loadedLevelName != "MainMenu") {
			if (GUI.Button (new Rect (Screen.width - 160, 10, 150, 25), "Exit To Main Menu")) {
				Application.LoadLevel ("MainMenu");
			}
		}
	}
	
	void OnGUI ()
	{
		if (escapePressed == true) {
			GoToMainMenu ();
		}
	}//	void OnGUI ()

	void Awake ()
	{
	}
	
	void CallCleaner ()
	{
		StartCoroutine (CleanScene ());
	}
	
	/// <summary>
	/// Takes one frame-rate sample per second, five in all; samples of 30, 35, 40, 45 and 50 sum to
	/// 200 and average 40, which is not below 40, so nothing is destroyed. Each sample reflects
	/// only the single frame it lands on.
	/// </summary>
	IEnumerator CleanScene ()
	{
		fps = 1 / Time.deltaTime;
		yield return new WaitForSeconds (1);
		fps += 1 / Time.deltaTime;
		yield return new WaitForSeconds (1);
		fps += 1 / Time.deltaTime;
		yield return new WaitForSeconds (1);
		fps += 1 / Time.deltaTime;
		yield return new WaitForSeconds (1);
		fps += 1 / Time.deltaTime;
		
		if (fps / 5 < 40) {
			
			ShellsBulletHolesFragments = GameObject.FindGameObjectsWithTag ("FX");
			foreach (GameObject thing in ShellsBulletHolesFragments) {
				Destroy (thing);
			}
		}
		
		// After two more seconds it starts itself again, so once started the check repeats about
		// every six seconds.
		yield return new WaitForSeconds (2);
		CallCleaner ();
	}
	
}//public class SceneManager : MonoBehaviour
