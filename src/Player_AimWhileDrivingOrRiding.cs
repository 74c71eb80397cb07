/*
 * Drives camera and weapon aim while the player is in a go-cart or on an ostrich. Start caches
 * references from the sibling PlayerMovement and then disables the component, so Update only runs
 * once it is enabled again. For the local player, mouse movement is added into
 * PlayerMovement.v3Rotate, clamped, and written to both the camera pivot and the weapon holder.
 * For other players the same v3Rotate is applied but not changed here. SetValsForOstrichRide and
 * SetValsForDriveGoCart save the weapon holder's local pose when called with true and restore it
 * when called with false, so the false call puts back whatever the last true call saved.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_AimWhileDrivingOrRiding : NetworkBehaviour {

	Transform playerCamPivotTrans;
	Transform weaponHolderTrans; 

	Player_Animation playerAnimScript;

	Vector3 v3Rotate;
	Vector3 weaponHolderStartLocalPos;
	Vector3 weaponHolderStartLocalRot;

	Player_RideOstrich playerRideOstrichScript;

	PlayerMovement playerMovementScript;
	Player_Vehicle_GoCart playerGoCartScript;
	float playerMouseSensitivity = 1; 

	

	void Start () {

		playerGoCartScript			= GetComponent<Player_Vehicle_GoCart> ();
		playerMovementScript 		= GetComponent<PlayerMovement> ();

		playerRideOstrichScript 	= GetComponent <Player_RideOstrich>();

		playerMouseSensitivity 		= GetComponent<PlayerMovement> ().playerMouseSensitivity;
		playerCamPivotTrans	 		= GetComponent<PlayerMovement> ().CameraRotatePivot;
		weaponHolderTrans 			= GetComponent<PlayerMovement> ().WeaponHolder.transform;

		playerAnimScript 			= GetComponentInChildren<Player_Animation> ();
		 
		// Update does nothing until something sets enabled back to true.
		this.enabled 				= false; 
	}

	void Update () { 

		// The go-cart and ostrich checks are separate ifs, so if both flags are true, both
		// rotations run in the same frame.
		if (isLocalPlayer) {
			if (playerGoCartScript.isDrivingGoCart) {
				RotateAim ();
			}

			if (playerRideOstrichScript.isRidingOstrich) {
				RotateAimForOstrich (); 
			}
		} else { //other players riding or driving
			
			// Remote copies read no input; they only apply the current v3Rotate to the camera
			// pivot and weapon holder.
			if (playerRideOstrichScript.isRidingOstrich) {
				RotateAimForOstrichForClients (); 
			}

			if (playerGoCartScript.isDrivingGoCart) {
				RotateAimForClients ();
			} 
		}
  
	}
 

	/// <summary>
	/// Entering saves the holder's local pose and then shifts it 0.1 down and 0.1 forward. Leaving
	/// restores the saved pose, which also undoes that shift.
	/// </summary>
	public void SetValsForOstrichRide(bool _onOstrich){
		if (_onOstrich) {
			weaponHolderStartLocalPos = weaponHolderTrans.localPosition;
			weaponHolderStartLocalRot = weaponHolderTrans.localEulerAngles;
			weaponHolderTrans.localPosition += new Vector3 (0, -0.1f, 0.1f);
		} else {
			// Yaw is zeroed so the side angle from the ride does not stay in PlayerMovement's
			// v3Rotate.
			playerMovementScript.v3Rotate.y = 0; 
			weaponHolderTrans.localPosition  = weaponHolderStartLocalPos;
			weaponHolderTrans.localEulerAngles = weaponHolderStartLocalRot;
		}
	}
	/// <summary>
	/// Uses the same save and restore as the ostrich version, but without the position offset on
	/// entry.
	/// </summary>
	public void SetValsForDriveGoCart(bool _isDriving){
		if (_isDriving) {
			weaponHolderStartLocalPos = weaponHolderTrans.localPosition;
			weaponHolderStartLocalRot = weaponHolderTrans.localEulerAngles;
		} else {
			playerMovementScript.v3Rotate.y = 0; 
			weaponHolderTrans.localPosition  = weaponHolderStartLocalPos;
			weaponHolderTrans.localEulerAngles = weaponHolderStartLocalRot;
		}
	}
	/// <summary>
	/// Example: with rotateSpeed 100, Mouse X 0.5 and deltaTime 0.02, yaw grows by 1 degree. Mouse
	/// Y is negated, so moving the mouse up lowers x. Pitch is clamped to ±90 degrees and yaw to
	/// ±100 degrees.
	/// </summary>
	void RotateAimForOstrich(){
		playerMovementScript.v3Rotate.y += Input.GetAxisRaw ("Mouse X") * playerMovementScript.rotateSpeed * Time.deltaTime;
		playerMovementScript.v3Rotate.x += -Input.GetAxisRaw ("Mouse Y") * playerMovementScript.rotateSpeed * Time.deltaTime; 
		playerMovementScript.v3Rotate.x = Mathf.Clamp (playerMovementScript.v3Rotate.x, -90f, 90f);
		playerMovementScript.v3Rotate.y = Mathf.Clamp (playerMovementScript.v3Rotate.y, -100f, 100f);

		playerCamPivotTrans.localEulerAngles = playerMovementScript.v3Rotate;
		weaponHolderTrans.localEulerAngles = playerMovementScript.v3Rotate;
	}
	void RotateAimForOstrichForClients(){ 
		playerCamPivotTrans.localEulerAngles = playerMovementScript.v3Rotate;
		weaponHolderTrans.localEulerAngles = playerMovementScript.v3Rotate;
	}

	/// <summary>
	/// Works like the ostrich aim, but only pitch is clamped, so yaw keeps accumulating with no
	/// limit.
	/// </summary>
	void RotateAim(){
		playerMovementScript.v3Rotate.y += Input.GetAxisRaw ("Mouse X") * playerMovementScript.rotateSpeed * Time.deltaTime;
		playerMovementScript.v3Rotate.x += -Input.GetAxisRaw ("Mouse Y") * playerMovementScript.rotateSpeed * Time.deltaTime; 
		playerMovementScript.v3Rotate.x = Mathf.Clamp (playerMovementScript.v3Rotate.x, -90f, 90f);

		playerCamPivotTrans.localEulerAngles = playerMovementScript.v3Rotate;
		weaponHolderTrans.localEulerAngles = playerMovementScript.v3Rotate;
	}
	void RotateAimForClients(){ 
		playerCamPivotTrans.localEulerAngles = playerMovementScript.v3Rotate;
		weaponHolderTrans.localEulerAngles = playerMovementScript.v3Rotate;
	}
}
