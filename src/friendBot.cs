/*
 * A networked bot that, on the server, claims the first player entering its trigger, turns to face
 * and walks toward them, and plays a timed scripted dialogue that ends in a yes/no question. The
 * player's speech bubble text picks the branch: a yes reply turns the bot friendly and spawns
 * coins, a no reply makes it chase and swing its arms, and no reply within the timeout resets it.
 * Text goes through Talk into the conversaion SyncVar so clients see it, while mood visuals and
 * the attack start are sent as ClientRpcs. Update reads the shared flags every frame, and
 * ResetVars clears them and stops all coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.Networking;

public class friendBot : NetworkBehaviour
{
	/// <summary>
	/// The hook runs on clients instead of the automatic assignment, so the hook stores the value
	/// itself as well as displaying it.
	/// </summary>
	[SyncVar(hook = "conversaionSV")]string conversaion = string.Empty;
	public Text talkText;
	public Transform armsPivTrans;
	public Transform mouthTrans;
	public Transform[] eyesTrans;
	public Material eyesMat;
	public Material eyesMatAngry;
	public Material eyesMatFriendly;
	public Rigidbody rb;
	public Player_ScriptsRef targetsPscripts;//get from Player_ScriptsRef-script on char,attach here from name in scene
	public Color angryText;
	public Color normalText;

	/// <summary>
	/// Stopping distance to the target: 2 when neutral, 1 once friendly and 0.2 while chasing.
	/// </summary>
	float distFromTargetToMove = 2f;
	bool moveForward;
	float moveSpeed = 1f;
	bool lookAtTarget;
	public bool isSeekAndDestroy;
	public string botsName;
	bool isWaitingForReply;
	bool attackPhase1;
	/// <summary>
	/// Arm-spin progress from 0 to 1, advanced by Attack.
	/// </summary>
	float lerpAtackPersent;

	void Start () 
	{
	}
	

	void Update () 
	{
		// Runs before the target check and outside isServer because RpcAttack sets attackPhase1 on
		// clients, which usually have no target.
		Attack();
		if(targetsPscripts == null)
			return;


		if(isServer)
		{
			SeekAndDestroy();
			WantingForReplay();
			LookAtTarget();
			MoveForward();
		}
	}


	void conversaionSV(string _s)
	{
		conversaion = _s;
		talkText.text = _s;
	}


	/// <summary>
	/// Only the first player is claimed, and later entries are ignored until ResetVars clears the
	/// target.
	/// </summary>
	void OnTriggerEnter(Collider _col)
	{
		if(isServer)
		{
			if(_col.CompareTag("Player"))
			{
				if(targetsPscripts != null)
					return;

				targetsPscripts = _col.GetComponent<Player_ScriptsRef>();
				targetsPscripts.playerBotsScript.RpcSetFrindBotTargetPscripts(transform.name);

				StopCoroutine(ConversasionStart());
				isWaitingForReply = false;
				moveForward = false;
				lookAtTarget = false;
				StartCoroutine(ConversasionStart());
			}
		}
	}
		
	void LookAtTarget()
	{
		if(lookAtTarget == false)
			return;

		transform.LookAt(targetsPscripts.transform.position);
	}

	void MoveForward()
	{
		if(moveForward == false)
			return;

		// With the neutral 2 m threshold, a bot 3 m away keeps moving at 1 m/s and stops once it
		// is within 2 m.
		if(Vector3.Distance(transform.position, targetsPscripts.transform.position) > distFromTargetToMove)
		{
			transform.Translate(transform.forward * moveSpeed * Time.deltaTime, Space.World);
		}
	}

	/// <summary>
	/// Applies the chase settings on every frame while active. Within 0.85 m it starts one attack,
	/// and the attackPhase1 gate stops RpcAttack from repeating until Attack finishes the spin.
	/// </summary>
	void SeekAndDestroy()
	{
		if(isSeekAndDestroy == false)
			return;

		foreach(Transform eye in eyesTrans)
		{
			eye.GetComponent<MeshRenderer>().material = eyesMatAngry;
		}

		talkText.color = angryText;
		moveSpeed = 2.50f;
		moveForward = true;
		lookAtTarget = true;
		distFromTargetToMove = 0.2f;

		if(Vector3.Distance(transform.position, targetsPscripts.transform.position) < 0.85f)
		{
			if(attackPhase1 == false)
			{
				attackPhase1 = true;
				RpcAttack();
			}
		}

		// Once the target is dead the bot drops it and returns to neutral.
		if(targetsPscripts.playerHealthScript.isDead == true)
		{
			ResetVars();
		}
	}

	void Attack()
	{
		if(attackPhase1 == true)
		{
			// At 4 per second the spin takes about 0.25 s. Lerp clamps at 1, so the angle runs
			// from 0 to -360.
			lerpAtackPersent += 4 * Time.deltaTime;
			armsPivTrans.localEulerAngles = new Vector3(Mathf.Lerp(0,-360, lerpAtackPersent), 0, 0);

			foreach(Transform eye in eyesTrans)
			{
				eye.GetComponent<MeshRenderer>().material = eyesMatAngry;
			}

			mouthTrans.GetComponent<MeshRenderer>().material = eyesMatAngry;

			talkText.color = angryText;

			// Once the spin finishes, the arms, eyes, mouth and text go back to normal, ready for
			// the next attack.
			if(lerpAtackPersent > 1)
			{
				attackPhase1 = false;
				armsPivTrans.localEulerAngles = Vector3.zero;
				lerpAtackPersent = 0;

				foreach(Transform eye in eyesTrans)
				{
					eye.GetComponent<MeshRenderer>().material = eyesMat;
				}

				mouthTrans.GetComponent<MeshRenderer>().material = eyesMat;

				talkText.color = normalText;
				talkText.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Passing "add" appends to the current text, and any other value replaces it. Writing
	/// conversaion on the server syncs the result to clients.
	/// </summary>
	void Talk(string _say, string _add)
	{
		if(_add == "add")
		{
			talkText.text += _say;
		}
		else
		{
			talkText.text = _say;
		}

		conversaion = talkText.text;
	}

	void WantingForReplay()
	{
		if(isWaitingForReply == false)
			return;

		// Only these exact, case-sensitive strings count as answers, so any other text leaves the
		// bot waiting.
		if(targetsPscripts.playerSpeechBubble.SpeechBubbleText.text == "Yes" || targetsPscripts.playerSpeechBubble.SpeechBubbleText.text == "yes" ||
			targetsPscripts.playerSpeechBubble.SpeechBubbleText.text == "yeah")
		{
			isWaitingForReply = false;
			StartCoroutine(ConversasionIsFriend());
		}

		if(targetsPscripts.playerSpeechBubble.SpeechBubbleText.text == "No" || targetsPscripts.playerSpeechBubble.SpeechBubbleText.text == "no")
		{
			isWaitingForReply = false;
			StartCoroutine(ConversasionIsEnemy());
		}
	}

	/// <summary>
	/// The question is asked 46.3 s after the start
	/// (1.5+2.1+1.9+3.9+4.1+5.1+3.1+4.1+4.1+3.1+5.1+3.1+5.1). The player then has 14.1 s (2 plus
	/// 12.1) to answer.
	/// </summary>
	IEnumerator ConversasionStart()
	{
		lookAtTarget = true;
		yield return new WaitForSeconds(1.5f);

		Talk("Hello \n", string.Empty);
		yield return new WaitForSeconds(2.1f);

		moveForward = true;
		yield return new WaitForSeconds(1.9f);

		Talk( "My name is " + botsName + ".\n", "add");
		yield return new WaitForSeconds(3.9f);

		Talk("Let's be friends.", string.Empty);
		yield return new WaitForSeconds(4.1f);

		Talk("Loading smalltalk.exe...", string.Empty);
		yield return new WaitForSeconds(5.1f);

		Talk( "Loading...", string.Empty);
		yield return new WaitForSeconds(3.1f);

		Talk( "Still Loading...", string.Empty);
		yield return new WaitForSeconds(4.1f);

		Talk("010001001 weather 011101", string.Empty);
		yield return new WaitForSeconds(4.1f);

		Talk("10100111011010 politics", string.Empty);
		yield return new WaitForSeconds(3.1f);

		Talk("...", string.Empty);
		yield return new WaitForSeconds(5.1f);

		Talk("I am " + botsName + ".", string.Empty);
		yield return new WaitForSeconds(3.1f);

		Talk("I am friends with Lanrinia.", string.Empty);
		yield return new WaitForSeconds(5.1f);

		Talk("Is your name Lanrinia?", string.Empty);
		isWaitingForReply = true;

		yield return new WaitForSeconds(2f);
		targetsPscripts.levelSettingsToPlayerScript.ToolTip("Press T to answer " + botsName + "'s question.",3,1);
		targetsPscripts.playerBotsScript.RpcAskPlayerToRespondToQuestion(transform.name);
		yield return new WaitForSeconds(12.1f);//timeout

		// A reply clears isWaitingForReply, so this reset happens only when the player gives no
		// answer.
		if(isWaitingForReply == true)
			ResetVars();
	}

	IEnumerator ConversasionIsFriend()
	{
		yield return new WaitForSeconds(2f);
		Talk("I am friends with Lanrinia.",string.Empty);
		yield return new WaitForSeconds(3f);
		Talk("If you're name is Lanrinia...", string.Empty);
		yield return new WaitForSeconds(3f);
		Talk("Then we are best friends.", string.Empty);

		yield return new WaitForSeconds(2f);
		// Friendly settings make the bot follow more closely and faster than when neutral.
		moveSpeed = 2f;
		distFromTargetToMove = 1f;
		RpcFriendly();

		for (int i = 0; i < Random.Range(6,10); i++) 
		{
			// Coins appear 0.1 m in front of the mouth and are spawned through the server so every
			// client gets them.
			GameObject pp = (GameObject)Instantiate(targetsPscripts.playerPickupItemsScript.MoneyCoinPrefab, mouthTrans.position + transform.forward * 0.10f, Quaternion.Euler(Vector3.zero));
			NetworkServer.Spawn(pp); //to everybody
		}
	}

	IEnumerator ConversasionIsEnemy()
	{
		yield return new WaitForSeconds(2f);

		Talk("I am friends with Lanrinia.", string.Empty);
		yield return new WaitForSeconds(3f);

		Talk("If you're name is not Lanrinia.", string.Empty);
		yield return new WaitForSeconds(3f);

		Talk("Then we are not friends.", string.Empty);
		yield return new WaitForSeconds(3f);

		Talk("If we are not friends, then we are...", string.Empty);
		yield return new WaitForSeconds(3f);

		Talk("Loading...", string.Empty);
		yield return new WaitForSeconds(3f);

		RpcAngry();
		Talk("ENEMIES!", string.Empty);
		// From here on, SeekAndDestroy in Update drives the bot's movement and attacks.
		isSeekAndDestroy = true;

		yield return new WaitForSeconds(2f);
		Talk("DESTROY!", string.Empty);
		yield return new WaitForSeconds(2f);
		Talk("DESTROY ENEMIES!", string.Empty);
		yield return new WaitForSeconds(2f);
		Talk("DESTROY!", string.Empty);
	}

	void ResetVars()
	{
		// Clearing the target lets the next player who enters the trigger start a new
		// conversation.
		isWaitingForReply = false;
		lookAtTarget = false;
		targetsPscripts = null;
		moveForward = false;
		targetsPscripts = null;
		isSeekAndDestroy = false;
		distFromTargetToMove = 2f;
		moveSpeed = 1f;
		attackPhase1 = false;
		armsPivTrans.localEulerAngles = Vector3.zero;
		lerpAtackPersent = 0;

		// Stops the dialogue coroutines so no pending line or timeout fires after the reset.
		StopAllCoroutines();

		foreach(Transform eye in eyesTrans)
		{
			eye.GetComponent<MeshRenderer>().material = eyesMat;
		}

		talkText.color = normalText;
		mouthTrans.GetComponent<MeshRenderer>().material = eyesMat;
		// Empty text is synced to clients, and RpcNutral restores the neutral look there.
		Talk(string.Empty, string.Empty);
		RpcNutral();
	}

	[ClientRpc]
	void RpcAttack()
	{
		attackPhase1 = true;
	}
		
	[ClientRpc]
	void RpcAngry()
	{
		foreach(Transform eye in eyesTrans)
		{
			eye.GetComponent<MeshRenderer>().material = eyesMatAngry;
		}

		talkText.color = angryText;
		mouthTrans.GetComponent<MeshRenderer>().material = eyesMatAngry;
	}
		
	[ClientRpc]
	void RpcNutral()
	{
		foreach(Transform eye in eyesTrans)
		{
			eye.GetComponent<MeshRenderer>().material = eyesMat;
		}

		talkText.color = normalText;
		mouthTrans.GetComponent<MeshRenderer>().material = eyesMat;
	}
		
	[ClientRpc]
	void RpcFriendly()
	{
		foreach(Transform eye in eyesTrans)
		{
			eye.GetComponent<MeshRenderer>().material = eyesMatFriendly;
		}
			
		mouthTrans.GetComponent<MeshRenderer>().material = eyesMatFriendly;
	}
}
