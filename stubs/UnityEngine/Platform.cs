// Stands in for the Unity engine: web requests, and the Android bridge, which answers defaults as there is no Android here.
using System;
using System.IO;
using System.Threading.Tasks;

namespace UnityEngine
{
    // A request to the web sites of stubs/Web, done on a later frame; with EngineHost.NetworkAvailable off, or for an address
    // those sites don't answer, it fails.
    public sealed class WWW : YieldInstruction
    {
        readonly Task<byte[]> _task;
        readonly int _startFrame;

        public WWW(string url)
        {
            _startFrame = Time.frameCount;
            _task = Fetch(url);
        }

        static Task<byte[]> Fetch(string url)
        {
            if (!EngineHost.NetworkAvailable) return Task.FromException<byte[]>(new IOException("Could not resolve host: network unreachable"));
            byte[] page = WebSites.Get(url);
            if (page != null) return Task.FromResult(page);
            return Task.FromException<byte[]>(new IOException("Could not resolve host: " + url));
        }

        public bool isDone { get { return _task.IsCompleted && Time.frameCount > _startFrame; } }
        internal override bool keepWaiting { get { return !isDone; } }

        public string error
        {
            get
            {
                if (!isDone || !_task.IsFaulted) return null;
                Exception e = _task.Exception.GetBaseException();
                return e.Message;
            }
        }
        byte[] bytes { get { return isDone && _task.Status == TaskStatus.RanToCompletion ? _task.Result : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return new Texture2D(2, 2) { _image = bytes }; } }
        public void LoadImageIntoTexture(Texture2D tex) { tex._image = bytes; }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        /// <summary>
        /// This stub never reaches Java: Call, CallStatic and GetStatic give the type's default
        /// (null, zero, false). On Android, Unity runs the named Java method or reads the field and
        /// returns its result.
        /// </summary>
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
        public FieldType GetStatic<FieldType>(string fieldName) { return default(FieldType); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
