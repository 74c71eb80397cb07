using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;

/// <summary>
/// Server-side spawner for biplanes, clouds and para crates; the Call* methods below route commands
/// either directly on the host or over the network.
/// </summary>
public class Scene_Spawner : NetworkBehaviour {

	// AIRPLANE - SPAWNER
	public GameObject biplanePrefab;
	public Transform[] biplaneSpawnPoints;
	public int biplaneSpawnerCounter = 1;
	
	// CLOUD SPAWNER
	public GameObject cloudPrefab;
	private int numOfClouds = 0;
	/// <summary>
	/// Neither cloud counter is read, so they cap nothing.
	/// </summary>
	private int maxNumOfClouds = 6;

	// PARA CRATE SPAWNER
	public GameObject ParaCratePrefab;
	private int numOfParaCrate = 0;
	private int maxNumOfParaCrate = 20;

	// NETWORK COMMAND IDS
	private static int kCmdCmdSpawnBiplane;
	private static int kCmdCmdSpawnCloud;
	private static int kCmdCmdSpawnParaCrate;



	// Use this for initialization
	void Start () {

		// Spawning runs only on the server; clients receive the objects through
		// NetworkServer.Spawn.
		if (!isServer) {
				return;
			}
		// AIRPLANE - SPAWNER
		InvokeRepeating("ShouldServerRespawnAnotherAirplane", 10f, 10f);
		foreach (Transform spawnPos in biplaneSpawnPoints) {
			CallCmdSpawnBiplane(spawnPos.position ,spawnPos.rotation);
		}
	}
	
	// Update is called once per frame
	void Update () {

	
	}
	
	
	// AIRPLANE - SPAWNER
	[Command]
	void CmdSpawnBiplane(Vector3 _spawnPos ,Quaternion _spawnRot) {
		if (!isServer) {
			return;
		}
		
		GameObject biplane = (GameObject)Instantiate(biplanePrefab ,_spawnPos ,_spawnRot);
		NetworkServer.Spawn(biplane);
	}
	
	
	
	
	/// SERVER - Checks how many biplanes are left, and respawns at spawn points away from the remaining ones
	void ShouldServerRespawnAnotherAirplane () {
		if (!isServer) {
			return;
		}
		
		// Counts live biplanes in the scene; two or more means no respawn this tick.
		Biplane[] biplaneList = GameObject.FindObjectsOfType<Biplane>();
		
		if (biplaneList.Length >= 2) {
			return;
		}
		
		foreach (Transform spawnPos in  biplaneSpawnPoints) {
			
			// Re-counted per spawn point because a spawn made at an earlier point changes the
			// total.
			biplaneList = GameObject.FindObjectsOfType<Biplane>();
			bool isRespawnAllowed = false;
			
			if (biplaneList.Length < 2) {
				// With no biplanes left the point is free; else a spawn happens once per
				// remaining biplane that is more than 20 units from the point.
				if (biplaneList.Length == 0) {
					CallCmdSpawnBiplane(spawnPos.position ,spawnPos.rotation);
				}
				foreach (Biplane biplaneObject in biplaneList) {
					
					if (Vector3.Distance(biplaneObject.transform.position, spawnPos.position) > 20f) {
						isRespawnAllowed = true;
					}
					if (isRespawnAllowed) {
						CallCmdSpawnBiplane(spawnPos.position ,spawnPos.rotation);
						
					}
				}
			}
		}
	}
	
	
	// ==============================================================================================================
	// CLOUD SPAWNER
	[Command]
	void CmdSpawnCloud ()
	{
		if (!isServer) {
			return;
		}
		
		// Clouds start at x 500 to 550, height 120 to 220 and z -500 to 500; the int overload of
		// Random.Range excludes the upper bound.
		GameObject cloud = (GameObject)Instantiate (cloudPrefab, new Vector3 (Random.Range (500, 550), Random.Range (120, 220), Random.Range (-500, 500)), transform.rotation);

		
		// One factor scales all three axes to keep proportions; for example 0.5 turns a 240 × 100
		// × 200 base into 120 × 50 × 100.
		float cloudScaleMod = Random.Range (0.2f, 1.1f);
		
		cloud.GetComponent<Environment_Cloud>().cloudScaleX = Mathf.RoundToInt(Random.Range(200,280) * cloudScaleMod);
		cloud.GetComponent<Environment_Cloud>().cloudScaleY = Mathf.RoundToInt(Random.Range(90,120) * cloudScaleMod);
		cloud.GetComponent<Environment_Cloud>().cloudScaleZ = Mathf.RoundToInt(Random.Range(180,220) * cloudScaleMod);
		// Negative speed; Random.Range takes the arguments in either order, so this yields -0.08
		// to -0.12.
		cloud.GetComponent<Environment_Cloud>().cloudSpeed = Random.Range(-0.08f,-0.12f);
		// Sizes are applied before Spawn so the first state sent to clients already carries them.
		cloud.GetComponent<Environment_Cloud>().ApplySizeValues();
		
		NetworkServer.Spawn (cloud);
	}
	
	
	
	void CloudSpawner() {
		
		if (!isServer) {
			return;
		}
		
		CallCmdSpawnCloud();
	}
	
	
	
	
	
	
	[Command]
	void CmdSpawnParaCrate() {
		
		if (!isServer) {
			return;
		}
		
		GameObject paraCrate = (GameObject)Instantiate(ParaCratePrefab ,new Vector3(Random.Range(-60, 20),Random.Range(120,220),Random.Range(-40,40)) ,Quaternion.Euler(new Vector3(0, Random.Range(-180,180),0)));
		NetworkServer.Spawn(paraCrate);
	}
	
