// The host: loads the scene list, runs the frame loop at a fixed step, reads typed commands from standard input.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;

static class Program
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    static void Main(string[] args)
    {
        // Sets the invariant culture for this thread and for threads created later, so
        // float.Parse, int.Parse and printed numbers always use '.' as the decimal mark: "0.5"
        // reads as one half on any machine.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        string dir = Path.Combine(AppContext.BaseDirectory, "scenes");
        // Arguments name scene files, which are made absolute paths. Without arguments, the two
        // default scenes in the scenes folder next to the executable are used. Index 0 is the
        // scene that is entered at startup.
        Application.scenes.AddRange(args.Length > 0 ? args.Select(Path.GetFullPath)
            : new[] { "mainMenu", "level" }.Select(n => Path.Combine(dir, n + ".scene")));
        // Every engine log line gets the same frame prefix as the host's own output, so the two
        // interleave readably.
        Debug.onLog = s => Console.WriteLine("[frame " + Time.frameCount + "] " + s);
        Engine.step = 0.02f;
        // Scene 0 enters before the first frame, so its Start runs on frame 1.
        Application.loadedLevel = 0;
        Application.loadedLevelName = Application.SceneName(Application.scenes[0]);
        // Going through Run means an exception while loading the first scene is printed, and the
        // host still reads commands.
        Run(() => Prefab.LoadScene(Application.scenes[0]));
        string line;
        // Stops at end of input, or as soon as Engine.quit is set, for example by the quit command
        // or by a frames run that quits.
        while (!Engine.quit && (line = Console.ReadLine()) != null)
        {
            // Blank lines and lines starting with # are skipped, so a command script can carry
            // comments.
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            // Commands are echoed only when input comes from a file or pipe, so the output reads
            // as a transcript; a terminal already shows what was typed.
            if (Console.IsInputRedirected) Console.WriteLine("> " + line.Trim());
            // A token is a double-quoted run or a run of non-space characters, and the quotes are
            // trimmed off. For example, send Player "Take Hit" 5 gives send, Player, Take Hit and
            // 5.
            Run(() => Command(Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray()));
        }
        // Ending input without a quit command still goes through Application.Quit.
        if (!Engine.quit) Application.Quit();
        Console.WriteLine("[frame " + Time.frameCount + "] quit");
    }

    /// <summary>
    /// Prints any exception with the frame number and returns, so one failing command or frame
    /// never ends the host. A TargetInvocationException from a reflective call is unwrapped to show
    /// what the invoked member threw.
    /// </summary>
    static void Run(Action a)
    {
        try { a(); }
        catch (Exception e) { Console.WriteLine("[frame " + Time.frameCount + "] Exception: " + (e is TargetInvocationException ? e.InnerException : e)); }
    }

    /// <summary>
    /// w[0] is the verb. A missing argument throws, for example IndexOutOfRangeException or
    /// FormatException, and Run reports it.
    /// </summary>
    static void Command(string[] w)
    {
        GameObject go = null;
        // For these verbs, w[1] is a name or path passed to GameObject.Find. Only active objects
        // are found, and the command stops with a message when there is none.
        if (w.Length > 1 && new[] { "click", "touch", "send", "get", "set", "gizmos" }.Contains(w[0]))
        {
            go = GameObject.Find(w[1]);
            if (go == null) { Console.WriteLine("no active object " + w[1]); return; }
        }
        switch (w[0])
        {
            case "frames":
                // Each frame runs under its own Run, so an exception in one frame does not skip
                // the rest. The loop stops early once quit is set.
                for (int n = int.Parse(w[1]); n > 0 && !Engine.quit; n--) Run(Engine.Step);
                break;
            case "load":
                int index;
                // A number loads by scene index; anything else loads by scene name.
                if (int.TryParse(w[1], out index)) Application.LoadLevel(index); else Application.LoadLevel(w[1]);
                break;
            case "quit": Application.Quit(); break;
            case "axis": Input.SetAxis(w[1], float.Parse(w[2])); break;
            case "button": Input.SetButton(w[1], w[2] == "down"); break;
            // The key name is matched case-insensitively against KeyCode and stored as a button
            // under the enum's own spelling, so "space" sets "Space".
            case "key": Input.SetButton(Enum.Parse(typeof(KeyCode), w[1], true).ToString(), w[2] == "down"); break;
            case "mouse": Input.mousePosition = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0f); break;
            // Mouse buttons are stored as buttons named "mouse" plus the number: mousebutton 0
            // down sets "mouse0".
            case "mousebutton": Input.SetButton("mouse" + w[1], w[2] == "down"); break;
            case "anykey": Input.SetAnyKey(); break;
            case "click":
                // A click is sent as a press, then a release, then OnClick. None of the three
                // requires a receiver.
                go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
                go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
                break;
            case "touch":
                // The arguments are touch, object, event, x, y and an optional count that defaults
                // to 1.
                var g = new Gesture { position = new Vector2(float.Parse(w[3]), float.Parse(w[4])), touchCount = w.Length > 5 ? int.Parse(w[5]) : 1 };
                // The first letter of the event is capitalised and appended to On_Touch, so
                // "start" sends On_TouchStart.
                go.SendMessage("On_Touch" + char.ToUpper(w[2][0]) + w[2].Substring(1), g, SendMessageOptions.DontRequireReceiver);
                break;
            case "send":
                // Without an argument, the one-argument overload requires a receiver, so a missing
                // method is logged as an error.
                if (w.Length < 4) { go.SendMessage(w[2]); break; }
                string text = string.Join(" ", w.Skip(3));
                int i; float f;
                // Each comma-separated piece becomes a float, or NaN when it does not parse. A
                // single NaN rules out a vector.
                float[] numbers = text.Split(',').Select(x => float.TryParse(x, out f) ? f : float.NaN).ToArray();
                object vector = numbers.Any(float.IsNaN) ? null : numbers.Length == 2 ? new Vector2(numbers[0], numbers[1]) : numbers.Length == 3 ? new Vector3(numbers[0], numbers[1], numbers[2]) : null;
                // Exactly two or three numbers give a Vector2 or Vector3: "1,2" gives
                // Vector2(1,2). Otherwise the text is tried as an int, then as a float, and is
                // sent as a string when both fail.
                go.SendMessage(w[2], vector ?? (int.TryParse(text, out i) ? i : float.TryParse(text, out f) ? f : (object)text));
                break;
            // With only an object name, prints its position and active state. Otherwise the spec
            // Type.member.member is resolved: Target takes the first segment and Access walks the
            // rest from index 1.
            case "get":
                if (w.Length < 3) Console.WriteLine(w[1] + " position " + go.transform.position + " active " + go.activeInHierarchy);
                else Console.WriteLine(w[2] + " = " + Show(Access(Target(go, w[2]), w[2].Split('.'), 1, null)));
                break;
            case "set":
                // The value is all remaining words joined with spaces. What is printed is the
                // parsed value that was assigned.
                Console.WriteLine(w[2] + " = " + Show(Access(Target(go, w[2]), w[2].Split('.'), 1, string.Join(" ", w.Skip(3)))));
                break;
            case "gizmos":
                // The list is cleared first so that only shapes drawn by this object's behaviours
                // are listed.
                Gizmos.drawn.Clear();
                foreach (var b in go.GetComponents(typeof(MonoBehaviour)))
                {
                    // Finds a parameterless OnDrawGizmos declared on the behaviour's class or on
                    // the nearest base class that declares one.
                    var m = Enumerable.Repeat(b.GetType(), 1).Concat(Bases(b.GetType())).Select(t => t.GetMethod("OnDrawGizmos", All | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null)).FirstOrDefault(x => x != null);
                    // Matrix and colour are reset before each behaviour, so one behaviour's
                    // settings never carry into the next.
                    Gizmos.matrix = Matrix4x4.identity; Gizmos.color = Color.white;
                    if (m != null) m.Invoke(b, null);
                }
                foreach (var s in Gizmos.drawn) Console.WriteLine("  " + s);
                Console.WriteLine(Gizmos.drawn.Count + " shapes");
                break;
            case "prefs":
                foreach (var p in PlayerPrefs.All.OrderBy(p => p.Key)) Console.WriteLine("  " + p.Key + " = " + p.Value);
                break;
            case "tree":
                // Roots are the objects without a parent. ToArray takes a snapshot of the list
                // before walking it.
                foreach (var root in Engine.objects.Where(o => o.transform.parent == null).ToArray()) Tree(root, 1);
                break;
            default: Console.WriteLine("unknown command " + w[0]); break;
        }
    }

    /// <summary>
    /// Yields the base classes from the direct base up to object; t itself is excluded.
    /// </summary>
    static System.Collections.Generic.IEnumerable<Type> Bases(Type t) { for (t = t.BaseType; t != null; t = t.BaseType) yield return t; }

    static object Target(GameObject go, string spec)
    {
        string type = spec.Split('.')[0];
        // "GameObject" addresses the object itself.
        if (type == "GameObject") return go;
        var t = Engine.FindType(type);
        // A type that is not a component returns the Type itself, so Access reads or writes its
        // static members.
        if (t != null && !typeof(Component).IsAssignableFrom(t)) return t;
        // A name that no assembly resolves becomes void, which no component matches, so the
        // command reports "no component".
        var c = go.GetComponent(t ?? typeof(void));
        if (c == null) throw new ArgumentException("no component " + type + " on " + go.name);
        return c;
    }

    // Reads (value null) or sets member path[i..] of target; a struct on the way is written back.
    static object Access(object target, string[] path, int i, string value)
    {
        // A Type target means static access: members are looked up on that type and read with a
        // null instance.
        Type type = target as Type ?? target.GetType();
        if (target is Type) target = null;
        // Searches the type first and then each base, one class at a time with DeclaredOnly, so
        // private members of base classes are found too. At each level a field wins over a
        // property, and the most derived match is used.
        MemberInfo mi = Bases(type).Prepend(type)
            .Select(t => (MemberInfo)t.GetField(path[i], All | BindingFlags.DeclaredOnly) ?? t.GetProperty(path[i], All | BindingFlags.DeclaredOnly)).FirstOrDefault(x => x != null);
        if (mi == null) throw new ArgumentException("no member " + path[i] + " on " + type.Name);
        var fi = mi as FieldInfo; var pi = mi as PropertyInfo;
        object cur = fi != null ? fi.GetValue(target) : pi.GetValue(target);
        // Reading stops at the last segment and returns its value.
        if (value == null && i == path.Length - 1) return cur;
        object result;
        // Recurses into the current value. For a struct, cur is a boxed copy. For example, with
        // Foo.pos.x and pos a Vector3 field, x is set on the box, and the SetValue below stores
        // the changed vector back into pos. Without that write-back, the change would be lost.
        if (i < path.Length - 1) result = Access(cur, path, i + 1, value);
        else result = cur = Parse(value, fi != null ? fi.FieldType : pi.PropertyType);
        if (value != null) { if (fi != null) fi.SetValue(target, cur); else pi.SetValue(target, cur); }
        return result;
    }

    static object Parse(string v, Type t)
    {
        // For UnityEngine value types other than LayerMask, the text is split into floats before
        // the type checks. Vector3 "1,2" gives (1,2,0), and Color "1,0,0" gets alpha 1.
        float[] n = t.IsValueType && t.Namespace == "UnityEngine" && t != typeof(LayerMask) ? v.Split(',').Select(float.Parse).ToArray() : null;
        if (t == typeof(string)) return v;
        // Flags can be written as "A|B", which becomes "A,B" so Enum.Parse combines them. Matching
        // ignores case.
        if (t.IsEnum) return Enum.Parse(t, v.Replace('|', ','), true);
        if (t == typeof(Vector2)) return new Vector2(n[0], n[1]);
        if (t == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
        if (t == typeof(Vector4)) return new Vector4(n[0], n[1], n[2], n[3]);
        if (t == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
        // The three numbers are Euler angles in degrees.
        if (t == typeof(Quaternion)) return Quaternion.Euler(n[0], n[1], n[2]);
        if (t == typeof(LayerMask)) return (LayerMask)int.Parse(v);
        // Object references are given by name or path through GameObject.Find; an unknown name
        // gives null.
        if (t == typeof(GameObject)) return GameObject.Find(v);
        if (typeof(Component).IsAssignableFrom(t)) { var o = GameObject.Find(v); return o == null ? null : o.GetComponent(t); }
        // Any other type, such as int, float or bool, goes through Convert.ChangeType with the
        // invariant culture.
        return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
    }

    static string Show(object v)
    {
        // Strings and engine objects print as themselves, and a null or destroyed object prints
        // "null". Other sequences print recursively as bracketed lists, so an int array of 1 and 2
        // shows as [1; 2].
        if (v is string || v is UnityEngine.Object || !(v is IEnumerable)) return v == null || (v is UnityEngine.Object && !(UnityEngine.Object)v) ? "null" : v.ToString();
        return "[" + string.Join("; ", ((IEnumerable)v).Cast<object>().Select(Show)) + "]";
    }

    static void Tree(GameObject g, int depth)
    {
        // Skip(1) drops the Transform, which is always the first component.
        var comps = g.GetComponents(typeof(Component)).Skip(1).Select(c => c.GetType().Name);
        // Indents two spaces per level, marks objects switched off themselves as inactive, and
        // shows a tag only when it is not Untagged.
        Console.WriteLine(new string(' ', 2 * depth) + g.name + (g.activeSelf ? "" : " (inactive)") + (g.tag != "Untagged" ? " #" + g.tag : "") + " [" + string.Join(", ", comps) + "]");
        foreach (Transform t in g.transform) Tree(t.gameObject, depth + 1);
    }
}
