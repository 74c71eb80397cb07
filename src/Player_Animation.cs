/*
 * Drives the player model's Animator, hand and look-at IK, and footstep and jump sounds. Start
 * gets PlayerMovement, Player_ScriptsRef and other components from the parents. Update stops the
 * looping footstep source whenever the player is off the ground, diving, or moving vertically.
 * ResetHandIK chooses the hand IK targets from the equipped item's name, and OnAnimatorIK passes
 * those targets and the look-at target to the Animator on each IK pass. PlaySound and playAnim are
 * the public ways to start sounds and set animator bools.
 */
using UnityEngine;
using System.Collections;

public class Player_Animation : MonoBehaviour {

	public Animator anim;
	

	//IK stuff below
	public Transform ikTargetLeftHand;
	public Transform ikTargetRightHand;
 

	float ikWeightLeftHandCurrentLerp;
	float ikWeightRightHandCurrentLerp;

	/// <summary>
	/// Each value is used as both the position weight and the rotation weight for that hand's IK
	/// goal. MyAnimationSetup sets the left-hand weight to 0 while reloading and back to 1
	/// afterwards.
	/// </summary>
	public float ikWeightLeftHand = 1;
	public float ikWeightRightHand = 1;
	public float LookIKWeight = 1;
	public float BodyWeight = 0.3f;
	public float HeadWeight = 1;

	/// <summary>
	/// Passed as the clamp weight argument of SetLookAtWeight in OnAnimatorIK.
	/// </summary>
	public float ClampWeight = 1;

	PlayerMovement movementScript;
	public Transform LookAtTarget;
	public float EyesWeight;
	 
	public  bool playWalk;
	public  bool playWalkBackwards;
	public  bool playRun;
	public  bool playStrafeRight;
	public  bool playStrafeLeft;
	public  bool playJump;
	public  bool playJumpRun;
	public  bool playFalling;
	public  bool playCrouch;
	public  bool playProne;
	public  bool playReload;


	///Sounds///
	[SerializeField]
	public AudioSource audioSource;
	[SerializeField]
	AudioSource audioSourceJump;
	[SerializeField]
	AudioClip[] audioClip;
	[SerializeField]
	AudioClip audioClipJump;
	///Sounds///

	private Player_Health playerHealthScript;
	private Player_PickupItems itemsScript;
	private Player_ScriptsRef pScripts;


	void Start () {

		// Falls back to an Animator on this same object only when none was assigned in the
		// inspector.
		if (anim == null) {
			anim = GetComponent<Animator> ();
		}

		movementScript = GetComponentInParent<PlayerMovement> ();  
		pScripts = GetComponentInParent <Player_ScriptsRef> ();

		playerHealthScript = GetComponentInParent<Player_Health>();
		itemsScript = GetComponentInParent <Player_PickupItems> ();

	}

	void Update () {

		// to make fucking sure the dicking running sound dont keep playing  like a dickhead
		if (!pScripts.playerMovementScript.is_grounded	 || pScripts.playerMovementScript.isDiving //player not grounded or diving("diving" isnt jump- its the directional jump)
			|| pScripts.rb.velocity.y >1 || pScripts.rb.velocity.y< -1 ) { //player jsut isnt on the ground - jumping down from somghere etc
			// The vertical speed check also covers falling while is_grounded is still true. For
			// example, a velocity y of -1.5 stops the footsteps.
			if (audioSource.isPlaying) {
		
				audioSource.Stop ();
			}
		}
		
	}

