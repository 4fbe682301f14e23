using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class PlayerJobTests
{
    readonly ITestOutputHelper o;
    public PlayerJobTests(ITestOutputHelper o) { this.o = o; }

    static System.Collections.Generic.List<string> logs = new System.Collections.Generic.List<string>(); static void Log(string s) { logs.Add(s); }
    static playerscript Level()
    {
        Play.Reset();
        var d = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(d.FullName, "examples/Host/scenes"))) d = d.Parent;
        Application.dataPath = Path.Combine(Path.GetTempPath(), "PlayerJobTests");
        playerscript.lastPortalID = 0;
        var sw = System.Diagnostics.Stopwatch.StartNew();
        Prefab.LoadScene(Path.Combine(d.FullName, "examples/Host/scenes/level.scene"));
        Log("load " + sw.ElapsedMilliseconds);
        var ph = Engine.physicsStep; long pt = 0; Engine.physicsStep = () => { var t = sw.ElapsedMilliseconds; ph(); pt += sw.ElapsedMilliseconds - t; };
        for (int i = 0; i < 60; i++) { Play.Frames(1); Log(i + " " + sw.ElapsedMilliseconds + " phys " + pt + " objs " + Engine.objects.Count); }
        Engine.physicsStep = ph;
        var tm = new System.Collections.Generic.Dictionary<string, long>();
        for (int k = 0; k < 20; k++)
        foreach (var b in Engine.objects.ToArray().SelectMany(g => g.GetComponents(typeof(MonoBehaviour)).Cast<MonoBehaviour>()).ToArray()) {
            var m = b.GetType().GetMethod("Update", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (m == null || !b.gameObject.activeInHierarchy || !b.enabled) continue;
            var t0 = System.Diagnostics.Stopwatch.GetTimestamp();
            try { m.Invoke(b, null); } catch {}
            var dt = System.Diagnostics.Stopwatch.GetTimestamp() - t0;
            tm[b.GetType().Name] = (tm.TryGetValue(b.GetType().Name, out var v) ? v : 0) + dt;
        }
        foreach (var kv in tm.OrderByDescending(x => x.Value).Take(10)) Log(kv.Key + " " + kv.Value / 1000 + "us");
        for (int i = 0; i < 400 && (UserInterfaceManager.lockControls || !levelManager.levelReady); i++) Play.Frames(1);
        return GameObject.FindWithTag("Player").GetComponent<playerscript>();
    }

    [Fact]
    public void Scratch()
    {
        var sw = System.Diagnostics.Stopwatch.StartNew();
        var p = Level();
        o.WriteLine($"{Time.frameCount} {sw.ElapsedMilliseconds} {p.transform.position} {UserInterfaceManager.lockControls}");
        Input.SetAxis("Horizontal", 1);
        float x0 = p.transform.position.x;
        Play.Frames(50);
        o.WriteLine($"{p.transform.position} {(p.transform.position.x - x0)}");
        Input.SetAxis("Horizontal", 0);
        Input.SetButton("Jump", true);
        float maxy = 0;
        for (int i = 0; i < 80; i++) { Play.Frames(1); maxy = Math.Max(maxy, p.transform.position.y); var a = p.transform.Find("player-sprite").GetComponent<tk2dSpriteAnimator>(); if (i % 4 == 0) o.WriteLine($"{i} {p.transform.position} {a.CurrentClip?.name} {GameObject.Find("player-jumpDust")}"); }
        o.WriteLine($"maxy {maxy} {sw.ElapsedMilliseconds}");
        foreach (var l in logs) o.WriteLine(l);
    }
}
