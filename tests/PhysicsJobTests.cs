/*
 * Drives security-camera, path-walker, level-builder and camera-rig components through simulated
 * frames, then checks their transforms, generated vision meshes and scene contents. Each test
 * begins with Play.Reset and builds a small scene, either directly or through the SecurityCamera
 * and Walker helpers. Play.Frames then advances the simulation a set number of frames before the
 * assertions read the result. Input values set on the static Input class stay in place across
 * frames, so tests that tilt the device set acceleration back to zero once their frames have run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PhysicsJobTests
{
    /// <summary>
    /// Creates a named object with a BoxCollider under parent (null leaves it at the root), then
    /// sets its world position and collider size; every obstacle, floor and wall in these tests is
    /// built this way.
    /// </summary>
    static GameObject Box(string name, Transform parent, Vector3 position, Vector3 size)
    {
        var g = Play.Make(name, parent, typeof(BoxCollider));
        g.transform.position = position;
        g.GetComponent<BoxCollider>().size = size;
        return g;
    }

    /// <summary>
    /// Maps eulerAngles.y from 0..360 onto -180..180 so turns compare as signed angles: 315 gives
    /// (315 + 540) % 360 - 180 = -45, and both 0 and 360 give 0.
    /// </summary>
    static float Yaw(Transform t) { return (t.eulerAngles.y + 540f) % 360f - 180f; }

    // A camera placed at yaw 0 starts its sweep at +45, where a box stands 4.2 units away.
    static GameObject SecurityCamera<T>() where T : Component
    {
        // Time.time is zeroed so every run starts the sweep from the same time value.
        Play.Reset();
        Time.time = 0f;
        // The obstacle's centre lies at (3, 0, 3), sqrt(18) ≈ 4.24 from the camera at the origin,
        // on the 45-degree line where the sweep starts.
        Box("Obstacle", null, new Vector3(3, 0, 3), Vector3.one);
        return Play.Make("Cam", null, typeof(MeshFilter), typeof(T));
    }

    [Fact]
    public void SimpleCameraSweepsAndItsVisionStopsAtTheObstacle()
    {
        var cam = SecurityCamera<SimpleCamera>();
        Play.Frames(1);
        Assert.Equal(45f, Yaw(cam.transform), 0);
        var mesh = cam.GetComponent<MeshFilter>().mesh;
        // Vertex 31 is the fan's last rim point: (4, 0, 6.928) is 8 units out at 30 degrees from
        // forward, since 4² + 6.928² ≈ 64.
        Assert.True(mesh.vertices.Length == 32 && (mesh.vertices[31] - new Vector3(4f, 0, 6.928f)).magnitude < 1e-3f);
        // Sent as the host's "send" would: nothing in src/ calls it.
        cam.SendMessage("ComputeVision");
        // ComputeVision keeps the 32-vertex layout, and every triangle index stays inside it.
        Assert.True(mesh.vertices.Length == 32 && mesh.triangles.Max() == 31);
        // Vertex 5 is stopped short by the obstacle, a little under its 4.24 centre distance,
        // while vertices 1 and 9 reach their full (±2, 0, 10) ends.
        Assert.InRange(mesh.vertices[5].z, 3.4f, 3.6f);
        Assert.True(mesh.vertices[9] == new Vector3(2, 0, 10) && mesh.vertices[1] == new Vector3(-2, 0, 10));

        // 300 frames in all carry the sweep from +45 to its other end, -45.
        Play.Frames(299);
        Assert.Equal(-45f, Yaw(cam.transform), 0);
    }

    [Fact]
    public void SimpleCamera1FanIsCutByTheObstacleAndGrowsBackWhenSweptAway()
    {
        var cam = SecurityCamera<SimpleCamera1>();
        Play.Frames(1);
        var mesh = cam.GetComponent<MeshFilter>().mesh;
        // Vertex 16 ends between 3 and 4.2, inside the obstacle's distance, while vertex 2 keeps
        // the full length of 8.
        Assert.InRange(mesh.vertices[16].magnitude, 3f, 4.2f);
        Assert.Equal(8f, mesh.vertices[2].magnitude, 3);

        // 150 frames in all, half of the 300 that carried SimpleCamera from +45 to -45, put the
        // camera at yaw 0, where every ray from index 2 on reaches full length.
        Play.Frames(149);
        Assert.Equal(0f, Yaw(cam.transform), 0);
        Assert.All(mesh.vertices.Skip(2), v => Assert.Equal(8f, v.magnitude, 3));
    }

    // A walker on a platform, a wall across its way at z = 3.3.
    static GameObject Walker<T>(out Transform platform) where T : Component
    {
        Play.Reset();
        // The seed is fixed so any use of UnityEngine.Random by the walker repeats from run to
        // run.
        Random.seed = 1;
        platform = new GameObject("Platform").transform;
        // The floor is a child of the platform, with its top at y 0 (centre -0.5, height 1),
        // spanning x and z from -10 to 10.
        Box("Floor", platform, new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20));
        // The wall's near face is at 3.8 - 0.5 = 3.3 and its far face at 4.3.
        Box("Wall", null, new Vector3(0, 1, 3.8f), new Vector3(20, 2, 1));
        var w = Play.Make("Walker", null, typeof(MeshFilter), typeof(T));
        w.transform.position = new Vector3(0, 0.5f, 0);
        // One frame is enough for the walker to take the platform it stands on as its parent; the
        // platform moves later in the test rely on that.
        Play.Frames(1);
        Assert.Equal(platform, w.transform.parent);
        return w;
    }

    static void TurnsOnTheGridAndRides(Transform w, Transform platform)
    {
        // After 150 frames the walker has turned from facing +z to yaw 90, stopped at z 3, 0.3
        // short of the wall's face, and moved along +x.
        Play.Frames(150);
        Assert.Equal(90f, Yaw(w), 0);
        Assert.Equal(3f, w.position.z, 3);
        Assert.InRange(w.position.x, 1f, 5f);
        // Moving the platform by -2 in z carries the walker from z 3 to 1, because it is the
        // platform's child.
        platform.position += new Vector3(0, 0, -2);
        Assert.Equal(1f, w.position.z, 4);
    }

    [Fact]
    public void Walker01TurnsAtTheWallAndRidesThePlatform()
    {
        Transform platform;
        var w = Walker<SimplePathSeeker01>(out platform).transform;
        TurnsOnTheGridAndRides(w, platform);
        // The floor ends at x 10, so 300 more frames take the walker off it, and it drops the
        // platform as parent.
        Play.Frames(300);
        Assert.True(w.position.x > 10f);
        Assert.Null(w.parent);

        // Walled in, it turns round the grid and settles on 0 again, which reads back as 360.
        Play.Reset();
        // Walls on all four sides at ±3.8 leave a 6.6-unit square of floor between their faces at
        // ±3.3.
        Box("Floor", null, new Vector3(0, -0.5f, 0), new Vector3(20, 1, 20));
        foreach (int s in new[] { 1, -1 })
        {
            Box("Wall", null, new Vector3(0, 1, 3.8f * s), new Vector3(20, 2, 1));
            Box("Wall", null, new Vector3(3.8f * s, 1, 0), new Vector3(1, 2, 20));
        }
        w = Play.Make("Walker", null, typeof(MeshFilter), typeof(SimplePathSeeker01)).transform;
        w.position = new Vector3(0, 0.5f, 0);
        bool west = false;
        // Runs up to 1000 frames, stopping once the walker has faced west (yaw -90) and then come
        // back to yaw 0; the 10 extra frames check that it stays on 0 without overshooting.
        for (int i = 0; i < 1000 && !(west && Mathf.Abs(Yaw(w)) < 0.5f); i++) { Play.Frames(1); west |= Mathf.Abs(Yaw(w) + 90) < 0.5f; }
        Play.Frames(10);
        Assert.True(west);
        Assert.Equal(0f, Yaw(w), 0);
        // From 0 it keeps turning and reaches 90 within 200 frames.
        Play.Frames(200);
        Assert.Equal(90f, Yaw(w), 0);
    }

    [Fact]
    public void Walker02TurnsAtTheWallAndItsVisionSeesIt()
    {
        Transform platform;
        var w = Walker<SimplePathSeeker02>(out platform);
        Play.Frames(20);
        var mesh = w.GetComponent<MeshFilter>().mesh;
        // Vertex 5 is the forward ray: 20 frames in, with the wall across the way, it ends between
        // 2.3 and 2.6 instead of its full 10.
        Assert.InRange(mesh.vertices[5].z, 2.3f, 2.6f);
        TurnsOnTheGridAndRides(w.transform, platform);
        Play.Frames(3);
        // Once the walker faces +x along the wall, the forward ray is free again and reaches its
        // full local (0, 0, 10).
        Assert.Equal(new Vector3(0, 0, 10), mesh.vertices[5]);
        Assert.Equal(new Vector3(4, 0, 10), mesh.vertices[9]);
        Assert.InRange(mesh.vertices[1].magnitude, 1f, 8f);
        // A turn from 355 that ends on 0, read back as 360, settles there.
        var s = w.GetComponent<SimplePathSeeker02>();
        // Sets up a turn that ends just past the wrap, from 355 to a target of 0.
        w.transform.eulerAngles = new Vector3(0, 355, 0);
        s.targetRotation = 0; s.randomDir = 0.25f; s.turnAround = true;
        Play.Frames(2);
        Assert.Equal(0f, Yaw(w.transform), 0);
    }

    // A tile holder with an anchor trigger on each side; prefabs kept in an inactive folder.
    [Fact]
    public void LevelBuilderLaysTilesWallsAndMissionPoints()
    {
        Play.Reset();
        var prefabs = new GameObject("Prefabs").transform;
        // The prefab folder is inactive, so the templates under it neither update nor turn up in
        // tag searches.
        prefabs.gameObject.SetActive(false);
        var holder = Play.Make("TileHolder", prefabs);
        // Four anchors sit 5 units from the holder's centre, at yaw 0, 90, 180 and 270, each
        // rotated to face outward; as kinematic triggers they can register overlaps with other
        // anchors.
        for (int y = 0; y < 360; y += 90)
        {
            var a = Box("Anchor", holder.transform, Quaternion.Euler(0, y, 0) * Vector3.forward * 5, Vector3.one);
            a.transform.rotation = Quaternion.Euler(0, y, 0);
            a.tag = "anchor";
            a.GetComponent<BoxCollider>().isTrigger = true;
            a.AddComponent<Rigidbody>().isKinematic = true;
            a.AddComponent<anchor>();
        }
        // The holder is tagged "tile" too, but only TileA and TileB become tilesPrefabs.
        var tiles = new[] { holder, Play.Make("TileA", prefabs), Play.Make("TileB", prefabs) };
        foreach (var t in tiles) t.tag = "tile";
        Play.Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        var go = new GameObject("Builder");
        // The builder starts inactive so camBlock, the prefabs and maxTileNumber are all set
        // before it wakes.
        go.SetActive(false);
        var lb = go.AddComponent<LevelBuilder>();
        lb.camBlock = new GameObject("CamBlock");
        lb.maxTileNumber = 6;
        lb.tileHolderPrefab = holder;
        lb.wallexterPrefab = Play.Make("Wall", prefabs);
        lb.tilesPrefabs = tiles.Skip(1).ToArray();
        go.SetActive(true);
        Play.Frames(300);

        var laid = GameObject.FindGameObjectsWithTag("tile");
        // Each laid tile is named after its holder instance and the tile it carries, numbered 0 to
        // 6: maxTileNumber 6 yields seven tiles.
        Assert.All(laid, t => Assert.Matches("^TileHolder-[0-6]Tile[AB]$", t.name));
        // Tile centres are rounded onto a 10-unit grid, since anchors sit 5 units out on each
        // side; seven distinct cells means no tile was laid over another.
        var cells = laid.Select(t => new Vector2(Mathf.Round(t.transform.position.x / 10), Mathf.Round(t.transform.position.z / 10))).ToList();
        Assert.Equal(7, cells.Distinct().Count());
        // A wall on each side that no other tile shares; no anchor left.
        var sides = new[] { new Vector2(1, 0), new Vector2(-1, 0), new Vector2(0, 1), new Vector2(0, -1) };
        // Counts, for every cell, the neighbours that hold no tile; a straight run of two cells,
        // for example, has 3 + 3 = 6 open sides, and WallsGroup must hold exactly that many walls.
        Assert.Equal(cells.Sum(c => sides.Count(s => !cells.Contains(c + s))), GameObject.Find("WallsGroup").transform.Cast<Transform>().Count());
        Assert.Empty(GameObject.FindGameObjectsWithTag("anchor"));

        // These picks rely on the order FindGameObjectsWithTag returns: entry at index 6, exit not
        // among the first two, objective among the first five.
        Assert.Same(laid[6], lb.entryPoint);
        Assert.Contains(lb.exitPoint, laid.Skip(2));
        Assert.Contains(lb.objectivePoint, laid.Take(5));
        Assert.Equal(35f, Camera.main.fieldOfView);
        Assert.Equal(lb.entryPoint.transform.position, lb.camBlock.transform.position);
    }

    // camFollowAndClamp, camControls, camAccelerometer, bord.
    [Fact]
    public void CamFollowClampsXLocksYAndAddsTilt()
    {
        Play.Reset();
        // The player at x 50 is past maxCamPosX, so following alone would carry the camera beyond
        // the clamp.
        new GameObject("Player") { tag = "Player" }.transform.position = new Vector3(50, 5, 0);
        var cam = new GameObject("Cam");
        cam.SetActive(false);
        cam.transform.position = new Vector3(20, 0, -10);
        cam.AddComponent<Camera>();
        var f = cam.AddComponent<camFollowAndClamp>();
        f.activateFollow = f.activateXClamp = f.activateYLock = f.accelerometer = true;
        f.maxCamPosX = 40;
        cam.SetActive(true);
        // The tilt (3, 4) has length 5; the expected offset (1.2, 1.6) is that direction scaled to
        // length 2.
        Input.acceleration = new Vector3(3, 4, 0);
        Play.Frames(200);
        Input.acceleration = Vector3.zero;
        // x is the clamp of 40 plus the 1.2 tilt, y is the 1.6 tilt alone rather than the player's
        // 5, and z keeps the camera's -10.
        Assert.True((cam.transform.position - new Vector3(41.2f, 1.6f, -10)).magnitude < 1e-2f);
    }

    [Fact]
    public void CamControlsTurnsByVerticalDragOnTheRightSide()
    {
        Play.Reset();
        var cam = Play.Make("Cam", null, typeof(camControls)).transform;
        // The first frame with the button down, at x 500, fixes where the drag begins.
        Input.mousePosition = new Vector3(500, 100, 0);
        Input.SetButton("mouse0", true);
        Play.Frames(1);
        // A 50-pixel upward drag turns the camera 50 degrees.
        Input.mousePosition = new Vector3(500, 150, 0);
        Play.Frames(1);
        float dragged = Yaw(cam);
        // Released and pressed again left of x 400, then dragged back onto the right side.
        Input.mousePosition = new Vector3(300, 150, 0);
        Input.SetButton("mouse0", false);
        Play.Frames(1);
        Input.mousePosition = new Vector3(300, 0, 0);
        Input.SetButton("mouse0", true);
        // A press that starts at x 300 turns nothing, even after it moves to x 500, so the yaw
        // stays at the 50 left by the first drag.
        Play.Frames(2);
        Assert.Equal(50f, Yaw(cam), 0);
        Input.mousePosition = new Vector3(500, 0, 0);
        Play.Frames(1);
        Input.mousePosition = Vector3.zero;
        Assert.Equal(50f, dragged, 3);
        Assert.Equal(50f, Yaw(cam), 0);
    }

    [Fact]
    public void CamAccelerometerMovesByCappedTiltAndTheCameraLooksAtIt()
    {
        Play.Reset();
        var cam = new GameObject("Cam").transform;
        cam.position = new Vector3(0, 0, -10);
        var pivot = Play.Make("Pivot", null, typeof(camAccelerometer));
        pivot.GetComponent<camAccelerometer>().cam = cam.gameObject;
        // The same (3, 4) tilt as the follow test; here the pivot moves to (1.2, -1.6, 0), with y
        // of the opposite sign.
        Input.acceleration = new Vector3(3, 4, 0);
        Play.Frames(10);
        Input.acceleration = Vector3.zero;
        Assert.True((pivot.transform.position - new Vector3(1.2f, -1.6f, 0)).magnitude < 1e-4f);
        // The camera at (0, 0, -10) turns to look at the pivot, so its forward is the normalised
        // difference (1.2, -1.6, 10).
        Assert.True((cam.forward - new Vector3(1.2f, -1.6f, 10).normalized).magnitude < 1e-4f);
    }

    [Fact]
    public void BordSitsAtTheBottomCornersOfTheScreen()
    {
        Play.Reset();
        Play.Make("Main Camera", null, typeof(Camera)).tag = "MainCamera";
        // Types 1 and 2 are placed by bord; type 0 stays where it was put.
        var b = new[] { 1, 2, 0 }.Select(type =>
        {
            var g = new GameObject("Bord" + type);
            g.transform.position = Vector3.one;
            g.AddComponent<bord>().type = type;
            return g.transform;
        }).ToArray();
        Play.Frames(1);
        // h is the half-height of the view 8 units ahead for a 60-degree vertical field of view
        // (tan 30° ≈ 0.577, so h ≈ 4.62), and w scales it by the screen's aspect ratio.
        float h = 8f * (float)System.Math.Tan(System.Math.PI / 6), w = h * Screen.width / Screen.height;
        // Type 1 goes to the bottom-left corner at depth 8, and type 2 to the bottom-right.
        Assert.True((b[0].position - new Vector3(-w, -h, 8)).magnitude < 1e-3f);
        Assert.True((b[1].position - new Vector3(w, -h, 8)).magnitude < 1e-3f);
        Assert.Equal(Vector3.one, b[2].position);
    }
}
