/*
 * Lets the local player mount an ostrich, steer its rigidbody from input and mirror the ride to
 * every other copy of the player. On the owning client, Update calls ControlOstrich (forces,
 * turning, jumping and animator bools), then CheckIfPlayerIsTryingToEnter (the Use button), then
 * SendSyncVars, which pushes the ostrich's pose and velocity into SyncVars through Commands.
 * Non-owning copies read those SyncVars in RecieveSyncVars and apply them to their ostrich. Enter
 * and Exit attach or detach the player and hand control of the ostrich between scripts, and the
 * Cmd/Rpc pairs replay them on the server and on other clients.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Player_RideOstrich : NetworkBehaviour {


	public Animal_Ostrich ostrichScript;
	public GameObject ostrichGM;
	public Rigidbody ostrichRB;
	public Animator ostrichAnim;

	/// <summary>
	/// Forces are multiplied by Time.deltaTime and applied as Acceleration, so the ostrich's mass
	/// has no effect. The top speeds are compared with the ostrich's forward velocity in local
	/// space.
	/// </summary>
	private float walkForce = 1000;
	private float walkTopSpeed = 5.5f;
	private float runForce = 1000;
	private float runTopSpeed = 10;
	private bool isAnimWalk;
	private bool isAnimWalkBack;
	private bool isAnimRun;

	private Vector3 relVelocity;
	private Vector3 relAngularVelocity;

	// velocity	
	[SyncVar]
	public Vector3 vel = Vector3.zero;
	/// <summary>
	/// Because this starts at (5,5,5), the first velocity check while riding differs by about 8.66
	/// even when the ostrich stands still, so a first velocity is always sent.
	/// </summary>
	public Vector3 lastVel = new Vector3(5,5,5);
	//pos
	[SyncVar]
	public float posX;
	/// <summary>
	/// The last* fields hold the values most recently sent by this client. They start at zero.
	/// </summary>
	float lastPosX;

	[SyncVar]
	public float posY;
	float lastPosY;

	[SyncVar]
	public float posZ;
	float lastPosZ;

	//rot
	[SyncVar]
	public float rotX;
	float lastRotX;
	[SyncVar]
	public float rotY;
	float lastRotY;
	[SyncVar]
	public float rotZ;
	float lastRotZ;

	/// <summary>
	/// The position threshold is in world units and the rotation threshold is in degrees of Euler
	/// angle.
	/// </summary>
	float closeEnoughPos = 0.1f;
	float closeEnoughRot = 3;


	/// <summary>
	/// Set for one second after an enter or exit so that a held Use button does not toggle the ride
	/// every frame.
	/// </summary>
	private bool delayExitEnter;
	public bool isRidingOstrich;
	private bool canJump = true;

	private Player_ScriptsRef pScripts;

	void Start () {
		pScripts = GetComponent<Player_ScriptsRef>();
	}
	void Update () {

		if(isLocalPlayer)
		{
			ControlOstrich();

			CheckIfPlayerIsTryingToEnter();
			SendSyncVars();
		}
		else
		{
			//none local player so accept syncvars
			RecieveSyncVars();
		}
	}

	void SetAnimation(){
	}

	void ControlOstrich(){
		if(isRidingOstrich && ostrichGM != null)
		{
			// Enter parents the player to the ostrich's attach point with that point's rotation,
			// so the player's axes give the ostrich's forward direction here.
			relVelocity = transform.InverseTransformDirection(ostrichRB.velocity);
			relAngularVelocity = transform.InverseTransformDirection(ostrichRB.angularVelocity);


			// Forward alone means walking. Forward with Run falls through to the run branch below,
			// which also switches Walk off. Each animator bool is set only when its is* flag
			// changes, so a Command is sent once per transition. A host skips the Command because
			// its animator is already the server's.
			if(Input.GetButton("Forward") && !Input.GetButton("Run")){

				// Force is added only below the top speed. For example, at 6 units per second
				// while walking no force is added and the speed falls back under physics.
				if(relVelocity.z < walkTopSpeed)
				{
					ostrichRB.AddRelativeForce(new Vector3(0,0,walkForce)*Time.deltaTime,ForceMode.Acceleration);
				}

				if(!isAnimWalk)
				{
					ostrichAnim.SetBool("Walk", true);
					if(!isServer){
						CmdSetAnimOnServerToSync("Walk", true );
					}

					isAnimWalk = true;
				}
			}
			else
			{
				//walk anim stop
				if(isAnimWalk)
				{
					ostrichAnim.SetBool("Walk", false);
					if(!isServer){
						CmdSetAnimOnServerToSync("Walk", false);
					}

					isAnimWalk = false;
				}
			}

			if(Input.GetButton("Backwards"))
			{
				if(relVelocity.z > -walkTopSpeed)
				{
					ostrichRB.AddRelativeForce(new Vector3(0,0,-walkForce)*Time.deltaTime,ForceMode.Acceleration);
				}
				if(!isAnimWalkBack)
				{
					ostrichAnim.SetBool("WalkBack", true  );
					if(!isServer){
						CmdSetAnimOnServerToSync("WalkBack", true);

					}

					isAnimWalkBack = true;
				}
			}
			else 
			{
				//walk back anim stop
				if(isAnimWalkBack)
				{

					ostrichAnim.SetBool("WalkBack", false  );
					if(!isServer){
						CmdSetAnimOnServerToSync("WalkBack", false);

					}		
					isAnimWalkBack = false;
				}
			}

			if(Input.GetButton("Forward") && Input.GetButton("Run"))
			{
				if(relVelocity.z < runTopSpeed)
				{
					ostrichRB.AddRelativeForce(new Vector3(0,0,runForce)*Time.deltaTime,ForceMode.Acceleration);
				}
				if(!isAnimRun)
				{
					ostrichAnim.SetBool("Run", true );
					if(!isServer){
						CmdSetAnimOnServerToSync("Run", true);
					}
					isAnimRun = true;
				}
			}
			else
			{
				//run anim stop
				if(isAnimRun)
				{

					ostrichAnim.SetBool("Run", false );
					if(!isServer){
						CmdSetAnimOnServerToSync("Run", false);
					}
					isAnimRun = false;
				}
			}


			if(Input.GetButton("Strafe Left"))
			{
				//turn left
				ostrichGM.transform.Rotate(new Vector3(0,-70,0)*Time.deltaTime);
			}

			if(Input.GetButton("Strafe Right"))
			{
				//turn right
				ostrichGM.transform.Rotate(new Vector3(0,70,0)*Time.deltaTime);
			}

			RaycastHit hit;
			// A jump needs a ground hit within 0.27 units below the ostrich's ray point on
			// jumpMask. canJump then blocks for 0.2 s, which stops a second impulse while the ray
			// still hits just after takeoff. The impulse follows the player's up axis.
			if(Input.GetButtonDown("Jump") && canJump && Physics.Raycast(ostrichScript.rayCastForGroundedJumpTrans.position, Vector3.down, out hit, 0.27f , ostrichScript.jumpMask ) ){
				ostrichRB.AddForce(transform.up * 6000, ForceMode.Impulse);
				canJump = false;
				Invoke("JumpDelay",0.2f);
			}


		}

	}
	void JumpDelay(){
		canJump = true;
	}
	public void DisplayToolTipIfLocalplayer()
	{
		if(isLocalPlayer)
		{		
			pScripts.levelSettingsToPlayerScript.ToolTip("Press E to Ride Ostrich", 3, 1);
		}
	}
	/// <summary>
	/// If no object has the given name, Enter logs an error and returns before anything changes.
	/// Otherwise it turns off Animal_Ostrich and SyncTransCust2 so they stop moving the ostrich
	/// during the ride. It then snaps and parents the player, makes the player's rigidbody
	/// kinematic so it follows its parent, and has all player colliders ignore the ostrich's own
	/// colliders.
	/// </summary>
	public void Enter(string _ostrichName)
	{
		if(isLocalPlayer)
		{
			pScripts.playerCamScript.HideMeshesForFP(false);
		}
		// GameObject.Find returns an active object with this name, so every peer resolves the
		// ostrich only by name.
		ostrichGM = GameObject.Find(_ostrichName);
		if(ostrichGM == null){
			Debug.LogError("Can't find gocart by name");
			DebugConsole.Log("Can't find gocart by name");
			return;
		}
		GetComponent<Player_AimWhileDrivingOrRiding>().enabled = true;
		GetComponent<Player_AimWhileDrivingOrRiding>().SetValsForOstrichRide(true);

		ostrichAnim = ostrichGM.GetComponent<Animal_Ostrich>().anim;
		ostrichScript = ostrichGM.GetComponent<Animal_Ostrich>();
		ostrichRB = ostrichScript.rb;

		ostrichGM.GetComponent<Animal_Ostrich>().enabled = false;
		ostrichGM.GetComponent<SyncTransCust2>().enabled = false;
		ostrichScript.enterTriggerCol.enabled = false;

		//attach player to ostrich		
		transform.position = ostrichScript.playterAttachTrans.position;
		transform.rotation = ostrichScript.playterAttachTrans.rotation;

		// Parenting comes after the snap, so the player sits at a zero offset from the attach
		// point.
		transform.parent = ostrichScript.playterAttachTrans;


		pScripts.playerAnimScript.PlaySound(0 ,false);
		pScripts.playerAnimScript.playAnim("RideOstrich", true);

		if(isLocalPlayer)
		{
			//local player -  disable player movenment
			GetComponent<PlayerMovement>().enabled = false;
		}

		GetComponent<Rigidbody>().isKinematic = true;



		//ignore collision
		foreach(Collider colPlayer in GetComponentsInChildren<Collider>()){
			foreach(Collider colOstrich in ostrichGM.GetComponents<Collider>()){
				Physics.IgnoreCollision(colPlayer, colOstrich, true);		
			}
		}
		isRidingOstrich = true;			
	}

	/// <summary>
	/// Exit undoes Enter. Collisions are restored and the velocity is copied before the ostrich
	/// references are cleared, because both steps still need them.
	/// </summary>
	public void Exit(){
		if(ostrichGM == null){
			Debug.LogError("Can't find Ostrich by name EXIT");
			DebugConsole.Log("Can't find Ostrich by name EXIT");			
			return;			
		}
		if(isLocalPlayer)
		{
			pScripts.playerCamScript.ResetCamTargetTrans();
		}

		transform.parent = null;

		//if didnt look up or down make sure no local z tilt on player
		transform.localEulerAngles = new Vector3(0,transform.localEulerAngles.y,0);

		if(isLocalPlayer)
		{
			//local player
			GetComponent<PlayerMovement>().enabled = true;
		}

		foreach(Collider col in GetComponents<Collider>()){
			//make sure collider is enabled
			col.enabled = true;
		}

		GetComponent<Rigidbody>().isKinematic = false;

		//restore collision
		foreach(Collider colPlayer in GetComponentsInChildren<Collider>()){
			foreach(Collider colOstrich in ostrichGM.GetComponents<Collider>()){
				Physics.IgnoreCollision(colPlayer, colOstrich, false);		
			}
		}

		ostrichGM.GetComponent<SyncTransCust2>().enabled = true;
		isRidingOstrich = false;

		//Push off from ostrich
		GetComponent<Rigidbody>().velocity = ostrichRB.velocity;

		pScripts.playerAnimScript.playAnim("RideOstrich", false);

		// All three ostrich animator bools are cleared on this peer, and a client also clears them
		// on the server.
		ostrichAnim.SetBool("WalkBack", false);
		ostrichAnim.SetBool("Walk", false);
		ostrichAnim.SetBool("Run", false);	

		if(!isServer){
			CmdSetAnimOnServerToSync("WalkBack", false);
			CmdSetAnimOnServerToSync("Walk", false);
			CmdSetAnimOnServerToSync("Run", false);					
		}

		ostrichScript.enterTriggerCol.enabled = true;

		ostrichAnim = null;
		ostrichScript = null;
		ostrichRB = null; 

		ostrichGM.GetComponent<Animal_Ostrich>().enabled = true;
		ostrichGM = null;

		GetComponent<Player_AimWhileDrivingOrRiding>().SetValsForOstrichRide(false);
		GetComponent<Player_AimWhileDrivingOrRiding>().enabled = false;

		delayExitEnter = true;
		Invoke("DelayRenterOrExit", 1f);	

	}

	/// <summary>
	/// The enter branch fires only when ostrichGM already names a target while the player is not
	/// riding. This class assigns it only inside Enter, so the candidate has to be set through the
	/// public field. The exit branch leaves the one-second lockout to Exit.
	/// </summary>
	void CheckIfPlayerIsTryingToEnter(){
		if(Input.GetButton("Use") &&  !isRidingOstrich && !delayExitEnter  && ostrichGM != null)
		{
			Enter(ostrichGM.name);
			CmdEnter(ostrichGM.name);
			

			delayExitEnter = true;
			Invoke("DelayRenterOrExit", 1f);
		}
		if(Input.GetButton("Use") && isRidingOstrich && !delayExitEnter )
		{
			CmdExit();
			Exit();
		}
	}
	void DelayRenterOrExit(){
		delayExitEnter = false;
	}

	/// <summary>
	/// Sends only while the level settings allow network updates. Each value is compared with the
	/// last one sent. For example, x moving from 2.00 to 2.05 sends nothing, while 2.15 sends and
	/// becomes the new lastPosX. X and Z travel together and Y travels alone. Rotations compare raw
	/// Euler angles, so a turn from 359 to 1 degrees counts as a change of 358.
	/// </summary>
	void SendSyncVars()
	{
		if(isRidingOstrich && ostrichGM != null)
		{
			if(pScripts.levelSettingsToPlayerScript.canSendNetUpdate==true)
			{
				//pos
				if(Mathf.Abs(ostrichGM.transform.position.x - lastPosX) > closeEnoughPos || Mathf.Abs(ostrichGM.transform.position.z - lastPosZ) > closeEnoughPos){ 
						CmdSendSyncVarPosXandZ(ostrichGM.transform.position.x, ostrichGM.transform.position.z);	
						lastPosX = ostrichGM.transform.position.x;
						lastPosZ = ostrichGM.transform.position.z;
				}

				if(Mathf.Abs(ostrichGM.transform.position.y - lastPosY) > closeEnoughPos){ 	
						CmdSendSyncVarPosY(ostrichGM.transform.position.y);	
						lastPosY = ostrichGM.transform.position.y;
				}
				//rot
				if(Mathf.Abs(ostrichGM.transform.localEulerAngles.x - lastRotX) > closeEnoughRot){ 	
						CmdSendSyncVarRotX(ostrichGM.transform.localEulerAngles.x);	
						lastRotX = ostrichGM.transform.localEulerAngles.x;
				}
				if(Mathf.Abs(ostrichGM.transform.localEulerAngles.y - lastRotY) > closeEnoughRot){ 
						CmdSendSyncVarRotY(ostrichGM.transform.localEulerAngles.y);	
						lastRotY = ostrichGM.transform.localEulerAngles.y;
				}
				if(Mathf.Abs(ostrichGM.transform.localEulerAngles.z - lastRotZ) > closeEnoughRot){ 		
						CmdSendSyncVarRotZ(ostrichGM.transform.localEulerAngles.z);	
						lastRotZ = ostrichGM.transform.localEulerAngles.z;
				}

				//velocity
				if(Vector3.Distance(ostrichRB.velocity, lastVel) > 0.1f )
				{
					CmdSendSyncVarVel( ostrichRB.velocity );
					lastVel = ostrichRB.velocity;
				}
			}
		}	
	}

	/// <summary>
	/// Runs on every copy that is not the owner, including the server's copy of a remote player. A
	/// velocity below 0.5 in magnitude is set to zero. Position is eased by 15 times deltaTime,
	/// which at 60 fps covers a quarter of the gap each frame, while rotation is set directly.
	/// </summary>
	void RecieveSyncVars(){
		if(isRidingOstrich && ostrichGM != null)
		{
			Vector3 newPos = new Vector3(posX, posY, posZ);
			Vector3 newRot = new Vector3(rotX, rotY, rotZ);

			if(ostrichRB != null)
			{
				if(vel.magnitude > 0.5f)
				{
					ostrichRB.velocity = vel;
				}else
				{
					ostrichRB.velocity = Vector3.zero;
				}
			}

			ostrichGM.transform.position = Vector3.Lerp(ostrichGM.transform.position, newPos, 15*Time.deltaTime); 
			ostrichGM.transform.localEulerAngles = newRot;

		}	
	}


	/// <summary>
	/// Runs on the server, which broadcasts RpcEnter so that every client except the owner enters
	/// as well.
	/// </summary>
	[Command]
	void CmdEnter(string _ostrichName)
	{
		RpcEnter(_ostrichName);
		// The local player (the host's own) has already entered; a second Enter would lower the weapon holder twice.
		if(isLocalPlayer){return;}
		Enter(_ostrichName);
	}	
	[ClientRpc]
	void RpcEnter(string _ostrichName)
	{
		if(isLocalPlayer){return;}
		Enter(_ostrichName);
	}	

	/// <summary>
	/// Runs on the server and broadcasts RpcExit, which every client except the owner acts on.
	/// </summary>
	[Command]
	public void CmdExit()
	{
		RpcExit();
	}
	[ClientRpc]
	void RpcExit()
	{
		if(isLocalPlayer){return;}
		Exit();
	}


	//Sync Vars
	[Command]
	void CmdSendSyncVarPosXandZ(float x, float z) {
		posX = x;
		posZ = z;
	}
	[Command]
	void CmdSendSyncVarPosY(float y) {
		posY = y;
	}

	[Command]
	void CmdSendSyncVarRotX(float x) {
		rotX = x;
	}
	[Command]
	void CmdSendSyncVarRotY(float y) {
		rotY = y;
	}
	[Command]
	void CmdSendSyncVarRotZ(float z) {
		rotZ = z;
	}

	[Command]
	void CmdSendSyncVarVel(Vector3 _vel) {
		vel = _vel;
	}

	[Command]
	void CmdSetAnimOnServerToSync(string _animPramName, bool _On){
		ostrichAnim.SetBool(_animPramName, _On);
	}
}
