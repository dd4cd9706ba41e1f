// Stands in for the Unity engine: scene objects, their components, activity and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _inScene;
        private readonly Transform _transform;

        public int layer;

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (inScene) EngineHost.AddToScene(this);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }

        public bool activeInHierarchy { get { return _inScene && ActiveChain; } }
        internal bool ActiveChain { get { return _activeSelf && (_transform.parent == null || _transform.parent.gameObject.ActiveChain); } }

        public void SetActive(bool value)
        {
            if (value == _activeSelf) return;
            bool was = activeInHierarchy;
            _activeSelf = value;
            if (was != activeInHierarchy) Propagate(this, !was);
        }

        // Awake/OnEnable or OnDisable for every behaviour under root whose activity just changed.
        internal static void Propagate(GameObject root, bool nowActive)
        {
            foreach (Component c in root._components.ToArray())
            {
                Behaviour b = c as Behaviour;
                if (b == null || b._destroyed) continue;
                if (nowActive) b.Activate(); else if (b.enabled && b._awoken) b.Deactivate();
            }
            foreach (Transform child in root._transform._children.ToArray())
                if (child.gameObject._activeSelf) Propagate(child.gameObject, nowActive);
        }

        internal void WakeUp() { if (activeInHierarchy) Propagate(this, true); }

        internal Component AttachNew(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            return c;
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (!req.m_Type0.IsAssignableFrom(componentType) && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            Component c = AttachNew(componentType);
            Behaviour b = c as Behaviour;
            if (b != null && activeInHierarchy) b.Activate();
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components) if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>() { return ToArray<T>(Collect(typeof(T), false, false)); }

        public T GetComponentInChildren<T>()
        {
            List<Component> all = Collect(typeof(T), true, false);
            return all.Count > 0 ? (T)(object)all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return ToArray<T>(Collect(typeof(T), true, includeInactive)); }

        List<Component> Collect(Type type, bool children, bool includeInactive)
        {
            var list = new List<Component>();
            CollectInto(this, type, children, includeInactive, list);
            return list;
        }

        static void CollectInto(GameObject go, Type type, bool children, bool includeInactive, List<Component> list)
        {
            if (children && !includeInactive && !go.ActiveChain) return;
            foreach (Component c in go._components) if (!c._destroyed && type.IsInstanceOfType(c)) list.Add(c);
            if (children) foreach (Transform t in go._transform._children) CollectInto(t.gameObject, type, true, includeInactive, list);
        }

        static T[] ToArray<T>(List<Component> list)
        {
            var array = new T[list.Count];
            for (int i = 0; i < array.Length; i++) array[i] = (T)(object)list[i];
            return array;
        }

        /// <summary>
        /// A name containing '/' is compared whole against each object's name, whereas Unity's
        /// GameObject.Find reads it as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineHost.SceneObjects())
                if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (Transform t = _transform; t != null; t = t.parent) received |= t.gameObject.Deliver(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!Broadcast(methodName, value) && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        bool Broadcast(string methodName, object value)
        {
            bool received = Deliver(methodName, value);
            foreach (Transform t in _transform._children.ToArray()) received |= t.gameObject.Broadcast(methodName, value);
            return received;
        }

        internal bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                if (c._destroyed || !(c is MonoBehaviour)) continue;
                received |= Messages.Call(c, methodName, value);
            }
            return received;
        }

        internal override void DestroyNow()
        {
            if (_destroyed) return;
            foreach (Transform child in _transform._children.ToArray()) child.gameObject.DestroyNow();
            bool active = activeInHierarchy;
            foreach (Component c in _components.ToArray()) c.Detach(active);
            _transform.SetParentRaw(null);
            _destroyed = true;
            EngineHost.RemoveFromScene(this);
        }
    }

    // Finds and calls a script's message methods by name, private ones included.
    internal static class Messages
    {
        // The most derived method of that name; of its overloads, the one taking an argument when one is given.
        internal static MethodInfo Find(Type type, string name, bool withArgument = false)
        {
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name != name || count > 1 || m.IsGenericMethodDefinition) continue;
                    if (found == null || (count == 1) == withArgument) found = m;
                }
            return found;
        }

        internal static bool Call(object target, string name, object value = null) { object result; return Call(target, name, value, out result); }

        internal static bool Call(object target, string name, object value, out object result)
        {
            result = null;
            MethodInfo m = Find(target.GetType(), name, value != null);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException) { Debug.LogError("Failed to call function " + name + " of class " + target.GetType().Name + " with " + value); }
            return true;
        }
    }
}
