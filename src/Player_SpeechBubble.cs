/*
 * Lets the local player type a speech bubble that other clients see live. Pressing
 * "ChatSpeechBubble" freezes movement, shooting, pickups and vehicles and opens the input field.
 * Each edit goes through CmdSpeechBubble to the server, which sets the TypedText SyncVar, and its
 * hook shows the text on remote copies. Every event resets a shared 12-second countdown, run by
 * one self-restarting coroutine guarded by HideSpeechBubbleEnumAlreadyCalled, which hides the
 * bubble once it reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Networking;

public class Player_SpeechBubble : NetworkBehaviour 
{
	#region vars

	public Transform SpeechBubbleTrans;
	public Text SpeechBubbleText;
	public InputField SpeechBubbleInputField;

	public bool isTyping;

	public bool isShowingBubble = true;

	public Camera cam;

	bool HideSpeechBubbleEnumAlreadyCalled;
	/// <summary>
	/// Seconds left before the bubble hides; each typing or sync event sets it back to 12.
	/// </summary>
	int secondsUntilHideSpeechBubble = 12;

	Player_ScriptsRef pScripts;


	[SyncVar(hook = "OnTypedTextChange")]
	public string TypedText = string.Empty;

	#endregion

	// Use this for initialization
	void Start () 
	{
		pScripts = GetComponent<Player_ScriptsRef> ();

		if (isLocalPlayer) 
		{
			// Caps each message at 90 characters, bounding what every command sends.
			SpeechBubbleInputField.characterLimit = 90;
			SpeechBubbleInputField.onValueChanged.AddListener (OnInputFieldTextChange);
			SpeechBubbleInputField.onEndEdit.AddListener (OnInputFieldEditEnd);
		}


		if (!isLocalPlayer) 
		{
			// Only the owning client may type, so remote copies drop their input field.
			Destroy (SpeechBubbleInputField.gameObject);
		}

		SpeechBubbleTrans.gameObject.SetActive(false);

		cam = Camera.main;
		// Re-reads Camera.main every 5 seconds so the bubble keeps facing the current camera if it
		// changes.
		InvokeRepeating ("GetMainCam", 0f, 5f);
	}
	
	// Update is called once per frame
	void Update () 
	{



		//handle speech bubble rotation
		if (isShowingBubble && cam != null) 
		{
			SpeechBubbleTrans.LookAt (cam.transform.position);
		}

		//enable our input field
		if (isLocalPlayer && Input.GetButtonDown ("ChatSpeechBubble") && !pScripts.levelSettingsToPlayerScript.escapePressed) 
		{
			isTyping = true;

			//turn off all movement scripts
			GetComponent<PlayerMovement> ().enabled = false;
			GetComponent<Player_Shoot_secondAttempt> ().enabled = false;
			GetComponent<Player_PickupItems> ().enabled = false;
			GetComponent<Player_Vehicles> ().enabled = false;

			SpeechBubbleTrans.gameObject.SetActive (true);
			SpeechBubbleInputField.enabled = true;
			SpeechBubbleInputField.textComponent.enabled = true;

			SpeechBubbleInputField.ActivateInputField ();
			// While typing, the input field's own text is shown instead of the display text.
			SpeechBubbleText.enabled = false;

			secondsUntilHideSpeechBubble = 12;
			// The flag keeps a second countdown chain from starting while one is already running.
			if (HideSpeechBubbleEnumAlreadyCalled == false) 
			{
				StartCoroutine (HideSpeechBubbleDelay ());
				HideSpeechBubbleEnumAlreadyCalled = true;
			}
		}
	}



	#region Input Text Delegates

	void GetMainCam()
	{
		if (!isShowingBubble)
		{
			return;
		}

		cam = Camera.main;
	}

	void OnInputFieldTextChange(string _string)
	{
		// Sent on every keystroke so other players see the text as it is typed.
		CmdSpeechBubble (_string);

		secondsUntilHideSpeechBubble = 12;
		if (HideSpeechBubbleEnumAlreadyCalled == false) 
		{
			StartCoroutine (HideSpeechBubbleDelay ());
			HideSpeechBubbleEnumAlreadyCalled = true;
		}


	}

	void OnInputFieldEditEnd(string _string)
	{
		CmdSpeechBubble (_string);

		//turn on all movement scripts
		GetComponent<PlayerMovement> ().enabled = true;
		GetComponent<Player_Shoot_secondAttempt> ().enabled = true;
		GetComponent<Player_PickupItems> ().enabled = true;
		GetComponent<Player_Vehicles> ().enabled = true;

		SpeechBubbleInputField.DeactivateInputField ();
		SpeechBubbleInputField.enabled = false;

		secondsUntilHideSpeechBubble = 12;
		if (HideSpeechBubbleEnumAlreadyCalled == false) 
		{
			StartCoroutine (HideSpeechBubbleDelay ());
			HideSpeechBubbleEnumAlreadyCalled = true;
		}

		SpeechBubbleText.enabled = true;
		// The hook only updates non-local copies, so the owner's bubble text is set here.
		SpeechBubbleText.text = _string;

		SpeechBubbleInputField.textComponent.enabled = false;
		isTyping = false;
	}

	#endregion


	//String player sees Hook
	void OnTypedTextChange(string _text)
	{
		// In UNET a hooked SyncVar is not assigned automatically on clients, so the hook stores
		// the value itself.
		TypedText = _text;
		//running inly on the other non local player
		if (!isLocalPlayer) 
		{
			SpeechBubbleText.text = TypedText;
			SpeechBubbleTrans.gameObject.SetActive (true);

			secondsUntilHideSpeechBubble = 12;
			if (HideSpeechBubbleEnumAlreadyCalled == false) 
			{
				StartCoroutine (HideSpeechBubbleDelay ());
				HideSpeechBubbleEnumAlreadyCalled = true;
			}
		}
	}



	//player sends across the network
	//Command to send text to show on others speech bubbles
	[Command]
	void CmdSpeechBubble(string _typedMessage)
	{
		// Runs on the server; changing the SyncVar pushes it to all clients and fires
		// OnTypedTextChange.
		TypedText = _typedMessage;
	}

	IEnumerator HideSpeechBubbleDelay()
	{
		yield return new WaitForSeconds (1f);

		// Example: reset to 12, then twelve one-second ticks with no new event bring it to 0 and
		// hide the bubble.
		secondsUntilHideSpeechBubble -= 1;
		if (secondsUntilHideSpeechBubble <= 0)
		{
			SpeechBubbleTrans.gameObject.SetActive (false);
			// Clearing the flag lets the next event start a fresh countdown.
			HideSpeechBubbleEnumAlreadyCalled = false;
		}
		else
		{
			CallHideSpeechBubbleDelayAgain ();
		}


	}

	void CallHideSpeechBubbleDelayAgain()
	{
		StartCoroutine (HideSpeechBubbleDelay());
	}

}
