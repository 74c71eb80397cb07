/*
 * Lets a networked player drive a go-cart. On the owning client, Update reads input and sets
 * motor, brake and steer values on the cart's four wheel colliders. Every other copy of that
 * player moves the cart toward the position, rotation and steering values it receives as SyncVars.
 * Entering copies the wheel and rigidbody references from the cart's Vehicle_GoCart component,
 * parents the player to the cart, and turns off the cart's own control and network transform;
 * exiting reverses these steps. The owning client enters or exits directly, then relays the change
 * through a Command to an Rpc, which skips the local player so it is not applied twice.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Player_Vehicle_GoCart : NetworkBehaviour {

    [Header("-----GoCart VARS-----")]
    public GameObject goCart;
    /// <summary>
    /// Set by EnterGoCart and cleared by ExitGoCart; the wheel collider, wheel renderer and
    /// rigidbody fields below are copied from it on entry.
    /// </summary>
    public Vehicle_GoCart goCartScript; //Important is what the player can pilot
    public WheelCollider wColFL;
    public WheelCollider wColFR;
    public WheelCollider wColBL;
    public WheelCollider wColBR;
    public GameObject wRenFL;
    public GameObject wRenFR;
    public GameObject wRenBL;
    public GameObject wRenBR;
    public Rigidbody rbGoCart;
    /// <summary>
    /// Gates ControlGoCart, SendSyncVars and which branch of CheckIfPlayerIsTryingToEnter can fire;
    /// set only at the end of EnterGoCart and cleared in ExitGoCart.
    /// </summary>
    public bool isDrivingGoCart = false;

    float motorForce = 200;
    /// <summary>
    /// topSpeed and topSpeedReverse bound relVelocity.z; past either limit ControlGoCart stops
    /// driving the wheels and applies the resting brake.
    /// </summary>
    float topSpeed = 15.0f;
    float topSpeedReverse = -5.0f;
    float steerAngle = 40;
    /// <summary>
    /// brakeTorqueGoCart is used when the player presses against the current direction of travel;
    /// brakeTorqueResting is used when no drive button is held or a speed limit is exceeded.
    /// </summary>
    float brakeTorqueGoCart = 100;
    float brakeTorqueResting = 15;
    /// <summary>
    /// Written only through CmdSendSyncVarVel; lastVel is the value last sent, so SendSyncVars
    /// resends only after a change of more than 0.1.
    /// </summary>
    [SyncVar] public Vector3 vel = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 lastVel = new Vector3(0.0f, 0.0f, 0.0f);
    /// <summary>
    /// The cart's velocity in the player's local axes, which follow the cart while the player is
    /// parented to it, so z is forward speed: positive forward, negative in reverse.
    /// </summary>
    [SerializeField] Vector3 relVelocity;
    /// <summary>
    /// Each SyncVar is assigned on the server by its Cmd method; the matching last field holds the
    /// value this client last sent, so SendSyncVars can skip small changes.
    /// </summary>
    [SyncVar] public float posX;
    private float lastPosX;
    [SyncVar] public float posY;
    private float lastPosY;
    [SyncVar] public float posZ;
    private float lastPosZ;
    [SyncVar] public float rotX;
    private float lastRotX;
    [SyncVar] public float rotY;
    private float lastRotY;
    [SyncVar] public float rotZ;
    private float lastRotZ;
    [SyncVar] public float steeringAngleY;
    private float lastSteeringAngleY = 0.0f;

    /// <summary>
    /// SendSyncVars thresholds: a position axis must move more than 0.1 units, and an angle more
    /// than 3 degrees, before it is sent again.
    /// </summary>
    private float closeEnoughPos = 0.1f;
    private float closeEnoughRot = 3.0f;
    /// <summary>
    /// True for one second after entering or exiting, so a held Use button, which GetButton reports
    /// on every frame, cannot reverse the action on the next frame.
    /// </summary>
    private bool delayExitEnter = false;
    private Player_AimWhileDrivingOrRiding playerAimWhileDrivingScript;

    // Use this for initialization
    void Start () {
        playerAimWhileDrivingScript = GetComponent<Player_AimWhileDrivingOrRiding>();
    }
	
	// Update is called once per frame
	void Update () {
        // ControlGoCart uses this frame's input before the enter/exit check can change
        // isDrivingGoCart, and SendSyncVars then reports the resulting cart state.
        if (isLocalPlayer) //if local player, controll the gocart pass that to othet clients. Also send syncvars
        {
            ControlGoCart();
            CheckIfPlayerIsTryingToEnter();
            SendSyncVars();
        }
        else
        { //if not local player, recieve syncvars and sync
            RecieveSyncVars();
        }

        //match wheel renders to colliders
        MatchWheelRendersToColliders();
    }

    /// <summary>
    /// Runs on every copy, so steering received through RecieveSyncVars is visible on remote
    /// clients too; it turns the front wheel renderers about local Y to wColFL's steer angle.
    /// </summary>
    private void MatchWheelRendersToColliders()
    {
        //match wheel renders to colliders
        if (goCart != null)
        {
            wRenFL.transform.localEulerAngles = new Vector3(0, wColFL.steerAngle, 0);
            wRenFR.transform.localEulerAngles = new Vector3(0, wColFL.steerAngle, 0);
        }
    }

    private void ControlGoCart()
    {
        if (isDrivingGoCart)
        {
            relVelocity = transform.InverseTransformDirection(rbGoCart.velocity);
            //add forward control
            if (Input.GetButton("Forward") && relVelocity.z < topSpeed)
            {
                // Forward while still rolling backward faster than 0.5 brakes instead of driving.
                // For example, relVelocity.z = -2 applies brakeTorqueGoCart to all four wheels; at
                // -0.3 the brakes release and motorForce drives the wheels.
                if (relVelocity.z < -0.5f)
                {
                    wColFL.brakeTorque = brakeTorqueGoCart;
                    wColFR.brakeTorque = brakeTorqueGoCart;
                    wColBL.brakeTorque = brakeTorqueGoCart;
                    wColBR.brakeTorque = brakeTorqueGoCart;
                }
                else
                {
                    wColFL.brakeTorque = 0;
                    wColFR.brakeTorque = 0;
                    wColBL.brakeTorque = 0;
                    wColBR.brakeTorque = 0;

                    wColFL.motorTorque = motorForce;
                    wColFR.motorTorque = motorForce;
                    wColBL.motorTorque = motorForce;
                    wColBR.motorTorque = motorForce;
                }
            }

            //add reverse control
            if (Input.GetButton("Backwards") && relVelocity.z > topSpeedReverse)
            {
                // Mirrors the forward case: Backwards while moving forward faster than 0.5 brakes;
                // otherwise negative torque drives the cart in reverse, down to topSpeedReverse
                // (-5).
                if (relVelocity.z > 0.5f)
                {
                    wColFL.brakeTorque = brakeTorqueGoCart;
                    wColFR.brakeTorque = brakeTorqueGoCart;
                    wColBL.brakeTorque = brakeTorqueGoCart;
                    wColBR.brakeTorque = brakeTorqueGoCart;
                }
                else
                {
                    wColFL.brakeTorque = 0;
                    wColFR.brakeTorque = 0;
                    wColBL.brakeTorque = 0;
                    wColBR.brakeTorque = 0;

                    wColFL.motorTorque = -motorForce;
                    wColFR.motorTorque = -motorForce;
                    wColBL.motorTorque = -motorForce;
                    wColBR.motorTorque = -motorForce;
                }
            }
            


            //add left and right control
            if (Input.GetButton("Strafe Left") && !Input.GetButton("Strafe Right"))
            {
                wColFL.steerAngle = -steerAngle;
                wColFR.steerAngle = -steerAngle;
            }
            if (Input.GetButton("Strafe Right") && !Input.GetButton("Strafe Left"))
            {
                wColFL.steerAngle = steerAngle;
                wColFR.steerAngle = steerAngle;
            }

            //straiten the wheels
            if (!Input.GetButton("Strafe Right") && !Input.GetButton("Strafe Left"))
            {
                wColFL.steerAngle = 0;
                wColFR.steerAngle = 0;
            }

            //if not moving, apply resting brakes
            if (!Input.GetButton("Forward") && !Input.GetButton("Backwards") || (relVelocity.z > topSpeed || relVelocity.z < topSpeedReverse))
            {
                wColFL.brakeTorque = brakeTorqueResting;
                wColFR.brakeTorque = brakeTorqueResting;
                wColBL.brakeTorque = brakeTorqueResting;
                wColBR.brakeTorque = brakeTorqueResting;

                wColFL.motorTorque = 0;
                wColFR.motorTorque = 0;
                wColBL.motorTorque = 0;
                wColBR.motorTorque = 0;
            }
        }
    }

    /// <summary>
    /// GameObject.Find returns a single match by name, so peers settle on the same cart only if its
    /// name is unique. This runs on the entering client, on the server through CmdEnterGoCart, and
    /// on other clients through RpcEnterGoCart.
    /// </summary>
    public void EnterGoCart(string _gocartName)
    {
        goCart = GameObject.Find(_gocartName);
        if (goCart == null)
        {
            Debug.LogError("Can't find gocart by name");
            DebugConsole.Log("Can't find gocart by name");
            return;
        }

        //Activate the script for aiming while digin a gocart
        playerAimWhileDrivingScript.enabled = true;
        playerAimWhileDrivingScript.SetValsForDriveGoCart(true);

        goCartScript = goCart.GetComponent<Vehicle_GoCart>();

        //get all the info we need
        rbGoCart = goCartScript.rb;
        wColFL = goCartScript.wColFL;
        wColFR = goCartScript.wColFR;
        wColBL = goCartScript.wColBL;
        wColBR = goCartScript.wColBR;
        wRenFL = goCartScript.wRenFL;
        wRenFR = goCartScript.wRenFR;
        wRenBL = goCartScript.wRenBL;
        wRenBR = goCartScript.wRenBR;


        // A disabled Vehicle_GoCart also marks the cart as taken: CheckIfPlayerIsTryingToEnter
        // only enters carts whose script is enabled.
        goCart.GetComponent<Vehicle_GoCart>().enabled = false; //turn off contorl script for gocart (needed for host, otherwise it will throw errors)
        goCart.GetComponent<NetworkTranform_Custom>().isOn = false; //turn off network sync during drive
        transform.position = goCartScript.driverAttachTrans.position;
        transform.rotation = goCartScript.driverAttachTrans.rotation;
        // While the player is parented, moving the cart moves the player; the kinematic rigidbody
        // set below keeps physics from acting on the seated player.
        transform.parent = goCart.transform; //parent the player to the gocart (for easy sync)
        GetComponentInChildren<Player_Animation>().PlaySound(0, false);
        if (isLocalPlayer)
        {
            GetComponent<PlayerMovement>().enabled = false; //turn of regular player controlls
        }
        GetComponent<Rigidbody>().isKinematic = true;

        //Ignore any collisions w/ the go cart
        foreach (Collider c in GetComponentsInChildren<Collider>())
        {
            foreach (Collider c2 in goCart.GetComponents<Collider>())
            {
                Physics.IgnoreCollision(c, c2, true);
            }
        }

        isDrivingGoCart = true; //this is true so I can turn it on and off
    }

    /// <summary>
    /// Works on the goCart stored by EnterGoCart; if that is null, it only logs and returns.
    /// </summary>
    public void ExitGoCart(string _gocartName)
    {
        if(goCart == null)
        {
            Debug.LogError("Can't find gocart by name EXIT");
            DebugConsole.Log("Can't find gocart by name EXIT");
            return;
        }

        //Disable the script for aiming while driving
        playerAimWhileDrivingScript.enabled = false;
        playerAimWhileDrivingScript.SetValsForDriveGoCart(false);

        goCart.GetComponent<NetworkTranform_Custom>().isOn = true; //turn network sync back on
        transform.parent = null;
        // Unparenting first means the zero localEulerAngles below leave the player upright in
        // world space, placed at the seat position.
        transform.position = goCartScript.driverAttachTrans.position;
        transform.localEulerAngles = new Vector3(0, 0, 0);
        if (isLocalPlayer)
        {
            GetComponent<PlayerMovement>().enabled = true; //turn regular player controlls back on
        }
        // Re-enables colliders on the player's root object only; colliders on child objects keep
        // whatever state they had.
        Collider[] allColsOnEjectedPlayer = GetComponents<Collider>();
        foreach(Collider c in allColsOnEjectedPlayer)
        {
            c.enabled = true;
        }
        GetComponent<Rigidbody>().isKinematic = false;

        //Restore collisions w/ the go cart
        foreach (Collider c in GetComponentsInChildren<Collider>())
        {
            foreach (Collider c2 in goCart.GetComponents<Collider>())
            {
                Physics.IgnoreCollision(c, c2, false);
            }
        }

        isDrivingGoCart = false;
        // This must run before rbGoCart is set to null a few lines below.
        GetComponent<Rigidbody>().velocity = rbGoCart.velocity; //let the player keep the velocity when getting off
        goCartScript = null;
        rbGoCart = null;
        wColFL = null;
        wColFR = null;
        wColBL = null;
        wColBR = null;
        // Re-enabling Vehicle_GoCart makes the cart available to CheckIfPlayerIsTryingToEnter
        // again.
        goCart.GetComponent<Vehicle_GoCart>().enabled = true;
        goCart = null;
    }

    private void CheckIfPlayerIsTryingToEnter()
    {
        if (Input.GetButton("Use") && !isDrivingGoCart && !delayExitEnter) //if pressing "E" and im not in a gocart
        {
            //get the first gocart in reach that nobody drives (its control script is off while driven)
            Vehicle_GoCart[] vehicleGoCartScripts = FindObjectsOfType<Vehicle_GoCart>();
            foreach(Vehicle_GoCart v in vehicleGoCartScripts)
            {
                // Measures from the player to the cart's pivot, within 2 units; the first match in
                // FindObjectsOfType order wins, and that list is not sorted by distance.
                if (v.enabled && Vector3.Distance(transform.position, v.transform.position) < 2.0f)
                {
                    // Enters locally first, then asks the server, which enters on its own copy and
                    // has the other clients do the same through the Rpc.
                    EnterGoCart(v.gameObject.name); //enter gocart
                    CmdEnterGoCart(v.gameObject.name); //tell server to tell everyone else I'm entering the gocart
                    delayExitEnter = true; //start delay
                    // Invoke finds the method by its name string, so renaming DelayRenterOrExit
                    // would silently leave delayExitEnter stuck at true.
                    Invoke("DelayRenterOrExit", 1.0f); //start delay
                    break;
                }
            }
        }

        // The delay flag set by the enter branch above stops this branch, in the same call, from
        // exiting the cart just entered.
        if (Input.GetButton("Use") && isDrivingGoCart && !delayExitEnter) //if pressing "E" and im in a gocart
        {
            // The Command is sent first because ExitGoCart sets goCart to null, so reading
            // goCart.name after that call would fail.
            CmdExitGoCart(goCart.name); //tell the server and everyone else I'm leaving the gocart
            ExitGoCart(goCart.name);
            delayExitEnter = true; //start delay
            Invoke("DelayRenterOrExit", 1.0f); //start delay
        }
    }

    private void DelayRenterOrExit()
    {
        delayExitEnter = false; //end delay
    }

    private void SendSyncVars()
    {
        //if im driving the gocart send my sync vars to others (if they have changed)
        if (isDrivingGoCart)
        {
            // X and Z are sent together in one Command when either has drifted more than
            // closeEnoughPos from its last sent value; both last values are then updated.
            if(Mathf.Abs(goCart.transform.position.x - lastPosX) > closeEnoughPos || Mathf.Abs(goCart.transform.position.z - lastPosZ) > closeEnoughPos)
            {
                CmdSendSyncVarPosXandZ(goCart.transform.position.x, goCart.transform.position.z);
                lastPosX = goCart.transform.position.x;
                lastPosZ = goCart.transform.position.z;
            }

            if(Mathf.Abs(goCart.transform.position.y - lastPosY) > closeEnoughPos)
            {
                CmdSendSyncVarPosY(goCart.transform.position.y);
                lastPosY = goCart.transform.position.y;
            }

            // Angles are read as localEulerAngles, and RecieveSyncVars writes them back the same
            // way.
            if(Mathf.Abs(goCart.transform.localEulerAngles.x - lastRotX) > closeEnoughRot)
            {
                CmdSendSyncVarRotX(goCart.transform.localEulerAngles.x);
                lastRotX = goCart.transform.localEulerAngles.x;
            }

            if(Mathf.Abs(goCart.transform.localEulerAngles.y - lastRotY) > closeEnoughRot)
            {
                CmdSendSyncVarRotY(goCart.transform.localEulerAngles.y);
                lastRotY = goCart.transform.localEulerAngles.y;
            }

            if(Mathf.Abs(goCart.transform.localEulerAngles.z - lastRotZ) > closeEnoughRot)
            {
                CmdSendSyncVarRotZ(goCart.transform.localEulerAngles.z);
                lastRotZ = goCart.transform.localEulerAngles.z;
            }

            // Only the front-left angle is sent, because ControlGoCart always gives both front
            // wheels the same angle.
            if(Mathf.Abs(wColFL.steerAngle - lastSteeringAngleY) > closeEnoughRot)
            {
                CmdSendSyncVarSteering(wColFL.steerAngle);
                lastSteeringAngleY = wColFL.steerAngle;
            }

            if (Vector3.Distance(rbGoCart.velocity, lastVel) > 0.1f)
            {
                CmdSendSyncVarVel(rbGoCart.velocity);
                lastVel = rbGoCart.velocity;
            }
        }
    }

    /// <summary>
    /// Position moves 15 × deltaTime of the remaining gap each frame; at 60 fps that is a quarter
    /// of the distance per frame. Rotation snaps straight to the received angles.
    /// </summary>
    private void RecieveSyncVars()
    {
        // Until an enter message has set goCart on this copy, there is nothing to move.
        if(goCart == null)
        {
            return;
        }

        //Sync pos
        Vector3 posToLerpTo = new Vector3(posX, posY, posZ);
        Vector3 rotToLerpTo = new Vector3(rotX, rotY, rotZ);
        goCart.transform.position = Vector3.Lerp(goCart.transform.position, posToLerpTo, 15.0f * Time.deltaTime);
        goCart.transform.localEulerAngles = rotToLerpTo;

        //Sync network steeringAngle
        wColFL.steerAngle = Mathf.Lerp(wColFL.steerAngle, steeringAngleY, 15.0f * Time.deltaTime);
        wColFR.steerAngle = Mathf.Lerp(wColFR.steerAngle, steeringAngleY, 15.0f * Time.deltaTime);
    }

    [Command]
    void CmdEnterGoCart(string _goCartName)
    {
        // Runs on the server's copy of this player: the Rpc reaches every client, and the direct
        // call makes the server's own copy enter.
        RpcEnterGoCart(_goCartName);
        EnterGoCart(_goCartName);
    }

    [ClientRpc]
    void RpcEnterGoCart(string _goCartName)
    {
        // The owning client already entered in CheckIfPlayerIsTryingToEnter.
        if (isLocalPlayer)
        {
            return;
        }
        EnterGoCart(_goCartName);
    }

    [Command]
    void CmdExitGoCart(string _goCartName)
    {
        RpcExitGoCart(_goCartName);
    }

    [ClientRpc]
    void RpcExitGoCart(string _goCartName)
    {
        // The owning client already exited in CheckIfPlayerIsTryingToEnter.
        if (isLocalPlayer)
        {
            return;
        }
        ExitGoCart(_goCartName);
    }

    //------------------------------------------------------------------SYNC VARS------------------------------------
    [Command]
    void CmdSendSyncVarPosXandZ(float x, float z)
    {
        // Assigning a SyncVar on the server makes UNet send the new value to the clients, where
        // RecieveSyncVars reads it.
        posX = x;
        posZ = z;
    }
    [Command]
    void CmdSendSyncVarPosY(float y)
    {
        posY = y;
    }
    [Command]
    void CmdSendSyncVarRotX(float x)
    {
        rotX = x;
    }
    [Command]
    void CmdSendSyncVarRotY(float y)
    {
        rotY = y;
    }
    [Command]
    void CmdSendSyncVarRotZ(float z)
    {
        rotZ = z;
    }
    [Command]
    void CmdSendSyncVarSteering(float _steerAngleY)
    {
        // Applied by RecieveSyncVars, which lerps both front wheel colliders toward this angle.
        steeringAngleY = _steerAngleY;
    }
    [Command]
    void CmdSendSyncVarVel(Vector3 _vel)
    {
        vel = _vel;
    }
}
