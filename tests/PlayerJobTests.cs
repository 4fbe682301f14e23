/*
 * Plays the player controller, an enemy and the matrix-puzzle components inside either the loaded
 * level scene or a small scene written to a temporary file, steering them only through the static
 * Input class and Play.Frames. Level and Climbing build a scene and hand back the player. Jump,
 * Frames, Drag and AtConnector then script input over several frames. The tests read positions,
 * animation clips, collider sizes, static manager flags and files written under
 * Application.dataPath. Static state such as levelManager.glitchMode and the UserInterfaceManager
 * flags is set or read directly, so each helper sets what it needs before its first frame.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerJobTests
{
    // The host's level scene, played until the intro unlocks the controls; the enemy spawns are left out unless asked for.
    static playerscript Level(bool enemies = false, Action before = null)
    {
        Play.Reset();
        // Application.dataPath points at a temporary folder, so any path built from it lands
        // there.
        Application.dataPath = Path.Combine(Path.GetTempPath(), "PlayerJobTests");
        // lastPortalID is static and would otherwise carry over from an earlier test.
        playerscript.lastPortalID = 0;
        Prefab.LoadScene(Path.Combine(AppContext.BaseDirectory, "scenes", "level.scene"));
        if (!enemies) foreach (var n in new[] { "EnemySpawnSimple", "EnemySpawnModel5" }) GameObject.Find(n).SetActive(false);
        // before runs after the scene loads but before any frame; the taser test uses it to set
        // PlayerPrefs and keep only the model5 spawn.
        if (before != null) before();
        // Steps one frame at a time, at most 400, until the intro has unlocked the controls and
        // the level reports ready.
        for (int i = 0; i < 400 && (UserInterfaceManager.lockControls || !levelManager.levelReady); i++) Play.Frames(1);
        return GameObject.FindGameObjectWithTag("Player").GetComponent<playerscript>();
    }

    /// <summary>
    /// The animator lives on the "player-sprite" child, not on the player object itself.
    /// </summary>
    static tk2dSpriteAnimator Anim(Component p) { return p.transform.Find("player-sprite").GetComponent<tk2dSpriteAnimator>(); }
    static void Axes(float h, float v) { Input.SetAxis("Horizontal", h); Input.SetAxis("Vertical", v); }

    // Holds Jump for `hold` of 60 frames; gives y, clip and jump dust of each frame.
    static (float y, string clip, bool dust)[] Jump(Component p, int hold)
    {
        // The dust object is looked up once by name in Engine.objects; each frame then records its
        // activeSelf.
        var r = new (float, string, bool)[60]; var dust = Engine.objects.First(d => d.name == "player-jumpDust");
        Input.SetButton("Jump", true);
        // The button is released at the start of frame hold, so hold 5 keeps it down for frames 0
        // to 4, and hold 60 never releases it within the 60 frames.
        for (int i = 0; i < 60; i++) { if (i == hold) Input.SetButton("Jump", false); Play.Frames(1); r[i] = (p.transform.position.y, Anim(p).CurrentClip.name, dust.activeSelf); }
        return r;
    }

    [Fact]
    public void MovementRunsJumpsFallsLandsAndCrouches()
    {
        var p = Level();
        var a = Anim(p); var cc = p.GetComponent<CharacterController>();
        // 25 frames of warm-up before x is measured, so the 25 frames that follow are measured at
        // running speed.
        Axes(1, 0); Play.Frames(25); float x = p.transform.position.x; Play.Frames(25);
        // 3.5 units in 25 frames is 0.14 per frame, more than twice the crouch walk's 1.5 below.
        Assert.Equal(3.5f, p.transform.position.x - x, 1);
        Assert.Equal("PlayerRun", a.CurrentClip.name); Assert.Equal(1f, a.Sprite.scale.x);
        // Holding down while moving left crouches: the sprite flips to scale.x -1 and the
        // controller shrinks from 1.4 to 0.7.
        Axes(-1, -1); Play.Frames(10); x = p.transform.position.x; Play.Frames(25);
        Assert.Equal(-1.5f, p.transform.position.x - x, 1);
        Assert.Equal("PlayerCrouchWalk", a.CurrentClip.name); Assert.Equal(-1f, a.Sprite.scale.x); Assert.Equal(0.7f, cc.height);
        Axes(0, 0); Play.Frames(5);
        float g = p.transform.position.y;
        var j = Jump(p, 60);
        // Peak 2.8 above the floor: the 15.5 u/s take-off loses 3 u/s on leaving the ground.
        Assert.InRange(j.Max(f => f.y) - g, 2.7f, 2.9f);
        // The second difference y30 - 2·y29 + y28 equals acceleration times deltaTime squared,
        // which pins gravity at 30 units per second squared.
        Assert.Equal(-30f * Time.deltaTime * Time.deltaTime, j[30].y - 2 * j[29].y + j[28].y, 4);
        // land is the first frame from index 1 on which y is back at the floor; the frame after it
        // must show the landing clip and the dust.
        int land = Array.FindIndex(j, 1, f => f.y <= g + 0.001f);
        Assert.True(land > 0 && j[land + 1].clip == "PlayerLand" && j[land + 1].dust);
        // Releasing after 5 frames cuts the jump short, to a peak between 1 and 2, and it lands
        // without the PlayerLand clip.
        j = Jump(p, 5);
        Assert.InRange(j.Max(f => f.y) - g, 1f, 2f);
        Assert.DoesNotContain(j, f => f.clip == "PlayerLand");
        // A low ceiling: the player crouches under it at 3 u/s and stands up past it.
        var c = Play.Make("Ceiling", null, typeof(BoxCollider));
        c.layer = LayerMask.NameToLayer("SolidStaticEnv");
        // The ceiling is centred 3 units left of the player at y 2.1 with height 1, so its
        // underside is at 1.6, and it spans 2 units in x.
        c.transform.position = new Vector3(p.transform.position.x - 3f, 2.1f, 0);
        c.GetComponent<BoxCollider>().size = new Vector3(2, 1, 2);
        Axes(-1, 0);
        // Walks left, for at most 100 frames, until the player has passed the ceiling's centre.
        for (int i = 0; i < 100 && p.transform.position.x > c.transform.position.x; i++) Play.Frames(1);
        x = p.transform.position.x; Play.Frames(5);
        // Under the ceiling it moves 0.06 per frame, the same rate as the earlier crouch walk (1.5
        // over 25 frames).
        Assert.Equal(-0.3f, p.transform.position.x - x, 2);
        Assert.Equal("PlayerCrouchWalk", a.CurrentClip.name); Assert.Equal(0.7f, cc.height);
        // 30 frames later the player is clear of the ceiling and stands back up to height 1.4.
        Play.Frames(30);
        Assert.Equal("PlayerRun", a.CurrentClip.name); Assert.Equal(1.4f, cc.height);
    }

    // A small scene of floor, a ledge 3 high, and a ladder under a platform; the player at x.
    static GameObject Climbing(float x)
    {
        Play.Reset();
        playerscript.isActive = true;
        // With no level intro, these static flags are set by hand so the player is active and
        // nothing is locked, frozen or paused.
        levelManager.glitchMode = UserInterfaceManager.lockControls = UserInterfaceManager.isFrozen = UserInterfaceManager.showingPauseMenu = tk2dAnimatedSprite.g_paused = false;
        string f = Path.GetTempFileName();
        // Builds one scene element from its corners: position at the midpoints, collider size the
        // extents, 2 deep in z. Invariant formatting keeps '.' as the decimal mark whatever the
        // culture. The ledge (3, 0)-(7, 3), for example, becomes position 5,1.5,0 and size 4,3,2.
        string Box(string n, float x0, float y0, float x1, float y1, string tag = "Untagged") => FormattableString.Invariant(
            $"<GameObject name='{n}' tag='{tag}' layer='SolidStaticEnv' position='{(x0 + x1) / 2},{(y0 + y1) / 2},0'><BoxCollider size='{x1 - x0},{y1 - y0},2'/></GameObject>");
        // The floor top is at y 0; the ledge's face at x 3 rises to 3; the thin Ladder-tagged box
        // spans y 1 to 3 beneath the platform, which starts at x 11.7 and runs from 3 to 3.5 high.
        File.WriteAllText(f, "<Scene>" + Box("Floor", -5, -1, 20, 0) + Box("Ledge", 3, 0, 7, 3) + Box("Ladder", 11.6f, 1, 11.9f, 3, "Ladder") + Box("Platform", 11.7f, 3, 16, 3.5f) + "</Scene>");
        Prefab.LoadScene(f);
        File.Delete(f);
        // The player prefab comes from Resources and is placed at x with y 0.7, the height it
        // keeps on the floor in every assertion below.
        return (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/IA/Player"), new Vector3(x, 0.7f, 0.05f), Quaternion.identity);
    }

    // n frames with the button pressed for the first `hold` of them.
    static void Frames(int n, string press, int hold = 1) { Input.SetButton(press, true); Play.Frames(hold); Input.SetButton(press, false); Play.Frames(n - hold); }

    [Fact]
    public void LedgesAndLadders()
    {
        // Starts at x 2, one unit short of the ledge face.
        var p = Climbing(2f).transform;
        var a = Anim(p);
        Play.Frames(5);
        // Running right with Jump held for 20 frames grabs the edge; hanging puts y at 2.5, 0.5
        // below the ledge top.
        Axes(1, 0); Frames(20, "Jump", 20);
        Assert.Equal("PlayerEdgeIdle", a.CurrentClip.name);
        Assert.Equal(2.5f, p.position.y, 3);
        Axes(0, 0); Frames(35, "Jump");
        // After a Jump tap, y 3.7 is the ledge top 3 plus the player's floor height of 0.7, with x
        // just past the face.
        Assert.Equal(3.7f, p.position.y, 2); Assert.InRange(p.position.x, 3f, 3.3f);
        p.position = new Vector3(2, 0.7f, 0.05f); Play.Frames(5);
        // From a hang, Down with a Jump tap drops back to the floor in front of the face.
        Axes(1, 0); Frames(20, "Jump", 20); Axes(0, -1); Frames(40, "Jump");
        Assert.Equal(0.7f, p.position.y, 2); Assert.InRange(p.position.x, 2.5f, 2.8f);
        // Hanging again, a Jump tap with Left held pushes off the face: more than a unit to the
        // left within 10 frames, while still above 2.5.
        Axes(1, 0); Play.Frames(2); Frames(20, "Jump", 20); Axes(-1, 0); float x = p.position.x; Frames(10, "Jump");
        Assert.True(p.position.x < x - 1 && p.position.y > 2.5f);
        Axes(0, 0); Play.Frames(30);
        // The ladder: grabbed on a jump, bounded at its bottom (1.2) and at the platform's edge (3), climbed over with Jump.
        p.position = new Vector3(10.5f, 0.7f, 0.05f); Play.Frames(5);
        // A jump toward the ladder catches it, and 100 frames of Down slide the player to its
        // lower bound.
        Axes(1, 0); Frames(20, "Jump", 20); Axes(0, -1); Play.Frames(100);
        Assert.Equal(1.2f, p.position.y, 1); Assert.Equal("PlayerLadderIdle", a.CurrentClip.name);
        Axes(0, 1); Play.Frames(25);
        // 25 frames of Up climb one unit, from 1.2 to 2.2.
        Assert.Equal(2.2f, p.position.y, 1); Assert.Equal("PlayerLadderClimb", a.CurrentClip.name);
        Play.Frames(50);
        // 50 more frames stop at 3, where the player switches from the ladder to hanging on the
        // platform's edge.
        Assert.Equal(3f, p.position.y, 2); Assert.Equal("PlayerEdgeIdle", a.CurrentClip.name);
        Axes(0, 0); Frames(35, "Jump");
        // 4.2 is the platform top 3.5 plus 0.7.
        Assert.Equal(4.2f, p.position.y, 2);
    }

    [Fact]
    public void TaserStunsModel5FromBehindAndSpendsAmmo()
    {
        // Only the model5 spawn stays active, and the taser and three shots are stored in
        // PlayerPrefs before the first frame.
        var p = Level(true, () => { PlayerPrefs.SetInt("haveTaser", 1); PlayerPrefs.SetInt("TaserAmmo", 3); GameObject.Find("EnemySpawnSimple").SetActive(false); });
        var m = GameObject.Find("enemy-model5").GetComponent<model5>();
        var a = Anim(p); var bar = GameObject.Find("TaserAmmo").GetComponent<UIFilledSprite>();
        // With haveTaser off, Fire1 leaves the player idle.
        p.haveTaser = false;
        Frames(10, "Fire1");
        Assert.StartsWith("PlayerIdle", a.CurrentClip.name);
        p.haveTaser = true;
        Frames(15, "Fire1");
        // A shot that hits nothing plays the no-hit clip and spends no ammo.
        Assert.Equal("PlayerAttack-nohit", a.CurrentClip.name); Assert.Equal(3, p.taserAmmo);
        Play.Frames(20);
        Assert.Equal(1f, bar.fillAmount);
        // Places the player 0.8 units from the enemy, against its transform.right, at the level's
        // usual y and z.
        p.transform.position = new Vector3(m.transform.position.x - 0.8f * m.transform.right.x, 0.7f, 0.05f);
        // One frame of input toward the enemy turns the player to face it, followed by two frames
        // with no input.
        Axes(m.transform.right.x, 0); Play.Frames(1); Axes(0, 0); Play.Frames(2);
        Frames(30, "Fire1");
        // A hit costs one shot, 3 to 2, and the bar's fill drops to 2 / 3.
        Assert.Equal(model5State.Electrocuted, m.state); Assert.Equal(2, p.taserAmmo); Assert.Equal(2f / 3, bar.fillAmount, 4);
        Play.Frames(20);
        // Electrocuted gives way to Sleep within 20 frames, with the hit box lowered to 0.8; 250
        // frames later it is Idle again at 1.7.
        Assert.Equal(model5State.Sleep, m.state); Assert.Equal(0.8f, m.hitBoxCollider.size.y);
        Play.Frames(250);
        Assert.Equal(model5State.Idle, m.state); Assert.Equal(1.7f, m.hitBoxCollider.size.y);
    }

    static Transform[] Rooms(matrixManager m) { return m.GetComponentsInChildren(typeof(glitchedRoom)).Select(r => r.transform).ToArray(); }
    /// <summary>
    /// Each room's name joined to its local position, sorted, so grids compare without depending on
    /// child order.
    /// </summary>
    static string[] Grid(matrixManager m) { return Rooms(m).Select(r => r.name + r.localPosition).OrderBy(n => n).ToArray(); }

    // A mouse drag with the virtual cursor from world point w by d over 20 frames, a horizontal swipe; camera x per frame.
    static float[] Drag(Vector3 w, Vector3 d)
    {
        var cam = new float[20];
        // The axes carry the whole drag vector on every frame while Fire1 stays down.
        Input.SetAxis("Mouse X", d.x); Input.SetAxis("Mouse Y", d.y); Input.SetButton("Fire1", true);
        for (int i = 0; i < 20; i++)
        {
            // i / 19 runs from 0 to 1, so the last of the 20 frames puts the cursor exactly on w +
            // d; each point is projected through the current camera into screen pixels.
            var v = Camera.main.WorldToViewportPoint(w + d * i / 19f);
            Input.mousePosition = new Vector3(v.x * UnityEngine.Screen.width, v.y * UnityEngine.Screen.height, 0);
            Play.Frames(1);
            // The camera's x is logged each frame so the caller can measure the shake.
            cam[i] = Camera.main.transform.position.x;
        }
        Input.SetButton("Fire1", false);
        return cam;
    }

    // The host's level with the player walked into the matrix connector at x 58.
    static playerscript AtConnector()
    {
        var p = Level();
        // From x 55, 20 frames of running right take the player onto the connector at 58, followed
        // by 20 frames with no input.
        p.transform.position = new Vector3(55, 0.7f, 0.05f); Axes(1, 0); Play.Frames(20); Axes(0, 0); Play.Frames(20);
        return p;
    }

    [Fact]
    public void GlitchModeLocksZoomsCrossfadesAndReturns()
    {
        var p = AtConnector();
        p.haveGlitcher = true;
        var music = GameObject.FindGameObjectWithTag("Music").GetComponent<musicManager>();
        Frames(1, "Fire2");
        float least = cameraSystem.camSizes;
        // Tracks the smallest camera size seen while the controls stay locked, for at most 60
        // frames.
        for (int i = 0; i < 60 && UserInterfaceManager.lockControls; i++) { Play.Frames(1); least = Mathf.Min(least, cameraSystem.camSizes); }
        // The transition zooms in to minCamSize and ends at maxCamSize.
        Assert.True(levelManager.glitchMode); Assert.Equal(cameraSystem.minCamSize, least); Assert.Equal(cameraSystem.maxCamSize, cameraSystem.camSizes);
        Assert.Equal(0.2f, music.musicGlitch.volume); Assert.Equal(0f, music.musicNormal.volume);
        Assert.True(Camera.main.GetComponent<CC_Glitch>().enabled);
        // The player is held on the connector at x 58, at y 0.96.
        Assert.Equal(new Vector3(58, 0.96f, 0.05f), p.transform.position);
        // The on-screen glitch button leaves glitch mode.
        GameObject.Find("GlitchButton").SendMessage("OnPress", true);
        for (int i = 0; i < 60 && UserInterfaceManager.lockControls; i++) Play.Frames(1);
        // Leaving reverses each part: camera size back at minCamSize, volumes swapped back, effect
        // off.
        Assert.False(levelManager.glitchMode); Assert.Equal(cameraSystem.minCamSize, cameraSystem.camSizes);
        Assert.Equal(0f, music.musicGlitch.volume); Assert.Equal(0.2f, music.musicNormal.volume);
        Assert.False(Camera.main.GetComponent<CC_Glitch>().enabled);
        Play.Frames(15);
        // Paused: neither Fire2 nor GlitchIn enters glitch mode.
        Frames(20, "Escape");
        Assert.True(UserInterfaceManager.showingPauseMenu);
        // GlitchIn is sent to the UI root and Fire2 is tapped, both while the pause menu shows.
        UserInterfaceManager.UIroot.SendMessage("GlitchIn"); Frames(20, "Fire2");
        Assert.False(levelManager.glitchMode);
    }

    [Fact]
    public void ConnectorSetsTheMatrixAndSwapsItsLookWithGlitchMode()
    {
        AtConnector();
        var con = GameObject.Find("Connector"); var wires = con.GetComponent<MeshFilter>(); var normal = wires.mesh;
        // Two wires of 4 segments (8 vertices each), each ending on its spline point.
        Assert.Equal(64, normal.vertices.Length);
        // Each wire end must lie within 0.03 of its expected point.
        foreach (var end in new[] { new Vector3(3, 1.25f, 2), new Vector3(3, 5.25f, 2) }) Assert.Contains(normal.vertices, v => (v - end).magnitude < 0.03f);
        var mm = GameObject.Find("level01-matrixA").GetComponent<matrixManager>();
        Assert.Same(mm.gameObject, virtualCursorManager.currentMatrix); Assert.Same(con.transform, virtualCursorManager.currentMatrixConnector);
        // Standing on the connector makes it the current one, with its matrix and the matrix's
        // centre object at (65, 6, 0).
        Assert.Equal(new Vector3(65, 6, 0), virtualCursorManager.currentMatrixCenter.transform.position);
        // Outside glitch mode the matrix material's colour alpha is 0.1 and its mesh has 8
        // vertices.
        Assert.Equal(0.1f, mm.renderer.sharedMaterial.GetColor("_Color").a, 3); Assert.Equal(8, mm.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        // On the same matrix: two rooms with textures of their own, and a connector that brings its own renderer.
        var texs = new[] { new Texture { name = "tex-a" }, new Texture { name = "tex-b" } }; var rooms = new Renderer[2];
        for (int i = 0; i < 2; i++)
        {
            // Room names follow "room-c<col>r<row>"; these two take columns 2 and 3 of row 0.
            rooms[i] = Play.Make("room-c" + (i + 2) + "r0", mm.transform, typeof(MeshFilter), typeof(MeshRenderer)).renderer;
            rooms[i].sharedMaterial = new Material(Shader.Find("tk2d/BlendVertexColor")); rooms[i].sharedMaterial.SetTexture("_MainTex", texs[i]); rooms[i].gameObject.AddComponent<glitchedRoom>();
        }
        var con2 = Play.Make("Connector2", null, typeof(MeshFilter), typeof(MeshRenderer), typeof(matrixConnection)).GetComponent<matrixConnection>();
        // The second connector is tied to the same matrix with one spline point and gets 5 frames
        // to build its mesh.
        con2.associateMatrix = mm.gameObject; con2.splines = new[] { new Vector2(3, 3) }; Play.Frames(5);
        levelManager.glitchMode = true; Play.Frames(15);
        // In glitch mode both connectors' vertex colours reach alpha 0.8 and the backlight child
        // shows.
        Assert.True(con.transform.Find("backlight").gameObject.activeSelf); Assert.Equal(0.8f, wires.mesh.colors[0].a, 3);
        Assert.Equal(0.8f, con2.GetComponent<MeshFilter>().mesh.colors[0].a, 3);
        // Every room switches to the BoxSoftClip-Statics material but keeps its own texture, in
        // the same order.
        Assert.All(rooms, r => Assert.Equal("BoxSoftClip-Statics", r.sharedMaterial.name)); Assert.Equal(texs, rooms.Select(r => r.sharedMaterial.GetTexture("_MainTex")));
        levelManager.glitchMode = false; Play.Frames(15);
        // Out of glitch mode the backlight hides, and the connector shows the very mesh it had
        // before.
        Assert.False(con.transform.Find("backlight").gameObject.activeSelf); Assert.Same(normal, wires.mesh);
        // Leaving clears the matrix and hides its zone.
        Axes(1, 0); Play.Frames(20); Axes(0, 0); Play.Frames(15);
        // 20 frames of walking right off the connector clear all three virtualCursorManager
        // fields.
        Assert.True(virtualCursorManager.currentMatrix == null && virtualCursorManager.currentMatrixConnector == null && virtualCursorManager.currentMatrixCenter == null);
        // The zone's mesh is removed and its colour alpha falls to 0.
        Assert.Null(mm.GetComponent<MeshFilter>().sharedMesh); Assert.Equal(0f, mm.renderer.sharedMaterial.GetColor("_Color").a);
    }

    [Fact]
    public void RoomsSlideWithCopiesAndSnapButNotThePlayersRow()
    {
        var p = AtConnector();
        var mm = GameObject.Find("level01-matrixA").GetComponent<matrixManager>();
        // 30 frames in glitch mode give the rooms the glitch material, checked here on room-c0r0.
        levelManager.glitchMode = true; Play.Frames(30);
        Assert.Equal("BoxSoftClip-Statics", GameObject.Find("room-c0r0").renderer.sharedMaterial.name);
        // Row 1 dragged right by a room: wrap-around copies while moving, the camera shaking; swapped and snapped on release.
        var cam = Drag(mm.transform.position + new Vector3(0, 4, 0), new Vector3(3.8f, 0, 0));
        // During the drag 8 rooms exist, the 4 plus wrap-around copies, and the camera's x wanders
        // by between 0.01 and 0.16.
        Assert.Equal(8, Rooms(mm).Length); Assert.InRange(cam.Max() - cam.Min(), 0.01f, 0.16f);
        Play.Frames(10);
        // After release, c0r1 and c1r1 trade x: row 1 moved one place and wrapped.
        var swapped = new[] { "room-c0r0(0.0, 0.0, 0.0)", "room-c0r1(4.0, 4.0, 0.0)", "room-c1r0(4.0, 0.0, 0.0)", "room-c1r1(0.0, 4.0, 0.0)" };
        Assert.Equal(swapped, Grid(mm));
        // A touch outside the grid moves nothing; an upward drag slides the column.
        Drag(mm.transform.position + new Vector3(8, 4, 0), new Vector3(3.8f, 0, 0));
        Play.Frames(10);
        Assert.Equal(swapped, Grid(mm));
        // Starting at (4, 0.4), inside column 1, and dragging 3.8 up slides that column, so c1r0
        // and c1r1 trade y.
        Drag(mm.transform.position + new Vector3(4, 0.4f, 0), new Vector3(0, 3.8f, 0));
        Play.Frames(10);
        swapped = new[] { "room-c0r0(0.0, 0.0, 0.0)", "room-c0r1(4.0, 0.0, 0.0)", "room-c1r0(4.0, 4.0, 0.0)", "room-c1r1(0.0, 4.0, 0.0)" };
        Assert.Equal(swapped, Grid(mm));
        // The row holding the player does not move, and gets no copies.
        p.transform.position = mm.transform.position + new Vector3(0, 3.5f, 0.05f);
        Drag(mm.transform.position + new Vector3(0, 4, 0), new Vector3(3.8f, 0, 0));
        // No copies appear during this drag: still 4 rooms.
        Assert.Equal(4, Rooms(mm).Length);
        Play.Frames(10);
        Assert.Equal(swapped, Grid(mm));
    }

    [Fact]
    public void MatrixEditorToolsWorkOnFiles()
    {
        Play.Reset();
        // The data folder is a fresh temporary one, removed first if a previous run left it
        // behind.
        string dir = Application.dataPath = Path.Combine(Path.GetTempPath(), "PlayerJobTests-editor");
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        string f = Path.GetTempFileName();
        // The Level object's levelManager is disabled but supplies levelId "lvl"; the matrix has 2
        // columns by 3 rows of 4-unit rooms at x 10, with an empty roomsArray.
        File.WriteAllText(f, "<Scene><GameObject name='Level' tag='Level'><levelManager enabled='false' levelId='lvl'/></GameObject>"
            + "<GameObject name='Matrix' tag='matrix' position='10,0,0'><MeshFilter/><MeshRenderer sharedMaterial='Materials/matrixRooms'/>"
            + "<matrixManager roomsSize='4' numberOfCols='2' numberOfRows='3' roomsArray=''/></GameObject></Scene>");
        Prefab.LoadScene(f);
        File.Delete(f);
        var mm = GameObject.Find("Matrix").GetComponent<matrixManager>();
        // GenerateRooms is a coroutine, so frames must pass before the rooms exist.
        mm.StartCoroutine(mm.GenerateRooms());
        Play.Frames(7);
        var names = new[] { "room-c0r0", "room-c0r1", "room-c0r2", "room-c1r0", "room-c1r1", "room-c1r2" };
        var rooms = mm.roomsArray;
        // The matrix is renamed to levelId plus six lowercase letters or digits, and roomsArray
        // lists every row of column 0, then column 1.
        Assert.Matches("^lvl-[0-9a-z]{6}$", mm.name); Assert.Equal(names, rooms.Select(r => r.name));
        // rooms[5] is c1r2: x 10 + 1 × 4 = 14, y 2 × 4 = 8.
        Assert.Equal(new Vector3(14, 8, 0), rooms[5].transform.position);
        // CheckBatching: a child sprite becomes a batched sprite and goes. CleanRoom: laser and mine children are assets, the laser gets a glitch material.
        Play.Make("a", rooms[0].transform, typeof(tk2dSprite));
        rooms[0].GetComponent<glitchedRoom>().CheckBatching();
        Play.Frames(1);
        Assert.Equal("a", rooms[0].GetComponent<tk2dStaticSpriteBatcher>().batchedSprites.Single().name); Assert.Empty(rooms[0].transform.Cast<Transform>());
        // The laser carries the Wires material; "box" below is neither laser nor mine.
        var laser = Play.Make("laserStatic", rooms[2].transform, typeof(MeshRenderer)); laser.renderer.sharedMaterial = Resources.Load("Materials/Wires") as Material;
        Play.Make("mine", rooms[2].transform); Play.Make("box", rooms[2].transform, typeof(MeshRenderer));
        var g = rooms[2].GetComponent<glitchedRoom>();
        g.CleanRoom();
        // Only laserStatic and mine are kept as assets, and the laser's glitch material takes the
        // Wires name plus "glitch".
        Assert.Equal(new[] { "laserStatic", "mine" }, g.roomAssets.Select(x => x.name)); Assert.Equal("Wiresglitch", g.roomDynamics.Single().gMat.name);
        // RebuildRoomArray sorts by name; Write saves "x/y" lines in that order; Delete removes the file; without a levelManager no name is made.
        rooms[1].transform.localPosition = new Vector3(4, 8, 0); rooms[5].transform.localPosition = new Vector3(0, 4, 0);
        // Reversing roomsArray first shows that RebuildRoomArray restores name order.
        mm.roomsArray = rooms.Reverse().ToArray(); mm.RebuildRoomArray();
        mm.Write();
        string file = dir + "/Matrices/" + mm.name + ".txt";
        // One "x/y" line per room in name order: c0r0 0/0, c0r1 moved to 4/8, c0r2 0/8, c1r0 4/0,
        // c1r1 4/4, c1r2 moved to 0/4.
        Assert.Equal("0/0\n4/8\n0/8\n4/0\n4/4\n0/4", File.ReadAllText(file));
        mm.Delete();
        Assert.False(File.Exists(file));
        mm.DestroyRooms();
        // With Level destroyed there is no levelManager; afterwards the matrix has no children,
        // hasRooms is false and its name is "Matrix".
        UnityEngine.Object.DestroyImmediate(GameObject.Find("Level")); mm.GenerateRandomMatrixName();
        Assert.True(mm.transform.Cast<Transform>().Count() == 0 && !mm.hasRooms && mm.name == "Matrix");
        // Past ten columns roomsArray still follows name order, the order Write saves and LoadMatrixChanges reads.
        mm.numberOfCols = 11; mm.numberOfRows = 1; mm.StartCoroutine(mm.GenerateRooms()); Play.Frames(12);
        // Ordinal order puts room-c10r0 right after room-c1r0 and before room-c2r0.
        Assert.Equal(Enumerable.Range(0, 11).Select(c => "room-c" + c + "r0").OrderBy(n => n, StringComparer.Ordinal), mm.roomsArray.Select(r => r.name));
        // matrixDelete: an edit-mode destroy removes the object's entry from allMatrices.txt, except for the root "Matrix" or in play; an unlisted name changes nothing.
        Directory.CreateDirectory(dir + "/txtMatrices"); string all = dir + "/txtMatrices/allMatrices.txt";
        // Each listed name is followed by "-".
        File.WriteAllText(all, "m1-m2-m3-");
        // Destroyed while playing, so m1 stays listed.
        UnityEngine.Object.DestroyImmediate(Play.Make("m1", null, typeof(matrixDelete)));
        // In edit mode in the editor: the root "Matrix" is kept, m2 is removed, and m9, which is
        // not listed, leaves the file unchanged.
        Application.isPlaying = false; Application.isEditor = true;
        foreach (var n in new[] { "Matrix", "m2", "m9" }) UnityEngine.Object.DestroyImmediate(Play.Make(n, null, typeof(matrixDelete)));
        // isPlaying is set back so the rest of the test runs as in play.
        Application.isPlaying = true;
        Assert.Equal("m1-m3-", File.ReadAllText(all));
        // readTextAsset reads txtMatrices/<all>.txt and writes, deletes Matrices/<writeTextAsset>.txt and the folder.
        File.WriteAllText(dir + "/txtMatrices/m.txt", "1/2\n3.5/-4");
        var rt = Play.Make("Reader", null, typeof(readTextAsset)).GetComponent<readTextAsset>();
        rt.all = new TextAsset { name = "m" }; rt.writeTextAsset = new TextAsset { name = "out" };
        // Read loads m.txt, CreateDirectory makes the Matrices folder, and Write stores the lines
        // as out.txt.
        rt.Read(); rt.CreateDirectory(); rt.Write();
        // Every line comes back followed by a newline, the last one included.
        Assert.Equal("1/2\n3.5/-4\n", File.ReadAllText(dir + "/Matrices/out.txt"));
        rt.Delete();
        Assert.False(File.Exists(dir + "/Matrices/out.txt"));
        rt.DeleteDirectory();
        Assert.False(Directory.Exists(dir + "/Matrices"));
    }
}
