// Stand-in for UNet's NetworkManager, NetworkServer and NetworkClient. There is no transport: the
// process that hosts is server and client at once (UNet's host mode), and a client that joins an
// address logs where it would connect and fails, as one that reaches no server.
using System.Collections.Generic;
using UnityEngine.Networking.Match;

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        public static bool active { get; internal set; }
        public static bool localClientActive { get { return active && NetworkClient.active; } }
        internal static int listenPort;
        static uint nextNetId = 1;
        internal static Dictionary<NetworkInstanceId, NetworkIdentity> objects = new Dictionary<NetworkInstanceId, NetworkIdentity>();
        static NetworkServer() { Engine.Resetting += () => { active = false; listenPort = 0; nextNetId = 1; objects.Clear(); }; }

        public static void Spawn(GameObject obj)
        {
            if (!active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null) { Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj); return; }
            if (identity.spawned) return;
            identity.id = new NetworkInstanceId(nextNetId++);
            identity.spawned = true;
            objects[identity.id] = identity;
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
        static NetworkClient() { Engine.Resetting += () => active = false; }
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
            client = new NetworkClient { serverIp = "localhost", serverPort = networkPort, isConnected = true };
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
            client = null;
            isNetworkActive = NetworkServer.active;
            if (!string.IsNullOrEmpty(offlineScene) && offlineScene != Engine.CurrentScene) Engine.RequestScene(offlineScene);
        }

        public void StartMatchMaker()
        {
            if (matchMaker == null) matchMaker = gameObject.AddComponent<NetworkMatch>();
        }

        public virtual void ServerChangeScene(string newSceneName)
        {
            networkSceneName = newSceneName;
            Engine.RequestScene(newSceneName);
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
