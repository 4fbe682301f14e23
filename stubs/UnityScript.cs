// Stand-in for the UnityScript runtime (UnityScript.Lang), written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
    public class Array : IEnumerable
    {
        readonly List<object> items = new List<object>();
        public Array() { }
        public Array(IEnumerable values) { foreach (object v in values) items.Add(v); }
        public int length => items.Count;
        public int Count => items.Count;
        /// <summary>
        /// Elements can only be read by index here; UnityScript's Array also lets an index be
        /// assigned.
        /// </summary>
        public object this[int i] { get => items[i]; }
        public void Add(object v) => items.Add(v);
        public void Push(object v) => items.Add(v);
        public object Pop() { object v = items[items.Count - 1]; items.RemoveAt(items.Count - 1); return v; }
        public void RemoveAt(int i) => items.RemoveAt(i);
        public void Sort() => items.Sort(Comparer<object>.Default);
        public System.Array ToBuiltin(Type type)
        {
            System.Array a = System.Array.CreateInstance(type, items.Count);
            for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
            return a;
        }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }
}
