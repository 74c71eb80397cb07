// Stand-in for UNet's NetworkBehaviour, NetworkIdentity and the attributes of its high-level API.
// In host mode (one process, no transport) a [Command] or [ClientRpc] called in source form simply
// runs in place; the object's netId and its local-player and authority flags are set by the
// network stand-in (NetworkManager.cs) when the object is spawned.
using System;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { public int channel; }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientCallbackAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Class)] public class NetworkSettingsAttribute : Attribute { public int channel; public float sendInterval = 0.1f; }

    [Serializable]
    public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
    {
        readonly uint id;
        public NetworkInstanceId(uint value) { id = value; }
        public uint Value { get { return id; } }
        public bool IsEmpty() { return id == 0; }
        public static NetworkInstanceId Invalid { get { return new NetworkInstanceId(uint.MaxValue); } }
        public bool Equals(NetworkInstanceId other) { return id == other.id; }
        public override bool Equals(object obj) { return obj is NetworkInstanceId o && o.id == id; }
        public override int GetHashCode() { return (int)id; }
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.id == b.id; }
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.id != b.id; }
        public override string ToString() { return id.ToString(); }
    }

    public sealed class NetworkIdentity : MonoBehaviour
    {
        public bool serverOnly;
        public bool localPlayerAuthority;
        [NonSerialized] internal NetworkInstanceId id;
        [NonSerialized] internal bool isLocal, authority, spawned;
        public NetworkInstanceId netId { get { return id; } }
        public bool isServer { get { return spawned && NetworkServer.active; } }
        public bool isClient { get { return spawned && NetworkClient.active; } }
        public bool isLocalPlayer { get { return isLocal; } }
        public bool hasAuthority { get { return authority; } }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity Identity { get { return GetComponent<NetworkIdentity>(); } }
        public bool isServer { get { NetworkIdentity i = Identity; return i != null && i.isServer; } }
        public bool isClient { get { NetworkIdentity i = Identity; return i != null && i.isClient; } }
        public bool isLocalPlayer { get { NetworkIdentity i = Identity; return i != null && i.isLocalPlayer; } }
        public bool hasAuthority { get { NetworkIdentity i = Identity; return i != null && i.hasAuthority; } }
        public bool localPlayerAuthority { get { NetworkIdentity i = Identity; return i != null && i.localPlayerAuthority; } }
        public NetworkInstanceId netId { get { NetworkIdentity i = Identity; return i != null ? i.netId : new NetworkInstanceId(0); } }
        public short playerControllerId { get { return 0; } }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }
        public virtual void OnNetworkDestroy() { }
    }
}
