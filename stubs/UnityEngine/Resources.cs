// Stand-in for Unity's Resources (UnityEngine): reads Resources/<path>.<ext> from the build output.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return Prefab.LoadAsset(path, null); }
        public static Object Load(string path, Type type) { return Prefab.LoadAsset(path, type); }
    }

    // Reads prefabs and scenes written in the plain XML form.
    public static class Prefab
    {
        public static Object LoadAsset(string path, Type type) { return null; }
        public static void LoadScene(string file) { }
    }
}
