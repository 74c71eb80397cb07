// Stand-in for Unity's GameObject, Component, Behaviour and MonoBehaviour: components, active state,
// tags, finding, messages, Invoke and coroutines. The engine loop that calls them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal bool dontDestroy;
        internal bool isPrefab;
        internal bool awoken;
        Transform trans;
        string tagField = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, components, true) { }
        internal GameObject(string name, Type[] types, bool introduce)
        {
            this.name = name;
            trans = types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(trans);
            foreach (Type t in types) if (t != typeof(RectTransform) && t != typeof(Transform)) Attach((Component)Activator.CreateInstance(t, true));
            if (introduce) Engine.Introduce(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is Behaviour b) Engine.Register(b);
        }

        public Transform transform { get { return trans; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is stored as the tag here, while Unity throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get { return tagField; } set { tagField = value; } }
        public int layer { get; set; }
        public bool activeSelf { get { return activeSelfField; } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || isPrefab || !Engine.IsLive(this)) return false;
                for (Transform t = trans; t != null; t = t.parentField)
                    if (!t.gameObject.activeSelfField || t.gameObject.isPrefab) return false;
                return true;
            }
        }
        /// <summary>
        /// Always the active scene in this stub, whereas Unity returns the scene the object belongs
        /// to.
        /// </summary>
        public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool wasActive = activeInHierarchy;
            activeSelfField = value;
            Engine.ActiveChanged(this, wasActive);
        }

        public bool CompareTag(string t) { return tagField == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            // As in Unity, a game object holds one Rigidbody: a second is not added.
            if (type == typeof(Rigidbody) && GetComponent(type) != null)
            {
                Debug.LogWarning("Can't add component 'Rigidbody' to " + name + " because such a component is already added to the game object!");
                return null;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is Behaviour b) Engine.Awaken(b);
            return c;
        }

        public T GetComponent<T>() { return trans.GetComponent<T>(); }
        public Component GetComponent(Type type) { return trans.GetComponent(type); }
        public Component GetComponent(string type) { return trans.GetComponent(type); }
        public T[] GetComponents<T>() { return trans.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return trans.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return trans.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return trans.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return trans.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return trans.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { trans.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { trans.SendMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { trans.BroadcastMessage(methodName, value, options); }

        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in Engine.Roots())
                {
                    if (root.name != parts[0] || !root.activeInHierarchy) continue;
                    Transform t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (parts.Length == 1) return root;
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            foreach (GameObject go in Engine.AllObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        /// <summary>
        /// A tag nobody defined gives null or an empty array here, unlike Unity, which throws for a
        /// tag that is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.AllObjects().Where(g => g.tagField == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.transform; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public bool CompareTag(string t) { return go.CompareTag(t); }

        IEnumerable<Component> Live() { return go.components.Where(c => !c.destroyed); }

        public T GetComponent<T>() { foreach (Component c in Live()) if (c is T t) return t; return default(T); }
        public Component GetComponent(Type type) { return Live().FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public Component GetComponent(string type) { return Live().FirstOrDefault(c => c.GetType().Name == type); }
        public T[] GetComponents<T>() { return Live().OfType<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return Live().Where(type.IsInstanceOfType).ToArray(); }

        internal IEnumerable<Transform> Descendants(bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) yield break;
            yield return transform;
            foreach (Transform child in transform.children.ToArray())
                foreach (Transform t in child.Descendants(includeInactive)) yield return t;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            foreach (Transform t in Descendants(includeInactive)) found.AddRange(t.GetComponents(type));
            return found.ToArray();
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentField)
            {
                T c = t.GetComponent<T>();
                if (c != null && !(c is Object o && !Alive(o))) return c;
            }
            return default(T);
        }
        /// <summary>
        /// includeInactive is ignored: components on inactive parents are always collected, whereas
        /// Unity leaves them out when it is false.
        /// </summary>
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (Transform t = transform; t != null; t = t.parentField) found.AddRange(t.GetComponents<T>());
            return found.ToArray();
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            foreach (Component c in Live().ToArray())
                if (c is MonoBehaviour mb && Engine.CallMessage(mb, methodName, value)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        /// <summary>
        /// options is ignored and every object gets DontRequireReceiver, so no error is logged when
        /// nothing receives the message, while Unity with RequireReceiver logs one.
        /// </summary>
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (Transform t in Descendants(false).ToArray()) t.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool enabledField = true;
        [NonSerialized] internal bool awoken, started, enabledCalled;
        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                Engine.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return enabledField && !destroyed && go != null && go.activeInHierarchy; } }
    }

    public class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object waitFor;
        internal float waitUntil;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {

        public static void print(object message) { Debug.Log(message); }

        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Engine.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            return StartCoroutine((IEnumerator)m.Invoke(this, args));
        }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
        /// <summary>
        /// Stops any of this behaviour's coroutines whose iterator type name holds
        /// &lt;methodName&gt;, so ones started from an IEnumerator stop too; Unity stops only
        /// coroutines started with the string overload.
        /// </summary>
        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.routine.GetType().Name.Contains("<" + methodName + ">")); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
}

namespace UnityEngine
{
    /// <summary>The legacy network's remote procedure attribute.</summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public class RPC : System.Attribute { }
}
