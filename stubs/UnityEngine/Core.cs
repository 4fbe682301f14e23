// Stand-in for Unity's object model and frame loop (UnityEngine): objects, components, messages, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        internal bool destroyed, asset;
        string objectName = "";
        public virtual string name { get { return objectName; } set { objectName = value; } }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return (object)o == null || o.destroyed; }
        public static bool operator ==(Object a, Object b) { return IsNull(a) ? IsNull(b) : !IsNull(b) && (object)a == (object)b; }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object ? this == (Object)o : o == null && IsNull(this); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }
        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
            if (go != null) go.transform.root.gameObject.keep = true;
        }
        public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }
        public static Object[] FindObjectsOfType(Type type)
        {
            // Only components are searched here, so asking for GameObject gives an empty array,
            // while Unity returns the active GameObjects.
            return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).ToArray();
        }
        internal virtual Object CloneAsset() { var o = (Object)MemberwiseClone(); o.name = name + "(Clone)"; o.asset = false; return o; }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, keep, isTemplate;
        public string tag = "Untagged";
        public int layer;
        public Transform transform { get { return (Transform)components[0]; } }

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool template)
        {
            this.name = name; isTemplate = template;
            components.Add(new Transform { go = this });
            if (!template) Engine.objects.Add(this);
        }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return activeSelfFlag; } }
        public bool activeInHierarchy { get { return !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public void SetActive(bool value)
        {
            if (activeSelfFlag == value) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            // Activation changes here only run Awake on newly active behaviours or stop coroutines
            // on deactivated ones. Unity also sends OnEnable and OnDisable.
            if (was != activeInHierarchy) Engine.ActivationChanged(this, !was);
        }

        public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Collect(type, includeInactive, list);
            return list.ToArray();
        }
        void Collect(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents(type));
            foreach (Transform c in transform) c.gameObject.Collect(type, includeInactive, list);
        }

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.go = this;
            components.Add(c);
            if (!isTemplate && activeInHierarchy) Engine.Awaken(c);
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(string type) { return AddComponent(Engine.FindType(type)); }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)
                foreach (var c in components.ToArray())
                    if (c is MonoBehaviour && !c.destroyed && Engine.Call((MonoBehaviour)c, methodName, value, true)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
        }

        public static GameObject Find(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            foreach (var g in Engine.objects.ToArray())
            {
                if (g.name != parts[0] || !g.activeInHierarchy) continue;
                if (path.StartsWith("/") && g.transform.parent != null) continue;
                Transform t = parts.Length == 1 ? g.transform : g.transform.Find(string.Join("/", parts.Skip(1)));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        internal override Object CloneAsset() { return Engine.Clone(this, null, null); }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T GetComponent<T>() where T : Component { return go.GetComponent<T>(); }
        public Component[] GetComponents(Type type) { return go.GetComponents(type); }
        public Component[] GetComponentsInChildren(Type type) { return go.GetComponentsInChildren(type); }
        public bool CompareTag(string t) { return go.tag == t; }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
        public Renderer renderer { get { return go.renderer; } }
        public Collider collider { get { return go.collider; } }
        public Rigidbody rigidbody { get { return go.rigidbody; } }
        public Camera camera { get { return go.camera; } }
        public AudioSource audio { get { return go.audio; } }
        internal override Object CloneAsset() { return ((GameObject)Engine.Clone(go, null, null)).GetComponent(GetType()); }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// enabled is a plain field in this stub, so changing it sends no OnEnable or OnDisable, as
        /// Unity does.
        /// </summary>
        public bool enabled = true;
        [NonSerialized] internal bool awoken, started;
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public class AsyncOperation : YieldInstruction { public bool isDone; }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal bool done;
        internal object waitFor;
        internal float until;
        internal int frame;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(this); }
        /// <summary>
        /// InvokeRepeating runs as a coroutine here, so StopAllCoroutines cancels it, while in
        /// Unity only CancelInvoke stops it.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) { StartCoroutine(Repeat(methodName, time, repeatRate)); }
        IEnumerator Repeat(string methodName, float time, float repeatRate)
        {
            yield return new WaitForSeconds(time);
            for (;;) { Engine.Call(this, methodName, null, false); yield return new WaitForSeconds(repeatRate); }
        }
        public static void print(object message) { Debug.Log(message); }
    }

    // The frame loop that the host (examples/Host) and the tests drive.
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        public static float step = 0.02f;
        public static bool quit;
        public static Action physicsStep;

        public static Type FindType(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(name) ?? a.GetType("UnityEngine." + name);
                if (t != null) return t;
            }
            return null;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            MethodInfo m;
            if (methods.TryGetValue(key, out m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            return methods[key] = m;
        }

        // Calls a message on one behaviour; an IEnumerator result runs as a coroutine. As in Unity, an exception
        // thrown by the message is logged and the frame goes on.
        internal static bool Call(MonoBehaviour b, string name, object value, bool withValue)
        {
            var m = FindMethod(b.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { withValue || value != null ? value : null };
            if (args != null && args[0] == null && ps[0].ParameterType.IsValueType) args[0] = Activator.CreateInstance(ps[0].ParameterType);
            object r;
            try { r = m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); return true; }
            if (r is IEnumerator) StartCoroutine(b, (IEnumerator)r);
            return true;
        }

        internal static void Awaken(Component c)
        {
            var b = c as Behaviour;
            if (b == null || b.awoken || c.destroyed) return;
            b.awoken = true;
            if (!(b is MonoBehaviour)) return;
            Call((MonoBehaviour)b, "Awake", null, false);
        }

        // Awake for a whole hierarchy that has just entered the scene (or become active).
        public static void AwakeHierarchy(GameObject g)
        {
            if (!g.activeInHierarchy) return;
            foreach (var c in g.components.ToArray()) Awaken(c);
            foreach (Transform t in g.transform.Cast<Transform>().ToArray()) AwakeHierarchy(t.gameObject);
        }

        internal static void ActivationChanged(GameObject g, bool nowActive)
        {
            if (g.isTemplate) return;
            if (nowActive) { AwakeHierarchy(g); return; }
            foreach (var b in Behaviours(g)) StopCoroutines(b);
        }
        internal static void StopCoroutines(MonoBehaviour b) { coroutines.RemoveAll(c => c.owner == b); }
        static IEnumerable<MonoBehaviour> Behaviours(GameObject g)
        {
            return g.GetComponentsInChildren(typeof(MonoBehaviour), true).Cast<MonoBehaviour>();
        }

        public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, owner = owner };
            Resume(co);
            return co;
        }

        static void Resume(Coroutine co)
        {
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { Finish(co); return; }
            bool more;
            try { more = co.routine.MoveNext(); }
            catch (Exception e) { Finish(co); Debug.LogError(e.ToString()); return; }
            if (!more) { Finish(co); return; }
            co.waitFor = co.routine.Current;
            co.frame = Time.frameCount;
            if (co.waitFor is WaitForSeconds) co.until = Time.time + ((WaitForSeconds)co.waitFor).seconds;
            var inner = co.waitFor as Coroutine;
            if (inner != null && !inner.done) { inner.waiters.Add(co); return; }
            if (inner != null) co.waitFor = null;
            coroutines.Add(co);
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (var w in co.waiters.ToArray()) Resume(w);
            co.waiters.Clear();
        }

        // Resumes, in the order they yielded, the coroutines whose wait is over in this phase.
        static void RunCoroutines(Func<Coroutine, bool> ready)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (!coroutines.Contains(co) || !ready(co)) continue;
                coroutines.Remove(co);
                Resume(co);
            }
        }

        static bool Ready(Coroutine co)
        {
            object w = co.waitFor;
            if (w is WaitForSeconds) return Time.time >= co.until - 1e-5f;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is WaitForFixedUpdate || w is WaitForEndOfFrame) return false;
            return co.frame < Time.frameCount;
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            return objects.ToArray().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToArray()).OfType<MonoBehaviour>()
                .Where(b => !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy);
        }

        static void CallAll(string message)
        {
            foreach (var b in Live().ToArray())
                if (!b.destroyed && b.enabled && b.gameObject.activeInHierarchy && b.started) Call(b, message, null, false);
        }

        public static void StartPending()
        {
            foreach (var b in Live().ToArray())
            {
                if (b.started || b.destroyed) continue;
                b.started = true;
                Call(b, "Start", null, false);
                if (!b.destroyed) Call(b, "Main", null, false);
            }
        }

        // One frame: Start, FixedUpdate and physics, Update, coroutines, end of frame.
        public static void Step()
        {
            // Each frame here runs FixedUpdate exactly once, or not at all when timeScale is 0,
            // and never calls LateUpdate. Unity runs FixedUpdate zero or more times per frame by
            // its fixed timestep and calls LateUpdate after Update.
            Time.frameCount++;
            Time.deltaTime = step * Time.timeScale;
            Time.time += Time.deltaTime;
            StartPending();
            if (Time.timeScale > 0f)
            {
                CallAll("FixedUpdate");
                if (physicsStep != null) physicsStep();
                RunCoroutines(c => c.waitFor is WaitForFixedUpdate);
            }
            CallAll("Update");
            RunCoroutines(Ready);
            RunCoroutines(c => c.waitFor is WaitForEndOfFrame);
            RunCoroutines(c => !(c.waitFor is YieldInstruction) && c.waitFor != null && !(c.waitFor is Coroutine) && c.frame < Time.frameCount);
            foreach (var d in destroyQueue.ToArray())
                if (d.Value <= Time.time + 1e-5f) { destroyQueue.Remove(d); DestroyNow(d.Key); }
            if (Application.pendingLoad != null) Application.DoLoad();
        }

        public static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            var go = obj as GameObject;
            if (go == null && obj is Component)
            {
                var c = (Component)obj;
                if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Call((MonoBehaviour)c, "OnDestroy", null, false);
                coroutines.RemoveAll(x => x.owner == c);
                c.destroyed = true;
                c.go.components.Remove(c);
                return;
            }
            if (go == null) { obj.destroyed = true; return; }
            foreach (Transform t in go.transform.Cast<Transform>().ToArray()) DestroyNow(t.gameObject);
            foreach (var c in go.components.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b != null && b.awoken) Call(b, "OnDestroy", null, false);
                coroutines.RemoveAll(x => x.owner == c);
                c.destroyed = true;
            }
            go.destroyed = true;
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            objects.Remove(go);
        }

        // Unloads the scene: everything not kept by DontDestroyOnLoad.
        public static void Clear(bool all)
        {
            foreach (var g in objects.ToArray())
                if (g.transform.parent == null && (all || !g.keep)) DestroyNow(g);
            if (all) { coroutines.Clear(); destroyQueue.Clear(); }
        }

        // Instantiate: clones an object (a GameObject hierarchy with its components, or an asset).
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject src = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (src == null) return original.CloneAsset();
            var map = new Dictionary<object, object>();
            var copy = CopyTree(src, map, false);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            copy.name = src.name + "(Clone)";
            copy.transform.parent = null;
            copy.transform.localPosition = position ?? src.transform.localPosition;
            copy.transform.localRotation = rotation ?? src.transform.localRotation;
            AwakeHierarchy(copy);
            return original is Component ? (Object)map[original] : copy;
        }

        public static GameObject CopyTree(GameObject src, Dictionary<object, object> map, bool template)
        {
            var g = new GameObject(src.name, template) { tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelfFlag };
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (var c in src.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.go = g;
                if (c is Behaviour) ((Behaviour)n).enabled = ((Behaviour)c).enabled;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (Transform t in src.transform)
            {
                var child = CopyTree(t.gameObject, map, template);
                child.transform.parentRef = g.transform;
                g.transform.children.Add(child.transform);
            }
            return g;
        }

        static bool Serialized(FieldInfo f)
        {
            // Only public fields count here. Unity also copies private fields marked
            // SerializeField when it instantiates.
            return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && f.IsPublic;
        }

        public static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f) || (t.Assembly == typeof(Engine).Assembly && !f.IsStatic && !f.IsDefined(typeof(NonSerializedAttribute), false))) f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            object mapped;
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            if (v is Array)
            {
                var a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
                return a;
            }
            if (v is IList && v.GetType().IsGenericType)
            {
                var l = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in (IList)v) l.Add(CopyValue(e, map));
                return l;
            }
            if (v.GetType().IsDefined(typeof(SerializableAttribute), false) && !v.GetType().IsValueType && v.GetType().Assembly != typeof(object).Assembly)
            {
                var n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(v.GetType());
                foreach (var f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(n, CopyValue(f.GetValue(v), map));
                return n;
            }
            return v;
        }
    }
}
