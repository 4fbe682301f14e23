using System;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Test helper: a fresh engine state, objects built as a scene holds them, and frames run.
static class Play
{
    public static void Reset()
    {
        Engine.Clear(true);
        PlayerPrefs.DeleteAll();
        Input.Reset();
        Debug.lines.Clear();
        Gizmos.drawn.Clear();
        Time.timeScale = 1f;
        Time.time = 0f;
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
