using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

public class LanServerSearchAttept3 : MonoBehaviour {


    /// <summary>
    /// Port 5000 is only printed; discovery traffic uses startup_port.
    /// </summary>
    private int server_port = 5000;  // Service Port
    private int startup_port = 5100;  // Startup Port
    private string server_ip;  // Ip address data of the game server

    private UdpClient udp_client;  // Client socket
    private IPEndPoint remote_end;  // Remote end description details

    /// <summary>
    /// Server and client must use the same group and port for lookup to work.
    /// </summary>
    private IPAddress group_address = IPAddress.Parse("224.0.0.224");  // Multicast IP

    //New  To Fix Multimple Instances
    bool startBrodcastHasRun = false;
    bool clientStartHasRun = false;


    // Use this for initialization
    void Start () {

        // Survives scene loads so the socket and found server IP persist.
        DontDestroyOnLoad(this.gameObject);
	
	}
	
	// Update is called once per frame
	void Update () {

        //P0 - Starting Valtazo Game
		if (Input.GetKeyDown("o")) {
            StartBroadcast();
            DebugConsole.Log("Starting Game Server");
        }

        //P1 - Starting Valtazo Game
        if (Input.GetKeyDown("p")) {
            StartGameClient();
            DebugConsole.Log("Starting Game Client");
        }
	}

    /// Service Callback Function
    /// - Used to receive the message sent by the game server,
    /// to analyze the data, obtain the IP of the game server, 
    /// port and other information
    public void ServerLookup(IAsyncResult ar) {

        // Runs on a thread-pool thread; only one receive is started, so only the first server
        // message is captured.
        byte[] bytes = udp_client.EndReceive(ar, ref remote_end);
        server_ip = remote_end.Address.ToString();
    }

    /// The logic for the client process -- 
    public void StartGameClient () {


        //NEW
        if (clientStartHasRun == false) {
            // The client binds to the startup port on all interfaces; binding twice would throw,
            // hence the run flag.
            remote_end = new IPEndPoint(IPAddress.Any, startup_port);
            udp_client = new UdpClient(remote_end);
            udp_client.JoinMulticastGroup(group_address);
            udp_client.BeginReceive(ServerLookup, null);

            clientStartHasRun = true;
        }

        //Attempt to find serverIp?
        if(server_ip == null){
            // Returns until a server reply has arrived; press again later to print the result.
            return;
        }

        //Now delcare server communication
        DebugConsole.Log(server_ip.ToString());
        DebugConsole.Log(server_port.ToString());
    }

    /// Logic function for broadcasting
    /// - Used to regularly send game server to the LAN in the messages. 
    void StartBroadcast () {

        DebugConsole.Log("Brodcast IP");
        if (startBrodcastHasRun == false) { //For multiple instancing purposes

            // The sender needs no bound port; it sends to the group endpoint.
            udp_client = new UdpClient();
            udp_client.JoinMulticastGroup(group_address);
            remote_end = new IPEndPoint(group_address, startup_port);

            startBrodcastHasRun = true;
        }
        // Each call sends one "GameServer" packet; the contents are not read by the lookup.
        byte[] buffer = Encoding.ASCII.GetBytes("GameServer");
        udp_client.Send(buffer, buffer.Length, remote_end);
    }
}
