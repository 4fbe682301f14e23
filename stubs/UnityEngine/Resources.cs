// Stand-in for Unity's Resources (UnityEngine): reads Resources/<path>.<ext> beside the running assembly, prefabs and scenes in plain XML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Unity searches every Resources folder in the project, but here only the one root is
        /// searched, with the extensions tried in the order of kinds, and the first file whose
        /// object fits the type is returned.
        /// </summary>
        public static Object Load(string path) { return Prefab.LoadAsset(path, null); }
        public static Object Load(string path, Type type) { return Prefab.LoadAsset(path, type); }
    }

    // Reads the assets (kind by file extension) and the prefabs and scenes written in the plain XML form.
    public static class Prefab
    {
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] kinds = { ".prefab", ".txt", ".xml", ".bytes", ".mat", ".mesh", ".sound", ".collection", ".anim", ".font" };
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // One asset per file, loaded once; a Component type asks a prefab for its root's component; a missing path gives null.
        public static Object LoadAsset(string path, Type type)
        {
            foreach (var ext in kinds)
            {
                string file = Path.Combine(root, path + ext);
                if (!File.Exists(file)) continue;
                Object o;
                if (!cache.TryGetValue(file, out o)) { cache[file] = o = Read(file, ext); if (o != null) o.asset = true; }
                if (o is GameObject && type != null && type.IsSubclassOf(typeof(Component))) o = ((GameObject)o).GetComponent(type);
                if (o != null && (type == null || type.IsInstanceOfType(o))) return o;
            }
            return null;
        }

        // A scene's objects enter the scene; Awake runs once all of them are made.
        public static void LoadScene(string file)
        {
            foreach (var g in Build(XDocument.Load(file).Root.Elements("GameObject"), false, false)) Engine.AwakeHierarchy(g);
        }

        static Object Read(string file, string ext)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".prefab")
            {
                var x = XDocument.Load(file).Root;
                var g = Build(new[] { x }, true, true)[0];
                if (x.Attribute("name") == null) g.name = name;
                return g;
            }
            string[] lines = File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("#")).ToArray();
            var pairs = lines.Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2).Select(p => new KeyValuePair<string, string>(p[0].Trim(), p[1].Trim()));
            switch (ext)
            {
                case ".mat":
                    var m = new Material((Shader)null) { name = name };
                    foreach (var p in pairs)
                        if (p.Key == "shader") m.shader = Shader.Find(p.Value);
                        else if (p.Value.Contains(",")) m.SetColor(p.Key, (Color)Parse(p.Value, typeof(Color), null));
                        else m.SetFloat(p.Key, float.Parse(p.Value, inv));
                    return m;
                case ".mesh":
                    var v = new List<Vector3>(); var uv = new List<Vector2>(); var tri = new List<int>();
                    foreach (var l in lines)
                        if (l.StartsWith("uv ")) uv.Add((Vector2)Parse(l.Substring(3), typeof(Vector2), null));
                        else if (l.StartsWith("tri ")) tri.AddRange(l.Substring(4).Split(',').Select(int.Parse));
                        else v.Add((Vector3)Parse(l, typeof(Vector3), null));
                    var mesh = new Mesh { name = name, vertices = v.ToArray(), uv = uv.ToArray(), triangles = tri.ToArray() };
                    mesh.RecalculateBounds();
                    return mesh;
                case ".sound": return Fields(new AudioClip { name = name }, pairs);
                case ".font": return Fields(new tk2dFontData { name = name }, pairs);
                case ".collection": return new tk2dSpriteCollectionData { name = name, spriteNames = lines };
                case ".anim": return Library(name, lines);
            }
            return new TextAsset { name = name, text = File.ReadAllText(file) };
        }

        static Object Fields(Object o, IEnumerable<KeyValuePair<string, string>> pairs)
        {
            foreach (var p in pairs) Set(o, p.Key, p.Value, null);
            return o;
        }

        // An animation library: "collection PATH" names the sprite collection of the clips below it; a clip is
        // "name fps Loop|Once: frame frame ...", a frame "spriteName[@event][+attachPoint...]".
        static Object Library(string name, string[] lines)
        {
            tk2dSpriteCollectionData col = null;
            var clips = new List<tk2dSpriteAnimationClip>();
            foreach (var l in lines)
            {
                if (l.StartsWith("collection ")) { col = (tk2dSpriteCollectionData)LoadAsset(l.Substring(11).Trim(), typeof(tk2dSpriteCollectionData)); continue; }
                int colon = l.IndexOf(':');
                var head = l.Substring(0, colon).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                clips.Add(new tk2dSpriteAnimationClip
                {
                    name = head[0], fps = float.Parse(head[1], inv),
                    wrapMode = (tk2dSpriteAnimationClip.WrapMode)Enum.Parse(typeof(tk2dSpriteAnimationClip.WrapMode), head[2], true),
                    frames = l.Substring(colon + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(f =>
                    {
                        var parts = f.Split('+'); var se = parts[0].Split('@');
                        return new tk2dSpriteAnimationFrame
                        {
                            spriteCollection = col, spriteId = col == null ? int.Parse(se[0]) : col.GetSpriteIdByName(se[0]),
                            eventInfo = se.Length > 1 ? se[1] : "", attachPoints = parts.Skip(1).ToArray()
                        };
                    }).ToArray()
                });
            }
            return new tk2dSpriteAnimation { name = name, clips = clips.ToArray() };
        }

        // One pass makes the objects and their components, a second sets the fields, so that "/path" references resolve.
        static List<GameObject> Build(IEnumerable<XElement> elements, bool template, bool prefab)
        {
            var fields = new List<KeyValuePair<object, XElement>>();
            var tops = elements.Select(e => Make(e, null, template, fields)).ToList();
            Func<string, GameObject> find = p => Find(tops, p, prefab);
            foreach (var f in fields) Fill(f.Key, f.Value, find);
            return tops;
        }

        static GameObject Make(XElement e, Transform parent, bool template, List<KeyValuePair<object, XElement>> fields)
        {
            var g = new GameObject((string)e.Attribute("name") ?? "GameObject", template);
            var t = g.transform;
            if (parent != null) { t.parentRef = parent; parent.children.Add(t); }
            g.tag = (string)e.Attribute("tag") ?? g.tag;
            g.activeSelfFlag = (string)e.Attribute("active") != "false";
            string s;
            if ((s = (string)e.Attribute("layer")) != null) g.layer = Layer(s);
            if ((s = (string)e.Attribute("position")) != null) t.localPosition = (Vector3)Parse(s, typeof(Vector3), null);
            if ((s = (string)e.Attribute("rotation")) != null) t.localRotation = (Quaternion)Parse(s, typeof(Quaternion), null);
            if ((s = (string)e.Attribute("scale")) != null) t.localScale = (Vector3)Parse(s, typeof(Vector3), null);
            foreach (var c in e.Elements())
            {
                if (c.Name.LocalName == "GameObject") { Make(c, t, template, fields); continue; }
                var type = TypeOf(c.Name.LocalName);
                var comp = type == typeof(Transform) ? t : (Component)Activator.CreateInstance(type);
                if (comp != t) { comp.go = g; g.components.Add(comp); }
                fields.Add(new KeyValuePair<object, XElement>(comp, c));
            }
            return g;
        }

        static Type TypeOf(string name)
        {
            var t = Engine.FindType(name);
            if (t == null) try { Assembly.Load("Assembly-CSharp"); t = Engine.FindType(name); } catch (IOException) { }
            if (t == null) throw new InvalidDataException("Prefab: no type " + name);
            return t;
        }

        static int Layer(string s)
        {
            int n;
            if (!int.TryParse(s, out n) && (n = LayerMask.NameToLayer(s)) < 0) throw new InvalidDataException("Prefab: no layer " + s);
            return n;
        }

        // "/" is a prefab's root ("/A/B" below it); in a scene "/Name/..." starts at the top-level object Name.
        static GameObject Find(List<GameObject> tops, string path, bool prefab)
        {
            string p = path.Trim('/');
            if (prefab && p == "") return tops[0];
            Transform t = prefab ? tops[0].transform.Find(p) : null;
            if (t == null)
            {
                var parts = p.Split(new[] { '/' }, 2);
                var top = tops.FirstOrDefault(g => g.name == parts[0]);
                if (top != null) t = parts.Length == 1 ? top.transform : top.transform.Find(parts[1]);
            }
            if (t == null) throw new InvalidDataException("Prefab: no object " + path);
            return t.gameObject;
        }

        // Attributes set members; child elements named after a member give its items (a serializable class each).
        static void Fill(object o, XElement e, Func<string, GameObject> find)
        {
            foreach (var a in e.Attributes()) Set(o, a.Name.LocalName, a.Value, find);
            foreach (var group in e.Elements().GroupBy(c => c.Name.LocalName))
            {
                var m = Member(o.GetType(), group.Key);
                Type mt = TypeOf(m), et = Item(mt) ?? mt;
                var items = group.Select(c => { var x = Activator.CreateInstance(et); Fill(x, c, find); return x; }).ToList();
                SetValue(o, m, et == mt ? items[0] : Collection(mt, et, items));
            }
        }

        static void Set(object o, string name, string value, Func<string, GameObject> find)
        {
            var m = Member(o.GetType(), name);
            SetValue(o, m, Parse(value, TypeOf(m), find));
        }

        static MemberInfo Member(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                MemberInfo m = t.GetField(name, Members) ?? (MemberInfo)t.GetProperty(name, Members);
                if (m != null) return m;
            }
            throw new InvalidDataException("Prefab: no member " + name + " in " + type.Name);
        }
        static Type TypeOf(MemberInfo m) { return m is FieldInfo ? ((FieldInfo)m).FieldType : ((PropertyInfo)m).PropertyType; }
        static void SetValue(object o, MemberInfo m, object v) { if (m is FieldInfo) ((FieldInfo)m).SetValue(o, v); else ((PropertyInfo)m).SetValue(o, v); }
        static Type Item(Type t) { return t.IsArray ? t.GetElementType() : t.IsGenericType && typeof(IList).IsAssignableFrom(t) ? t.GetGenericArguments()[0] : null; }

        static object Collection(Type t, Type et, List<object> items)
        {
            IList c = t.IsArray ? Array.CreateInstance(et, items.Count) : (IList)Activator.CreateInstance(t);
            for (int i = 0; i < items.Count; i++) if (t.IsArray) c[i] = items[i]; else c.Add(items[i]);
            return c;
        }

        static object Parse(string s, Type t, Func<string, GameObject> find)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s.Replace('|', ','), true);
            if (t == typeof(bool)) return bool.Parse(s);
            if (t.IsPrimitive) return Convert.ChangeType(s, t, inv);
            var et = Item(t);
            if (et != null) return Collection(t, et, s == "" ? new List<object>() : s.Split(';').Select(x => Parse(x.Trim(), et, find)).ToList());
            int n;
            if (t == typeof(LayerMask)) return (LayerMask)(int.TryParse(s, out n) ? n : s.Split(',').Aggregate(0, (mask, l) => mask | 1 << Layer(l.Trim())));
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (!s.StartsWith("/"))
                {
                    var asset = LoadAsset(s, t);
                    if (asset == null) Debug.LogWarning("Prefab: no asset " + s + " (" + t.Name + ")");
                    return asset;
                }
                // References are object paths that Find resolves within the same scene or prefab,
                // not the file and object ids that Unity's serialized files use.
                var g = find(s);
                return t.IsSubclassOf(typeof(Component)) ? g.GetComponent(t) : g;
            }
            var f = s.Split(',').Select(x => float.Parse(x, inv)).Concat(new float[4]).ToArray();
            if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
            if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
            if (t == typeof(Vector4)) return new Vector4(f[0], f[1], f[2], f[3]);
            // A rotation is read as Euler angles in degrees through Quaternion.Euler, while
            // Unity's own files store the four quaternion components, so "0,90,0" gives a quarter
            // turn about y.
            if (t == typeof(Quaternion)) return Quaternion.Euler(f[0], f[1], f[2]);
            // With only three numbers the alpha is 1, so "1,0,0" is opaque red, while a missing
            // component of a vector reads as 0 from the padding added to f.
            if (t == typeof(Color)) return new Color(f[0], f[1], f[2], s.Split(',').Length > 3 ? f[3] : 1f);
            throw new InvalidDataException("Prefab: cannot read a " + t.Name);
        }
    }
}
