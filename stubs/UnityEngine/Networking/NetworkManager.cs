// Stand-in for UNet's NetworkManager, NetworkServer and NetworkClient. There is no transport: the
// process that hosts is server and client at once (UNet's host mode), and a client that joins an
// address logs where it would connect and fails, as one that reaches no server.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Keeps every object and player in this one process: spawning assigns the netId and calls the
    /// start callbacks directly, whereas UNet also sends spawn messages to each connected client.
    /// </summary>
    public static class NetworkServer
    {
        public static bool active { get; internal set; }
        public static bool localClientActive { get { return active && NetworkClient.active; } }
        internal static int listenPort;
        static uint nextNetId = 1;
        internal static Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        // The connections that have added a player: the host's own and the clients that joined.
        internal static List<NetworkConnection> connections = new List<NetworkConnection>();
        static NetworkServer() { Engine.Resetting += () => { active = false; listenPort = 0; nextNetId = 1; objects.Clear(); connections.Clear(); }; }

        /// <summary>The scene's objects with a NetworkIdentity get their netId and start on server and client (before Start).</summary>
        internal static void SpawnSceneObjects()
        {
            foreach (NetworkIdentity i in Object.FindObjectsOfType<NetworkIdentity>())
                if (!i.spawned && i.transform.root.GetComponent<NetworkManager>() == null) Spawn(i.gameObject);
        }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
            if (identity == null) { Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player); return false; }
            if (!connections.Contains(conn)) connections.Add(conn);
            conn.playerControllers.Add(new PlayerController { gameObject = player, playerControllerId = playerControllerId });
            identity.owner = conn;
            identity.isLocal = conn.isLocal;
            identity.authority = conn.isLocal;
            Spawn(player);
            if (conn.isLocal)
            {
                foreach (NetworkBehaviour b in player.GetComponents<NetworkBehaviour>()) { b.OnStartAuthority(); Engine.RunAfterCallbacks(); }
                foreach (NetworkBehaviour b in player.GetComponents<NetworkBehaviour>()) { b.OnStartLocalPlayer(); Engine.RunAfterCallbacks(); }
            }
            return true;
        }

        /// <summary>
        /// Marks only the host's own connection and ClientScene as not ready, and joined
        /// connections keep their flag, whereas UNet clears the flag on every connection.
        /// </summary>
        public static void SetAllClientsNotReady()
        {
            if (NetworkManager.singleton != null) NetworkManager.singleton.localConnection.isReady = false;
            ClientScene.ready = false;
        }

        internal static void Clear()
        {
            objects.Clear();
            foreach (NetworkConnection conn in connections) conn.playerControllers.Clear();
        }

        public static void Spawn(GameObject obj)
        {
            if (!active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null) { Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj); return; }
            if (identity.spawned) return;
            identity.id = new NetworkInstanceId(nextNetId++);
            identity.spawned = true;
            objects[identity.id] = identity;
            SyncVarWatcher.Watch(obj);
            foreach (NetworkBehaviour b in obj.GetComponents<NetworkBehaviour>()) { b.OnStartServer(); Engine.RunAfterCallbacks(); }
            foreach (NetworkBehaviour b in obj.GetComponents<NetworkBehaviour>()) { b.OnStartClient(); Engine.RunAfterCallbacks(); }
        }

        public static void Destroy(GameObject obj)
        {
            NetworkIdentity identity = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
            if (identity != null && identity.spawned)
            {
                objects.Remove(identity.id);
                foreach (NetworkBehaviour b in obj.GetComponents<NetworkBehaviour>()) b.OnNetworkDestroy();
            }
            Object.Destroy(obj);
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return objects.TryGetValue(netId, out NetworkIdentity i) && i != null ? i.gameObject : null;
        }
    }

    public class NetworkClient
    {
        public static bool active { get; internal set; }
        public string serverIp = "";
        public int serverPort;
        public bool isConnected { get; internal set; }
        public NetworkConnection connection;
        static NetworkClient() { Engine.Resetting += () => active = false; }
        /// <summary>
        /// Always 0 in this stub, whereas UNet's client reports its measured round-trip time.
        /// </summary>
        public int GetRTT() { return 0; }
    }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public int networkPort = 7777;
        public string networkAddress = "localhost";
        public bool dontDestroyOnLoad = true;
        public string onlineScene = "";
        public string offlineScene = "";
        public GameObject playerPrefab;
        public string matchName = "default";
        public uint matchSize = 4;
        public NetworkMatch matchMaker;
        public List<MatchInfoSnapshot> matches;
        public MatchInfo matchInfo;
        public NetworkClient client;
        public bool isNetworkActive;
        public static string networkSceneName = "";
        internal NetworkConnection localConnection = new NetworkConnection { connectionId = 0, address = "localClient", isLocal = true };

        public int numPlayers
        {
            get { return NetworkServer.active ? NetworkServer.connections.Sum(c => c.playerControllers.Count(p => p.gameObject != null)) : 0; }
        }

        static NetworkManager() { Engine.Resetting += () => { singleton = null; networkSceneName = ""; }; }

        void Awake()
        {
            if (singleton != null && singleton != this) { Destroy(gameObject); return; }
            singleton = this;
            if (dontDestroyOnLoad) DontDestroyOnLoad(gameObject);
        }

        public NetworkClient StartHost()
        {
            NetworkServer.active = true;
            NetworkServer.listenPort = networkPort;
            NetworkClient.active = true;
            client = new NetworkClient { serverIp = "localhost", serverPort = networkPort, isConnected = true, connection = localConnection };
            isNetworkActive = true;
            Debug.Log("NetworkManager: host started on port " + networkPort);
            OnStartHost();
            OnStartServer();
            OnStartClient(client);
            if (!string.IsNullOrEmpty(onlineScene) && onlineScene != Engine.CurrentScene) ServerChangeScene(onlineScene);
            return client;
        }

        public NetworkClient StartHost(MatchInfo info)
        {
            matchInfo = info;
            return StartHost();
        }

        public NetworkClient StartClient()
        {
            NetworkClient.active = true;
            client = new NetworkClient { serverIp = networkAddress, serverPort = networkPort };
            isNetworkActive = true;
            Debug.Log("NetworkManager: client connecting to " + networkAddress + ":" + networkPort);
            OnStartClient(client);
            NetworkClient tried = client;
            Engine.After(1f, () =>
            {
                if (client != tried || tried.isConnected) return;
                Debug.Log("NetworkManager: client could not connect to " + tried.serverIp + ":" + tried.serverPort + " (Timeout)");
                OnClientDisconnect();
            });
            return client;
        }

        public void StopHost()
        {
            OnStopHost();
            NetworkServer.active = false;
            StopClient();
        }

        public void StopClient()
        {
            NetworkClient.active = false;
            ClientScene.ready = false;
            localConnection.playerControllers.Clear();
            client = null;
            isNetworkActive = NetworkServer.active;
            if (!string.IsNullOrEmpty(offlineScene) && offlineScene != Engine.CurrentScene) Engine.RequestScene(offlineScene);
        }

        public void StartMatchMaker()
        {
            if (matchMaker == null) matchMaker = gameObject.AddComponent<NetworkMatch>();
        }

        /// <summary>
        /// Loads the new scene only in this process, whereas UNet also tells every connected client
        /// to load it.
        /// </summary>
        public virtual void ServerChangeScene(string newSceneName)
        {
            networkSceneName = newSceneName;
            NetworkServer.SetAllClientsNotReady();
            NetworkServer.Clear();
            Engine.RequestScene(newSceneName);
            SceneManagement.SceneManager.sceneLoaded += SceneChanged;
        }

        /// <summary>The server's scene is loaded: its networked objects spawn and the host's client is ready.</summary>
        void SceneChanged(SceneManagement.Scene scene, SceneManagement.LoadSceneMode mode)
        {
            SceneManagement.SceneManager.sceneLoaded -= SceneChanged;
            if (!NetworkServer.active || scene.name != networkSceneName) return;
            NetworkServer.SpawnSceneObjects();
            ClientScene.Ready(localConnection);
        }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            if (playerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object."); return; }
            // Always places the player at the origin with no rotation, whereas UNet's
            // NetworkManager uses a NetworkStartPosition when the scene has one.
            GameObject player = (GameObject)Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }

        public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success) StartHost(matchInfo);
        }

        public virtual void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList)
        {
            matches = matchList;
        }

        public virtual void OnStartHost() { }
        public virtual void OnStopHost() { }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnClientDisconnect() { StopClient(); }
    }
}

