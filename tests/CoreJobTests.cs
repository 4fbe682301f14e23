/*
 * Drives the menu and level scripts through whole frames and messages, and checks what each one
 * leaves behind. The scripts covered are: level buttons that the saved levelProgression opens or
 * shuts and the reset button shuts again, the mesh of a spline strip, dialogue name logging, and
 * level ids. Every test first calls Play.Reset, because statics such as
 * StartGameManager.mainMenuIsPlayable and oldmainMenuManager.levelIndexToLoad outlive a test. It
 * then builds its objects with Play.Make or new GameObject and moves them on with Play.Frames or
 * SendMessage.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CoreJobTests
{
    // A menu button as the scene holds it: its index is set before its Awake.
    static GameObject LevelButton(int index)
    {
        var b = new GameObject("Level" + index) { tag = "levelButton" };
        // The object stays inactive until the SetActive(true) below, so that loadLevelButton's
        // Awake finds the label, the collider and levelIndexToLoad already in place.
        b.SetActive(false);
        Play.Make("Label", b.transform, typeof(UILabel));
        b.AddComponent<BoxCollider>();
        b.AddComponent<loadLevelButton>().levelIndexToLoad = index;
        b.SetActive(true);
        return b;
    }

    [Fact]
    public void LevelUnlockFollowsProgressionAndReset()
    {
        Play.Reset();
        var buttons = new[] { 1, 2, 3 }.Select(LevelButton).ToArray();
        Assert.Equal("3", buttons[2].transform.Find("Label").GetComponent<UILabel>().text);
        // A progression of 2 should leave levels 1 and 2 open and level 3 shut, with both its
        // collider and its loadLevelButton disabled.
        PlayerPrefs.SetInt("levelProgression", 2);
        var manager = new GameObject("Manager") { tag = "Player" };
        manager.AddComponent<StartGameManager>();
        Assert.True(StartGameManager.mainMenuIsPlayable);
        Assert.True(buttons[1].collider.enabled && buttons[1].GetComponent<loadLevelButton>().enabled);
        Assert.False(buttons[2].collider.enabled || buttons[2].GetComponent<loadLevelButton>().enabled);

        // Clicking the open level 2 is expected to hand its index to
        // oldmainMenuManager.levelIndexToLoad.
        buttons[1].SendMessage("OnClick");
        Assert.Equal(2, oldmainMenuManager.levelIndexToLoad);

        // The reset button puts levelProgression back to 1, which must shut level 2 again while
        // level 1 stays open.
        Play.Make("Reset", null, typeof(ResetPlayerPrefs)).SendMessage("OnClick");
        Assert.Equal(1, PlayerPrefs.GetInt("levelProgression"));
        Assert.False(buttons[1].collider.enabled);
        Assert.True(buttons[0].collider.enabled);
    }

    [Fact]
    public void EmptyProgressionStillUnlocksLevelOne()
    {
        Play.Reset();
        var b = LevelButton(1);
        // Nothing in this test sets levelProgression; the menu is expected to read it as 1 and
        // still open the first level.
        var menu = new GameObject("Menu").AddComponent<StartGameManager>();
        Assert.Equal(1, menu.levelProgression);
        Assert.True(b.collider.enabled);
    }

    [Fact]
    public void SplineStripIsBuiltAlongItsSteps()
    {
        Play.Reset();
        var spline = Play.Make("Spline", null, typeof(splinedSprite)).GetComponent<splinedSprite>();
        // ResetSpline and then one AddStep should give steps on a straight line along x, with the
        // fourth at x 4.
        spline.ResetSpline();
        spline.AddStep();
        Assert.Equal(new Vector3(4, 0, 0), spline.steps[3]);
        spline.color = Color.red;
        spline.BuildSplineMesh();
        var mesh = spline.GetComponent<MeshFilter>().mesh;
        Assert.Equal(10, mesh.vertices.Length);
        Assert.True((mesh.vertices[0] - new Vector3(0.0707f, 0.0707f, 0)).magnitude < 1e-3f);
        // Vertices come in pairs: triangles 0,2,1 and 1,2,3 join the first pair to the second, so
        // 10 vertices make 5 pairs and 4 quads.
        Assert.Equal(new[] { 0, 2, 1, 1, 2, 3 }, mesh.triangles.Take(6));
        // uv[8] starts the last pair, and its u matches uTiling: 1 here, and 2 after uTiling is
        // set to 2 below.
        Assert.Equal(1f, mesh.uv[8].x, 4);
        Assert.All(mesh.colors, c => Assert.Equal(Color.red, c));

        // UpdateUV and UpdateColors are expected to change spline.mesh without BuildSplineMesh
        // being called again.
        spline.uTiling = 2f;
        spline.UpdateUV();
        Assert.Equal(2f, spline.mesh.uv[8].x, 4);
        spline.color = Color.blue;
        spline.UpdateColors();
        Assert.Equal(Color.blue, spline.mesh.colors[0]);
    }

    [Fact]
    public void DialogueLogsEachProtagonistName()
    {
        Play.Reset();
        var t = Play.Make("Dialogue", null, typeof(test)).GetComponent<test>();
        t.diallo = new Dialogue { protagonists = new[] { new Dialogue.DialogueProtagonist { name = "Ada" }, new Dialogue.DialogueProtagonist { name = "Bo" } } };
        var log = new System.Collections.Generic.List<string>();
        // Every Debug message goes into log, so the single frame below must log exactly the two
        // names, in order, and nothing else.
        Debug.onLog = log.Add;
        Play.Frames(1);
        Assert.Equal(new[] { "Ada", "Bo" }, log);
    }

    [Fact]
    public void GenerateLevelIdMakesSixCharacters()
    {
        Play.Reset();
        var level = Play.Make("Level", null, typeof(levelManager)).GetComponent<levelManager>();
        level.GenerateLevelID();
        string first = level.levelId;
        level.GenerateLevelID();
        // Two calls must give different ids, each six lowercase letters or digits.
        Assert.Matches("^[0-9a-z]{6}$", first);
        Assert.NotEqual(first, level.levelId);
    }
}
