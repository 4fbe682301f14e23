/*
 * Drives the laser, old-laser, drone, mine and electric-floor hazards in small throwaway scenes,
 * then checks how each one moves, animates and kills the player. Level writes a scene around a
 * disabled levelManager and places the player either before the scene loads or, with spawn, after
 * the scene loads by spawning it. Lasers builds the three laser kinds on top of that scene. Each
 * test then steps frames with Play.Frames and reads state back. Death reports the clip playing on
 * the player's sprite, and the death animation's name tells which hazard did the killing.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HazardJobTests
{
    /// <summary>
    /// Set by Level. It is either the instantiated prefab or, with spawn, the object found by name
    /// after levelManager spawned it.
    /// </summary>
    GameObject player;

    // The player, then a small scene of placeholders; its levelManager is disabled so that only the hazard coroutines
    // the test calls run. With spawn, the player comes after the scene as in a level: levelManager spawns it at the Portal.
    levelManager Level(string objs, float px = 0, float py = 0.7f, bool spawn = false)
    {
        Play.Reset();
        // The player exists before the scene loads, at depth 0.05, the same z the other tests use
        // when they move it.
        if (!spawn) player = (GameObject)Object.Instantiate(Resources.Load("Prefabs/IA/Player"), new Vector3(px, py, 0.05f), Quaternion.identity);
        // Prefab.LoadScene takes a path, so the scene text goes through a temp file. The file is
        // deleted right after loading, so the load must have finished reading it by then.
        string f = Path.GetTempFileName();
        // The Floor collider is 1 high and centred at y −0.5, so its top is at y 0. That is the
        // surface the player and the hazards stand on.
        File.WriteAllText(f, "<Scene><GameObject name='Level'><levelManager enabled='false'/></GameObject><GameObject name='Floor' layer='SolidStaticEnv' "
            + "position='0,-0.5,0'><BoxCollider size='20,1,2'/></GameObject>" + objs + "</Scene>");
        Prefab.LoadScene(f);
        File.Delete(f);
        var lm = GameObject.Find("Level").GetComponent<levelManager>();
        if (spawn)
        {
            lm.StartCoroutine(lm.SpawnPlayer(0));
            // The spawn coroutine needs one frame to run before an object named Player can be
            // found.
            Play.Frames(1);
            player = GameObject.Find("Player");
        }
        return lm;
    }

    /// <summary>
    /// Reads the name of the clip currently set on the tk2dSpriteAnimator of the given component's
    /// object.
    /// </summary>
    static string Clip(Component c) { return c.GetComponent<tk2dSpriteAnimator>().CurrentClip.name; }
    string Death() { return Clip(player.transform.Find("player-sprite")); }

    // Lasers made and run as levelManager does: Static over the player, Moving, Rotating and blinking.
    laserScript[] Lasers()
    {
        var lm = Level("<GameObject tag='LaserSpawn' position='0,4,0'><laserSpawn type='Static' length='6' direction='0,-1,0'/></GameObject>"
            + "<GameObject tag='LaserSpawn' position='5,4,0'><laserSpawn type='Moving' length='3' direction='0,-1,0' to='2,0,0' speed='0.5'/></GameObject>"
            + "<GameObject tag='LaserSpawn' position='-5,4,0'><laserSpawn type='Rotating' length='3' from='-1,-1,0' to='1,-1,0' speed='0.5' blinking='true' blinkRate='1'/></GameObject>");
        // FindAndCreateLasers gets five frames to build the beams before RunLasers starts them.
        lm.StartCoroutine(lm.FindAndCreateLasers());
        Play.Frames(5);
        lm.RunLasers();
        // The array order (static, moving, rotating) is what the tests index as l[0], l[1] and
        // l[2].
        return new[] { "laserStatic", "laserMoving", "laserRotating" }.Select(n => GameObject.Find(n).GetComponent<laserScript>()).ToArray();
    }

    [Fact]
    public void LasersSweepBlinkAndBurnThePlayerAtTheirFirstHit()
    {
        var l = Lasers();
        Play.Frames(1);
        // The static beam starts at y 4 and points down. A cut at 2.675 along it puts the hit at y
        // 1.325, above the floor top at 0, so the player's hitbox is what stopped it.
        Assert.Equal(2.675f, l[0].rayMesh.vertices[0].x, 3); // cut where the beam meets the hitbox top
        Assert.Equal(2.675f, l[0].endSprite.localPosition.x, 3);
        Assert.True(playerscript.isDead);
        Assert.Equal("PlayerDead-FireStand", Death());
        // The rotating laser blinks, and its end sprite is visible in this first on phase.
        Assert.True(l[2].endSprite.gameObject.activeSelf);
        Play.Frames(59); // the player's death froze the game for 0.2 s
        Assert.Equal(6f, l[1].transform.position.x, 1);
        // The direction (-1,-1) lies at 225° and (1,-1) at 315°, so 270° is the straight-down
        // middle of the rotating laser's sweep.
        Assert.Equal(270f, l[2].transform.eulerAngles.z, 0);
        // With the floor top at y 0, the beam now runs the full 4 units down to the floor, short
        // of its length of 6.
        Assert.Equal(4f, l[0].rayMesh.vertices[0].x, 3); // the dead player's hitbox no longer stops it
        Play.Frames(25);
        // Twenty-five frames later the blink is in its off phase: the end sprite is hidden and the
        // beam mesh is fully transparent.
        Assert.False(l[2].endSprite.gameObject.activeSelf);
        Assert.Equal(Color.clear, l[2].rayMesh.colors[0]);
    }

    /// <summary>
    /// Counts FireDie messages reaching the player, so burns can still be counted while godMode
    /// keeps the player alive.
    /// </summary>
    class Hits : MonoBehaviour { public int n; void FireDie() { n++; } }

    [Fact]
    public void LaserBurnsAtMostOncePerHalfSecond()
    {
        Lasers();
        // godMode keeps the player standing under the static beam, so the laser keeps touching it
        // for the whole test.
        player.GetComponent<playerscript>().godMode = true;
        var hits = player.AddComponent<Hits>();
        Play.Frames(20);
        // After 20 frames of contact there has been one burn, and after 30 there have been two, so
        // repeated contact does not burn every frame.
        Assert.Equal(1, hits.n);
        Play.Frames(10);
        Assert.Equal(2, hits.n);
    }

    [Fact]
    public void GlitchedLaserSparesThePlayerAndFrozenLaserStops()
    {
        var l = Lasers();
        levelManager.glitchMode = true;
        // In glitchMode the beam kills nothing, hides its end sprite and fades its mesh: vertex 0
        // gets alpha 0 while vertex 2 stays white.
        Play.Frames(3);
        Assert.False(playerscript.isDead);
        Assert.False(l[0].endSprite.gameObject.activeSelf);
        Assert.Equal(new Color(1, 1, 1, 0), l[0].rayMesh.colors[0]);
        Assert.Equal(Color.white, l[0].rayMesh.colors[2]);
        levelManager.glitchMode = false;
        UserInterfaceManager.isFrozen = true;
        // One frame runs first so the recorded position comes after the freeze took hold.
        Play.Frames(1);
        float x = l[1].transform.position.x;
        Play.Frames(10);
        // While frozen, the moving laser stays put, its material's _Speed drops to 0.2 and its
        // audio is muted.
        Assert.Equal(x, l[1].transform.position.x);
        Assert.Equal(0.2f, l[1].renderer.sharedMaterial.GetFloat("_Speed"));
        Assert.Equal(0f, l[1].audio.volume);
        UserInterfaceManager.isFrozen = false;
        // A single unfrozen frame restores _Speed to 20, and the laser moves again.
        Play.Frames(1);
        Assert.Equal(20f, l[1].renderer.sharedMaterial.GetFloat("_Speed"));
        Assert.True(l[1].transform.position.x > x);
    }

    [Fact]
    public void OldLaserStretchesToItsFirstHitAndBurns()
    {
        // An older single-sprite laser, rotated 180° to point down from y 4. viewMasks names the
        // layers its ray stops on.
        Level("<GameObject name='Laser' position='0,4,0' rotation='0,0,180'><tk2dSprite/><laser viewMasks='SolidStaticEnv,playerHitBox'/>"
            + "<GameObject name='laserBlast'><tk2dSprite/></GameObject></GameObject>");
        var s = GameObject.Find("Laser").GetComponent<tk2dSprite>();
        player.GetComponent<playerscript>().godMode = true;
        var hits = player.AddComponent<Hits>();
        // After 64 frames the sprite is stretched to scale.y 2.875, and its laserBlast child sits
        // at 2.675, the same distance at which the static beam met the hitbox. Only one FireDie
        // arrived in that time.
        Play.Frames(64);
        Assert.Equal(2.875f, s.scale.y, 3);
        Assert.Equal(2.675f, s.transform.Find("laserBlast").localPosition.y, 3);
        Assert.Equal(1, hits.n);
        // isGlitching pushes the laser sprite to z 0.25.
        levelManager.isGlitching = true;
        Play.Frames(1);
        Assert.Equal(0.25f, s.transform.position.z);
    }

    [Fact]
    public void DronesTrackThePlayerAndTheirLaserBurnsIt()
    {
        // Drone starts left of the player. Blocked sits over a platform whose top is at y 4.6.
        // DroneLaser looks down. The Portal at x 2 is where SpawnPlayer places the player.
        Level("<GameObject name='Drone' position='-4,4,0'><drone1 viewMasks='SolidStaticEnv,playerHitBox' minimumOffset='0,2,0'/></GameObject>"
            + "<GameObject name='Blocked' position='2,6,0'><drone1 viewMasks='SolidStaticEnv,playerHitBox' minimumOffset='0,2,0'/></GameObject>"
            + "<GameObject name='Platform' layer='SolidStaticEnv' position='2,4.5,0'><BoxCollider size='2,0.2,2'/></GameObject>"
            + "<GameObject name='DroneLaser' position='-3,4,0'><droneLaser viewMasks='SolidStaticEnv,playerHitBox' movingLookDir='0,-1,0'/>"
            + "<GameObject name='droneLaser'><tk2dSprite/></GameObject><GameObject name='droneBlast'/></GameObject>"
            + "<GameObject tag='Portal' position='2,0.7,0'><portalScript/></GameObject>", spawn: true);
        var drone = GameObject.Find("Drone").transform;
        Play.Frames(2);
        Assert.InRange(drone.position.x, -3.99f, -2f); // smoothed, not snapped
        // The drone laser also moves right, toward the player.
        Assert.True(GameObject.Find("DroneLaser").transform.position.x > -3f);
        Play.Frames(150);
        // After 150 more frames the drone hovers within 0.1 of (2, 3.3, 0.05). The message prints
        // its position if this fails.
        Assert.True((drone.position - new Vector3(2, 3.3f, 0.05f)).magnitude < 0.1f, drone.position.ToString());
        Assert.True(GameObject.Find("Blocked").transform.position.y > 6.5f); // held above the platform under it
        // By then the drone laser has burned the player.
        Assert.Equal("PlayerDead-FireStand", Death());
    }

    [Fact]
    public void MineBeepsExplodesKillsAndResets()
    {
        // The mine spawns at x 0 and the player starts at x −4, out of its reach.
        var lm = Level("<GameObject name='Spawn' tag='MineSpawn' position='0,0.1,0'><mineSpawn/></GameObject>", -4);
        lm.StartCoroutine(lm.FindAndCreateMines());
        Play.Frames(3);
        var mine = GameObject.Find("mine");
        var a = mine.GetComponent<tk2dSpriteAnimator>();
        Assert.True(a.IsPlaying("mine-idle"));
        // Anything but the player's hitbox passing through leaves it idle.
        var rock = Play.Make("Rock", new GameObject("Cart").transform, typeof(SphereCollider), typeof(Rigidbody));
        // A kinematic Rigidbody lets the rock's collider report trigger contacts while the test
        // moves it by hand. The rock rests two frames at the mine and is then lifted to y 50.
        rock.rigidbody.isKinematic = true;
        Play.Frames(2);
        rock.transform.position = Vector3.up * 50;
        Play.Frames(1);
        Assert.True(a.IsPlaying("mine-idle"));
        // At x 1.2 the player makes the mine beep but does not set it off. At x 0.5, one frame
        // later, it explodes and burns the player.
        player.transform.position = new Vector3(1.2f, 0.7f, 0.05f);
        Play.Frames(5);
        Assert.True(a.IsPlaying("mine-bip"));
        Assert.False(playerscript.isDead);
        player.transform.position = new Vector3(0.5f, 0.7f, 0.05f);
        Play.Frames(1);
        Assert.True(a.IsPlaying("mine-explo"));
        Assert.Equal("PlayerDead-FireStand", Death());
        // The mine is hidden for a while after exploding, then shows again, idle, 52 frames after
        // the blast.
        Play.Frames(40);
        Assert.False(mine.renderer.enabled);
        Play.Frames(12);
        Assert.True(mine.renderer.enabled && a.IsPlaying("mine-idle"));
        Play.Frames(50); // past the end of its explosion sound
        // Unity's bool conversion is false for destroyed objects, so this checks that the mine
        // that killed was kept.
        Assert.True(mine);
    }

    [Fact]
    public void MineThatMissesExplodesAfterItsBeepAndIsGone()
    {
        // The player starts at (1.2, 1.5), within beep range, so the mine beeps from the start.
        var lm = Level("<GameObject name='Spawn' tag='MineSpawn' position='0,0.1,0'><mineSpawn/></GameObject>", 1.2f, 1.5f);
        lm.StartCoroutine(lm.FindAndCreateMines());
        Play.Frames(3);
        var mine = GameObject.Find("mine");
        Assert.True(mine.GetComponent<tk2dSpriteAnimator>().IsPlaying("mine-bip"));
        // Thirty frames later the mine explodes without killing anyone, and within 80 more frames
        // it has been destroyed.
        Play.Frames(30);
        Assert.True(mine.GetComponent<tk2dSpriteAnimator>().IsPlaying("mine-explo"));
        Assert.False(playerscript.isDead);
        Play.Frames(80);
        Assert.False(mine);
    }

    [Fact]
    public void ElectricFloorIsTiledAnimatedAndElectrocutes()
    {
        var lm = Level("<GameObject name='Elec' tag='electricZone' layer='SolidStaticEnv' position='0,0.05,0'><tk2dSprite scale='3,1,1'/>"
            + "<BoxCollider size='3,0.1,2'/></GameObject>", 0, 1.5f);
        // FindAndCreateElectricZones adds the elecSprite child right away, with no frames run: a
        // tiled sprite of 96 by 64 at local z −1, playing electricGround.
        lm.StartCoroutine(lm.FindAndCreateElectricZones());
        var tile = GameObject.Find("Elec/elecSprite");
        Assert.Equal(new Vector2(96, 64), tile.GetComponent<tk2dTiledSprite>().dimensions);
        Assert.Equal(-1f, tile.transform.localPosition.z);
        Assert.Equal("electricGround", Clip(tile.transform));
        // The player starts at y 1.5 above the zone at y 0.05, and isActive is set before the
        // frames run. Within 30 frames it reaches the zone and dies with the electric clip.
        playerscript.isActive = true;
        Play.Frames(30);
        Assert.True(playerscript.isDead);
        Assert.Equal("PlayerDead-ElecStand", Death());
    }
}