	private IEnumerator ParaCratepawner() {
		// Uses <= so up to maxNumOfParaCrate + 1 crates spawn, that is 21.
		if (numOfParaCrate <= maxNumOfParaCrate) {
			
			CallCmdSpawnParaCrate();
			
			numOfParaCrate += 1;
		}
		// Waits 30 to 199 whole seconds, then restarts itself, so the loop keeps running after the
		// cap and only the spawning stops.
		yield return new WaitForSeconds(Random.Range(30, 200));
		CallParaCratepawner();
	}
	
	void CallParaCratepawner() {
		StartCoroutine(ParaCratepawner());
	}
	
// ==============================================================================================================
// ==============================================================================================================



// ===============================================================================================================================
private void UNetVersion()
{
		// Even if this function is empty this empty implementation must exist!
		//
		// This is required because of a weaver bug. If a NetworkBehaviour script uses
		// OnSerialize/OnDeserialize but does not have any SyncVars then the behaviour
		// will not be included in builds because of the bug.

		}


	// ==============================================================================================================
	// NETWORK COMMAND PLUMBING
	protected static void InvokeCmdCmdSpawnBiplane(NetworkBehaviour obj, NetworkReader reader) {
		// Command handlers run only where a server is active; on a plain client the call is logged
		// and dropped.
		if (!NetworkServer.active) {
			Debug.LogError("Command CmdSpawnBiplane called on client.");
			return;
		}
		((Scene_Spawner)obj).CmdSpawnBiplane(reader.ReadVector3(), reader.ReadQuaternion());
	}

	protected static void InvokeCmdCmdSpawnCloud(NetworkBehaviour obj, NetworkReader reader) {
		if (!NetworkServer.active) {
			Debug.LogError("Command CmdSpawnCloud called on client.");
			return;
		}
		((Scene_Spawner)obj).CmdSpawnCloud();
	}

	protected static void InvokeCmdCmdSpawnParaCrate(NetworkBehaviour obj, NetworkReader reader) {
		if (!NetworkServer.active) {
			Debug.LogError("Command CmdSpawnParaCrate called on client.");
			return;
		}
		((Scene_Spawner)obj).CmdSpawnParaCrate();
	}

	public void CallCmdSpawnBiplane(Vector3 _spawnPos ,Quaternion _spawnRot) {
		if (!NetworkClient.active) {
			Debug.LogError("Command function CmdSpawnBiplane called on server.");
			return;
		}
		// On a host the command runs directly, with no message sent.
		if (isServer) {
			CmdSpawnBiplane(_spawnPos ,_spawnRot);
			return;
		}
		NetworkWriter writer = new NetworkWriter();
		// Placeholder for the message size, followed by type, command hash, netId and arguments;
		// the receiver reads them back in this same order.
		writer.Write((short)0);
		writer.Write(MsgType.Command);
		writer.WritePackedUInt32((uint)kCmdCmdSpawnBiplane);
		writer.Write(GetComponent<NetworkIdentity>().netId);
		writer.Write(_spawnPos);
		writer.Write(_spawnRot);
		SendCommandInternal(writer, 0, "CmdSpawnBiplane");
	}

	public void CallCmdSpawnCloud() {
		if (!NetworkClient.active) {
			Debug.LogError("Command function CmdSpawnCloud called on server.");
			return;
		}
		if (isServer) {
			CmdSpawnCloud();
			return;
		}
		NetworkWriter writer = new NetworkWriter();
		writer.Write((short)0);
		writer.Write(MsgType.Command);
		writer.WritePackedUInt32((uint)kCmdCmdSpawnCloud);
		writer.Write(GetComponent<NetworkIdentity>().netId);
		SendCommandInternal(writer, 0, "CmdSpawnCloud");
	}

	public void CallCmdSpawnParaCrate() {
		if (!NetworkClient.active) {
			Debug.LogError("Command function CmdSpawnParaCrate called on server.");
			return;
		}
		if (isServer) {
			CmdSpawnParaCrate();
			return;
		}
		NetworkWriter writer = new NetworkWriter();
		writer.Write((short)0);
		writer.Write(MsgType.Command);
		writer.WritePackedUInt32((uint)kCmdCmdSpawnParaCrate);
		writer.Write(GetComponent<NetworkIdentity>().netId);
		SendCommandInternal(writer, 0, "CmdSpawnParaCrate");
	}

	static Scene_Spawner() {
		// These hashes identify each command on the wire and must be identical on server and
		// client builds.
		kCmdCmdSpawnBiplane = 1913562063;
		RegisterCommandDelegate(typeof(Scene_Spawner), kCmdCmdSpawnBiplane, InvokeCmdCmdSpawnBiplane);
		kCmdCmdSpawnCloud = -662917617;
		RegisterCommandDelegate(typeof(Scene_Spawner), kCmdCmdSpawnCloud, InvokeCmdCmdSpawnCloud);
		kCmdCmdSpawnParaCrate = 1527500445;
		RegisterCommandDelegate(typeof(Scene_Spawner), kCmdCmdSpawnParaCrate, InvokeCmdCmdSpawnParaCrate);
		NetworkCRC.RegisterBehaviour("Scene_Spawner", 0);
	}


		// This function should only be implemented in NetworkBehaviour scripts if they need to
		// Custom handle serialization of SyncVars
		// If this function is implemented, the OnDeserialize() should also
		// be Custom implemented to match it.
		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
				return false;
		}
		
		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
		}
}
