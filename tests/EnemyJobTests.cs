using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class EnemyJobTests
{
    readonly ITestOutputHelper o;
    public EnemyJobTests(ITestOutputHelper o) { this.o = o; }

    static GameObject Level(string spawn)
    {
        Play.Reset();
        string f = Path.GetTempFileName();
        File.WriteAllText(f, "<Scene><GameObject name='Floor' layer='SolidStaticEnv' position='0,-0.5,0'><BoxCollider size='12,1,2'/></GameObject>"
            + "<GameObject name='Wall' layer='SolidStaticEnv' position='4,1,0'><BoxCollider size='1,4,2'/></GameObject>" + spawn + "</Scene>");
        Prefab.LoadScene(f);
        File.Delete(f);
        return GameObject.Find("Spawn");
    }

    static GameObject Player(float x)
    {
        var p = (GameObject)Object.Instantiate(Resources.Load("Prefabs/IA/Player"));
        p.transform.position = new Vector3(x, 0.7f, 0.05f);
        return p;
    }

    [Fact]
    public void Scratch()
    {
        var g = Level("<GameObject name='Spawn' tag='EnemySpawn' position='0,1,0'><enemySpawn enemyType='model5'/></GameObject>");
        var p = Player(-30);
        Play.Frames(1);
        g.GetComponent<enemySpawn>().CreateEnemy();
        Play.Frames(3);
        var c = g.GetComponent<model5>(); 
        for (int i = 0; i < 700; i++) { Play.Frames(1); 
          if (i == 300) p.transform.position = new Vector3(g.transform.position.x + 3f * g.transform.right.x , 0.7f, 0);
          if (i == 450) p.transform.position = new Vector3(g.transform.position.x + 0.5f * g.transform.right.x , 0.7f, 0);
          if (i % 5 == 0 || i > 300 && i < 520) o.WriteLine($"{i} {g.name} {c.state} {c.tracking} {c.searching} {g.transform.position} {g.transform.eulerAngles} {c.shootLaser.renderer.enabled} {c.shootLaser.transform.position} {playerscript.isDead} {p.transform.Find("player-sprite").GetComponent<tk2dSpriteAnimator>().CurrentClip?.name}"); }
        foreach (var l in Debug.lines) o.WriteLine(l);
    }
}