	public void ResetHandIK(){
		// These are separate exact string checks. "None" clears both targets, so OnAnimatorIK
		// skips the hands. Any name not listed leaves the previous targets in place.
		if (pScripts.playerPickupItemsScript.EquipedItem == "None") {
			ikTargetLeftHand = null;  
			ikTargetRightHand = null;  

		}
		if (pScripts.playerPickupItemsScript.EquipedItem == "M4") {
			ikTargetLeftHand =  pScripts.playerWeaponM4Script.handTargetL;  
			ikTargetRightHand =  pScripts.playerWeaponM4Script.handTargetR;  

		}
		if (pScripts.playerPickupItemsScript.EquipedItem == "AK") {
			ikTargetLeftHand =  pScripts.playerWeaponAKScript.handTargetL;  
			ikTargetRightHand =  pScripts.playerWeaponAKScript.handTargetR;  

		}
		if (pScripts.playerPickupItemsScript.EquipedItem == "Sniper") {
			ikTargetLeftHand =  pScripts.playerWeaponSniperScript.handTargetL;  
			ikTargetRightHand =  pScripts.playerWeaponSniperScript.handTargetR; 

		}     
	}

	/// <summary>
	/// Layer 1 is set to fully on or fully off, with no blend in between.
	/// </summary>
	public void M4AnimLayerTurnOnOff(bool _on){ 
		if (_on) {
			anim.SetLayerWeight (1, 1);
		} else {
			anim.SetLayerWeight (1, 0);
		}
	}

	//clip 0 = walk, 1 = jump
	public void PlaySound ( int _clip0walk_1jump, bool _on){ 
		// Clip 0 sets up audioClip[0] as a loop at volume 0.43 to 0.47. It only starts playing
		// when _on is true and the player is not diving, but the clip and volume are set either
		// way.
		if (_clip0walk_1jump == 0) {
			audioSource.clip = audioClip [_clip0walk_1jump];
			audioSource.loop = true;
			audioSource.volume = Random.Range (0.43f, 0.47f);
			if (_on && !movementScript.isDiving) {
				audioSource.Play ();
			}
		}

		if (_clip0walk_1jump == 1) {

			// The footstep loop is stopped before the separate jump source plays, at a random
			// volume of 0.2 to 0.3 and pitch of 0.8 to 1.2.
			audioSource.Stop ();

			audioSourceJump.Play ();
			audioSourceJump.loop = false;
			audioSourceJump.volume = Random.Range (0.2f, 0.3f);
			audioSourceJump.pitch = Random.Range (0.8f, 1.2f); 
	 
		}

		if (movementScript.isDiving) {
			audioSource.Stop (); 
		}
 
		// Even when _on is false, footsteps keep playing while any of the four movement buttons is
		// held. They stop only once all four are released.
		if (!_on && !Input.GetButton ("Forward") && !Input.GetButton ("Backwards") && !Input.GetButton ("Strafe Left") && !Input.GetButton ("Strafe Right")) {
			audioSource.Stop ();
		}
 
	}

	/// <summary>
	/// Stays false for one second after JumpSoundDelay starts, then becomes true again.
	/// </summary>
	bool jumpSoundFinished = true;  
	IEnumerator JumpSoundDelay(){
		jumpSoundFinished = false;
		yield return new WaitForSeconds (1);
		jumpSoundFinished = true; 
	}
	 
	/// <summary>
	/// Called during the IK pass. LookAtTarget must be assigned, because its position is read with
	/// no null check.
	/// </summary>
	void OnAnimatorIK(){   
 
		if (anim == null) {
			return;
		} 
 
		anim.SetLookAtWeight (LookIKWeight,BodyWeight,HeadWeight,EyesWeight, ClampWeight);  
		anim.SetLookAtPosition (LookAtTarget.position);
		                        
		// Hand IK is set only for hands that have a target, so an empty-handed player skips it.
		if (ikTargetRightHand != null) {   

				anim.SetIKPositionWeight (AvatarIKGoal.RightHand, ikWeightRightHand);  
				anim.SetIKRotationWeight (AvatarIKGoal.RightHand, ikWeightRightHand);
				anim.SetIKPosition (AvatarIKGoal.RightHand, ikTargetRightHand.position);
				anim.SetIKRotation (AvatarIKGoal.RightHand, ikTargetRightHand.rotation);
			 
		}           

		if (ikTargetLeftHand != null) { 

				anim.SetIKPositionWeight (AvatarIKGoal.LeftHand, ikWeightLeftHand);  
				anim.SetIKRotationWeight (AvatarIKGoal.LeftHand, ikWeightLeftHand);
				anim.SetIKPosition (AvatarIKGoal.LeftHand, ikTargetLeftHand.position);
				anim.SetIKRotation (AvatarIKGoal.LeftHand, ikTargetLeftHand.rotation);
			  
		}
  
	}
  
