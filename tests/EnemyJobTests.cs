using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class EnemyJobTests
{
    readonly ITestOutputHelper o;
    public EnemyJobTests(ITestOutputHelper o) { this.o = o; }

    // A floor from x -4 to 4 (top at y 0) with a wall at its right end, extra objects, and a player far off.
    static GameObject player;
    static void Level(string extra)
    {
        Play.Reset();
        UserInterfaceManager.isFrozen = false;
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
    static GameObject Guard(string type, string extra = "")
    {
        Level("<GameObject name='Spawn' tag='EnemySpawn' position='0,1,0'><enemySpawn enemyType='" + type + "'/></GameObject>" + extra);
        Play.Frames(1);
        var g = GameObject.FindGameObjectWithTag("EnemySpawn");
        g.GetComponent<enemySpawn>().CreateEnemy();
        Play.Frames(3);
        return g;
    }

    static void Until(System.Func<bool> done, int max = 1000)
    {
        for (int i = 0; i < max && !done(); i++) Play.Frames(1);
        Assert.True(done());
    }

    static string PlayerClip() { return player.transform.Find("player-sprite").GetComponent<tk2dSpriteAnimator>().CurrentClip.name; }

    [Fact]
    public void GuardPatrolsSeesShootsKicksAndSearches()
    {
        var g = Guard("simple");
        var c = g.GetComponent<cop2>();
        Assert.Equal("simple", g.name);
        Assert.Null(g.GetComponent<enemySpawn>());
        var cone = g.transform.Find("vision").GetComponent<MeshFilter>().mesh;
        Assert.Equal(64, cone.vertices.Length);

        float minX = 0, maxX = 0;
        Until(() => { minX = Mathf.Min(minX, g.transform.position.x); maxX = Mathf.Max(maxX, g.transform.position.x); return g.transform.right.x > 0 && minX < -3; });
        Assert.InRange(maxX, 2.5f, 3.5f - 0.3f);
        Assert.InRange(minX, -4f, -3f);

        // A frozen game holds the guard where it is and hides its cone.
        UserInterfaceManager.isFrozen = true;
        var at = g.transform.position;
        Play.Frames(10);
        Assert.Equal(at, g.transform.position);
        Assert.False(g.transform.Find("vision").renderer.enabled);
        UserInterfaceManager.isFrozen = false;

        Put(g.transform.position.x + 3);
        Until(() => c.state == AIState.Exclam);
        Assert.Equal(360f, g.transform.Find("vision").GetComponent<vision>().visionAngle);
        Until(() => GameObject.Find("Bullet(Clone)") != null);
        Assert.Equal(g.transform.Find("simple-bulletSlot").position, GameObject.Find("Bullet(Clone)").transform.position);

        Put(g.transform.position.x + 0.5f);
        Until(() => playerscript.isDead);
        Assert.Equal("PlayerDead-FallStand", PlayerClip());
        Until(() => c.state == AIState.Search);
        Until(() => c.state == AIState.Relax, 600);
        Until(() => c.state == AIState.Idle);
    }
}
