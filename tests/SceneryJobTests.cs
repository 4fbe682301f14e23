using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SceneryJobTests
{
    static string Scenes() { var d = new DirectoryInfo(AppContext.BaseDirectory); while (!Directory.Exists(Path.Combine(d.FullName, "examples/Host/scenes"))) d = d.Parent; return Path.Combine(d.FullName, "examples/Host/scenes"); }

    static void Reset(string language)
    {
        Play.Reset();
        Engine.quit = false;
        levelManager.glitchMode = levelManager.isGlitching = UserInterfaceManager.isFrozen = false;
        playerscript.lastPortalID = 0;
        Application.dataPath = Path.Combine(Path.GetTempPath(), "SceneryJobTests");
        if (language != null) PlayerPrefs.SetString("Language", language);
    }

    // A scene of the test's own, in the plain XML form.
    static void Scene(string xml) { string f = Path.GetTempFileName(); File.WriteAllText(f, "<Scene>" + xml + "</Scene>"); Prefab.LoadScene(f); File.Delete(f); }

    // The host's level scene, run until the intro hands over the controls; gives the player.
    static Transform Level(string language = null)
    {
        Reset(language);
        Prefab.LoadScene(Path.Combine(Scenes(), "level.scene"));
        for (int i = 0; i < 600 && (UserInterfaceManager.lockControls || !levelManager.levelReady); i++) Play.Frames(1);
        return GameObject.FindWithTag("Player").transform;
    }

    static void Put(Transform t, float x, int frames) { t.position = new Vector3(x, 0.7f, 0.05f); Play.Frames(frames); }

    [Fact]
    public void CitizensAndSignsSpeakInTheStoredLanguage()
    {
        var player = Level("French");
        var citizen = GameObject.Find("citizen-simple");
        Assert.Null(citizen.GetComponent<citizenSpawn>());
        var lines = new[] { "Encore une coupure de courant dans le quartier.", "Les gardes sont nerveux ce soir." };
        Assert.Equal(lines, citizen.GetComponent<citizenMonologue>().text);
        var bubble = GameObject.FindWithTag("bubble").transform;
        var text = bubble.Find("TextMesh").GetComponent<tk2dTextMesh>();
        Put(player, -2.3f, 3);
        Assert.Equal(0f, text.color.a);
        Put(player, -1.5f, 2);
        Assert.InRange(text.color.a, 0.1f, 0.9f);
        float y = bubble.position.y;
        Play.Frames(10);
        Assert.Contains(text.text, lines);
        Assert.Equal(1f, bubble.Find("BgSprite").GetComponent<tk2dSprite>().color.a);
        Assert.True(bubble.position.y > y);
        Assert.Equal(1.6f, bubble.position.y, 3);
        Put(player, -5.5f, 10);
        Assert.Equal(0f, text.color.a);
        Assert.Equal(1.5f, bubble.position.y, 3);

        // NPCs read the language one second after they start; a text pop picks from every "guard" line.
        Scene("<GameObject name='NpcFr' position='2,0.8,0'><monologueNPC french='Salut' english='Hi' offsetDial='0,1'/></GameObject>"
            + "<GameObject name='Pop' position='-4,0.8,0'><SphereCollider isTrigger='true'/><simpleTextPop citizenSpeach='guard'/></GameObject>");
        GameObject.Find("NpcFr").GetComponent<monologueNPC>().SetUpNPC();
        Play.Frames(30);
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
        Assert.Equal(new[] { "Circulez, il n'y a rien a voir.", "Ne trainez pas ici." }, pop.GetComponent<simpleTextPop>().texts);
        Assert.False(pop.renderer.enabled);
        Put(player, -4f, 2);
        Assert.True(pop.renderer.enabled);
        Assert.Contains(pop.GetComponent<tk2dTextMesh>().text, pop.GetComponent<simpleTextPop>().texts);
        Put(player, -5.5f, 2);
        Assert.False(pop.renderer.enabled);

        // A neon sign types its line while the cursor's connector is its own and glitch mode is on.
        Scene("<GameObject name='Neon' position='30,3,0'><tk2dSprite/><neonTextScript citizenSpeach='neon1' lightSprite='/Neon/Light' associatedConnector='/Connector'/>"
            + "<GameObject name='Light'><tk2dSlicedSprite/></GameObject></GameObject>");
        Play.Frames(1);
        var neon = GameObject.Find("Neon").transform.Find("TextMesh");
        Assert.False(neon.gameObject.activeSelf);
        virtualCursorManager.currentMatrixConnector = GameObject.Find("Connector").transform;
        levelManager.glitchMode = true;
        Play.Frames(1);
        Assert.True(neon.gameObject.activeSelf);
        Play.Frames(10);
        string typed = neon.GetComponent<tk2dTextMesh>().text;
        Assert.StartsWith("MATRIX HOTELMAT", typed);
        Assert.True(typed.Length > 15 && typed.Length < 24, typed);
        Play.Frames(30);
        Assert.Equal("MATRIX HOTELMATRIX HOTEL", neon.GetComponent<tk2dTextMesh>().text);
    }
}
