// Plain stand-in for the Unity engine, not the engine: serialized fields, JsonUtility, PlayerPrefs,
// Application and Animator.StringToHash.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    // Which fields the engine serializes, and the copy Instantiate makes of them.
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        // Public fields not [NonSerialized], and [SerializeField] ones, base classes first.
        internal static FieldInfo[] Fields(Type type)
        {
            if (cache.TryGetValue(type, out var fields)) return fields;
            var levels = new List<FieldInfo[]>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                levels.Insert(0, t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => !f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType))
                    .ToArray());
            return cache[type] = levels.SelectMany(l => l).ToArray();
        }

        internal static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static bool IsSerializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || (ElementType(t) is Type e ? (!t.IsArray || t.GetArrayRank() == 1) && ElementType(e) == null && IsSerializable(e)
                : t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && t.Assembly != typeof(object).Assembly
                  && !typeof(Delegate).IsAssignableFrom(t) && !typeof(IDictionary).IsAssignableFrom(t));

        internal static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in Fields(source.GetType())) f.SetValue(target, Copy(f.GetValue(source), map, depth));
        }

        // Object references into the cloned tree are remapped; lists, arrays and plain classes are copied.
        static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i), map, depth), i);
                return copy;
            }
            if (value is IList list && ElementType(type) != null)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(Copy(item, map, depth));
                return copy;
            }
            if (depth >= 10) return null;
            var clone = Activator.CreateInstance(type, true);
            CopyFields(value, clone, map, depth + 1);
            return clone;
        }
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            using var stream = new MemoryStream();
            using (var writer = new Utf8JsonWriter(stream))
                WriteObject(writer, obj, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            // A ScriptableObject type is created and filled here, unlike Unity, whose FromJson
            // rejects types derived from UnityEngine.Object with an exception and leaves them to
            // FromJsonOverwrite.
            object target = typeof(ScriptableObject).IsAssignableFrom(typeof(T)) ? ScriptableObject.CreateInstance(typeof(T)) : Activator.CreateInstance(typeof(T), true);
            FromJsonOverwrite(json, target);
            return (T)target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            var node = JsonNode.Parse(json, null, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            if (node is not JsonObject obj) throw new ArgumentException("JSON must be an object.");
            Fill(obj, objectToOverwrite);
        }

        static bool Skipped(Type t) => typeof(Object).IsAssignableFrom(Serialization.ElementType(t) ?? t);

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (var f in Serialization.Fields(obj.GetType()))
            {
                if (Skipped(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth);
            }
            w.WriteEndObject();
        }

        static void WriteValue(Utf8JsonWriter w, object value, Type t, int depth)
        {
            if (t == typeof(string)) w.WriteStringValue((string)value ?? "");
            else if (t == typeof(bool)) w.WriteBooleanValue((bool)value);
            else if (t == typeof(float)) w.WriteNumberValue((float)value);
            else if (t == typeof(double)) w.WriteNumberValue((double)value);
            else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(value));
            else if (Serialization.ElementType(t) is Type e)
            {
                w.WriteStartArray();
                if (value != null) foreach (var item in (IEnumerable)value) WriteValue(w, item, e, depth);
                w.WriteEndArray();
            }
            else if (depth >= 10) { w.WriteStartObject(); w.WriteEndObject(); }
            else WriteObject(w, value ?? Activator.CreateInstance(t, true), depth + 1);
        }

        static void Fill(JsonObject node, object target)
        {
            foreach (var f in Serialization.Fields(target.GetType()))
                if (!Skipped(f.FieldType) && node.TryGetPropertyValue(f.Name, out var value))
                    f.SetValue(target, Read(value, f.FieldType, f.GetValue(target)));
        }

        static object Read(JsonNode node, Type t, object existing)
        {
            if (node == null) return t.IsValueType ? existing : null;
            if (Serialization.ElementType(t) is Type e)
            {
                var items = node.AsArray().Select(n => Read(n, e, null)).ToList();
                if (t.IsArray)
                {
                    var array = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (node is JsonObject obj)
            {
                var target = existing ?? Activator.CreateInstance(t, true);
                Fill(obj, target);
                return target;
            }
            var el = node.GetValue<JsonElement>();
            if (t == typeof(string)) return el.ValueKind == JsonValueKind.String ? el.GetString() : el.GetRawText();
            if (t == typeof(bool)) return el.GetBoolean();
            if (t.IsEnum) return Enum.ToObject(t, el.GetInt64());
            if (t == typeof(float) || t == typeof(double)) return Convert.ChangeType(el.GetDouble(), t);
            if (t.IsPrimitive) return Convert.ChangeType(el.GetDecimal(), t);
            return existing;
        }
    }

    public static class Application
    {
        /// <summary>
        /// A fixed version string in this stub; Unity returns the version set in the project's
        /// player settings.
        /// </summary>
        public static string version => "1.0.0";
        /// <summary>
        /// Here the setter only stores the number and nothing paces frames by it, unlike Unity,
        /// where it sets the frame rate the player aims to render at.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        public static string persistentDataPath
        {
            get
            {
                // The folder comes from the PERSISTENT_DATA_PATH environment variable, else a
                // fixed folder under the user's local application data, and it is created if
                // needed on every read; Unity instead picks a per-platform folder from the
                // project's company and product names.
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PartyGame");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    // Kept in PlayerPrefs.json under persistentDataPath: read on first use, written on every change.
    public static class PlayerPrefs
    {
        sealed class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        static Store store;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Store S => store ??= Load();

        static Store Load()
        {
            if (File.Exists(FilePath)) return JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store();
            return new Store();
        }

        internal static void Reload() => store = null;

        public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(S));

        public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.strings.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
        public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Each SetInt and SetString writes the whole file at once, unlike Unity, which keeps
        /// changes in memory until Save is called or the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Remove(key); S.ints[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); S.strings[key] = value; Save(); }
        static void Remove(string key) { S.ints.Remove(key); S.strings.Remove(key); }
    }

    public class Animator : Behaviour
    {
        // FNV-1a over UTF-8: the same value in every process.
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? "")) hash = (hash ^ b) * 16777619;
            return unchecked((int)hash);
        }
    }
}