namespace UnityEngine.Networking
{
    public class PlayerController
    {
        public short playerControllerId;
        public GameObject gameObject;
    }

    public class NetworkConnection
    {
        public int connectionId;
        public string address;
        public bool isReady;
        internal bool isLocal;
        public List<PlayerController> playerControllers = new List<PlayerController>();

        /// <summary>Drops the connection: its players leave the server.</summary>
        public void Disconnect()
        {
            foreach (PlayerController pc in playerControllers.ToArray()) if (pc.gameObject != null) NetworkServer.Destroy(pc.gameObject);
            playerControllers.Clear();
            isReady = false;
        }
    }

    public static class ClientScene
    {
        public static bool ready { get; internal set; }
        public static NetworkConnection readyConnection { get; private set; }
        static ClientScene() { Engine.Resetting += () => { ready = false; readyConnection = null; }; }

        public static bool Ready(NetworkConnection conn)
        {
            if (ready) { Debug.LogError("A connection has already been set as ready. There can only be one."); return false; }
            if (conn == null) return false;
            ready = true;
            conn.isReady = true;
            readyConnection = conn;
            return true;
        }

        public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
        {
            if (readyConn == null || !ready) { Debug.LogError("Must call AddPlayer() with a connection the first time to become ready."); return false; }
            if (readyConn.playerControllers.Any(p => p.playerControllerId == playerControllerId && p.gameObject != null))
            {
                Debug.LogError("ClientScene::AddPlayer: playerControllerId of " + playerControllerId + " already in use.");
                return false;
            }
            readyConn.playerControllers.RemoveAll(p => p.gameObject == null);
            // Runs the server's handler at once in this process, whereas UNet sends an add-player
            // message to the server.
            NetworkManager.singleton.OnServerAddPlayer(readyConn, playerControllerId);
            return true;
        }

        public static bool AddPlayer(short playerControllerId) { return AddPlayer(readyConnection, playerControllerId); }
    }
}
