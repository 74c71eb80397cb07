// Stand-in for Unity's legacy network (Network) and its master server (MasterServer). There is no
// transport: a server is initialized in this process and registered hosts are kept in this
// process's master list; a connect attempt logs its target and fails, as one that reaches no server.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Reports the loopback address and a ToString of "0" for every NetworkPlayer, and
    /// Network.connections is always empty, whereas Unity gives each peer its own address and
    /// index. InitializeServer also ignores its connection count and NAT flag.
    /// </summary>
    public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
    public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
    public enum NetworkConnectionError
    {
        NoError = 0, RSAPublicKeyMismatch = 21, InvalidPassword = 23, ConnectionFailed = 15, TooManyConnectedPlayers = 18,
        ConnectionBanned = 22, AlreadyConnectedToServer = 16, AlreadyConnectedToAnotherServer = -1, CreateSocketOrThreadFailure = -2,
        IncorrectParameters = -3, EmptyConnectTarget = -4, InternalDirectConnectFailed = -5, NATTargetNotConnected = 69,
        NATTargetConnectionLost = 71, NATPunchthroughFailed = 73
    }

    public struct NetworkPlayer
    {
        public string ipAddress { get { return "127.0.0.1"; } }
        public string externalIP { get { return "127.0.0.1"; } }
        public int port { get { return Network.serverPort; } }
        public override string ToString() { return "0"; }
    }

    public static class Network
    {
        internal static int serverPort;
        public static NetworkPeerType peerType { get; private set; }
        public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
        public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
        public static NetworkPlayer player { get { return new NetworkPlayer(); } }
        public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }

        static Network() { Engine.Resetting += () => { peerType = NetworkPeerType.Disconnected; serverPort = 0; }; }

        /// <summary>
        /// Always false in this stub, whereas Unity checks the machine's own addresses.
        /// </summary>
        public static bool HavePublicAddress() { return false; }

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            peerType = NetworkPeerType.Server;
            serverPort = listenPort;
            Engine.After(0f, () => Engine.SendToAll("OnServerInitialized"));
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string host, int remotePort)
        {
            if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            if (string.IsNullOrEmpty(host)) return NetworkConnectionError.EmptyConnectTarget;
            Debug.Log("Network.Connect: " + host + ":" + remotePort);
            peerType = NetworkPeerType.Connecting;
            Engine.After(1f, () =>
            {
                if (peerType != NetworkPeerType.Connecting) return;
                peerType = NetworkPeerType.Disconnected;
                Debug.Log("Network.Connect: " + host + ":" + remotePort + " failed: " + NetworkConnectionError.ConnectionFailed);
                Engine.SendToAll("OnFailedToConnect", NetworkConnectionError.ConnectionFailed);
            });
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect()
        {
            if (peerType == NetworkPeerType.Disconnected) return;
            peerType = NetworkPeerType.Disconnected;
            Engine.SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }
        public static void Disconnect(int timeout) { Disconnect(); }
    }

    public sealed class HostData
    {
        public bool useNat;
        public string gameType, gameName, comment, guid;
        public int connectedPlayers, playerLimit, port;
        public string[] ip;
    }

    public static class MasterServer
    {
        internal static List<HostData> hosts = new List<HostData>();
        static string requested;

        static MasterServer() { Engine.Resetting += () => { hosts.Clear(); requested = null; }; }

        public static void RegisterHost(string gameTypeName, string gameName, string comment = "")
        {
            if (!Network.isServer) { Debug.LogError("It's not possible to register a host until it is running."); return; }
            hosts.RemoveAll(h => h.port == Network.serverPort);
            // The player limit is fixed at 16 and the player count at 1, whereas Unity's master
            // server reports the limit the server was started with and the number of players
            // connected.
            hosts.Add(new HostData { gameType = gameTypeName, gameName = gameName, comment = comment, ip = new[] { Network.player.ipAddress },
                port = Network.serverPort, playerLimit = 16, connectedPlayers = 1, guid = System.Guid.NewGuid().ToString("N") });
        }
        public static void RequestHostList(string gameTypeName) { requested = gameTypeName; }
        public static HostData[] PollHostList() { return hosts.Where(h => h.gameType == requested).ToArray(); }
    }
}
