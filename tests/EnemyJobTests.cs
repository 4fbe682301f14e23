/*
 * Runs the guards (cop2, model5 and the older cop) frame by frame in a small level, and moves a
 * Player prefab with Put so that it is seen, hit or hidden. Level writes the scene as XML to a
 * temp file for Prefab.LoadScene, then calls Play.Reset first so each test gets its own scene.
 * Guard spawns an enemy through an enemySpawn placeholder. Until steps frames until a state, clip
 * or object appears, and fails past its frame limit. Tests set the statics
 * UserInterfaceManager.isFrozen and Engine.step themselves and read guard states, animation clips,
 * the vision cone mesh and the player's death clip.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class EnemyJobTests
{
    // A floor from x -4 to 4 (top at y 0) with a wall at its right end, extra objects, and a player far off.
    static GameObject player;
    static void Level(string extra)
    {
        Play.Reset();
        // Prefab.LoadScene takes a path, so the XML is written to a temp file that is deleted once
        // loaded; the floor spans x -4 to 4, and the wall (x 4, width 1) has its left face at 3.5.
        string f = Path.GetTempFileName();
        File.WriteAllText(f, "<Scene><GameObject name='Floor' layer='SolidStaticEnv' position='0,-0.5,0'><BoxCollider size='8,1,2'/></GameObject>"
            + "<GameObject name='Wall' layer='SolidStaticEnv' position='4,1,0'><BoxCollider size='1,4,2'/></GameObject>" + extra + "</Scene>");
        Prefab.LoadScene(f);
        File.Delete(f);
        player = (GameObject)Object.Instantiate(Resources.Load("Prefabs/IA/Player"));
        Put(-30);
    }

    static void Put(float x) { player.transform.position = new Vector3(x, 0.7f, 0.05f); }

    // As levelManager does: the placeholder's own Update runs first, then CreateEnemy; the guard is ready two frames on.
    static GameObject Guard(string type)
    {
        Level("<GameObject name='Spawn' tag='EnemySpawn' position='0,1,0'><enemySpawn enemyType='" + type + "'/></GameObject>");
        Play.Frames(1);
        // The spawn object itself becomes the guard: the tests expect it renamed to the enemy type
        // and without its enemySpawn.
        var g = GameObject.FindGameObjectWithTag("EnemySpawn");
        g.GetComponent<enemySpawn>().CreateEnemy();
        Play.Frames(3);
        return g;
    }

    static void Until(System.Func<bool> done, int max = 1000)
    {
        // done is called once a frame and again in the assert, which matters where done also
        // records positions; the loop stops as soon as it holds, so max bounds the frames.
        for (int i = 0; i < max && !done(); i++) Play.Frames(1);
        Assert.True(done());
    }

    /// <summary>
    /// The death cause is read from the clip on the player's sprite animator, such as
    /// PlayerDead-FallStand or PlayerDead-FireStand.
    /// </summary>
    static string PlayerClip() { return player.transform.Find("player-sprite").GetComponent<tk2dSpriteAnimator>().CurrentClip.name; }

    [Fact]
    public void GuardPatrolsSeesShootsKicksAndSearches()
    {
        var g = Guard("simple");
        var c = g.GetComponent<cop2>();
        Assert.Equal("simple", g.name);
        Assert.Null(g.GetComponent<enemySpawn>());
        // The cone reaches 5.5 over the wall and is cut where its lower rays meet the floor.
        var cone = g.transform.Find("vision").GetComponent<MeshFilter>().mesh.vertices;
        Assert.Equal(64, cone.Length);
        Assert.Contains(cone, v => v.magnitude > 5.4f);
        Assert.Contains(cone, v => v.magnitude > 0 && v.magnitude < 3);

        float minX = 0, maxX = 0;
        // Runs until the guard has reached the left end and faced right again, keeping the
        // furthest x reached on each side.
        Until(() => { minX = Mathf.Min(minX, g.transform.position.x); maxX = Mathf.Max(maxX, g.transform.position.x); return g.transform.right.x > 0 && minX < -3; });
        // With the wall face at 3.5, turning back by 3.2 keeps at least 0.3 between the guard's
        // position and the wall; the floor's left edge at -4 bounds the other end.
        Assert.InRange(maxX, 2.5f, 3.5f - 0.3f);
        Assert.InRange(minX, -4f, -3f);

        // A frozen game holds the guard where it is and hides its cone.
        UserInterfaceManager.isFrozen = true;
        var at = g.transform.position;
        Play.Frames(10);
        Assert.Equal(at, g.transform.position);
        Assert.False(g.transform.Find("vision").renderer.enabled);
        UserInterfaceManager.isFrozen = false;

        // The patrol loop ended with the guard facing right, so +3 puts the player in front of it,
        // well within the cone.
        Put(g.transform.position.x + 3);
        Until(() => c.state == AIState.Exclam);
        // While the guard exclaims, its cone widens to a full circle.
        Assert.Equal(360f, g.transform.Find("vision").GetComponent<vision>().visionAngle);
        Until(() => GameObject.Find("Bullet(Clone)") != null);
        // The bullet must start exactly at the guard's bullet slot.
        Assert.Equal(g.transform.Find("simple-bulletSlot").position, GameObject.Find("Bullet(Clone)").transform.position);

        // Half a unit in front is close enough for the guard to kick, which kills the player with
        // the fall clip.
        Put(g.transform.position.x + 0.5f);
        Until(() => playerscript.isDead);
        Assert.Equal("PlayerDead-FallStand", PlayerClip());
        // searchTime is lowered so the Search, Relax and Idle stages that follow fit within
        // Until's frame limits.
        c.searchTime = 1;
        Until(() => c.state == AIState.Search);
        Until(() => c.state == AIState.Relax);
        Until(() => c.state == AIState.Idle);
    }

    [Fact]
    public void GuardIsKnockedOutByFire2FromJustBehindAndWakes()
    {
        var g = Guard("simple");
        var c = g.GetComponent<cop2>();
        // At x -2, Fire2 is too far off and must leave the guard Idle.
        Put(-2);
        Play.Frames(2);
        Input.SetButton("Fire2", true);
        Play.Frames(2);
        Assert.Equal(AIState.Idle, c.state);

        // At 0.9 left of the guard, the icon shows and Fire2 knocks the guard out.
        Put(g.transform.position.x - 0.9f);
        Play.Frames(1);
        Assert.True(g.transform.Find("simple-icon").renderer.enabled);
        Input.SetButton("Fire2", true);
        Play.Frames(2);
        Assert.Equal(AIState.KnockOut, c.state);
        // A knocked-out guard hides its cone.
        Assert.False(g.transform.Find("vision").renderer.enabled);
        Until(() => c.state == AIState.Sleep);
        // The limit of 400, below the default, also checks that the guard wakes within 400 frames,
        // and after that it must no longer track the player.
        Until(() => c.state == AIState.Idle, 400);
        Assert.False(c.tracking);
    }

    [Fact]
    public void Model5PatrolsTurnsInTwoStepsDrawsAndShootsItsLaser()
    {
        var g = Guard("model5");
        var m = g.GetComponent<model5>();
        var anim = g.transform.Find("enemy-model5-sprite").GetComponent<tk2dSpriteAnimator>();
        var cone = g.transform.Find("vision").GetComponent<vision>();
        // The turn comes in two clips: turn-sidefront near the wall (x 2.5 to 3.2), then
        // turn-frontside, after which the guard faces left.
        Until(() => anim.CurrentClip.name == "turn-sidefront");
        Assert.InRange(g.transform.position.x, 2.5f, 3.2f);
        Until(() => anim.CurrentClip.name == "turn-frontside");
        Assert.Equal(-1f, g.transform.right.x, 3);
        // The cone is a full circle during the turn and back to 90 degrees once model5 walks.
        Assert.Equal(360f, cone.visionAngle);
        Until(() => m.state == model5State.Walk);
        Assert.Equal(90f, cone.visionAngle);

        // At a low frame rate the laser tip moves 2.5 units a frame and still hits.
        Engine.step = 0.05f;
        // With model5 facing left, 4.5 to its left is in front of it, where it is expected to draw
        // (degaine) and then fire.
        Put(g.transform.position.x - 4.5f);
        Until(() => anim.CurrentClip.name == "degaine");
        Until(() => m.shootLaser.renderer.enabled);
        Until(() => playerscript.isDead);
        Assert.Equal("PlayerDead-FireStand", PlayerClip());
    }

    [Fact]
    public void Model5IsElectrocutedFromJustBehindSleepsWakesAndPunchesClose()
    {
        var g = Guard("model5");
        var m = g.GetComponent<model5>();
        // At x -2, Stunt does nothing and model5 stays Idle.
        Put(-2);
        Play.Frames(2);
        g.SendMessage("Stunt");
        Assert.Equal(model5State.Idle, m.state);

        // One unit to the left is close enough for Stunt to electrocute it.
        Put(g.transform.position.x - 1);
        Play.Frames(2);
        g.SendMessage("Stunt");
        Assert.Equal(model5State.Electrocuted, m.state);
        Until(() => m.state == model5State.Sleep);
        Play.Frames(1);
        // The hitbox is 0.8 high one frame into Sleep, and back to 1.7 at Idle.
        Assert.Equal(0.8f, m.hitBoxCollider.size.y);
        Until(() => m.state == model5State.Idle, 400);
        Assert.Equal(1.7f, m.hitBoxCollider.size.y);

        // Half a unit along the guard's right axis is in front of it whichever way it faces, close
        // enough for a punch.
        Put(g.transform.position.x + 0.5f * g.transform.right.x);
        Until(() => playerscript.isDead);
        Assert.Equal("PlayerDead-FallStand", PlayerClip());
    }

    [Fact]
    public void GrenadeThrownAtAHiddenPlayerKeepsItsFlightWhenFrozenExplodesAndReturns()
    {
        var g = Guard("model5");
        var m = g.GetComponent<model5>();
        var gren = m.grenade;
        // At x 2.4 the player is seen, and model5 goes to Exclam.
        Put(2.4f);
        Until(() => m.state == model5State.Exclam);
        // This cover at x 1.9, 3 high, stands just left of the player and hides it; the grenade is
        // then expected to be unparented and flying right and up.
        var cover = new GameObject("Cover") { layer = LayerMask.NameToLayer("SolidStaticEnv") };
        cover.transform.position = new Vector3(1.9f, 1.5f, 0);
        cover.AddComponent<BoxCollider>().size = new Vector3(0.2f, 3, 2);
        Until(() => gren.gameObject.activeSelf);
        Assert.Null(gren.transform.parent);
        var v = gren.rigidbody.velocity;
        Assert.True(v.x > 5 && v.y > 0);
        Assert.True(gren.GetComponent<tk2dSpriteAnimator>().IsPlaying("grenade-timer"));

        // Freezing must hold the grenade in place, and after unfreezing it keeps the same
        // horizontal velocity.
        UserInterfaceManager.isFrozen = true;
        var at = gren.transform.position;
        Play.Frames(5);
        Assert.Equal(at, gren.transform.position);
        UserInterfaceManager.isFrozen = false;
        Play.Frames(1);
        Assert.Equal(v.x, gren.rigidbody.velocity.x, 3);

        // On exploding, the grenade turns kinematic and kills the player with the fire clip; once
        // hidden, it is back under the guard, and ThrowGrenade launches it again.
        Until(() => gren.GetComponent<tk2dSpriteAnimator>().IsPlaying("mine-explo"), 200);
        Assert.True(gren.rigidbody.isKinematic);
        Assert.Equal("PlayerDead-FireStand", PlayerClip());
        Until(() => !gren.gameObject.activeSelf);
        Assert.Equal(g.transform, gren.transform.parent);
        g.SendMessage("ThrowGrenade");
        Assert.True(gren.gameObject.activeSelf && gren.transform.parent == null);
    }

    [Fact]
    public void OldCopWalksTurnsAtWallsAndEdgesExclaimsAndShoots()
    {
        // The old cop is built inline, from a trigger sphere of radius 6, a kinematic rigidbody,
        // an animated sprite starting on clip 11, and two bullet slots.
        Level("<GameObject name='Cop' position='0,0.4,0'><cop staticEnvMask='SolidStaticEnv' viewMasks='SolidStaticEnv,playerHitBox' shootRate='0.5'/>"
            + "<SphereCollider isTrigger='true' radius='6'/><Rigidbody isKinematic='true' useGravity='false'/>"
            + "<GameObject name='Cop-sprite' position='0,-0.4,0'><tk2dAnimatedSprite collection='Sprites/Cop-Sprites Data/Cop-Sprites' library='Sprites/Anims/Cop-Animations' clipId='11'/></GameObject>"
            + "<GameObject name='Cop-bulletSlot' position='0.6,0.12,0'/><GameObject name='Cop-bulletSlotUp' position='0.5,0.6,0'/></GameObject>");
        var c = GameObject.Find("Cop");
        var anim = c.transform.Find("Cop-sprite").GetComponent<tk2dAnimatedSprite>();
        float minX = 0, maxX = 0;
        Until(() => { minX = Mathf.Min(minX, c.transform.position.x); maxX = Mathf.Max(maxX, c.transform.position.x); return c.transform.right.x > 0 && minX < -3; });
        // It also turns back by 3.2, short of the wall face at 3.5.
        Assert.InRange(maxX, 2.5f, 3.2f);
        Assert.InRange(minX, -4f, -3f);

        // After the patrol loop the cop faces right, so +3 puts the player in front of it.
        Put(c.transform.position.x + 3);
        Until(() => anim.IsPlaying("copExclam"));
        Until(() => GameObject.Find("Bullet(Clone)") != null);
        Assert.Equal(c.transform.Find("Cop-bulletSlot").position, GameObject.Find("Bullet(Clone)").transform.position);
    }
}
