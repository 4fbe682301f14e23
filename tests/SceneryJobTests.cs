/*
 * Runs the shared level scene, and small XML scenes added to it, to check talking citizens, NPCs,
 * text pops, neon signs, camera follow and parallax, the HUD bipper, weather, fog, a vehicle and
 * the editor gizmo pass. Reset clears static state that would otherwise carry between tests: play
 * state, the last portal id, the data path and, optionally, the stored language. Level loads the
 * scene and steps until the controls unlock and the level is ready, then returns the player. Put
 * moves that player along x on a fixed line and runs frames so triggers and fades can react. Scene
 * loads extra objects into whatever scene is already running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SceneryJobTests
{
    /// <summary>
    /// Resolved next to the test assembly, so the scene has to be copied into a scenes folder
    /// beside the build output.
    /// </summary>
    static readonly string level = Path.Combine(AppContext.BaseDirectory, "scenes", "level.scene");

    static void Reset(string language)
    {
        Play.Reset();
        // lastPortalID is static on playerscript, so its value from an earlier test would
        // otherwise stay in place for the next level load.
        playerscript.lastPortalID = 0;
        // Points Application.dataPath at a SceneryJobTests folder under the system temp path.
        Application.dataPath = Path.Combine(Path.GetTempPath(), "SceneryJobTests");
        // A null language leaves whatever language preference is already stored.
        if (language != null) PlayerPrefs.SetString("Language", language);
    }

    // A scene of the test's own, in the plain XML form.
    static void Scene(string xml) { string f = Path.GetTempFileName(); File.WriteAllText(f, "<Scene>" + xml + "</Scene>"); Prefab.LoadScene(f); File.Delete(f); }

    // The host's level scene, run until the intro hands over the controls; gives the player.
    static Transform Level(string language = null)
    {
        Reset(language);
        Prefab.LoadScene(level);
        // Capped at 600 frames. The loop ends only once the controls are unlocked and levelReady
        // is set, so callers start with the intro finished.
        for (int i = 0; i < 600 && (UserInterfaceManager.lockControls || !levelManager.levelReady); i++) Play.Frames(1);
        return GameObject.FindGameObjectWithTag("Player").transform;
    }

    /// <summary>
    /// Height 0.7 and depth 0.05 stay fixed, so only x decides which triggers the player is in;
    /// each call also runs the given number of frames.
    /// </summary>
    static void Put(Transform t, float x, int frames) { t.position = new Vector3(x, 0.7f, 0.05f); Play.Frames(frames); }

    [Fact]
    public void CitizensAndSignsSpeakInTheStoredLanguage()
    {
        var player = Level("French");
        var citizen = GameObject.Find("citizen-simple");
        // The citizen carries no citizenSpawn, yet its monologue lines come out in French, the
        // language stored by Level("French").
        Assert.Null(citizen.GetComponent<citizenSpawn>());
        var lines = new[] { "Encore une coupure de courant dans le quartier.", "Les gardes sont nerveux ce soir." };
        Assert.Equal(lines, citizen.GetComponent<citizenMonologue>().text);
        var bubble = GameObject.FindGameObjectWithTag("bubble").transform;
        var text = bubble.Find("TextMesh").GetComponent<tk2dTextMesh>();
        // At x -2.3 the text is still transparent. At -1.5 it is mid-fade while the bubble rises
        // from 1.5 toward 1.6, and after ten more frames it shows a full line on an opaque
        // background.
        Put(player, -2.3f, 3);
        Assert.Equal(0f, text.color.a);
        Put(player, -1.5f, 2);
        Assert.InRange(text.color.a, 0.1f, 0.9f);
        Assert.InRange(bubble.position.y, 1.51f, 1.59f);
        Play.Frames(10);
        Assert.Contains(text.text, lines);
        Assert.Equal(1f, bubble.Find("BgSprite").GetComponent<tk2dSprite>().color.a);
        Assert.Equal(1.6f, bubble.position.y, 3);
        // Walking back to -5.5 fades the text out and returns the bubble to height 1.5.
        Put(player, -5.5f, 10);
        Assert.Equal(0f, text.color.a);
        Assert.Equal(1.5f, bubble.position.y, 3);

        // NPCs read the language one second after they start; a text pop picks from every "guard" line.
        Scene("<GameObject name='NpcFr' position='2,0.8,0'><monologueNPC french='Salut' english='Hi' offsetDial='0,1'/></GameObject>"
            + "<GameObject name='Pop' position='-4,0.8,0'><SphereCollider isTrigger='true'/><simpleTextPop citizenSpeach='guard'/></GameObject>");
        GameObject.Find("NpcFr").GetComponent<monologueNPC>().SetUpNPC();
        // Walked into before its first second is over, the NPC has no bubble yet and lets the visit pass.
        var log = new List<string>();
        // Every Debug log line goes into the list, so the empty check shows the early visit logged
        // nothing.
        Debug.onLog = log.Add;
        Put(player, 1.9f, 2);
        // Standing out of range for 53 frames lets both NPCs in this scene finish their first
        // second before the next checks.
        Put(player, -5.5f, 53);
        Assert.Empty(log);
        // The language changes only after NpcFr has read it. Standing at 1.9 therefore gives
        // "Salut" in the shared bubble found by tag, and standing at 3.3 gives NpcEn's "Hi".
        PlayerPrefs.SetString("Language", "English");
        Scene("<GameObject name='NpcEn' position='3.2,0.8,0'><monologueNPC french='Salut' english='Hi' offsetDial='0,1'/></GameObject>");
        GameObject.Find("NpcEn").GetComponent<monologueNPC>().SetUpNPC();
        Play.Frames(60);
        Put(player, 1.9f, 15);
        Assert.Equal("Salut", text.text);
        Assert.Equal(1f, text.color.a);
        Assert.Equal(1.9f, bubble.position.y, 3);
        Put(player, 3.3f, 15);
        Assert.Equal("Hi", text.text);
        var pop = GameObject.Find("Pop");
        // The pop holds every "guard" line. Its renderer stays hidden until the player is at its
        // x, shows one of those lines, and hides again when the player leaves.
        Assert.Equal(new[] { "Circulez, il n'y a rien a voir.", "Ne trainez pas ici." }, pop.GetComponent<simpleTextPop>().texts);
        Assert.False(pop.renderer.enabled);
        Put(player, -4f, 2);
        Assert.True(pop.renderer.enabled);
        Assert.Contains(pop.GetComponent<tk2dTextMesh>().text, pop.GetComponent<simpleTextPop>().texts);
        Put(player, -5.5f, 2);
        Assert.False(pop.renderer.enabled);

        // A neon sign types its line while the cursor's connector is its own and glitch mode is on.
        Scene("<GameObject name='Neon' position='30,3,0'><tk2dSprite/><neonTextScript citizenSpeach='neon1' lightSprite='/Neon/Light'/>"
            + "<GameObject name='Light'><tk2dSlicedSprite/></GameObject></GameObject>");
        // Connector comes from the level scene. The neon and the virtual cursor are given the same
        // transform so the sign's connector is the current one.
        var connector = GameObject.Find("Connector").transform;
        GameObject.Find("Neon").GetComponent<neonTextScript>().associatedConnector = virtualCursorManager.currentMatrixConnector = connector;
        Play.Frames(1);
        var neon = GameObject.Find("Neon").transform.Find("TextMesh");
        // With the connector set but glitch mode off, the text object stays inactive.
        Assert.False(neon.gameObject.activeSelf);
        levelManager.glitchMode = true;
        Play.Frames(1);
        Assert.True(neon.gameObject.activeSelf);
        Play.Frames(10);
        string typed = neon.GetComponent<tk2dTextMesh>().text;
        // Ten frames into typing, only 3 to 7 characters of the line are shown, each a prefix of
        // it.
        Assert.True(typed.Length > 2 && typed.Length < 8 && "MATRIX HOTEL".StartsWith(typed), typed);
        // Switched off and on again mid-line, it types the line afresh, once.
        levelManager.glitchMode = false;
        Play.Frames(1);
        levelManager.glitchMode = true;
        Play.Frames(40);
        // Checking for equality rather than StartsWith shows that the restarted line was not typed
        // twice into the same text.
        Assert.Equal("MATRIX HOTEL", neon.GetComponent<tk2dTextMesh>().text);
    }

    [Fact]
    public void CameraFollowsZoomsOffsetsAndShakesInsideTheLevel()
    {
        // After the intro and 50 more frames, the camera is at its minimum size, the bubble is at
        // scale 1, and the camera x is clamped so its left edge sits on the level's -10 limit.
        Level();
        Play.Frames(50);
        var cam = Camera.main;
        var bg = new[] { "BG1", "BG4" }.Select(n => GameObject.Find(n).transform).ToArray();
        var bubble = GameObject.FindGameObjectWithTag("bubble").transform;
        Assert.Equal(cameraSystem.minCamSize, cam.orthographicSize, 3);
        Assert.Equal(1f, bubble.localScale.x, 3);
        float bg1 = bg[0].position.x, bg4 = bg[1].position.x, x0 = cam.transform.position.x;
        Assert.Equal(-10f + cam.orthographicSize * cam.aspect, x0, 2);
        var target = new GameObject("Target").transform;
        target.position = new Vector3(30f, 5f, 0f);
        // With a target at (30, 5), the camera reaches it within 100 frames. BG1 moves 0.1 and BG4
        // 0.5 of the camera's travel, which gives the parallax.
        cameraSystem.target = target;
        Play.Frames(100);
        Assert.Equal(30f, cam.transform.position.x, 2);
        Assert.Equal(5f, cam.transform.position.y, 2);
        Assert.Equal(0.1f * (30f - x0), bg[0].position.x - bg1, 2);
        Assert.Equal(0.5f * (30f - x0), bg[1].position.x - bg4, 2);

        // One frame of scroll at -2 grows the size to minCamSize + 2. Bubble scale rises linearly
        // from 1 at minCamSize and would reach 2 at maxCamSize × 1.25.
        Input.SetAxis("Mouse ScrollWheel", -2f);
        Play.Frames(1);
        Input.SetAxis("Mouse ScrollWheel", 0f);
        Play.Frames(40);
        float size = cameraSystem.minCamSize + 2f;
        Assert.Equal(size, cam.orthographicSize, 2);
        Assert.Equal(1f + (size - cameraSystem.minCamSize) / (cameraSystem.maxCamSize * 1.25f - cameraSystem.minCamSize), bubble.localScale.x, 2);

        // Holding mouse2 with Mouse X at 1 for 100 frames leaves the camera 5 right of the target,
        // at x 35.
        Input.SetButton("mouse2", true);
        Input.SetAxis("Mouse X", 1f);
        Play.Frames(100);
        Assert.Equal(35f, cam.transform.position.x, 2);
        Input.SetButton("mouse2", false);
        // A target at (-30, 30), outside the limits, is clamped to the left limit plus half the
        // view width and to the top limit 15 less the size.
        target.position = new Vector3(-30f, 30f, 0f);
        Play.Frames(100);
        Assert.Equal(-10f + size * cam.aspect, cam.transform.position.x, 2);
        Assert.Equal(15f - size, cam.transform.position.y, 2);

        // Without glitch mode the camera stays put. With it on, the camera shakes, staying within
        // 0.06 of the rest point.
        var still = cam.transform.position;
        Play.Frames(3);
        Assert.Equal(still, cam.transform.position);
        levelManager.glitchMode = true;
        var shaken = Enumerable.Range(0, 10).Select(i => { Play.Frames(1); return cam.transform.position; }).ToArray();
        Assert.Contains(shaken, p => p != still && (p - still).magnitude < 0.06f);

        // A layer placed at x 5 follows 0.1 of the camera's x, less 0.1 of the 5.5 the camera starts (x 0) right of the player (x -5.5).
        Reset(null);
        // The scene is reloaded without waiting for the intro, and BG1 is moved before its first
        // frame. With the camera at x 0 the layer ends at 5 − 0.55 = 4.45.
        Prefab.LoadScene(level);
        var placed = GameObject.Find("BG1").transform;
        placed.position = new Vector3(5f, 0f, 20f);
        Play.Frames(10);
        Assert.Equal(5f - 0.1f * 5.5f + 0.1f * Camera.main.transform.position.x, placed.position.x, 3);
    }

    [Fact]
    public void BipperLabelTypesItsMessage()
    {
        Level();
        var label = UserInterfaceManager.UIroot.transform.Find("Panel-HUD/Bottom/Bipper").GetComponent<UILabel>();
        // ShowMessage sent to the level starts typing. Four frames in, 1 to 3 characters show, and
        // after 100 more frames the full two-line message is there.
        GameObject.FindGameObjectWithTag("Level").SendMessage("ShowMessage");
        Play.Frames(4);
        Assert.True(label.text.Length > 0 && label.text.Length < 4 && "Incoming".StartsWith(label.text), label.text);
        Play.Frames(100);
        Assert.Equal("Incoming message: find the matrix\nconnector.", label.text);
        // A new message replaces the old text outright, so typing restarts from "G" rather than
        // adding to the previous line.
        label.SendMessage("NewBipperMessage", "Guards on the roof.");
        Play.Frames(2);
        Assert.Equal("G", label.text);
        Play.Frames(60);
        Assert.Equal("Guards on the roof.", label.text);
    }

    [Fact]
    public void WeatherCloudsAndFogLiveInTheBackground()
    {
        Reset(null);
        // The levelManager is present but disabled. Each zone is x, y, w, h and each point is x,
        // y, separated by semicolons.
        Scene("<GameObject name='Level' tag='Level'><levelManager enabled='false' levelXLimits='-10,30' levelYLimits='-5,15'/></GameObject>"
            + "<GameObject name='Weather' position='2,1,0'><weatherMaster weatherZones='0,0,2,3;5,1,1,1' weatherPoints='1,1;4,2'/></GameObject>"
            + "<GameObject name='Clouds' position='-15.9,0,5'><dynamicsSpritesBG spawnClouds='true' spawnTimeInSec='0.5'/></GameObject>"
            + "<GameObject name='Ships' position='20,0,5'><dynamicsSpritesBG spawnShips='true' spawnTimeInSec='0.5'/></GameObject>"
            + "<GameObject name='Both' position='20,20,5'><dynamicsSpritesBG spawnClouds='true' spawnShips='true' spawnTimeInSec='0.5'/></GameObject>"
            + "<GameObject name='Fog'><fog fogSubObjs='/Fog/A;/Fog/B'/><GameObject name='A'><tk2dSprite/></GameObject><GameObject name='B'><tk2dSprite/></GameObject>"
            + "<GameObject name='fog-show' position='0,-10,0'><BoxCollider isTrigger='true'/><fogTrigger/></GameObject>"
            + "<GameObject name='fog-hide' position='5,-10,0'><BoxCollider isTrigger='true'/><fogTrigger/></GameObject></GameObject>"
            + "<GameObject name='Walker' position='-5,-10,0'><BoxCollider size='0.5,0.5,0.5'/><Rigidbody isKinematic='true' useGravity='false'/></GameObject>");
        var w = GameObject.Find("Weather").GetComponent<weatherMaster>();
        Play.Frames(1);
        var cloud = (Transform)GameObject.Find("Clouds").GetComponentsInChildren(typeof(Transform))[1];
        Assert.Empty(GameObject.Find("Ships").transform.Cast<Transform>());
        Play.Frames(5);
        var mesh = w.GetComponent<MeshFilter>().mesh;
        // With Weather at (2, 1), zone (0, 0, 2, 3) gives vertex (-2, -1), and zone (5, 1, 1, 1)
        // gives (6, 2) − (2, 1) = (4, 1) at index 6. Two zones give eight vertex colours.
        Assert.Equal(new Vector3(-2, -1, 0), mesh.vertices[0]);
        Assert.Equal(new Vector3(4, 1, 0), mesh.vertices[6]);
        Assert.Equal(8, mesh.colors32.Length);
        var back = GameObject.Find("WEATHERBACK");
        Assert.Equal(new Vector3(-20, 25, 0), back.GetComponent<MeshFilter>().mesh.vertices[0]);
        Assert.Equal(7f, back.transform.position.z);
        var splashes = w.GetComponentsInChildren(typeof(tk2dSpriteAnimator)).Cast<tk2dSpriteAnimator>().ToArray();
        // The splash for point (4, 2) sits at those world coordinates, at depth 0.75, not relative
        // to Weather.
        Assert.Equal(new Vector3(4, 2, 0.75f), splashes[1].transform.position);
        Assert.All(splashes, a => Assert.Equal("rainSplash", a.CurrentClip.name));
        // While frozen, the shader speeds drop to 0.1 and 0.2 and clouds stop moving. Unfreezing
        // sets the back speed to 40, and clouds move left until the first one is destroyed within
        // 100 frames.
        UserInterfaceManager.isFrozen = true;
        Play.Frames(1);
        Assert.Equal(0.1f, w.renderer.sharedMaterial.GetFloat("_Speed"));
        Assert.Equal(0.2f, back.renderer.sharedMaterial.GetFloat("_Speed"));
        float x = cloud.position.x;
        Play.Frames(5);
        Assert.Equal(x, cloud.position.x);
        UserInterfaceManager.isFrozen = false;
        Play.Frames(1);
        Assert.Equal(40f, back.renderer.sharedMaterial.GetFloat("_Speed"));
        Assert.True(cloud.position.x < x);
        Play.Frames(100);
        // cloud == null uses Unity's equality, which counts a destroyed object as null.
        Assert.True(cloud == null);
        Assert.True(GameObject.Find("Ships").transform.Cast<Transform>().Count() > 0);
        Assert.Contains("Env00-ship00(Clone)", GameObject.Find("Both").transform.Cast<Transform>().Select(c => c.name));

        // AddZone with zone 1 selected appends (6, 2, 1, 1), which is that zone moved by 1 in x
        // and y. Two RemoveZone calls at zone 0 then leave two entries, with only the first zone
        // gone.
        w.selectedZone = 1;
        w.AddZone();
        Assert.Equal(new Vector4(6, 2, 1, 1), w.weatherZones[2]);
        w.selectedZone = 0;
        w.RemoveZone();
        w.RemoveZone();
        Assert.Equal(new[] { new Vector4(5, 1, 1, 1), new Vector4(6, 2, 1, 1) }, w.weatherZones);
        w.AddPoint();
        w.RemovePoint();
        Assert.Equal(2, w.weatherPoints.Length);

        // The walker's kinematic box entering fog-show sets both fog sprites to alpha 0, and
        // entering fog-hide sets them back to 1.
        var walker = GameObject.Find("Walker").transform;
        var fog = GameObject.Find("Fog").GetComponent<fog>().fogSubObjs;
        walker.position = new Vector3(0, -10, 0);
        Play.Frames(1);
        Assert.All(fog, f => Assert.Equal(0f, f.color.a));
        walker.position = new Vector3(5, -10, 0);
        Play.Frames(1);
        Assert.All(fog, f => Assert.Equal(1f, f.color.a));
    }

    [Fact]
    public void VehicleLightsFollowTheBoostAndDropThePlayer()
    {
        Reset(null);
        var car = new GameObject("Car");
        // Unity runs Awake on components of an inactive object only once it is activated, so the
        // lights and distort meshes exist before then.
        car.SetActive(false);
        var lights = new[] { "mainLightF", "mainLightB" }.Select(n => Play.Make(n, car.transform, typeof(tk2dSprite)).GetComponent<tk2dSprite>()).ToArray();
        // The three vertices carry alphas 0.8, 0.5 and 1, and both distort filters share this
        // mesh.
        var shape = new Mesh { vertices = new Vector3[3], colors = new[] { new Color(1, 1, 1, 0.8f), new Color(1, 1, 1, 0.5f), Color.white } };
        var distort = new[] { "distortF", "distortB" }.Select(n => Play.Make(n, car.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshFilter>()).ToArray();
        foreach (var d in distort) { d.sharedMesh = shape; d.renderer.sharedMaterial = Resources.Load("Materials/Weather/rain") as Material; }
        var v = car.AddComponent<t>();
        car.SetActive(true);
        Play.Frames(1);
        Assert.All(lights, l => Assert.Equal(0.2f, l.color.a, 4));
        Assert.All(distort, d => Assert.All(d.mesh.colors, c => Assert.Equal(0.2f, c.a, 4)));
        // offset is private, so it is read through reflection.
        var bumpOffset = typeof(t).GetField("offset", BindingFlags.NonPublic | BindingFlags.Instance);
        Assert.Equal(0.01f, (float)bumpOffset.GetValue(v), 4);
        v.boostIntensity = 1f;
        Play.Frames(1);
        Assert.All(lights, l => Assert.Equal(1f, l.color.a, 4));
        Assert.Equal(0.09f, (float)bumpOffset.GetValue(v), 4);
        Assert.Equal(new[] { 0.8f, 0.5f, 1f }, distort[1].mesh.colors.Select(c => c.a));

        car.SendMessage("ThisCameraTarget");
        Assert.Same(car.transform, cameraSystem.target);
        var player = new GameObject("Player") { tag = "Player" };
        player.transform.parent = car.transform;
        car.transform.position = new Vector3(3, 2, 0);
        // isActive is cleared first so the later assertion shows DropPlayer set it again.
        playerscript.isActive = false;
        car.SendMessage("DropPlayer");
        Assert.Null(player.transform.parent);
        Assert.Equal(new Vector3(3, 2, 0), player.transform.position);
        Assert.True(playerscript.isActive);
        Assert.Same(player.transform, cameraSystem.target);
    }

    [Fact]
    public void EditorGizmosAndContextMenus()
    {
        Reset(null);
        Prefab.LoadScene(level);
        Scene("<GameObject name='Npc' position='-3,1,2'><monologueNPC offsetDial='0,1'/></GameObject>"
            + "<GameObject name='Weather'><weatherMaster weatherZones='0,0,2,3' weatherPoints='1,1' selectedZone='0'/></GameObject>"
            + "<GameObject name='Target' tag='playerTarget' position='0,-2,0'/><GameObject name='Spline' position='0,3,0'><splinedSprite steps=''/></GameObject>"
            + "<GameObject name='Drone' position='0,3,0'><droneLaser xPosMin='-2' xPosMax='2' movingLookDir='0,-1,0'/>"
            + "<GameObject name='droneLaser'><tk2dSprite/></GameObject><GameObject name='droneBlast'/></GameObject>");
        var npc = GameObject.Find("Npc").GetComponent<monologueNPC>();
        // After SetUpNPC the NPC is renamed to NPC and its z is zeroed. It is put on the Detectors
        // layer, with a kinematic, gravity-free rigidbody and a trigger collider.
        npc.SetUpNPC();
        Assert.Equal("NPC", npc.name);
        Assert.Equal(new Vector3(-3, 1, 0), npc.transform.position);
        Assert.Equal(LayerMask.NameToLayer("Detectors"), npc.gameObject.layer);
        Assert.True(npc.rigidbody.isKinematic && !npc.rigidbody.useGravity && npc.collider.isTrigger);

        // The editor's pass: each behaviour's own OnDrawGizmos, out of play mode.
        Application.isPlaying = false;
        var drawn = new Dictionary<string, List<string>>();
        foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
        {
            var m = b.GetType().GetMethod("OnDrawGizmos", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null) continue;
            Gizmos.drawn.Clear();
            Gizmos.matrix = Matrix4x4.identity;
            m.Invoke(b, null);
            string k = b.GetType().Name;
            drawn[k] = drawn.GetValueOrDefault(k, new List<string>()).Concat(Gizmos.drawn).ToList();
        }
        // The ordinal sort puts the capitalised LevelEnd ahead of the lower-case names.
        Assert.Equal(new[] { "LevelEnd", "droneLaser", "enemySpawn", "glitchedRoom", "laserSpawn", "levelManager", "matrixConnection", "matrixManager",
            "mineSpawn", "monologueNPC", "portalScript", "splinedSprite", "weatherMaster" }, drawn.Keys.OrderBy(k => k, StringComparer.Ordinal));
        Assert.DoesNotContain(drawn.Values, l => l.Count == 0);
        // Centre (35, 5) and size (90, 20) are what x limits -10 to 80 and y limits -5 to 15 give.
        Assert.Equal("WireCube (35.0, 5.0, 0.0) (90.0, 20.0, 1.0) RGBA(1.000, 1.000, 1.000, 1.000)", drawn["levelManager"][0]);
        // The NPC's sphere sits at its position after z was zeroed, with radius 0.5 and alpha 0.4.
        Assert.Equal("WireSphere (-3.0, 1.0, 0.0) 0.5 RGBA(1.000, 1.000, 1.000, 0.400)", drawn["monologueNPC"][2]);
        Assert.Equal(4, drawn["enemySpawn"].Count);
        // With an empty steps list, splinedSprite draws a single sphere at its own position.
        Assert.StartsWith("Sphere (0.0, 3.0, 0.0) 0.2 ", Assert.Single(drawn["splinedSprite"]));
        // The drone's last gizmo is a red sphere on the playerTarget at (0, -2).
        Assert.Equal("Sphere (0.0, -2.0, 0.0) 0.25 RGBA(1.000, 0.000, 0.000, 1.000)", drawn["droneLaser"].Last());
    }
}
