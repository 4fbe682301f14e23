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
        for (int i = 0; i < 20; i++) { Play.Frames(1); Log(i + " " + sw.ElapsedMilliseconds); }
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
