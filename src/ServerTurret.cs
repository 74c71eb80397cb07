using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Fires a bullet on the server every two seconds and tells clients to show a tracer.
/// </summary>
public class ServerTurret : NetworkBehaviour {

	public Transform bulletSpawnTrans;
	public GameObject bulletPrefab;
	public GameObject bulletTracerPrefab;

	private static int kRpcRpcFireBullet;


		// Use this for initialization
		void Start () {
				if (!isServer) { return;}
				// Scheduled only on the server, so FireBullet and its RPC always originate there.
				InvokeRepeating("FireBullet", 2f, 2f);

		}
	
		// Update is called once per frame
		void Update () {
	
		}

		void FireBullet() {
				// The bullet is only instantiated locally, not network-spawned, so it exists on
				// the server alone.
				GameObject bullet = (GameObject)Instantiate(bulletPrefab, bulletSpawnTrans.transform.position, bulletSpawnTrans.transform.rotation);
				bullet.SetActive(true);
				CallRpcFireBullet();
		}



		[ClientRpc]
		void RpcFireBullet () {

				// Every client shows the tracer, the host too.
				if (!isClient) {
						return;
				}

				GameObject bullet = (GameObject)Instantiate(bulletTracerPrefab, bulletSpawnTrans.transform.position, bulletSpawnTrans.transform.rotation);
				bullet.SetActive(true);
		}
	
	
	
		// ===============================================================================================================================
		private void UNetVersion()
		{
				// Even if this function is empty this empty implementation must exist!
				//
				// This is required because of a weaver bug. If a NetworkBehaviour script uses
				// OnSerialize/OnDeserialize but does not have any SyncVars then the behaviour
				// will not be included in builds because of the bug.

		}


		// ===============================================================================================================================
		// NETWORK RPC PLUMBING
		protected static void InvokeRpcRpcFireBullet(NetworkBehaviour obj, NetworkReader reader)
		{
				if (!NetworkClient.active) {
						Debug.LogError("RPC RpcFireBullet called on server.");
						return;
				}
				((ServerTurret)obj).RpcFireBullet();
		}

		public void CallRpcFireBullet()
		{
				// RPCs can be sent only from an active server.
				if (!NetworkServer.active) {
						Debug.LogError("RPC Function RpcFireBullet called on client.");
						return;
				}
				NetworkWriter writer = new NetworkWriter();
				writer.Write((short)0);
				writer.Write(MsgType.Rpc);
				writer.WritePackedUInt32((uint)kRpcRpcFireBullet);
				writer.Write(GetComponent<NetworkIdentity>().netId);
				SendRPCInternal(writer, 0, "RpcFireBullet");
		}

		static ServerTurret()
		{
				// Hash that identifies the RPC; it must match on every build that communicates.
				kRpcRpcFireBullet = -31327231;
				RegisterRpcDelegate(typeof(ServerTurret), kRpcRpcFireBullet, InvokeRpcRpcFireBullet);
				NetworkCRC.RegisterBehaviour("ServerTurret", 0);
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
