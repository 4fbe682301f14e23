using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Test helper: a fresh engine state, objects built as a scene holds them, and frames run.
static class Play
{
    static Dictionary<FieldInfo, object> statics;

    // A fresh run: the static fields of the game's scripts and of the libraries' stand-ins take their first values again.
    public static void Reset()
    {
        if (statics == null)
            statics = new[] { typeof(levelManager).Assembly, typeof(tk2dSprite).Assembly }.SelectMany(a => a.GetTypes())
                .Where(t => t.Namespace == null && !t.ContainsGenericParameters)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => !f.IsInitOnly && !f.IsLiteral).ToDictionary(f => f, f => f.GetValue(null));
        foreach (var p in statics) p.Key.SetValue(null, p.Value);
        Engine.Clear(true);
        foreach (var key in PlayerPrefs.All.Select(p => p.Key).ToArray()) PlayerPrefs.DeleteKey(key);
        Input.Reset();
        Debug.onLog = null;
        Gizmos.drawn.Clear();
        Engine.step = 0.02f;
        Time.timeScale = 1f;
        Time.time = 0f;
        Application.isPlaying = true;
        Application.isEditor = false;
    }

    public static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

    // A GameObject under a parent, with its components added in order.
    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var g = new GameObject(name);
        if (parent != null) g.transform.parent = parent;
        foreach (var t in components) g.AddComponent(t);
        return g;
    }
}