	/// <summary>
	/// Copies the public play* flags into animator parameters of the same names; playJumpRun goes
	/// into RunJump.
	/// </summary>
	void MyAnimationSetup2(){ 
		anim.SetBool ("Walk", playWalk);
		anim.SetBool ("WalkBackwards", playWalkBackwards);
		anim.SetBool ("StrafeLeft", playStrafeLeft);
		anim.SetBool ("StrafeRight", playStrafeRight);
		anim.SetBool ("Crouch", playCrouch);
		anim.SetBool ("Prone", playProne);
		anim.SetBool ("Run", playRun);
		anim.SetBool ("Jump", playJump);
		anim.SetBool ("RunJump", playJumpRun);
		anim.SetBool ("Reload", playReload);
		anim.SetBool ("Falling", playFalling);
		
	}

	/// <summary>
	/// Logs a message instead of failing when no Animator was found.
	/// </summary>
	public void playAnim(string _paramaterName, bool _play){

		if (anim != null) {
			anim.SetBool (_paramaterName, _play);
		} else {
			Debug.Log("ai animator not found");
		}
	}

	/// <summary>
	/// Reads keys directly. The walk, strafe, crouch, prone and run bools also require is_grounded,
	/// while Jump and Reload do not. RunJump is true only on the frame space is first pressed while
	/// shift is held and the player is grounded.
	/// </summary>
	void MyAnimationSetup(){ 

		if (Input.GetKey ("w") && movementScript.is_grounded) {  
			anim.SetBool ("Walk", true);
		} else {
			anim.SetBool ("Walk", false);
		}

		if (Input.GetKey ("s") && movementScript.is_grounded) {  
			anim.SetBool ("WalkBackwards", true);
		} else {
			anim.SetBool ("WalkBackwards", false);
		}
		if (Input.GetKey ("a") && movementScript.is_grounded) {  
			anim.SetBool ("StrafeLeft", true);
		} else {
			anim.SetBool ("StrafeLeft", false);
		}
		if (Input.GetKey ("d") && movementScript.is_grounded) {  
			anim.SetBool ("StrafeRight", true);
		} else {
			anim.SetBool ("StrafeRight", false);
		}

		if (Input.GetKey ("left ctrl") && movementScript.is_grounded) {  
			anim.SetBool ("Crouch", true);
		} else {
			anim.SetBool ("Crouch", false);
		}
		if (Input.GetKey ("z") && movementScript.is_grounded) {  
			anim.SetBool ("Prone", true);
		} else {
			anim.SetBool ("Prone", false);
		}

		if ( Input.GetKey ("left shift") && Input.GetKey ("w") && movementScript.is_grounded) {  
			anim.SetBool ("Run", true);
		} else {
			anim.SetBool ("Run", false);
		}

		if ( Input.GetKey ("space")) {  
			anim.SetBool ("Jump", true);
		} else {
			anim.SetBool ("Jump", false);
		}
		if ( Input.GetKeyDown ("space") && Input.GetKey ("left shift")   && movementScript.is_grounded) {  
			anim.SetBool ("RunJump", true);
		} else {
			anim.SetBool ("RunJump", false);
		}

		// While reloading, the left-hand IK weight and the head look weight drop to 0, and they
		// return to 1 when the key is released.
		if ( Input.GetKey ("r")) {  
			anim.SetBool ("Reload", true);
			ikWeightLeftHand = 0; 
			HeadWeight = 0; 
		} else {
			anim.SetBool ("Reload", false);
			ikWeightLeftHand = 1; 
			HeadWeight = 1; 
		}

		if (!movementScript.is_grounded) {  
			anim.SetBool ("Falling", true);
		} else {
			anim.SetBool ("Falling", false);
		}
	}  
 
}
