// Stand-in for UnityEngine.PlayerPrefs and JsonUtility: prefs are kept as a JSON file in StandIn.Settings.DataFolder
// (read on first use and on EngineLoop.Reset, written on Save and on Application.Quit); JsonUtility maps public and
// [SerializeField] fields to JSON with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception { public PlayerPrefsException(string error) : base(error) { } }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static readonly object gate = new object();
        static string FilePath => Path.Combine(StandIn.Settings.DataFolder, "playerprefs.json");

        static Dictionary<string, object> Values { get { lock (gate) { if (values == null) Reload(); return values; } } }

        internal static void Reload()
        {
            lock (gate)
            {
                values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return;
                var root = JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject;
                if (root == null) return;
                foreach (var kv in root)
                {
                    var o = kv.Value as JsonObject;
                    if (o == null) continue;
                    var t = (string)o["t"];
                    values[kv.Key] = t == "i" ? (object)(int)o["v"] : t == "f" ? (object)(float)o["v"] : (string)o["v"];
                }
            }
        }

        public static void Save()
        {
            lock (gate)
            {
                if (values == null) return;
                var root = new JsonObject();
                foreach (var kv in values)
                    root[kv.Key] = kv.Value switch
                    {
                        int i => new JsonObject { ["t"] = "i", ["v"] = i },
                        float f => new JsonObject { ["t"] = "f", ["v"] = f },
                        _ => new JsonObject { ["t"] = "s", ["v"] = (string)kv.Value },
                    };
                Directory.CreateDirectory(StandIn.Settings.DataFolder);
                File.WriteAllText(FilePath, root.ToJsonString());
            }
        }

        static T Get<T>(string key, T defaultValue) { lock (gate) return Values.TryGetValue(key, out var v) && v is T t ? t : defaultValue; }
        static void Set(string key, object value) { lock (gate) Values[key] = value; }
        public static int GetInt(string key) => Get(key, 0);
        public static int GetInt(string key, int defaultValue) => Get(key, defaultValue);
        public static void SetInt(string key, int value) => Set(key, value);
        public static float GetFloat(string key) => Get(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Get(key, defaultValue);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static string GetString(string key) => Get(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static bool HasKey(string key) { lock (gate) return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { lock (gate) Values.Remove(key); }
        public static void DeleteAll() { lock (gate) Values.Clear(); }
    }

    public static class JsonUtility
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return Write(obj)?.ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint }) ?? "{}";
        }
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            var target = Activator.CreateInstance(type, true);
            Populate(target, JsonNode.Parse(json) as JsonObject);
            return target;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
            Populate(objectToOverwrite, JsonNode.Parse(json) as JsonObject);
        }

        static IEnumerable<FieldInfo> Serialized(Type type)
        {
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var own = new List<FieldInfo>();
                foreach (var f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                    if (!f.IsStatic && !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))) own.Add(f);
                list.InsertRange(0, own);
            }
            return list;
        }

        static JsonNode Write(object v)
        {
            switch (v)
            {
                case null: return null;
                case string s: return JsonValue.Create(s);
                case bool b: return JsonValue.Create(b);
                case Enum e: return JsonValue.Create(Convert.ToInt64(e));
                case float f: return JsonValue.Create(f);
                case double d: return JsonValue.Create(d);
                case IConvertible c when v.GetType().IsPrimitive: return v is char ch ? JsonValue.Create((int)ch) : JsonValue.Create(Convert.ToDecimal(c, CultureInfo.InvariantCulture));
                case Object o: return new JsonObject { ["instanceID"] = o.GetInstanceID() };
                case IList list:
                    var array = new JsonArray();
                    foreach (var item in list) array.Add(Write(item) ?? (item is string || item == null ? JsonValue.Create("") : new JsonObject()));
                    return array;
            }
            var obj = new JsonObject();
            // A non-null field whose class lacks [Serializable] is still written out in this stub,
            // while Unity's JsonUtility leaves such fields out.
            foreach (var f in Serialized(v.GetType()))
            {
                var fv = f.GetValue(v);
                if (fv == null && f.FieldType == typeof(string)) obj[f.Name] = "";
                else if (fv == null && (f.FieldType.IsArray || typeof(IList).IsAssignableFrom(f.FieldType))) obj[f.Name] = new JsonArray();
                else if (fv == null && !typeof(Object).IsAssignableFrom(f.FieldType) && f.FieldType.IsClass && f.FieldType.IsDefined(typeof(SerializableAttribute), false))
                    obj[f.Name] = Write(Activator.CreateInstance(f.FieldType, true));
                else if (fv == null && typeof(Object).IsAssignableFrom(f.FieldType)) obj[f.Name] = new JsonObject { ["instanceID"] = 0 };
                else if (fv is IDictionary || fv is Delegate) continue;
                else if (fv != null) obj[f.Name] = Write(fv);
            }
            return obj;
        }

        static void Populate(object target, JsonObject json)
        {
            if (json == null) return;
            foreach (var f in Serialized(target.GetType()))
            {
                if (!json.TryGetPropertyValue(f.Name, out var node)) continue;
                try { f.SetValue(target, Read(node, f.FieldType, f.GetValue(target))); }
                catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is InvalidCastException || e is OverflowException) { }
            }
        }

        static object Read(JsonNode node, Type type, object existing)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return node is JsonValue sv && sv.TryGetValue<string>(out var s) ? s : node.ToJsonString();
            if (type == typeof(bool)) return node.GetValue<bool>();
            if (type.IsEnum) return Enum.ToObject(type, node is JsonValue ev && ev.TryGetValue<string>(out var es) ? Enum.Parse(type, es) : node.GetValue<long>());
            if (type.IsPrimitive) return Convert.ChangeType(node.GetValue<double>(), type, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(type)) return existing;
            if (type.IsArray)
            {
                var items = (JsonArray)node;
                var a = Array.CreateInstance(type.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++) a.SetValue(Read(items[i], type.GetElementType(), null), i);
                return a;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(type);
                foreach (var item in (JsonArray)node) l.Add(Read(item, type.GetGenericArguments()[0], null));
                return l;
            }
            var target = existing ?? Activator.CreateInstance(type, true);
            Populate(target, node as JsonObject);
            return target;
        }
    }
}
