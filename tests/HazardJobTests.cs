using System.IO;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class HazardJobTests
{
    readonly ITestOutputHelper o;
    public HazardJobTests(ITestOutputHelper o) { this.o = o; }

    static levelManager Level(string objs)
    {
        Play.Reset();
        levelManager.glitchMode = UserInterfaceManager.isFrozen = playerscript.isActive = false;
        string f = Path.GetTempFileName();
        File.WriteAllText(f, "<Scene><GameObject name='Level'><levelManager enabled='false'/></GameObject>"
            + "<GameObject name='Floor' layer='SolidStaticEnv' position='0,-0.5,0'><BoxCollider size='20,1,2'/></GameObject>" + objs + "</Scene>");
        Prefab.LoadScene(f);
        File.Delete(f);
        return Object.FindObjectOfType(typeof(levelManager)) as levelManager;
    }

    static GameObject Player(float x, float y = 0.7f)
    {
        return (GameObject)Object.Instantiate(Resources.Load("Prefabs/IA/Player"), new Vector3(x, y, 0.05f), Quaternion.identity);
    }

    [Fact]
    public void Scratch()
    {
        var lm = Level("<GameObject name='Mine' tag='MineSpawn' position='0,0.1,0'><mineSpawn/></GameObject>"
          + "<GameObject name='Elec' tag='electricZone' position='-6,0.05,0'><tk2dSprite scale='3,1,1'/><BoxCollider size='3,0.1,2'/></GameObject>");
        var p = Player(-4);
        lm.StartCoroutine(lm.FindAndCreateMines());
        lm.StartCoroutine(lm.FindAndCreateElectricZones());
        Play.Frames(3);
        var m = GameObject.Find("mine"); var a = m.GetComponent<tk2dSpriteAnimator>();
        p.transform.position = new Vector3(1.2f, 0.7f, 0.05f);
        for (int i = 0; i < 150; i++)
        {
            Play.Frames(1);
            if (i == 0) m.AddComponent<Spy>();
            if (i % 5 == 0) o.WriteLine($"{i} {(bool)m} {a.CurrentClip?.name} {a.CurrentFrame} {m.renderer.enabled} {m.audio.isPlaying} {playerscript.isDead} {p.transform.position}");
        }
        var e = GameObject.Find("Elec/elecSprite"); o.WriteLine($"{e.GetComponent<tk2dTiledSprite>().dimensions} {e.GetComponent<tk2dSpriteAnimator>().CurrentClip.name}");
        foreach (var l in Debug.lines) o.WriteLine(l);
    }
}
class Spy : MonoBehaviour { void OnTriggerEnter(Collider c) { Debug.Log("enter " + c.name + " " + c.GetType().Name + " " + Time.frameCount); } }
