/*
 * Drives a parachuted crate: while it falls, the server checks for ground below it each frame,
 * lands it locally on contact and broadcasts RpcHasLanded so clients land it with the server's
 * push direction and crate position. Landing enables SyncTransCust2, releases the spring joint,
 * pushes the chute aside for 2.7 seconds, removes the chute after 10 and schedules server-side
 * destruction. OpenCrate swaps the intact model for loose pieces and, on the server, spawns a
 * random loot set and destroys the crate 10 seconds later. Commands and RPCs are routed through
 * ids registered in the static constructor.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ParaCrate : NetworkBehaviour {
	public GameObject[] Chute;
	public Transform SpawnTransM4,SpawnTransPogo;
	public Transform RaycastTransZ;
	public GameObject CrateStatic,CrateBroken,CrateBone;
	public Rigidbody[] CrateWood;
	public Rigidbody rbCenter;
	public Rigidbody[] rbRing1,rbRing2;
	public LayerMask mask;
	public AudioSource BreakAudio,FabricAudio;
	public GameObject[] SpawnPrefabsAray;
	//local prop
	private bool isLanded;
	private Vector3 ShootPushOnLandDirection;
	private bool isAlreadyOpened;
	public int health = 30;
	private bool isPushing = true;
	/// <summary>
	/// Seconds from landing until the server destroys the crate: 300 is five minutes.
	/// </summary>
	private int destroyAfterSeconds = 300; //5min
    /// <summary>
    /// These ids are set in the static constructor and tag each command or RPC message so the
    /// receiver can route it.
    /// </summary>
    private static int kCmdCmdDestoryObject;
    private static int kCmdCmdHasLanded;
    private static int kRpcRpcHasLanded;
    private static int kCmdCmdSpawnItemInCrate;

	// Use this for initialization
	void Start () {
		// Replaces whatever CrateWood held with the Rigidbodies under CrateBroken, which OpenCrate
		// later scatters.
		CrateWood = CrateBroken.GetComponentsInChildren<Rigidbody>();
		//we set some initial values for the parachute to land correct head
		rbCenter.drag =8;
		rbCenter.mass = 1;
		foreach (Rigidbody rb in rbRing1) {
			rb.drag = 5;
			rb.mass =1;
		}

		foreach (Rigidbody rb in rbRing2) {
			rb.drag = 3;
			rb.mass = 1;
		}

		// Integer Random.Range gives x and z from -40 to 39, with y fixed at 30; clients replace
		// their own pick with the server's when RpcHasLanded arrives.
		ShootPushOnLandDirection = new Vector3(Random.Range(-40, 40), 30, Random.Range(-40, 40));

		if (!isServer) {
			return;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Only the server detects landing and applies the push; clients land when the RPC arrives.
		if (!isServer) {
			return;
		}


		if (isLanded) {
			PushShootAsideOnLanding();

		} else {
			BoxCheckCheckForLanding(); //check for ground vie raycast
		}
	}

	void DestroyChute(){
		foreach (GameObject pc in Chute) {
			Destroy (pc);
		}
	}

	[Command]
	void CmdDestoryObject()
	{
		NetworkServer.Destroy(gameObject);
	}

	//Custom raycast function to set crate landing status
	void BoxCheckCheckForLanding(){
		// Half extents of 0.5 make a 1x1x1 box at RaycastTransZ that only hits layers in mask;
		// CrateLands sets isLanded, so this check stops after the first hit.
		if (Physics.CheckBox(RaycastTransZ.position,new Vector3(0.5F,0.5F,0.5F),RaycastTransZ.rotation,mask))
		{
			
			CrateLands();
			// Sends the server's push vector and the SpawnTransM4 position on to clients through
			// RpcHasLanded.
			CallCmdHasLanded(SpawnTransM4.position); //but only send command on server

		}
	}

	void PushShootAsideOnLanding(){
        //ifpuching we push away
		if (isPushing) {
			// Applied every server frame until CancelPush fires: a direction of (20,30,-10) at a
			// 0.02 s frame gives a force of (80,120,-40).
			rbCenter.AddForce (ShootPushOnLandDirection * 200 * Time.deltaTime, ForceMode.Force);
		}
	}

	void CancelPush(){
		isPushing = false;
		FabricAudio.Play ();
	}

	void  CrateLands(){
		//free the sync trans
		GetComponent<SyncTransCust2> ().enabled = true;
		// Removing the SpringJoint releases CrateStatic from the chute.
		Destroy (CrateStatic.GetComponent<SpringJoint> ());
		isLanded = true;
		//start Push invoking when land
		Invoke ("CancelPush", 2.7f);
		FabricAudio.Play ();
		// The bone is unparented and given its own 0.2 cube collider and a Rigidbody with drag 3,
		// so it moves on its own.
		CrateBone.transform.parent = null;
		CrateBone.AddComponent<BoxCollider>();
		CrateBone.GetComponent<BoxCollider>().size = new Vector3(0.2F, 0.2F, 0.2F);
		CrateBone.AddComponent<Rigidbody>();
		CrateBone.GetComponent<Rigidbody>().drag = 3;

		CrateStatic.GetComponent<Rigidbody>().mass = 50;

		//tag the colliders of box

		foreach (Collider cl in CrateStatic.GetComponentsInChildren<Collider>())
		{
			// Every collider under CrateStatic is tagged CrateOpen once the crate has landed.
			cl.tag = "CrateOpen";
		}


		//destroy the chute after a moment, it is just visual sfx
		Invoke("DestroyChute",10);


		//destroy container on clientsonce we rdy
		if (isServer)
		{
			// Only the server schedules removal; NetworkServer.Destroy removes the object on
			// clients too.
			Invoke("DestoryCrateOnServer", destroyAfterSeconds);
		}
	}

	public  void OpenCrate(){
		// isAlreadyOpened makes any repeat call on this instance do nothing.
		if (isAlreadyOpened) {
			return;
		}

		//visual stuff all
		CrateBroken.transform.parent = transform;
		CrateStatic.SetActive (false);
		CrateBroken.SetActive (true);

		//apply force to all boxes of our crate asset
		foreach (Rigidbody rb in CrateWood){
			//set inital vel for replacing box changes
			rb.velocity = CrateStatic.GetComponent<Rigidbody>().velocity;
			// Each piece first takes the intact crate's velocity, then gets a random integer
			// impulse from -5 to 4 on x and z and -3 to 4 on y.
			rb.AddForce (new Vector3 (Random.Range (-5, 5), Random.Range(-3, 5), Random.Range(-5, 5)), ForceMode.Impulse);
		}

		//play sfx of breaking
		BreakAudio.Play();
		isAlreadyOpened = true;
		//server only does spawn
		if (isServer) {

            //use command command, some confusion here
            CallCmdSpawnItemInCrate();
            // Invoke calls the method by name on the server after 10 seconds, without a network
            // message.
            Invoke("CmdDestoryObject", 10);
		}
	}

    [Command]
    void CmdHasLanded(Vector3 _cratePos)
    {
        // Clients receive the server's own ShootPushOnLandDirection, not any value from the
        // caller.
        CallRpcHasLanded(ShootPushOnLandDirection,_cratePos);
    }

    [ClientRpc]
    void RpcHasLanded(Vector3 pushVec,Vector3 _cratePos)
    {
        // The server already ran CrateLands in BoxCheckCheckForLanding, so a host skips the RPC to
        // avoid landing twice.
        if (isServer)
        {
            return;
        }

        //AL CLIENTS DO:
        ShootPushOnLandDirection = pushVec;
        CrateLands();
        // Runs after CrateLands, so the crate is snapped to the server's position once it has been
        // released.
        CrateStatic.transform.position = _cratePos;
    }

    [Command]
    void CmdSpawnItemInCrate()
    {
        // Integer Random.Range(0, 2) yields 0 or 1 with equal chance.
        int chooseItem = Random.Range(0, 2);
        //spawn a m4
       if (chooseItem == 0)
        {
            // Slot 0 spawns at SpawnTransM4 with a tiny x/y jitter and the crate's velocity,
            // followed by two or three slot 2 objects, since Random.Range(2, 4) gives 2 or 3.
            var spawnM4 = (GameObject)Instantiate(SpawnPrefabsAray[0], SpawnTransM4.position + new Vector3(Random.Range(-0.01f, 0.01f), Random.Range(-0.01f, 0.01f)), SpawnTransM4.rotation);
            spawnM4.GetComponent<Rigidbody>().velocity = CrateStatic.GetComponent<Rigidbody>().velocity;
            NetworkServer.Spawn(spawnM4);
            var maxI = Random.Range(2,4);
            for (int i = 0; i < maxI; i++)
            {
                var spawnM41 = (GameObject)Instantiate(SpawnPrefabsAray[2], SpawnTransM4.position + new Vector3(Random.Range(-0.01f, 0.01f), Random.Range(-0.01f, 0.01f), Random.Range(-0.01f, 0.01f)), SpawnTransM4.rotation);
                NetworkServer.Spawn(spawnM41);
            }
        }


       if(chooseItem == 1)
        {
            //pogo
            var spawnRJ = (GameObject)Instantiate(SpawnPrefabsAray[3], SpawnTransPogo.position + new Vector3(Random.Range(-0.01f, 0.01f), Random.Range(-0.01f, 0.01f)), SpawnTransPogo.rotation);
            spawnRJ.GetComponent<Rigidbody>().velocity= CrateStatic.GetComponent<Rigidbody>().velocity;
            NetworkServer.Spawn(spawnRJ);
            var maxI = Random.Range(2, 4);
            for (int i = 0; i < maxI; i++)
            {
                var spawnM41 = (GameObject)Instantiate(SpawnPrefabsAray[2], SpawnTransM4.position + new Vector3(Random.Range(-0.01f, 0.01f), Random.Range(-0.01f, 0.01f), Random.Range(-0.01f, 0.01f)), SpawnTransM4.rotation);
                NetworkServer.Spawn(spawnM41);
            }
        }
    }




    //ONLY SERVER FUNCTIONS
    void DestoryCrateOnServer(){
		NetworkServer.Destroy (this.gameObject);
	}

    private void UNetVersion()
    {
    }

    /// <summary>
    /// Incoming command handlers run only when a server is active; they read any arguments in the
    /// order the sender wrote them.
    /// </summary>
    protected static void InvokeCmdCmdDestoryObject(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdDestoryObject called on client.");
            return;
        }
        ((ParaCrate)obj).CmdDestoryObject();
    }

    protected static void InvokeCmdCmdHasLanded(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdHasLanded called on client.");
            return;
        }
        ((ParaCrate)obj).CmdHasLanded(reader.ReadVector3());
    }

    protected static void InvokeCmdCmdSpawnItemInCrate(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("Command CmdSpawnItemInCrate called on client.");
            return;
        }
        ((ParaCrate)obj).CmdSpawnItemInCrate();
    }

    /// <summary>
    /// On the server this calls the command directly; a remote client writes the header, the
    /// command id and netId, and sends on channel 0.
    /// </summary>
    public void CallCmdDestoryObject()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdDestoryObject called on server.");
            return;
        }
        if (isServer)
        {
            CmdDestoryObject();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdDestoryObject);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        this.SendCommandInternal(networkWriter, 0, "CmdDestoryObject");
    }

    public void CallCmdHasLanded(Vector3 _cratePos)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdHasLanded called on server.");
            return;
        }
        if (isServer)
        {
            CmdHasLanded(_cratePos);
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdHasLanded);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        // The argument follows the netId, and InvokeCmdCmdHasLanded reads it back with
        // ReadVector3.
        networkWriter.Write(_cratePos);
        this.SendCommandInternal(networkWriter, 0, "CmdHasLanded");
    }

    public void CallCmdSpawnItemInCrate()
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("Command function CmdSpawnItemInCrate called on server.");
            return;
        }
        if (isServer)
        {
            CmdSpawnItemInCrate();
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)5);
        networkWriter.WritePackedUInt32((uint)kCmdCmdSpawnItemInCrate);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        this.SendCommandInternal(networkWriter, 0, "CmdSpawnItemInCrate");
    }

    protected static void InvokeRpcRpcHasLanded(NetworkBehaviour obj, NetworkReader reader)
    {
        if (!NetworkClient.active)
        {
            Debug.LogError("RPC RpcHasLanded called on server.");
            return;
        }
        ((ParaCrate)obj).RpcHasLanded(reader.ReadVector3(), reader.ReadVector3());
    }

    public void CallRpcHasLanded(Vector3 pushVec, Vector3 _cratePos)
    {
        if (!NetworkServer.active)
        {
            Debug.LogError("RPC Function RpcHasLanded called on client.");
            return;
        }
        NetworkWriter networkWriter = new NetworkWriter();
        networkWriter.Write((short)0);
        networkWriter.Write((short)2);
        networkWriter.WritePackedUInt32((uint)kRpcRpcHasLanded);
        networkWriter.Write(GetComponent<NetworkIdentity>().netId);
        networkWriter.Write(pushVec);
        networkWriter.Write(_cratePos);
        this.SendRPCInternal(networkWriter, 0, "RpcHasLanded");
    }

    /// <summary>
    /// Registers each command and RPC handler under its id, and registers the behaviour with
    /// NetworkCRC on channel 0.
    /// </summary>
    static ParaCrate()
    {
        kCmdCmdDestoryObject = 194140240;
        NetworkBehaviour.RegisterCommandDelegate(typeof(ParaCrate), kCmdCmdDestoryObject, new CmdDelegate(InvokeCmdCmdDestoryObject));
        kCmdCmdHasLanded = 1511308385;
        NetworkBehaviour.RegisterCommandDelegate(typeof(ParaCrate), kCmdCmdHasLanded, new CmdDelegate(InvokeCmdCmdHasLanded));
        kCmdCmdSpawnItemInCrate = 1677071507;
        NetworkBehaviour.RegisterCommandDelegate(typeof(ParaCrate), kCmdCmdSpawnItemInCrate, new CmdDelegate(InvokeCmdCmdSpawnItemInCrate));
        kRpcRpcHasLanded = -81622709;
        NetworkBehaviour.RegisterRpcDelegate(typeof(ParaCrate), kRpcRpcHasLanded, new CmdDelegate(InvokeRpcRpcHasLanded));
        NetworkCRC.RegisterBehaviour("ParaCrate", 0);
    }

    /// <summary>
    /// There are no SyncVars, so nothing is serialized and false is returned.
    /// </summary>
    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
        return false;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
    }
	

}
