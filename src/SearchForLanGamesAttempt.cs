/*
 * Finds a game server on the local network over UDP multicast, then joins it with Unity's legacy
 * Network API. Pressing O starts a server on serverPort, which then sends a short ASCII datagram
 * to the multicast group on startupPort once a second. Pressing P listens on startupPort and takes
 * the sender of the first datagram as serverIp. A coroutine then retries Network.Connect once a
 * second until the peer is no longer disconnected. Both paths use groupAddress, which Start sets.
 */
using UnityEngine;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class SearchForLanGamesAttempt : MonoBehaviour {

		public string stationID;
		private string serverIp;
		private IPAddress groupAddress;
		private UdpClient udpClient;
		private IPEndPoint remoteEnd;
		private int serverPort = 5000;
		private int startupPort = 5100;
		// Use this for initialization
		void Start () {
				DebugConsole.Log("Before Parse");
				groupAddress = IPAddress.Parse("224.100.0.1");
				DebugConsole.Log(groupAddress.ToString());
		}
		
		// Update is called once per frame
		void Update () {

				if (Input.GetKeyDown(KeyCode.O)) {
						StartGameServer();
						DebugConsole.Log("Starting Game Server");
				}

				if (Input.GetKeyDown(KeyCode.P)) {
						StartGameClient();
						DebugConsole.Log("Starting Game Client");
				}
		}

		public void StartGameServer() {
				DebugConsole.Log("StartGameServer");
				NetworkConnectionError status = Network.InitializeServer(6, serverPort, false);
				DebugConsole.Log("status: " +  status.ToString());
				StartBroadcast();
		}

		public void StartGameClient() {
				DebugConsole.Log("StartGameClient");

				remoteEnd = new IPEndPoint(IPAddress.Any, startupPort);
				udpClient = new UdpClient(remoteEnd);
				udpClient.JoinMulticastGroup(groupAddress);
				udpClient.BeginReceive(ServerLookup, null);
				StartCoroutine(MakeConnection());
		}

		public IEnumerator MakeConnection() {
				// Waits a frame at a time until ServerLookup's callback sets serverIp.
				while (serverIp == null) {
						yield return null;
				}

				while (Network.peerType == NetworkPeerType.Disconnected) {
						DebugConsole.Log("connecting: " +  serverIp + ":" + serverPort);
						NetworkConnectionError status = Network.Connect(serverIp, serverPort);
						DebugConsole.Log("status: " +  status.ToString());
						yield return StartCoroutine(WaitOne());
				}

		}

		public void ServerLookup(System.IAsyncResult ar){

				// EndReceive writes the sender into remoteEnd. BeginReceive is not called again,
				// so only this first datagram is read.
				byte[] bytes = udpClient.EndReceive(ar, ref remoteEnd);
				serverIp = remoteEnd.Address.ToString();
				DebugConsole.Log("Server: " +  serverIp.ToString());
		}

		public void StartBroadcast() {
				udpClient = new UdpClient();
				udpClient.JoinMulticastGroup(groupAddress);

				remoteEnd = new IPEndPoint(groupAddress,  startupPort);
				StartCoroutine(Broadcast());
		}

		private IEnumerator Broadcast() {
				while (true) {
						var serverData = Encoding.ASCII.GetBytes("GameServer");
						udpClient.Send(serverData,serverData.Length,  remoteEnd);
						yield return StartCoroutine(WaitOne());
				}
		}

		private IEnumerator WaitOne() {
				yield return new WaitForSeconds(1);
		}
}
