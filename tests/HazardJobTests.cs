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
        var lm = Level("<GameObject name='Elec' tag='electricZone' position='-6,0.05,0'><tk2dSprite scale='3,1,1'/><BoxCollider size='3,0.1,2'/></GameObject>"
          + "<GameObject name='Drone' position='-2,4,0'><drone1 viewMasks='SolidStaticEnv,playerHitBox' minimumOffset='0,2,0'/></GameObject>"
          + "<GameObject name='Wall' layer='SolidStaticEnv' position='3,2,0'><BoxCollider size='0.2,6,2'/></GameObject>");
        var p = Player(-6, 1.5f);
        var q = Player(5, 0.7f); q.name = "Other";
        lm.StartCoroutine(lm.FindAndCreateElectricZones());
        playerscript.isActive = true;
        var d = GameObject.Find("Drone");
        for (int i = 0; i < 150; i++)
        {
            Play.Frames(1);
            if (i == 60) { p.GetComponent<playerscript>().enabled = false; playerscript.hitBox = q.transform.Find("player-hitbox").GetComponent<BoxCollider>(); }
            if (i % 5 == 0) o.WriteLine($"{i} {p.transform.position} {playerscript.isDead} {d.transform.position} {playerscript.hitBox.transform.position}");
        }
        foreach (var l in Debug.lines) o.WriteLine(l);
    }
}
class Spy : MonoBehaviour { void OnTriggerEnter(Collider c) { Debug.Log("enter " + c.name + " " + c.GetType().Name + " " + Time.frameCount); } }
