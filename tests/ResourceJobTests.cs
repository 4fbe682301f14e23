/*
 * Checks cinematics, saving cinematic data, the menu rain quad and bullets by running the engine
 * frame by frame. Each test clears play state and builds its objects, either from a scene written
 * to a temporary XML file or from loaded prefabs. It then advances frames with Play.Frames or
 * Until and asserts on the objects that result. CinematicLevel has to run before any lookup,
 * because it resets play state and loads the scene.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ResourceJobTests
{
    /// <summary>
    /// Steps one engine frame at a time until the condition holds or max steps pass. It then
    /// evaluates the condition once more, so a condition first met on the last step still returns
    /// true, and a wait that never succeeds ends after max steps instead of looping forever.
    /// </summary>
    static bool Until(Func<bool> done, int max = 600)
    {
        for (int i = 0; i < max && !done(); i++) Engine.Step();
        return done();
    }

    // A level whose start plays the named cinematic (levelManager.cinematicOnStart).
    static void CinematicLevel(string name)
    {
        Play.Reset();
        // Prefab.LoadScene takes a path, so the XML goes through a temporary file that is deleted
        // as soon as the load returns.
        string f = Path.GetTempFileName();
        // Next to the levelManager that starts the named cinematic, the scene holds four
        // background layers, a solid floor and a trigger portal.
        File.WriteAllText(f, "<Scene><GameObject name='Level' tag='Level'><levelManager cinematicOnStart='true' cinematicName='" + name
            + "' areaName='Level00Name' districtName='Level00Description' levelXLimits='-10,10' levelYLimits='-5,15'/></GameObject>"
            + "<GameObject name='BG' tag='background'><GameObject name='BG1'/><GameObject name='BG2'/><GameObject name='BG3'/><GameObject name='BG4'/></GameObject>"
            + "<GameObject name='Floor' layer='SolidStaticEnv' position='0,-0.5,0'><BoxCollider size='20,1,2'/></GameObject>"
            + "<GameObject name='Portal' tag='Portal' position='0,0.75,0'><BoxCollider isTrigger='true'/><portalScript spawn='1.5,0'/></GameObject></Scene>");
        Prefab.LoadScene(f);
        File.Delete(f);
    }

    [Fact]
    public void CinematicShowsPanelsThenHandsBackToTheLevel()
    {
        CinematicLevel("Level00-Intro");
        GameObject cine = null;
        // The assignment inside the lambda keeps the manager once it appears, so cine is set
        // whenever Until returns true.
        Assert.True(Until(() => (cine = GameObject.Find("CinematicManager(Clone)")) != null));
        Transform left = cine.transform.Find("Camera/Panel/AnchorLeft"), right = cine.transform.Find("Camera/Panel/AnchorRight");
        GameObject anyKey = cine.transform.Find("Camera/Panel/AnchorCenter/AnyKey").gameObject;
        // Panels are parented under AnchorLeft and AnchorRight, so counting children shows how
        // many panels are on screen.
        Assert.True(Until(() => left.Cast<Transform>().Count() == 1));
        var first = left.Find("Intro-Panel01(Clone)");
        Assert.NotNull(first);
        Assert.False(anyKey.activeSelf);
        Input.SetAnyKey();
        Assert.True(Until(() => anyKey.activeSelf));
        Assert.Empty(right.Cast<Transform>());

        // After the second key press, the next panel reaches AnchorRight on the 14th frame: the
        // anchor is still empty after 13 frames and holds the panel one frame later, at z -1.
        Input.SetAnyKey();
        Play.Frames(13);
        Assert.Empty(right.Cast<Transform>());
        Play.Frames(1);
        Assert.Equal(-1f, right.Find("Intro-Panel02(Clone)").localPosition.z);
        Assert.False(anyKey.activeSelf);
        Assert.True(Until(() => anyKey.activeSelf));
        // Each new panel pushes the first one up by 300, the generalOffset that
        // CinematicDataSavesBackAsXml reads from the same data: 300 after the second panel and 600
        // after the third.
        Assert.Equal(300f, first.localPosition.y, 3);
        Input.SetAnyKey();
        Play.Frames(1);
        Assert.True(Until(() => anyKey.activeSelf));
        Assert.Equal(2, left.Cast<Transform>().Count());
        Assert.Equal(600f, first.localPosition.y, 3);

        // The UI stays frozen for the whole cinematic. The last key press fades the black BGPanel
        // to an alpha between 0.3 and 0.9 after five frames, and the freeze is lifted once the
        // manager is destroyed.
        Assert.True(UserInterfaceManager.isFrozen);
        Input.SetAnyKey();
        var black = cine.transform.Find("Camera/BGPanel").GetComponent<UIPanel>();
        Play.Frames(5);
        Assert.InRange(black.alpha, 0.3f, 0.9f);
        // !cine relies on Unity's bool conversion, which treats a destroyed object as false.
        Assert.True(Until(() => !cine));
        Assert.False(UserInterfaceManager.isFrozen);
    }

    [Fact]
    public void MissingCinematicGoesStraightToLevelIntro()
    {
        CinematicLevel("NoSuchCinematic");
        Assert.True(Until(() => levelManager.levelReady, 200));
        Play.Frames(3);
        // An AreaLabel alpha above zero three frames after the level is ready shows the level
        // intro ran without any cinematic.
        Assert.True(UserInterfaceManager.UIroot.transform.Find("Panel-HUD/Center/AreaLabel").GetComponent<UIWidget>().color.a > 0f);
        Assert.Null(GameObject.Find("CinematicManager(Clone)"));
        Assert.False(UserInterfaceManager.isFrozen);
    }

    [Fact]
    public void CinematicDataSavesBackAsXml()
    {
        var data = PanelContainer.Load(Resources.Load("Cinematics/Data/Level00-Intro") as TextAsset);
        // One panel's time is changed so the reload can show that an edited value survives saving.
        data.panels[1].time = 2f;
        string f = Path.GetTempFileName();
        data.Save(f);
        // The saved text is wrapped in a TextAsset, the same kind Resources.Load returned, so both
        // loads take the same path.
        var back = PanelContainer.Load(new TextAsset { text = File.ReadAllText(f) });
        File.Delete(f);
        Assert.Equal(new[] { "Intro-Panel01", "Intro-Panel02", "Intro-Panel03" }, back.panels.Select(p => p.name));
        Assert.Equal(2f, back.panels[1].time);
        Assert.Equal(300, back.generalOffset);
        Assert.Equal("LevelIntro", back.endCall);
    }

    [Fact]
    public void MenuRainQuadCoversTheViewPastItsEdges()
    {
        Play.Reset();
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 0, -10);
        var camera = cam.AddComponent<Camera>();
        var rain = Play.Make("Rain", null, typeof(menuRain));
        // The mesh is still missing after two frames and only exists after the third.
        Play.Frames(2);
        Assert.Null(rain.GetComponent<MeshFilter>().sharedMesh);
        Play.Frames(1);
        var v = rain.GetComponent<MeshFilter>().mesh.vertices;
        // Mapped back through the camera, corner 0 lands at viewport (-0.2, 1.2) and corner 2 at
        // (1.2, -0.2), so the quad reaches 20% of the view past every edge, 990 units from the
        // camera.
        Assert.True((camera.WorldToViewportPoint(v[0]) - new Vector3(-0.2f, 1.2f, 990)).magnitude < 1e-3f);
        Assert.True((camera.WorldToViewportPoint(v[2]) - new Vector3(1.2f, -0.2f, 990)).magnitude < 1e-3f);
        Assert.Equal(new[] { 0, 1, 2, 2, 3, 0 }, rain.GetComponent<MeshFilter>().mesh.triangles);
        Assert.Equal("rain", rain.renderer.material.name);
        Assert.Equal(0.75f, rain.transform.position.z);
    }

    [Fact]
    public void BulletFliesFadesAndDies()
    {
        Play.Reset();
        // isFrozen is static and other tests set it, so it is cleared here rather than left to
        // whatever ran before.
        UserInterfaceManager.isFrozen = false;
        // A 90° turn about y points the bullet along +x. At x 5 after 25 frames it has moved 0.2
        // per frame; it is opaque then, between 0.7 and 0.8 alpha at frame 40, and destroyed by
        // frame 51.
        var b = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Bullet"), Vector3.zero, Quaternion.Euler(0, 90, 0));
        var sprite = b.GetComponent<tk2dSprite>();
        Play.Frames(25);
        Assert.Equal(5f, b.transform.position.x, 3);
        Assert.Equal(1f, sprite.color.a);
        Play.Frames(15);
        Assert.InRange(sprite.color.a, 0.7f, 0.8f);
        Play.Frames(11);
        Assert.True(!b);
    }

    [Fact]
    public void BulletImpactsOnAnythingButThePlayerHitbox()
    {
        Play.Reset();
        UserInterfaceManager.isFrozen = false;
        // At 0.2 per frame the bullet has passed the player hitbox at x 2 by frame 15 without an
        // impact. The wall at x 4 stops it within 10 more steps, and the impact appears between x
        // 3 and 4 and then removes itself.
        Play.Make("player-hitbox", null, typeof(BoxCollider)).transform.position = new Vector3(2, 0, 0);
        Play.Make("Wall", null, typeof(BoxCollider)).transform.position = new Vector3(4, 0, 0);
        var b = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Bullet"), Vector3.zero, Quaternion.Euler(0, 90, 0));
        Play.Frames(15);
        Assert.True(b && GameObject.Find("impactBullet(Clone)") == null);
        Assert.True(Until(() => !b, 10));
        var impact = GameObject.Find("impactBullet(Clone)");
        Assert.InRange(impact.transform.position.x, 3f, 4f);
        Assert.True(Until(() => !impact, 100));
    }
}
