/*
 * Exercises single components outside a full level: main menu panel switching, the mission list's
 * drag roller, the game camera's glitch effects and screen grab, glitch sprites, the fan, and
 * label wrapping. MainMenu loads the host's menu scene and runs one frame, and Drag feeds the
 * roller one touch start and one touch move through SendMessage. The other tests build their
 * objects from prefabs or bare GameObjects, often kept inactive while configured so their start-up
 * runs on the values set.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class LibraryJobTests
{
    // The host's main menu scene, loaded as the host loads it.
    static GameObject MainMenu()
    {
        Play.Reset();
        Prefab.LoadScene(Path.Combine(AppContext.BaseDirectory, "scenes", "mainMenu.scene"));
        Play.Frames(1);
        return GameObject.Find("MainMenuManager");
    }

    /// <summary>
    /// Order: main menu, missions, options.
    /// </summary>
    static float[] Alphas(mainMenuManager m) { return new[] { m.mainMenu.alpha, m.missions.alpha, m.options.alpha }; }

    [Fact]
    public void MenuScreensShowOnePanel()
    {
        var go = MainMenu();
        var m = go.GetComponent<mainMenuManager>();
        go.SendMessage("ShowOptions");
        // Each Show message leaves exactly one panel at alpha 1 and the others at 0, without
        // running a frame.
        Assert.Equal(new[] { 0f, 0f, 1f }, Alphas(m));
        go.SendMessage("ShowMissions");
        Assert.Equal(new[] { 0f, 1f, 0f }, Alphas(m));
        go.SendMessage("ShowMainMenu");
        Assert.Equal(new[] { 1f, 0f, 0f }, Alphas(m));
    }

    /// <summary>
    /// Both touches share x 100. The roller then eases toward the drag over the following frames.
    /// </summary>
    static touchLevelsRoller Drag(float fromY, float toY)
    {
        var roller = GameObject.Find("Panel-Missions").GetComponent<touchLevelsRoller>();
        roller.SendMessage("On_TouchStart", new Gesture { position = new Vector2(100, fromY) });
        roller.SendMessage("On_TouchDown", new Gesture { position = new Vector2(100, toY) });
        return roller;
    }

    [Fact]
    public void StoryListEasesToTheDragClamped()
    {
        MainMenu();
        // storyAnchor starts at 0.5. A 180 px drag up sets a target of 0.75, which is only partly
        // reached after 3 frames and fully reached by 150.
        var anchor = Drag(360, 540).storyAnchor;
        Play.Frames(3);
        Assert.InRange(anchor.relativeOffset.y, 0.51f, 0.74f);
        Play.Frames(150);
        Assert.Equal(0.75f, anchor.relativeOffset.y, 3);
        // At that rate, 180 px per 0.25, a 720 px drag adds a full 1 to the offset, which is held
        // at 1.
        Drag(0, 720);
        Play.Frames(150);
        Assert.Equal(1f, anchor.relativeOffset.y, 3);
    }

    [Fact]
    public void StoryListIgnoresDragUnderPopUpOrOptions()
    {
        MainMenu();
        var roller = GameObject.Find("Panel-Missions").GetComponent<touchLevelsRoller>();
        // While either panel is active the drag is ignored, and the offset stays at 0.5.
        foreach (var panel in new[] { roller.LaunchLevelPopUp, roller.OptionMenuPanel })
        {
            panel.SetActive(true);
            Drag(0, 720);
            Play.Frames(50);
            Assert.Equal(0.5f, roller.storyAnchor.relativeOffset.y, 3);
            panel.SetActive(false);
        }
    }

    [Fact]
    public void GameCameraGlitchEffectsAndRenderTexture()
    {
        Play.Reset();
        var template = (GameObject)Resources.Load("Prefabs/Utilities/_CameraSystem");
        // Only the Game Camera child of the _CameraSystem prefab is instantiated.
        var cam = (GameObject)UnityEngine.Object.Instantiate(template.transform.Find("01-Game Camera").gameObject);
        var gc = cam.GetComponent<glitchController>();
        var tex = new RenderTexture(1, 1, 0);
        gc.normText = tex;
        var render = cam.transform.Find("02-Glitch Render Camera").GetComponent<renderGlitch>();
        // renderGlitch's static screenGrab is 320 wide. It serves both as the render camera's
        // target and as the glitch material's _ScreenGrab.
        var grab = renderGlitch.screenGrab;
        Assert.Equal(320, grab.width);
        Assert.Same(grab, render.camera.targetTexture);
        Assert.Same(grab, render.glitchMat.GetTexture("_ScreenGrab"));

        // After one frame the glitch effect uses normText, and all three effects start off.
        Play.Frames(1);
        Assert.Same(tex, gc.glitch.glitchTex);
        Assert.False(gc.glitch.enabled || gc.bleach.enabled || gc.channelMix.enabled);
        // The glitch offset changes by itself over six frames.
        Vector2 offset = gc.glitch.myOffset;
        Play.Frames(6);
        Assert.NotEqual(offset, gc.glitch.myOffset);
        // ShowGlitch and HideGlitch switch all three effects together.
        cam.SendMessage("ShowGlitch");
        Assert.True(gc.glitch.enabled && gc.bleach.enabled && gc.channelMix.enabled);
        cam.SendMessage("HideGlitch");
        Assert.False(gc.glitch.enabled || gc.bleach.enabled || gc.channelMix.enabled);

        // One frame at another screen size makes renderGlitch build a new screenGrab, 192 high,
        // and rebind it to the material. The size is set back afterwards.
        Screen.width = 1024; Screen.height = 768;
        Play.Frames(1);
        Screen.width = 1280; Screen.height = 720;
        Assert.NotSame(grab, renderGlitch.screenGrab);
        Assert.Equal(192, renderGlitch.screenGrab.height);
        Assert.Same(renderGlitch.screenGrab, render.glitchMat.GetTexture("_ScreenGrab"));
    }

    [Fact]
    public void GlitchSpritesTurnStopAndDestroy()
    {
        Play.Reset();
        var g = new GameObject("Glitch");
        // The object stays inactive until the animation and GlitchRandomStartAndColor are set, so
        // their start-up runs with those values.
        g.SetActive(false);
        g.transform.rotation = Quaternion.Euler(0, 0, 45);
        var anim = g.AddComponent<tk2dAnimatedSprite>();
        anim.library = (tk2dSpriteAnimation)Resources.Load("Sprites/Anims/FX-Animations");
        anim.clipId = anim.GetClipIdByName("Glitch");
        anim.playAutomatically = true;
        g.AddComponent<GlitchRandomStartAndColor>();
        g.SetActive(true);
        // The 45° start is turned to a multiple of 90°.
        Assert.Equal(0f, Mathf.Round(g.transform.eulerAngles.z) % 90f);
        Play.Frames(30);
        Assert.True(anim.IsPlaying("Glitch"));
        // Hiding the renderer stops the animation within 30 frames.
        g.renderer.enabled = false;
        Play.Frames(30);
        Assert.False(anim.Playing);

        // impactBullet destroys itself between 5 and 15 frames after it is created.
        var impact = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/impactBullet"));
        Play.Frames(5);
        Assert.True(impact);
        Play.Frames(10);
        Assert.False(impact);
    }

    [Fact]
    public void FanSpinsWithSlantedRaysUnlessFrozenOrGlitching()
    {
        Play.Reset();
        var fan = Play.Make("Fan", null, typeof(fanRotate)).GetComponent<fanRotate>();
        var ray = Play.Make("Ray", fan.transform);
        fan.fanRays = new[] { ray };
        // After 10 frames the fan has turned, and its ray is set at 320°.
        Play.Frames(10);
        float z = fan.transform.eulerAngles.z;
        Assert.NotEqual(0f, z);
        Assert.Equal(320f, ray.transform.eulerAngles.z, 2);
        // Five frozen frames and then five glitchMode frames leave the fan's angle unchanged.
        UserInterfaceManager.isFrozen = true;
        Play.Frames(5);
        UserInterfaceManager.isFrozen = false;
        levelManager.glitchMode = true;
        Play.Frames(5);
        levelManager.glitchMode = false;
        Assert.Equal(z, fan.transform.eulerAngles.z);
    }

    [Fact]
    public void ChangeTextLabelKeepsWrappedText()
    {
        Play.Reset();
        var g = new GameObject("Label");
        g.SetActive(false);
        g.transform.localScale = new Vector3(8, 8, 1);
        var label = g.AddComponent<UILabel>();
        label.font = Play.Make("Font", null, typeof(UIFont)).GetComponent<UIFont>();
        label.text = "glitch the city grid";
        label.lineWidth = 40;
        var change = g.AddComponent<ChangeTextLabel>();
        g.SetActive(true);
        Play.Frames(1);
        // ChangeTextLabel keeps a copy wrapped at lineWidth 40, with a line break, in mText, while
        // label.text stays on one line.
        Assert.Equal("glitch the\ncity grid", change.mText);
        Assert.Equal("glitch the city grid", label.text);
    }
}
