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

    static playerscript Level(bool enemies = false, Action before = null)
    {
        Play.Reset();
        var d = new DirectoryInfo(AppContext.BaseDirectory);
        while (!Directory.Exists(Path.Combine(d.FullName, "examples/Host/scenes"))) d = d.Parent;
        Application.dataPath = Path.Combine(Path.GetTempPath(), "PlayerJobTests");
        playerscript.lastPortalID = 0;
        Prefab.LoadScene(Path.Combine(d.FullName, "examples/Host/scenes/level.scene"));
        if (!enemies) foreach (var n in new[] { "EnemySpawnSimple", "EnemySpawnModel5" }) GameObject.Find(n).SetActive(false);
        if (before != null) before();
        for (int i = 0; i < 400 && (UserInterfaceManager.lockControls || !levelManager.levelReady); i++) Play.Frames(1);
        return GameObject.FindWithTag("Player").GetComponent<playerscript>();
    }

    static void Press(string b) { Input.SetButton(b, true); Play.Frames(1); Input.SetButton(b, false); }
    static Vector3 Screen(Vector3 w) { var v = Camera.main.WorldToViewportPoint(w); return new Vector3(v.x * UnityEngine.Screen.width, v.y * UnityEngine.Screen.height, 0); }

    static tk2dSpriteAnimator Anim(Component p) { return p.transform.Find("player-sprite").GetComponent<tk2dSpriteAnimator>(); }
    static void Axes(float h, float v) { Input.SetAxis("Horizontal", h); Input.SetAxis("Vertical", v); }

    // Holds Jump for `hold` of 60 frames; gives y, clip and jump dust of each frame.
    static (float y, string clip, bool dust)[] Jump(Component p, int hold)
    {
        var r = new (float, string, bool)[60]; var dust = Engine.objects.First(d => d.name == "player-jumpDust");
        Input.SetButton("Jump", true);
        for (int i = 0; i < 60; i++) { if (i == hold) Input.SetButton("Jump", false); Play.Frames(1); r[i] = (p.transform.position.y, Anim(p).CurrentClip.name, dust.activeSelf); }
        return r;
    }

    [Fact]
    public void MovementRunsJumpsFallsLandsAndCrouches()
    {
        var p = Level();
        var a = Anim(p); var cc = p.GetComponent<CharacterController>();
        Axes(1, 0); Play.Frames(25); float x = p.transform.position.x; Play.Frames(25);
        Assert.Equal(3.5f, p.transform.position.x - x, 1);
        Assert.Equal("PlayerRun", a.CurrentClip.name); Assert.Equal(1f, a.Sprite.scale.x);
        Axes(-1, -1); Play.Frames(10); x = p.transform.position.x; Play.Frames(25);
        Assert.Equal(-1.5f, p.transform.position.x - x, 1);
        Assert.Equal("PlayerCrouchWalk", a.CurrentClip.name); Assert.Equal(-1f, a.Sprite.scale.x); Assert.Equal(0.7f, cc.height);
        Axes(0, 0); Play.Frames(5);
        float g = p.transform.position.y;
        var j = Jump(p, 60);
        // Peak 2.8 above the floor: the 15.5 u/s take-off loses 3 u/s on leaving the ground.
        Assert.InRange(j.Max(f => f.y) - g, 2.7f, 2.9f);
        Assert.Equal(-30f * Time.deltaTime * Time.deltaTime, j[30].y - 2 * j[29].y + j[28].y, 4);
        int land = Array.FindIndex(j, 1, f => f.y <= g + 0.001f);
        Assert.True(land > 0 && j[land + 1].clip == "PlayerLand" && j[land + 1].dust);
        j = Jump(p, 5);
        Assert.InRange(j.Max(f => f.y) - g, 1f, 2f);
        Assert.DoesNotContain(j, f => f.clip == "PlayerLand");
        // A low ceiling: the player crouches under it at 3 u/s and stands up past it.
        var c = Play.Make("Ceiling", null, typeof(BoxCollider));
        c.layer = LayerMask.NameToLayer("SolidStaticEnv");
        c.transform.position = new Vector3(p.transform.position.x - 3f, 2.1f, 0);
        c.GetComponent<BoxCollider>().size = new Vector3(2, 1, 2);
        Axes(-1, 0);
        for (int i = 0; i < 100 && p.transform.position.x > c.transform.position.x; i++) Play.Frames(1);
        x = p.transform.position.x; Play.Frames(5);
        Assert.Equal(-0.3f, p.transform.position.x - x, 2);
        Assert.Equal("PlayerCrouchWalk", a.CurrentClip.name); Assert.Equal(0.7f, cc.height);
        Play.Frames(30);
        Assert.Equal("PlayerRun", a.CurrentClip.name); Assert.Equal(1.4f, cc.height);
    }

    // A small scene of floor, a ledge 3 high, and a ladder under a platform; the player at x.
    static GameObject Climbing(float x)
    {
        Play.Reset();
        playerscript.isActive = true;
        levelManager.glitchMode = UserInterfaceManager.lockControls = UserInterfaceManager.isFrozen = UserInterfaceManager.showingPauseMenu = false;
        string f = Path.GetTempFileName();
        string Box(string n, float x0, float y0, float x1, float y1, string tag = "Untagged") => FormattableString.Invariant(
            $"<GameObject name='{n}' tag='{tag}' layer='SolidStaticEnv' position='{(x0 + x1) / 2},{(y0 + y1) / 2},0'><BoxCollider size='{x1 - x0},{y1 - y0},2'/></GameObject>");
        File.WriteAllText(f, "<Scene>" + Box("Floor", -5, -1, 20, 0) + Box("Ledge", 3, 0, 7, 3) + Box("Ladder", 11.6f, 1, 11.9f, 3, "Ladder") + Box("Platform", 11.7f, 3, 16, 3.5f) + "</Scene>");
        Prefab.LoadScene(f);
        File.Delete(f);
        return (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/IA/Player"), new Vector3(x, 0.7f, 0.05f), Quaternion.identity);
    }

    // n frames with the button pressed for the first `hold` of them.
    static void Frames(int n, string press, int hold = 1) { Input.SetButton(press, true); Play.Frames(hold); Input.SetButton(press, false); Play.Frames(n - hold); }

    [Fact]
    public void LedgesAndLadders()
    {
        var p = Climbing(2f).transform;
        var a = Anim(p);
        Play.Frames(5);
        Axes(1, 0); Frames(20, "Jump", 20);
        Assert.Equal("PlayerEdgeIdle", a.CurrentClip.name);
        Assert.Equal(2.5f, p.position.y, 3);
        Axes(0, 0); Frames(35, "Jump");
        Assert.Equal(3.7f, p.position.y, 2); Assert.InRange(p.position.x, 3f, 3.3f);
        p.position = new Vector3(2, 0.7f, 0.05f); Play.Frames(5);
        Axes(1, 0); Frames(20, "Jump", 20); Axes(0, -1); Frames(40, "Jump");
        Assert.Equal(0.7f, p.position.y, 2); Assert.InRange(p.position.x, 2.5f, 2.8f);
        Axes(1, 0); Play.Frames(2); Frames(20, "Jump", 20); Axes(-1, 0); float x = p.position.x; Frames(10, "Jump");
        Assert.True(p.position.x < x - 1 && p.position.y > 2.5f);
        Axes(0, 0); Play.Frames(30);
        // The ladder: grabbed on a jump, bounded at its bottom (1.2) and at the platform's edge (3), climbed over with Jump.
        p.position = new Vector3(10.5f, 0.7f, 0.05f); Play.Frames(5);
        Axes(1, 0); Frames(20, "Jump", 20); Axes(0, -1); Play.Frames(100);
        Assert.Equal(1.2f, p.position.y, 1); Assert.Equal("PlayerLadderIdle", a.CurrentClip.name);
        Axes(0, 1); Play.Frames(25);
        Assert.Equal(2.2f, p.position.y, 1); Assert.Equal("PlayerLadderClimb", a.CurrentClip.name);
        Play.Frames(50);
        Assert.Equal(3f, p.position.y, 2); Assert.Equal("PlayerEdgeIdle", a.CurrentClip.name);
        Axes(0, 0); Frames(35, "Jump");
        Assert.Equal(4.2f, p.position.y, 2);
    }

    [Fact]
    public void TaserStunsModel5FromBehindAndSpendsAmmo()
    {
        var p = Level(true, () => { PlayerPrefs.SetInt("haveTaser", 1); PlayerPrefs.SetInt("TaserAmmo", 3); GameObject.Find("EnemySpawnSimple").SetActive(false); });
        var m = (model5)UnityEngine.Object.FindObjectOfType(typeof(model5));
        var a = Anim(p); var bar = GameObject.Find("TaserAmmo").GetComponent<UIFilledSprite>();
        Assert.Equal(3, p.taserAmmo); Assert.Equal(1f, bar.fillAmount);
        p.haveTaser = false;
        Frames(10, "Fire1");
        Assert.StartsWith("PlayerIdle", a.CurrentClip.name);
        p.haveTaser = true;
        Frames(15, "Fire1");
        Assert.Equal("PlayerAttack-nohit", a.CurrentClip.name); Assert.Equal(3, p.taserAmmo);
        Play.Frames(20);
        p.transform.position = new Vector3(m.transform.position.x - 0.8f * m.transform.right.x, 0.7f, 0.05f);
        Axes(m.transform.right.x, 0); Play.Frames(1); Axes(0, 0); Play.Frames(2);
        Frames(30, "Fire1");
        Assert.Equal(model5State.Electrocuted, m.state); Assert.Equal(2, p.taserAmmo); Assert.Equal(2f / 3, bar.fillAmount, 4);
        Play.Frames(20);
        Assert.Equal(model5State.Sleep, m.state); Assert.Equal(0.8f, m.hitBoxCollider.size.y);
        Play.Frames(250);
        Assert.Equal(model5State.Idle, m.state); Assert.Equal(1.7f, m.hitBoxCollider.size.y);
    }
}
