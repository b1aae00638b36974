// Stand-in for Unity's Resources and TextAsset (UnityEngine). Load/LoadAll look, in order, at
// (1) assets the host registers with Resources.Register (a registered GameObject is a prefab asset:
// never woken, found or unloaded), (2) data files <Application.dataPath>/Resources/<path>.json read into
// a new ScriptableObject by field name ("$type" may name the class), (3) text files as TextAsset,
// (4) blank art/sound (Sprite, AudioClip, Material...) made per path; a sprite sheet (.png) gives
// SpritesPerSheet blank sprites named <sheet>_<i>. Everything loaded is cached per path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        /// <summary>Frames in every placeholder sprite sheet (the character sheets index frames 0..7).</summary>
        public const int SpritesPerSheet = 8;

        static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Sprite[]> s_sheets = new Dictionary<string, Sprite[]>();
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        static readonly string[] s_textExtensions = { ".txt", ".bytes", ".json", ".csv", ".xml" };

        /// <summary>Host hook: registers a prefab or asset under a Resources path.</summary>
        public static void Register(string path, Object asset)
        {
            s_registered[Norm(path)] = asset;
            GameObject go = asset as GameObject;
            if (go == null && asset is Component) go = ((Component)asset).gameObject;
            if (go != null) go.m_asset = true;
        }

        internal static void Reset() { s_registered.Clear(); s_cache.Clear(); s_sheets.Clear(); }

        static string Norm(string path)
        {
            path = path.Replace('\\', '/');
            while (path.Contains("//")) path = path.Replace("//", "/");
            return path.Trim('/');
        }
        static string Root { get { return Application.dataPath + "/Resources/"; } }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type type)
        {
            path = Norm(path);
            Object reg;
            if (s_registered.TryGetValue(path, out reg))
            {
                Object m = Match(reg, type);
                if (m != null) return m;
            }
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type)) return null;
            // Unity loads a .json under Resources only as a TextAsset. This stub turns it into a
            // ScriptableObject when asked for one or for Object, and falls back to a TextAsset for
            // Object only when no ScriptableObject class can be made from the file.
            if (File.Exists(Root + path + ".json") && (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object)))
            {
                Object data = LoadData(path, type);
                if (data != null || type != typeof(Object)) return data;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (string ext in s_textExtensions)
                    if (File.Exists(Root + path + ext)) return Cached(path + "|text", () => new TextAsset(File.ReadAllBytes(Root + path + ext)), path);
                return null;
            }
            // Unlike Unity, which returns null for a path with no asset, an art type gets a blank
            // object here for any path, whether a file exists or not, and gets the same object on
            // every later call.
            return IsArt(type) ? Cached(path + "|" + type.FullName, () => (Object)Cloner.New(type), path) : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

        public static Object[] LoadAll(string path, Type type)
        {
            path = Norm(path);
            var result = new List<Object>();
            foreach (var kv in s_registered.OrderBy(k => k.Key, StringComparer.Ordinal))
            {
                if (path.Length > 0 && kv.Key != path && !kv.Key.StartsWith(path + "/", StringComparison.Ordinal)) continue;
                Object m = Match(kv.Value, type);
                if (m != null) result.Add(m);
            }
            string dir = Root + path;
            bool isDir = Directory.Exists(dir);
            string[] files = isDir ? Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Select(f => f.Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object))
                foreach (string f in files.Where(f => f.EndsWith(".json", StringComparison.Ordinal)))
                {
                    Object o = LoadData(Relative(f), type);
                    if (o != null) result.Add(o);
                }
            if (IsArt(type))
            {
                if (!isDir && File.Exists(dir + ".png") && type.IsAssignableFrom(typeof(Sprite))) result.AddRange(Sheet(path));
                foreach (string f in files)
                {
                    string ext = Path.GetExtension(f).ToLowerInvariant();
                    if (ext == ".json" || ext == ".meta" || s_textExtensions.Contains(ext)) continue;
                    if (ext == ".png" && type.IsAssignableFrom(typeof(Sprite))) result.AddRange(Sheet(Relative(f)));
                    else result.Add(Load(Relative(f), type));
                }
            }
            return result.Where(o => o != null).ToArray();
        }

        static string Relative(string file)
        {
            string rel = file.Substring(Root.Length);
            return Norm(rel.Substring(0, rel.Length - Path.GetExtension(rel).Length));
        }

        static bool IsArt(Type t)
        {
            return t != typeof(Object) && !t.IsAbstract && !typeof(GameObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t)
                && !typeof(ScriptableObject).IsAssignableFrom(t) && t != typeof(TextAsset) && typeof(Object).IsAssignableFrom(t);
        }

        static Object Match(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset)) return asset;
            GameObject go = asset as GameObject;
            if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            if (asset is Component && type == typeof(GameObject)) return ((Component)asset).gameObject;
            return null;
        }

        static Object Cached(string key, Func<Object> make, string path)
        {
            Object o;
            if (!s_cache.TryGetValue(key, out o))
            {
                o = make();
                o.name = Path.GetFileName(path);
                s_cache[key] = o;
            }
            return o;
        }

        static Sprite[] Sheet(string path)
        {
            Sprite[] sprites;
            if (!s_sheets.TryGetValue(path, out sprites))
            {
                string n = Path.GetFileName(path);
                sprites = new Sprite[SpritesPerSheet];
                for (int i = 0; i < sprites.Length; i++) sprites[i] = new Sprite { name = n + "_" + i };
                s_sheets[path] = sprites;
            }
            return sprites;
        }

        // ---- json data ----

        static Object LoadData(string path, Type type)
        {
            Object o;
            if (!s_cache.TryGetValue(path + "|data", out o))
            {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(Root + path + ".json"), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                {
                    JsonElement root = doc.RootElement, named;
                    Type cls = root.TryGetProperty("$type", out named) ? FindType(named.GetString()) : type;
                    if (cls == null || cls.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(cls)) return null;
                    var so = ScriptableObject.Create(cls, false);
                    so.name = Path.GetFileName(path);
                    s_cache[path + "|data"] = o = so;
                    Fill(so, root);
                    ScriptableObject.Wake(so);
                }
            }
            return type.IsInstanceOfType(o) ? o : null;
        }

        static Type FindType(string name)
        {
            Type t;
            if (!s_types.TryGetValue(name, out t))
            {
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    t = types.FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Object).IsAssignableFrom(x));
                    if (t != null) break;
                }
                s_types[name] = t;
            }
            return t;
        }

        /// <summary>Sets the fields of target named by the json object's keys (serialized fields, else public settable properties).</summary>
        static void Fill(object target, JsonElement obj)
        {
            Type type = target.GetType();
            FieldInfo[] fields = Cloner.SerializedFields(type).ToArray();
            foreach (JsonProperty p in obj.EnumerateObject())
            {
                FieldInfo f = fields.FirstOrDefault(x => x.Name == p.Name);
                if (f != null) { f.SetValue(target, Convert(p.Value, f.FieldType)); continue; }
                PropertyInfo prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0) prop.SetValue(target, Convert(p.Value, prop.PropertyType));
            }
        }

        static object Convert(JsonElement e, Type t)
        {
            if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
            if (t == typeof(bool)) return e.ValueKind == JsonValueKind.String ? bool.Parse(e.GetString()) : e.GetBoolean();
            if (t.IsPrimitive || t == typeof(decimal))
                return System.Convert.ChangeType(e.ValueKind == JsonValueKind.String ? (object)e.GetString() : e.GetDouble(), t, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(t)) return e.ValueKind == JsonValueKind.String ? Load(e.GetString(), t) : null;
            if (t.IsArray)
            {
                Type et = t.GetElementType();
                Array a = Array.CreateInstance(et, e.GetArrayLength());
                int i = 0;
                foreach (JsonElement x in e.EnumerateArray()) a.SetValue(Convert(x, et), i++);
                return a;
            }
            if (Cloner.IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (JsonElement x in e.EnumerateArray()) list.Add(Convert(x, t.GetGenericArguments()[0]));
                return list;
            }
            if (e.ValueKind == JsonValueKind.Object)
            {
                object o = t.IsValueType ? Activator.CreateInstance(t) : Cloner.New(t);
                Fill(o, e);
                return o;
            }
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }
    }
}
