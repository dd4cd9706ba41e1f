// Stands in for the Unity engine: assets loaded by path. Text data comes from the Resources folders copied beside the
// program; art that isn't here (prefabs, materials) comes back as a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] _bytes = new byte[0];
        public string text { get { return System.Text.Encoding.UTF8.GetString(_bytes); } }
    }

    public static class Resources
    {
        static readonly string[] TextExtensions = { ".txt" };
        static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        public static Object Load(string path) { return Load(path, null); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + (systemTypeInstance == null ? "" : systemTypeInstance.Name);
            Object found;
            if (_loaded.TryGetValue(key, out found)) return found;
            string file = TextFile(path);
            // A path with no text file gives a placeholder to the untyped Load, where Unity gives
            // null; Load<T> casts with as, so a typed request that doesn't match the placeholder's
            // type still gets null, and that null is cached too.
            if (file != null && (systemTypeInstance == null || systemTypeInstance.IsAssignableFrom(typeof(TextAsset))))
                found = ReadText(file);
            else if (systemTypeInstance != typeof(TextAsset))
                found = Placeholder(path);
            _loaded[key] = found;
            return found;
        }

        public static Object[] LoadAll(string path)
        {
            string dir = Path.Combine(Root, path);
            var all = new List<Object>();
            if (Directory.Exists(dir))
            {
                var files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string f in files)
                    if (Array.IndexOf(TextExtensions, Path.GetExtension(f).ToLowerInvariant()) >= 0) all.Add(ReadText(f));
            }
            return all.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }

        internal static void Clear() { _loaded.Clear(); }

        static string TextFile(string path)
        {
            foreach (string ext in TextExtensions)
            {
                string f = Path.Combine(Root, path + ext);
                if (File.Exists(f)) return f;
            }
            return null;
        }

        static TextAsset ReadText(string file)
        {
            return new TextAsset { name = Path.GetFileNameWithoutExtension(file), _bytes = File.ReadAllBytes(file) };
        }

        // A blank material where the folder names materials; else a prefab, an empty GameObject outside the scene.
        static Object Placeholder(string path)
        {
            string name = Path.GetFileName(path);
            if (path.ToLowerInvariant().Contains("material")) return new Material { name = name };
            return new GameObject(name, false);
        }
    }
}
