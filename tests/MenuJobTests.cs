/*
 * Runs the host's main menu: the opening with credits, option pop-ups, the reset and quit
 * confirmations and the level launch. It also runs an older menu from a scene written here. Menu
 * sets the build list, data folder and loaded scene name, loads the menu as scene 0, and sets
 * showIntro and a one-second introWaitingTime before any frame runs. Buttons are pressed by
 * sending OnClick or Confirm to named objects, and Selected finds main menu buttons to compare
 * with UICamera's selection.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuJobTests
{
    // The host's menu scene entered as scene 0, the host's two scenes as the build list, run data in a temp folder.
    static mainMenuManager Menu(bool showIntro)
    {
        Play.Reset();
        // A quit left by an earlier test would otherwise still be set.
        Engine.quit = false;
        Application.scenes.Clear();
        Application.scenes.AddRange(new[] { "mainMenu", "level" }.Select(n => Path.Combine(AppContext.BaseDirectory, "scenes", n + ".scene")));
        // This folder is not emptied here. The opening's own clean-up is what the first test
        // checks.
        Application.dataPath = Path.Combine(Path.GetTempPath(), "MenuJobTests");
        Application.loadedLevelName = "mainMenu";
        Prefab.LoadScene(Application.scenes[0]);
        var m = GameObject.FindGameObjectWithTag("Level").GetComponent<mainMenuManager>();
        // Set after load and before any frame, so the menu's start-up uses them.
        m.showIntro = showIntro;
        m.introWaitingTime = 1f;
        return m;
    }

    static GameObject Selected(string name) { return GameObject.Find("UIRoot").transform.Find("Camera/Anchor-Main/Panel-Main/" + name).gameObject; }

    [Fact]
    public void OpeningClearsRunDataShowsCreditsAndReachesMainMenu()
    {
        var m = Menu(true);
        // Seeds run data before the opening: an entry portal, items, a saved matrix file and a
        // stray Music object.
        playerscript.lastPortalID = 3;
        foreach (var k in new[] { "haveGlitcher", "haveTaser", "TaserAmmo" }) PlayerPrefs.SetInt(k, 1);
        Directory.CreateDirectory(Application.dataPath + "/Matrices");
        File.WriteAllText(Application.dataPath + "/Matrices/m.txt", "0/0");
        new GameObject("OldMusic") { tag = "Music" };
        // Within two frames the opening has cleared all of it and shows the black panel.
        Play.Frames(2);
        Assert.Equal(0, playerscript.lastPortalID);
        Assert.All(new[] { "haveGlitcher", "haveTaser", "TaserAmmo" }, k => Assert.Equal(-1, PlayerPrefs.GetInt(k, -1)));
        Assert.False(Directory.Exists(Application.dataPath + "/Matrices"));
        Assert.Null(GameObject.Find("OldMusic"));
        Assert.Equal(1f, m.black.alpha);
        // By frame 100 the credits are shown and the main menu is still hidden.
        Play.Frames(98);
        Assert.Equal(1f, m.creditsIntro.alpha);
        Assert.Equal(0f, m.mainMenu.alpha);
        // By frame 450 the credits and the black panel are gone and the main menu shows at
        // listener volume 0.7 with looping music. Missions is selected.
        Play.Frames(350);
        Assert.Equal(0f, m.creditsIntro.alpha);
        Assert.Equal(0f, m.black.alpha);
        Assert.Equal(1f, m.mainMenu.alpha);
        Assert.Equal(0.7f, AudioListener.volume, 3);
        Assert.True(m.audio.loop);
        Assert.Same(Selected("MainMenu-Missions"), UICamera.selectedObject);
    }

    [Fact]
    public void PopUpsSetLanguageAndControlsAndClose()
    {
        var m = Menu(false);
        // With no intro, 240 frames bring the menu up.
        Play.Frames(240);
        GameObject.Find("Options-Language").SendMessage("OnClick");
        // The Language pop-up opens at alpha 1 and becomes currentPopUp. Choosing French stores
        // it, switches Localization and closes the pop-up.
        var language = GameObject.Find("PopUp-Language").GetComponent<mainMenuPopUp>();
        Assert.Equal(1f, language.GetComponent<UIPanel>().alpha);
        Assert.Same(language, m.currentPopUp);
        language.SelectFrench();
        Assert.Equal("French", PlayerPrefs.GetString("Language", ""));
        Assert.Equal("Quartier Est", Localization.instance.Get("Level00Name"));
        Assert.Equal(0f, language.GetComponent<UIPanel>().alpha);
        language.SelectEnglish();
        Assert.Equal("English", PlayerPrefs.GetString("Language", ""));
        Assert.Equal("English", Localization.instance.currentLanguage);

        GameObject.Find("Options-Controls").SendMessage("OnClick");
        var controls = GameObject.Find("PopUp-Controls").GetComponent<mainMenuPopUp>();
        // Gamepad stores Controls 1, switches the UI to controller input and hides the cursor, all
        // at once. Keyboard stores 0 and restores mouse and cursor within two frames.
        controls.SelectGamePad();
        Assert.Equal(1, PlayerPrefs.GetInt("Controls"));
        Assert.True(m.uiSettings.useController && !m.uiSettings.useMouse && !Screen.showCursor);
        controls.SelectKeyboard();
        Play.Frames(2);
        Assert.Equal(0, PlayerPrefs.GetInt("Controls"));
        Assert.True(!m.uiSettings.useController && m.uiSettings.useMouse && Screen.showCursor);

        // The Credits pop-up opens from the main menu and closes through Close.
        Selected("MainMenu-Credits").SendMessage("OnClick");
        var credits = GameObject.Find("PopUp-Credits").GetComponent<mainMenuPopUp>();
        Assert.Equal(1f, credits.GetComponent<UIPanel>().alpha);
        credits.Close();
        Assert.Equal(0f, credits.GetComponent<UIPanel>().alpha);
    }

    [Fact]
    public void ConfirmResetReplaysOpeningAndConfirmQuitQuits()
    {
        var m = Menu(true);
        Play.Frames(450);
        PlayerPrefs.SetString("Language", "French");
        PlayerPrefs.SetInt("Controls", 1);
        GameObject.Find("Options-Reset").SendMessage("OnClick");
        // Confirming the reset removes the Language and Controls prefs, so their defaults come
        // back, and turns the mouse off at once.
        GameObject.Find("PopUp-Reset").SendMessage("Confirm");
        Assert.False(m.uiSettings.useMouse || PlayerPrefs.GetString("Language", "") != "" || PlayerPrefs.GetInt("Controls", -1) != -1);
        // The opening replays. After 110 frames showIntro is off and the pop-up is closed, the
        // credits are gone 100 frames later, and the main menu is back 140 after that.
        Play.Frames(110);
        Assert.False(m.showIntro);
        Assert.Equal(0f, GameObject.Find("PopUp-Reset").GetComponent<UIPanel>().alpha);
        Play.Frames(100);
        Assert.Equal(0f, m.creditsIntro.alpha);
        Play.Frames(140);
        Assert.Equal(1f, m.mainMenu.alpha);
        // The replay leaves a single AudioSource on the manager.
        Assert.Single(m.GetComponents(typeof(AudioSource)));

        Selected("MainMenu-Quit").SendMessage("OnClick");
        // After confirming, the menu is still running at 50 frames and has quit by 110, with a
        // black screen, zero volume and the pop-up hidden.
        GameObject.Find("PopUp-Quit").SendMessage("Confirm");
        Play.Frames(50);
        Assert.False(Engine.quit);
        Play.Frames(60);
        Assert.True(Engine.quit);
        Assert.Equal(1f, m.black.alpha);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(0f, GameObject.Find("PopUp-Quit").GetComponent<UIPanel>().alpha);
        // Cleared so later tests do not start in a quit state.
        Engine.quit = false;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void LaunchFadesThenLoadsTheLevel(bool byButton)
    {
        var m = Menu(false);
        Play.Frames(240);
        if (byButton) GameObject.Find("Mission-Level").SendMessage("OnClick"); else m.StartCoroutine(m.StartGame());
        // Launching clears the selection and turns off mouse and controller input at once.
        Assert.True(UICamera.selectedObject == null && !m.uiSettings.useMouse && !m.uiSettings.useController);
        // The menu is still loaded after 50 frames, and the level is loaded by 105, with the menu
        // manager gone.
        Play.Frames(50);
        Assert.Equal("mainMenu", Application.loadedLevelName);
        Play.Frames(55);
        Assert.Equal("level", Application.loadedLevelName);
        Assert.Null(GameObject.Find("MainMenuManager"));
        Assert.NotNull(GameObject.Find("_LevelManager"));
    }

    [Fact]
    public void OldMainMenuSlidesInAndLaunchLevelLoadsAfterFade()
    {
        Play.Reset();
        string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "OldMenuTest")).FullName;
        Application.scenes.Clear();
        // Two scene files are written to a temp folder. The menu's fields name other objects by
        // path, and the target holds only an object named Target.
        Application.scenes.AddRange(new[] { "oldMenu", "target" }.Select(n => Path.Combine(dir, n + ".scene")));
        File.WriteAllText(Application.scenes[0], "<Scene><GameObject name='Menu' tag='Player'><oldmainMenuManager blackScreenPanel='/Black'"
            + " titleAnchor='/Title' bottomAnchor='/Bottom' storyAnchor='/Story'/></GameObject><GameObject name='Black'><UIPanel/></GameObject>"
            + "<GameObject name='Title'><UIAnchor relativeOffset='0,0.5'/></GameObject><GameObject name='Bottom'><UIAnchor/></GameObject>"
            + "<GameObject name='Story'><UIAnchor relativeOffset='0.4,0'/><GameObject name='Play'><launchLevel/></GameObject></GameObject></Scene>");
        File.WriteAllText(Application.scenes[1], "<Scene><GameObject name='Target'/></Scene>");
        Prefab.LoadScene(Application.scenes[0]);
        // On load the manager blacks the screen, puts the title at −1.1 and the bottom at −0.3,
        // and resets the story x from 0.4 in the file to 0.
        var m = GameObject.Find("Menu").GetComponent<oldmainMenuManager>();
        Assert.Equal(1f, m.blackScreenPanel.alpha);
        Assert.Equal(new Vector2(0, -1.1f), m.titleAnchor.relativeOffset);
        Assert.Equal(-0.3f, m.bottomAnchor.relativeOffset.y);
        Assert.Equal(0f, m.storyAnchor.relativeOffset.x);
        // After 60 frames the black is gone and the title is on its way in, while the bottom still
        // waits at −0.3.
        Play.Frames(60);
        Assert.Equal(0f, m.blackScreenPanel.alpha);
        Assert.InRange(m.titleAnchor.relativeOffset.y, -1.05f, -0.05f);
        Assert.Equal(-0.3f, m.bottomAnchor.relativeOffset.y);
        // After 100 more frames both anchors are at 0.
        Play.Frames(100);
        Assert.Equal(0f, m.titleAnchor.relativeOffset.y);
        Assert.Equal(0f, m.bottomAnchor.relativeOffset.y);

        // The static levelIndexToLoad points the launch at scene 1, target.
        oldmainMenuManager.levelIndexToLoad = 1;
        GameObject.Find("Play").SendMessage("OnClick");
        // Five frames after the click the fade is part way, and the menu is still there.
        Play.Frames(5);
        Assert.InRange(m.blackScreenPanel.alpha, 0.01f, 0.99f);
        Assert.NotNull(GameObject.Find("Menu"));
        // By 15 frames the target scene has replaced the menu.
        Play.Frames(10);
        Assert.Equal("target", Application.loadedLevelName);
        Assert.Null(GameObject.Find("Menu"));
        Assert.NotNull(GameObject.Find("Target"));
        Directory.Delete(dir, true);
    }
}
