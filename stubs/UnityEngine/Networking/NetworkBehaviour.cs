// Stand-in for UNet's NetworkBehaviour, NetworkIdentity and the attributes of its high-level API.
// In host mode (one process, no transport) a [Command] or [ClientRpc] called in source form simply
// runs in place; the object's netId and its local-player and authority flags are set by the
// network stand-in (NetworkManager.cs) when the object is spawned.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Never reads the channel values to route calls: commands and rpcs run on the one local
    /// object, whereas UNet sends them over the channel given.
    /// </summary>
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
        public bool localPlayerAuthority;
        [NonSerialized] internal NetworkInstanceId id;
        [NonSerialized] internal bool isLocal, authority, spawned;
        [NonSerialized] internal NetworkConnection owner;
        public NetworkConnection clientAuthorityOwner { get { return owner; } }
        public NetworkConnection connectionToClient { get { return owner; } }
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
        /// <summary>
        /// Always 0 in this stub, whereas UNet gives the id the player was added with.
        /// </summary>
        public short playerControllerId { get { return 0; } }
        public NetworkConnection connectionToClient { get { NetworkIdentity i = Identity; return i != null ? i.owner : null; } }

        // ---- the generated form: commands and rpcs by hash, SyncVars with dirty bits ----
        public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);
        static Dictionary<int, (Type type, CmdDelegate call)> commands = new Dictionary<int, (Type, CmdDelegate)>();
        static Dictionary<int, (Type type, CmdDelegate call)> rpcs = new Dictionary<int, (Type, CmdDelegate)>();
        [NonSerialized] uint dirtyBits;
        [NonSerialized] bool hookGuard;
        protected uint syncVarDirtyBits { get { return dirtyBits; } set { dirtyBits = value; } }
        protected bool syncVarHookGuard { get { return hookGuard; } set { hookGuard = value; } }

        protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { commands[cmdHash] = (invokeClass, func); }
        protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) { rpcs[cmdHash] = (invokeClass, func); }

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (!EqualityComparer<T>.Default.Equals(value, fieldValue)) { fieldValue = value; dirtyBits |= dirtyBit; }
        }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

        /// <summary>A command sent by a client reaches the server's copy: here, the same object, through its registered delegate.</summary>
        protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName) { Dispatch(writer, commands, cmdName); }
        /// <summary>An rpc reaches every client's copy: in one process, the same object.</summary>
        protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName) { Dispatch(writer, rpcs, rpcName); }

        /// <summary>
        /// Looks up the target only among the server's spawned objects and ignores the channel. A
        /// message for an object that was never spawned therefore only logs a warning, whereas UNet
        /// delivers the message to that object's copy on the receiving peer.
        /// </summary>
        static void Dispatch(NetworkWriter writer, Dictionary<int, (Type type, CmdDelegate call)> table, string name)
        {
            var reader = new NetworkReader(writer.ToArray());
            reader.ReadInt16();
            reader.ReadInt16();
            int hash = (int)reader.ReadPackedUInt32();
            NetworkInstanceId id = reader.ReadNetworkId();
            if (!table.TryGetValue(hash, out var entry)) { Debug.LogError("Found no receiver for incoming [" + name + "] on " + id); return; }
            GameObject target = NetworkServer.FindLocalObject(id);
            Component behaviour = target != null ? target.GetComponent(entry.type) : null;
            if (behaviour == null) { Debug.LogWarning("Did not find target for " + name + " message for " + id); return; }
            entry.call((NetworkBehaviour)behaviour, reader);
        }

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnNetworkDestroy() { }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>
    /// UNet's generated SyncVar setter on a host calls the field's hook with the new value while the
    /// field still holds the old one. The scripts in source form set the field directly, so this
    /// watches their hooked SyncVars after each callback: on a change it puts the old value back,
    /// calls the hook with the new one, and sets the field if the hook did not.
    /// </summary>
    static class SyncVarWatcher
    {
        class Hooked { public FieldInfo field; public MethodInfo hook; }
        static Dictionary<Type, List<Hooked>> byType = new Dictionary<Type, List<Hooked>>();
        static List<(NetworkBehaviour b, Hooked h, object last)> watched = new List<(NetworkBehaviour, Hooked, object)>();
        static bool busy;

        static SyncVarWatcher()
        {
            Engine.AfterCallbacks += CheckAll;
            Engine.Resetting += () => watched.Clear();
        }

        static List<Hooked> HooksOf(Type t)
        {
            if (byType.TryGetValue(t, out var list)) return list;
            list = new List<Hooked>();
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var attr = f.GetCustomAttribute<SyncVarAttribute>();
                // A class in the generated form has a Network* property for the field and calls its hook itself.
                if (attr == null || attr.hook == null || t.GetProperty("Network" + f.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null) continue;
                MethodInfo hook = t.GetMethod(attr.hook, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (hook != null) list.Add(new Hooked { field = f, hook = hook });
            }
            byType[t] = list;
            return list;
        }

        internal static void Watch(GameObject obj)
        {
            foreach (NetworkBehaviour b in obj.GetComponents<NetworkBehaviour>())
                foreach (Hooked h in HooksOf(b.GetType()))
                    watched.Add((b, h, h.field.GetValue(b)));
        }

        static void CheckAll()
        {
            if (busy || !NetworkServer.localClientActive) return;
            busy = true;
            try
            {
                for (int i = 0; i < watched.Count; i++)
                {
                    var (b, h, last) = watched[i];
                    if (!Object.Alive(b)) { watched.RemoveAt(i--); continue; }
                    object now = h.field.GetValue(b);
                    if (Equals(now, last)) continue;
                    h.field.SetValue(b, last);
                    try { h.hook.Invoke(b, new[] { now }); }
                    catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
                    if (Equals(h.field.GetValue(b), last)) h.field.SetValue(b, now);
                    watched[i] = (b, h, h.field.GetValue(b));
                }
            }
            finally { busy = false; }
        }
    }
}
