/*
 * Turns JSON text into a tree of nodes, keeping every leaf as a string and converting it to a
 * number or bool only when read. JSON.Parse walks the parsed document once and copies it into
 * JSONClass, JSONArray and JSONData nodes. Reading a key or index that isn't there gives a
 * JSONLazyNode that remembers its parent; asking it for AsObject or AsArray builds the container
 * and adds it to that parent, so chains such as root["a"]["b"].AsObject create every missing
 * level. ToString writes the tree back out as JSON text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace Framework.IO
{
    /// <summary>
    /// A JSON value. Leaves hold strings; a missing key gives an empty node that joins its parent
    /// when it is asked for an object or an array.
    /// </summary>
    public class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            // The setter keeps nothing; only JSONClass stores assigned values, so assigning
            // through a missing key is dropped.
            get { return new JSONLazyNode(this, key); }
            set { }
        }

        public virtual string Value
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Does nothing on leaves, so a lazy node whose parent is a JSONData returns a container
        /// that isn't attached anywhere.
        /// </summary>
        public virtual void Add(string key, JSONNode item)
        {
        }

        public int AsInt
        {
            // Gives 0 for a missing key, a container or text that isn't a whole number, e.g. "1.5"
            // reads as 0.
            get { int v; return int.TryParse(Value, out v) ? v : 0; }
        }

        public float AsFloat
        {
            // Tries the invariant culture first so "1.5" reads as 1.5 on any machine, then the
            // current culture; 0 if neither parses.
            get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) || float.TryParse(Value, out v) ? v : 0f; }
        }

        public bool AsBool
        {
            // True only when Value parses as true with case ignored; anything else, including "1",
            // gives false.
            get { bool v; return bool.TryParse(Value, out v) && v; }
        }

        public virtual JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode node)
        {
            // Missing keys come out as null rather than empty, so callers can test presence with a
            // null check; containers give the empty string.
            return node == null || node is JSONLazyNode ? null : node.Value;
        }

        public static JSONNode Parse(string text)
        {
            return JSON.Parse(text);
        }
    }

    public class JSONData : JSONNode
    {
        string _value;

        public JSONData(string value)
        {
            _value = value;
        }

        public override string Value
        {
            get { return _value; }
        }

        public override string ToString()
        {
            // Numbers and booleans are stored as raw text, so they are written back quoted, e.g. 5
            // becomes "5"; a JSON null writes as null.
            return JsonSerializer.Serialize(_value);
        }
    }

    public class JSONClass : JSONNode
    {
        readonly Dictionary<string, JSONNode> _children = new Dictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            // A missing key gives a lazy node bound to this object and key, not null.
            get { JSONNode v; return _children.TryGetValue(key, out v) ? v : new JSONLazyNode(this, key); }
            set { _children[key] = value; }
        }

        /// <summary>Adds the item, or replaces the one already under that key.</summary>
        public override void Add(string key, JSONNode item)
        {
            _children[key] = item;
        }

        public bool ContainsKey(string key)
        {
            return _children.ContainsKey(key);
        }

        /// <summary>Enumerates KeyValuePair&lt;string, JSONNode&gt;.</summary>
        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable)_children).GetEnumerator();
        }

        public override string ToString()
        {
            return "{" + string.Join(",", _children.Select(kv => JsonSerializer.Serialize(kv.Key) + ":" + kv.Value.ToString())) + "}";
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> _items = new List<JSONNode>();

        public JSONNode this[int index]
        {
            // An index outside 0..Count-1 gives a lazy node with no key, and the keyed Add ignores
            // keys, so arr[5].AsObject on a 2-item array appends the new object at index 2.
            get { return index >= 0 && index < _items.Count ? _items[index] : new JSONLazyNode(this, null); }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public void Add(JSONNode item)
        {
            _items.Add(item);
        }

        public override void Add(string key, JSONNode item)
        {
            _items.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        public override string ToString()
        {
            return "[" + string.Join(",", _items.Select(i => i.ToString())) + "]";
        }
    }

    class JSONLazyNode : JSONNode
    {
        readonly JSONNode _parent;
        readonly string _key;

        public JSONLazyNode(JSONNode parent, string key)
        {
            _parent = parent;
            _key = key;
        }

        public override JSONClass AsObject
        {
            // Each call makes a fresh object and adds it, so calling twice replaces the first
            // object in a JSONClass parent but appends a second one in a JSONArray parent.
            get { JSONClass c = new JSONClass(); _parent.Add(_key, c); return c; }
        }

        public override JSONArray AsArray
        {
            get { JSONArray a = new JSONArray(); _parent.Add(_key, a); return a; }
        }

        public override void Add(string key, JSONNode item)
        {
            // Adding under a missing key first builds its object in the parent, which is how
            // nested Add calls create each missing level.
            AsObject.Add(key, item);
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            // The document is disposed on return; FromElement has already copied every value into
            // strings, so no node refers to it. Invalid text throws JsonException.
            using (JsonDocument doc = JsonDocument.Parse(text))
            {
                return FromElement(doc.RootElement);
            }
        }

        static JSONNode FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSONClass obj = new JSONClass();
                    // Add replaces, so with duplicate property names the last one wins.
                    foreach (JsonProperty p in e.EnumerateObject())
                        obj.Add(p.Name, FromElement(p.Value));
                    return obj;
                case JsonValueKind.Array:
                    JSONArray array = new JSONArray();
                    foreach (JsonElement i in e.EnumerateArray())
                        array.Add(FromElement(i));
                    return array;
                case JsonValueKind.String:
                case JsonValueKind.Null:
                    // GetString gives null for a JSON null, so such a leaf has a null Value and
                    // reads as 0, false or a null string.
                    return new JSONData(e.GetString());
                default:
                    // Numbers and booleans keep their raw text, e.g. 1.50 stays "1.50" and true
                    // stays "true".
                    return new JSONData(e.GetRawText());
            }
        }
    }
}
