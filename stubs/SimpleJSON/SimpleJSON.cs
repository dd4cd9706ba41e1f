// Stands in for SimpleJSON, the copy bundled with the App42 SDK: a tree of JSON nodes whose
// values are strings, read by System.Text.Json and written back as JSON text.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace SimpleJSON
{
    public abstract class JSONNode
    {
    }

    public class JObject : JSONNode
    {
        public virtual JObject this[string aKey]
        {
            // On a node that is not an object this gives a JSONLazyCreator with empty values,
            // where SimpleJSON's JSONNode gives null.
            get { return new JSONLazyCreator(this, aKey); }
            set { }
        }

        public virtual JObject this[int aIndex]
        {
            get { return new JSONLazyCreator(this, null); }
        }

        public virtual string Value
        {
            get { return string.Empty; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual IEnumerable<JObject> Childs
        {
            get { return Enumerable.Empty<JObject>(); }
        }

        public virtual void Add(string aKey, JObject aItem)
        {
        }

        public void Add(JObject aItem)
        {
            Add(null, aItem);
        }

        public virtual IEnumerator GetEnumerator()
        {
            return Childs.GetEnumerator();
        }

        public int AsInt
        {
            get { int v; return int.TryParse(Value, out v) ? v : 0; }
        }

        public float AsFloat
        {
            get { float v; return float.TryParse(Value, out v) ? v : 0f; }
        }

        public bool AsBool
        {
            // A value other than true or false gives false here, while SimpleJSON's AsBool gives
            // true for any other non-empty value.
            get { bool v; return bool.TryParse(Value, out v) && v; }
        }

        public virtual JSONClass AsObject
        {
            get { return this as JSONClass; }
        }

        public virtual JArray AsArray
        {
            get { return null; }
        }

        public override string ToString()
        {
            return string.Empty;
        }

        public static implicit operator JObject(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JObject d)
        {
            return d == null || d is JSONLazyCreator ? null : d.Value;
        }

        public static JObject Parse(string aJSON)
        {
            return JSON.Parse(aJSON);
        }
    }

    public class JSONData : JObject
    {
        string _value;

        public JSONData(string aData)
        {
            _value = aData;
        }

        public override string Value
        {
            get { return _value; }
        }

        public override string ToString()
        {
            return JsonSerializer.Serialize(_value);
        }
    }

    public class JSONClass : JObject
    {
        readonly Dictionary<string, JObject> _dict = new Dictionary<string, JObject>();

        public override JObject this[string aKey]
        {
            get { JObject v; return _dict.TryGetValue(aKey, out v) ? v : new JSONLazyCreator(this, aKey); }
            set { _dict[aKey] = value; }
        }

        public override int Count
        {
            get { return _dict.Count; }
        }

        // A second Add of a key replaces its value.
        public override void Add(string aKey, JObject aItem)
        {
            // A null key throws here, as Dictionary does, so Add(aItem) on an object fails, while
            // SimpleJSON's JSONClass stores a keyless item under a generated key.
            _dict[aKey] = aItem;
        }

        // Enumerates KeyValuePair<string, JObject>.
        public override IEnumerator GetEnumerator()
        {
            return ((IEnumerable)_dict).GetEnumerator();
        }

        public override string ToString()
        {
            return "{" + string.Join(",", _dict.Select(kv => JsonSerializer.Serialize(kv.Key) + ":" + kv.Value.ToString())) + "}";
        }
    }

    public class JSONArray : JObject
    {
        List<JObject> _list = new List<JObject>();

        public override JObject this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < _list.Count ? _list[aIndex] : new JSONLazyCreator(this, null); }
        }

        public override int Count
        {
            get { return _list.Count; }
        }

        public override IEnumerable<JObject> Childs
        {
            get { return _list; }
        }

        public override void Add(string aKey, JObject aItem)
        {
            _list.Add(aItem);
        }

        // An array built as a JSONArray is read as a JArray over the same items.
        public override JArray AsArray
        {
            get { return this as JArray ?? new JArray { _list = _list }; }
        }

        public override string ToString()
        {
            return "[" + string.Join(",", _list.Select(i => i.ToString())) + "]";
        }
    }

    public class JArray : JSONArray
    {
    }

    // What a missing key or index gives: empty values, and an object or array that joins its parent when asked for.
    class JSONLazyCreator : JObject
    {
        readonly JObject _parent;
        readonly string _key;

        public JSONLazyCreator(JObject aParent, string aKey)
        {
            _parent = aParent;
            _key = aKey;
        }

        public override JSONClass AsObject
        {
            get { JSONClass c = new JSONClass(); _parent.Add(_key, c); return c; }
        }

        public override JArray AsArray
        {
            get { JArray a = new JArray(); _parent.Add(_key, a); return a; }
        }
    }

    public static class JSON
    {
        public static JObject Parse(string aJSON)
        {
            using (JsonDocument doc = JsonDocument.Parse(aJSON))
            {
                return From(doc.RootElement);
            }
        }

        static JObject From(JsonElement e)
        {
            JObject node;
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    node = new JSONClass();
                    foreach (JsonProperty p in e.EnumerateObject())
                        node.Add(p.Name, From(p.Value));
                    return node;
                case JsonValueKind.Array:
                    node = new JArray();
                    foreach (JsonElement i in e.EnumerateArray())
                        node.Add(From(i));
                    return node;
                case JsonValueKind.String:
                case JsonValueKind.Null:
                    return new JSONData(e.GetString());
                default:
                    return new JSONData(e.GetRawText());
            }
        }
    }
}
