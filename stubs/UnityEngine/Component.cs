// Stands in for the Unity engine: components, behaviours and the MonoBehaviour life cycle, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }
        public override string name { get { return _gameObject == null ? base.name : _gameObject.name; } set { if (_gameObject != null) _gameObject.name = value; } }

        public Renderer renderer { get { return _gameObject.renderer; } }
        public Rigidbody rigidbody { get { return _gameObject.rigidbody; } }
        public Collider collider { get { return _gameObject.collider; } }
        public Camera camera { get { return _gameObject.camera; } }
        public Animation animation { get { return _gameObject.animation; } }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessage(methodName, value, options); }

        internal override void DestroyNow()
        {
            // Destroying a Transform is silently ignored here, while Unity also refuses it but
            // logs an error.
            if (_destroyed || this is Transform) return;
            Detach(_gameObject.activeInHierarchy);
        }

        internal virtual void Detach(bool wasActive)
        {
            Behaviour b = this as Behaviour;
            if (b != null && b._awoken)
            {
                if (wasActive && b.enabled) b.Deactivate();
                if (this is MonoBehaviour) Messages.Call(this, "OnDestroy");
            }
            _gameObject._components.Remove(this);
            _destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;
        [NonSerialized] internal bool _awoken;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                if (!_awoken || _gameObject == null || !_gameObject.activeInHierarchy) return;
                if (value) Enable(); else Deactivate();
            }
        }

        internal bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }

        internal void Activate()
        {
            if (!_awoken)
            {
                _awoken = true;
                if (this is MonoBehaviour) Messages.Call(this, "Awake");
                if (_destroyed || !_gameObject.activeInHierarchy) return;
            }
            if (_enabled) Enable();
        }

        internal virtual void Enable() { if (this is MonoBehaviour) Messages.Call(this, "OnEnable"); }
        internal virtual void Deactivate()
        {
            if (!(this is MonoBehaviour)) return;
            Messages.Call(this, "OnDisable");
            if (!_gameObject.activeInHierarchy) EngineHost.StopCoroutines((MonoBehaviour)this, null);
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool _started;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            object result;
            Messages.Call(this, methodName, null, out result);
            return result is IEnumerator ? Begin((IEnumerator)result, methodName) : null;
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (!_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            EngineHost.AddCoroutine(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(string methodName) { EngineHost.StopCoroutines(this, methodName); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
    }

    public class YieldInstruction
    {
        internal virtual bool keepWaiting { get { return false; } }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        internal override bool keepWaiting { get { return !isDone; } }
    }

    // A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly string _methodName;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _wait;
        int _yieldFrame = -1;
        float _resumeAt;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            _owner = owner;
            _methodName = methodName;
            _stack.Push(routine);
        }

        internal override bool keepWaiting { get { return !_done; } }

        internal void Step()
        {
            if (_done) return;
            if (_yieldFrame >= 0)
            {
                if (Time.frameCount <= _yieldFrame || Time.time < _resumeAt) return;
                YieldInstruction y = _wait as YieldInstruction;
                if (y != null && y.keepWaiting) return;
            }
            _wait = null;
            _resumeAt = 0f;
            while (true)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); _done = true; return; }
                if (_done) return;
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0) { _done = true; return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator) { _stack.Push((IEnumerator)current); continue; }
                _yieldFrame = Time.frameCount;
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null) _resumeAt = Time.time + seconds._seconds;
                else _wait = current;
                return;
            }
        }
    }
}
