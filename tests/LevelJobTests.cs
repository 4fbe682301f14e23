/*
 * Plays the host's level scene end to end: start-up and language, portals, the HUD intro,
 * inventory, death and respawn, the pause menu, saved matrix layouts and the level-end outro.
 * Level gives the statics the values a real load would: the build list, the loaded scene index and
 * name, the entry portal and an emptied data folder. It then loads the scene and runs 22 frames of
 * start-up. Copy makes variants of the host scene under other names, used either as the level or
 * as the next scene. The helpers below read HUD widgets under UIroot, move the player, press
 * buttons for one frame and send OnClick, so each test reads as a script of frame counts and
 * asserts.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class LevelJobTests
{
    /// <summary>
    /// Shared by Copy's scene files and by the data folder that Level sets.
    /// </summary>
    static readonly string Temp = Path.Combine(Path.GetTempPath(), "LevelJobTests");
    static readonly string HostLevel = Path.Combine(AppContext.BaseDirectory, "scenes", "level.scene");

    // After Play.Reset (and the test's PlayerPrefs): the level scene (the host's, or a copy) entered as scene 1 of [mainMenu, level, next?], run data in a fresh temp folder.
    static levelManager Level(int portal = 0, string scene = null, string next = null, bool cinematic = false)
    {
        // A quit from an earlier test would otherwise still be set.
        Engine.quit = false;
        // The player enters at the portal with this ID.
        playerscript.lastPortalID = portal;
        Application.scenes.Clear();
        // The build list holds mainMenu at index 0, the level at 1 and, if given, the next scene
        // at 2. Where drops a null next so the list has no gap.
        Application.scenes.AddRange(new[] { Path.Combine(AppContext.BaseDirectory, "scenes", "mainMenu.scene"), scene ?? HostLevel, next }.Where(s => s != null));
        Application.dataPath = Path.Combine(Temp, "data");
        // Deleting the data folder keeps saved matrix layouts from earlier runs out of this one.
        if (Directory.Exists(Application.dataPath)) Directory.Delete(Application.dataPath, true);
        // loadedLevel and loadedLevelName describe scene 1 before it loads, as if it had been
        // reached by a level load.
        Application.loadedLevel = 1;
        Application.loadedLevelName = Application.SceneName(Application.scenes[1]);
        Prefab.LoadScene(Application.scenes[1]);
        var lm = GameObject.FindGameObjectWithTag("Level").GetComponent<levelManager>();
        // Set after the objects are created but before any frame runs, so the level's start-up
        // sees this value instead of the scene file's.
        lm.cinematicOnStart = cinematic;
        Play.Frames(22);
        return lm;
    }

    // A copy of the host's level scene under another name, with cinematicOnStart set.
    static string Copy(string name, bool cinematic)
    {
        Directory.CreateDirectory(Temp);
        string f = Path.Combine(Temp, name + ".scene");
        // Only the exact text cinematicOnStart="false" is replaced, and ToLower writes the bool as
        // true or false. If the host scene spells the attribute any other way, the copy keeps the
        // original value.
        File.WriteAllText(f, File.ReadAllText(HostLevel).Replace("cinematicOnStart=\"false\"", "cinematicOnStart=\"" + cinematic.ToString().ToLower() + "\""));
        return f;
    }

    static T UI<T>(string path) where T : Component { return UserInterfaceManager.UIroot.transform.Find(path).GetComponent<T>(); }
    static playerscript Player() { return GameObject.FindGameObjectWithTag("Player").GetComponent<playerscript>(); }
    static float Alpha(string path) { return UI<UIWidget>(path).color.a; }
    static void Move(Vector3 p) { Player().transform.position = p; }
    static void Click(string path) { UserInterfaceManager.UIroot.transform.Find(path).gameObject.SendMessage("OnClick"); }
    /// <summary>
    /// Holds the button down for exactly one frame, then releases it.
    /// </summary>
    static void Press(string button) { Input.SetButton(button, true); Play.Frames(1); Input.SetButton(button, false); }

    [Fact]
    public void LevelStartBuildsTheLevelInTheStoredLanguage()
    {
        Play.Reset();
        PlayerPrefs.SetString("Language", "French");
        // Enters through portal 1, with French read from PlayerPrefs at start-up.
        Level(1);
        Assert.True(levelManager.levelReady);
        // The single Music object carries three audio sources.
        Assert.Equal(3, GameObject.FindGameObjectsWithTag("Music").Single().GetComponents(typeof(AudioSource)).Length);
        foreach (var n in new[] { "_Localization(Clone)", "_CameraSystem(Clone)", "_VirtualCursorManager(Clone)", "simple", "enemy-model5",
            "laserStatic", "mine", "ElectricFloor/elecSprite", "citizen-simple" })
            Assert.True(GameObject.Find(n) != null, n);
        var player = Player();
        // Portal 1 puts the player at x 70.5 with its sprite flipped (scale.x −1).
        Assert.Equal(70.5f, player.transform.position.x);
        Assert.Equal(-1f, player.transform.Find("player-sprite").GetComponent<tk2dSprite>().scale.x);
        Assert.Equal("Quartier Est", UI<UILabel>("Panel-HUD/Center/AreaLabel").text);
        Assert.Equal("Secteur 00 - Les Docks", UI<UILabel>("Panel-HUD/Center/DistrictLabel").text);
        // The area label starts fading in within three frames.
        Play.Frames(3);
        Assert.True(Alpha("Panel-HUD/Center/AreaLabel") > 0f);

        // Portals: label from XML/Portals (the object's name without a key), fading in from 5 to 2 units.
        var exit = GameObject.Find("PortalExit/TextMesh").GetComponent<tk2dTextMesh>();
        var start = GameObject.Find("PortalStart/TextMesh").GetComponent<tk2dTextMesh>();
        // The exit's key resolves to the French district name, and PortalStart has no key, so it
        // shows its object name. At x 70.5 the exit text is fully shown and the start text is
        // invisible.
        Assert.Equal("Quartier Est", exit.text);
        Assert.Equal("PortalStart", start.text);
        Assert.Equal(1f, exit.color.a);
        Assert.Equal(0f, start.color.a);
        Move(new Vector3(68.5f, 0.75f, 0.05f));
        Play.Frames(1);
        // On a linear fade from 5 to 2 units, an alpha of 0.5 means the player now stands 3.5
        // units from the exit.
        Assert.Equal(0.5f, exit.color.a, 2);

        // A portal to mainMenu quits to the menu.
        GameObject.Find("PortalStart").GetComponent<portalScript>().connectedScene = "mainMenu";
        Move(new Vector3(-7f, 0.75f, 0.05f));
        Play.Frames(20);
        Assert.Equal(0, playerscript.lastPortalID);
        Assert.Equal("mainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void WithoutAMatchingPortalThePlayerTakesTheLastOneAndTheCinematicPlays()
    {
        Play.Reset();
        // No portal has ID 7.
        Level(7, cinematic: true);
        // The player lands where portal 1 puts it, at (70.5, 0.75), but with scale.x 1, unflipped.
        Assert.Equal(new Vector2(70.5f, 0.75f), (Vector2)Player().transform.position);
        Assert.Equal(1f, Player().transform.Find("player-sprite").GetComponent<tk2dSprite>().scale.x);
        Play.Frames(3);
        // With cinematicOnStart the CinematicManager clone appears, and the area label stays
        // hidden.
        Assert.NotNull(GameObject.Find("CinematicManager(Clone)"));
        Assert.Equal(0f, Alpha("Panel-HUD/Center/AreaLabel"));
    }

    [Fact]
    public void PortalTextFallsBackToEnglishThenToQuestionMarks()
    {
        Play.Reset();
        PlayerPrefs.SetString("Language", "German");
        // LoadText is called directly on a bare portal, with no level loaded.
        var portal = new GameObject("Gate").AddComponent<portalScript>();
        portal.textXML = "portal-menu";
        // There is no German text for portal-menu, so the English text is used. portal-nowhere has
        // text in no language, so it gives "???".
        Assert.Equal("Back to menu", portal.LoadText());
        portal.textXML = "portal-nowhere";
        Assert.Equal("???", portal.LoadText());
    }

    [Fact]
    public void HudIntroSpinsFadesZoomsAndUnlocks()
    {
        Play.Reset();
        PlayerPrefs.SetInt("haveTaser", 1);
        Level();
        // During the intro the controls are locked but the game is not frozen. The Loading
        // indicator is hidden yet already turned.
        Assert.True(UserInterfaceManager.lockControls && !UserInterfaceManager.isFrozen);
        var loading = UserInterfaceManager.UIroot.transform.Find("Panel-HUD/Bottom/Loading");
        Assert.False(loading.gameObject.activeSelf);
        Assert.NotEqual(Quaternion.identity, loading.localRotation);
        // After 25 frames the area label is fully shown.
        Play.Frames(25);
        Assert.Equal(1f, Alpha("Panel-HUD/Center/AreaLabel"));
        // After 150 more frames the district label and Panel-BG are gone, the camera is at its
        // minimum size, controls and menu buttons are unlocked, and the stored haveTaser has
        // reached the player.
        Play.Frames(150);
        Assert.Equal(0f, Alpha("Panel-HUD/Center/DistrictLabel"));
        Assert.Equal(0f, UI<UIPanel>("Panel-BG").alpha);
        Assert.Equal(cameraSystem.minCamSize, cameraSystem.camSizes);
        Assert.False(UserInterfaceManager.lockControls || UserInterfaceManager.lockMenuButtons);
        Assert.True(Player().haveTaser);
    }

    [Fact]
    public void InventoryStoresItemsAndShowsThemOnTheHud()
    {
        Play.Reset();
        PlayerPrefs.SetInt("haveTaser", 1);
        PlayerPrefs.SetInt("TaserAmmo", 2);
        Level();
        new GameObject("ig").AddComponent<ig>();
        Player().LoadInventory();
        Play.Frames(15);
        // With keyboard controls the mouse hint shows and the gamepad hint stays hidden. Two
        // stored charges fill 2/3 of the ammo bar, so a full bar is 3.
        Assert.Equal(1f, Alpha("Panel-HUD/TopLeft/Taser"));
        Assert.Equal(1f, Alpha("Panel-HUD/TopLeft/leftClick"));
        Assert.Equal(0f, Alpha("Panel-HUD/TopLeft/gamepadX"));
        Assert.Equal(2f / 3f, UI<UIFilledSprite>("Panel-HUD/TopLeft/TaserAmmo").fillAmount, 3);
        // Sixty frames later haveGlitcher is stored as 1, and the Glitcher shows top right with
        // its mouse hint.
        Play.Frames(60);
        Assert.Equal(1, PlayerPrefs.GetInt("haveGlitcher"));
        Assert.Equal(1f, Alpha("Panel-HUD/TopRight/Glitcher"));
        Assert.Equal(1f, Alpha("Panel-HUD/TopRight/rightClick"));
        // Adding TaserAmmo*3 to 2 charges stores 3, not 5, and the bar is full.
        Player().AddToInventory("TaserAmmo*3");
        Play.Frames(15);
        Assert.Equal(3, PlayerPrefs.GetInt("TaserAmmo"));
        Assert.Equal(1f, UI<UIFilledSprite>("Panel-HUD/TopLeft/TaserAmmo").fillAmount);
    }

    [Fact]
    public void DeathFadesAndRespawnsAtTheLastCheckpoint()
    {
        Play.Reset();
        Level();
        var player = Player();
        // godMode keeps both the ElectricDie call and the move to x 90 from killing during these
        // two frames.
        player.NewCheckPoint(new Vector2(0f, 0.75f));
        player.godMode = true;
        player.ElectricDie();
        Move(new Vector3(90f, 0.75f, 0.05f));
        Play.Frames(2);
        Assert.False(playerscript.isDead);

        // Once godMode is off, one frame at x 90 kills the player with the fire clip. The hitbox
        // is retagged deadPlayer and deactivated.
        player.godMode = false;
        Play.Frames(1);
        Assert.True(playerscript.isDead);
        Assert.Equal("deadPlayer", playerscript.hitBox.tag);
        Assert.False(playerscript.hitBox.gameObject.activeSelf);
        Assert.Equal("PlayerDead-FireStand", player.transform.Find("player-sprite").GetComponent<tk2dSpriteAnimator>().CurrentClip.name);
        // The HUD is fading out 55 frames after death.
        Play.Frames(55);
        Assert.True(UI<UIPanel>("Panel-HUD").alpha < 0.5f);
        // Seventy-five frames after death the player is back at the checkpoint (0, 0.75), alive
        // and active. Its hitbox is active again and tagged playerTarget, and controls are
        // unlocked.
        Play.Frames(20);
        Assert.Equal(0f, player.transform.position.x);
        Assert.True(Math.Abs(player.transform.position.y - 0.75f) < 0.1f);
        Assert.True(playerscript.hitBox.gameObject.activeSelf && playerscript.hitBox.tag == "playerTarget" && !playerscript.isDead);
        Assert.False(UserInterfaceManager.lockControls);
        Assert.True(playerscript.isActive);
    }

    [Fact]
    public void PauseMenuFreezesResumesRestartsAndQuits()
    {
        Play.Reset();
        // A copy with cinematicOnStart true, run for 155 frames so the start-up sequence is over
        // before pausing.
        var lm = Level(0, Copy("cinematic", true));
        Play.Frames(155);
        // Escape opens the pause panel, freezes the game and pauses sprite animation. With
        // keyboard controls the mouse drives the UI and nothing is selected.
        Press("Escape");
        Play.Frames(20);
        Assert.Equal(1f, UI<UIPanel>("Panel-Pause").alpha);
        Assert.True(UserInterfaceManager.isFrozen && tk2dAnimatedSprite.g_paused);
        Assert.True(UI<UICamera>("CameraUI").useMouse && UICamera.selectedObject == null);
        Click("Panel-Pause/Anchor-Bottom/01-Resume");
        Play.Frames(20);
        Assert.Equal(0f, UI<UIPanel>("Panel-Pause").alpha);
        Assert.False(UserInterfaceManager.isFrozen || UserInterfaceManager.showingPauseMenu);

        // With Controls 1, Start opens the pause menu with Resume selected, ready for button
        // navigation.
        PlayerPrefs.SetInt("Controls", 1);
        Press("Start");
        Play.Frames(20);
        Assert.Equal("01-Resume", UICamera.selectedObject.name);
        PlayerPrefs.SetInt("haveTaser", 1);
        // Restart reloads the level with a new levelManager and clears the stored haveTaser.
        Click("Panel-Pause/Anchor-Bottom/02-Restart");
        Play.Frames(20);
        Assert.NotSame(lm, GameObject.FindGameObjectWithTag("Level").GetComponent<levelManager>());
        Assert.Equal(-1, PlayerPrefs.GetInt("haveTaser", -1));
        Play.Frames(25);
        // After the restart there is one Music object, no cinematic plays even though the scene
        // asks for one, and the area label shows.
        Assert.Single(GameObject.FindGameObjectsWithTag("Music"));
        Assert.Null(GameObject.Find("CinematicManager(Clone)"));
        Assert.True(Alpha("Panel-HUD/Center/AreaLabel") > 0f);

        Play.Frames(155);
        Press("Escape");
        Play.Frames(20);
        // Quit from the pause menu loads mainMenu with its showIntro off.
        Click("Panel-Pause/Anchor-Bottom/03-Quit");
        Play.Frames(20);
        Assert.Equal("mainMenu", Application.loadedLevelName);
        Assert.False(GameObject.FindGameObjectWithTag("Level").GetComponent<mainMenuManager>().showIntro);
    }

    [Fact]
    public void MatrixLayoutIsSavedThroughAPortalAndTakenBackOnLoad()
    {
        Play.Reset();
        Level();
        var matrix = GameObject.Find("level01-matrixA");
        // Two rooms of level01-matrixA are moved by hand, and the non-public interaction field is
        // set through reflection.
        matrix.transform.Find("room-c0r0").localPosition = new Vector3(4f, 4f, 0f);
        matrix.transform.Find("room-c1r1").localPosition = Vector3.zero;
        typeof(matrixManager).GetField("interaction", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(matrix.GetComponent<matrixManager>(), true);
        // Walking to x 72 takes portal 1.
        Move(new Vector3(72f, 0.75f, 0.05f));
        Play.Frames(45);
        Assert.Equal(1, playerscript.lastPortalID);
        // The saved layout holds one x/y line per room, with c0r0 first at 4/4 and c1r1 last at
        // 0/0. \r is stripped so the check holds with either line ending.
        Assert.Equal("4/4\n0/4\n4/0\n0/0", File.ReadAllText(Application.dataPath + "/Matrices/level01-matrixA.txt").Replace("\r", ""));
        // The reloaded scene has a new matrix object, and its rooms take the saved positions.
        Assert.NotEqual(matrix, GameObject.Find("level01-matrixA"));
        matrix = GameObject.Find("level01-matrixA");
        Assert.Equal(new Vector3(4f, 4f, 0f), matrix.transform.Find("room-c0r0").localPosition);
        Assert.Equal(Vector3.zero, matrix.transform.Find("room-c1r1").localPosition);
        Play.Frames(20);
        Assert.Equal(70.5f, Player().transform.position.x);
    }

    [Fact]
    public void LevelEndShowsTheOutroWhoseButtonsRestartGoOnAndQuit()
    {
        Play.Reset();
        // levelProgression starts at 1, and a non-cinematic copy named level2 is the next scene at
        // index 2.
        PlayerPrefs.SetInt("levelProgression", 1);
        var lm = Level(0, null, Copy("level2", false));
        Play.Frames(155);
        // Reaching x 77 ends the level within two frames and raises levelProgression to 2.
        Move(new Vector3(77f, 1f, 0.05f));
        Play.Frames(2);
        Assert.Equal(2, PlayerPrefs.GetInt("levelProgression"));
        Play.Frames(15);
        // The outro shows over a full black backdrop.
        Assert.Equal(1f, UI<UIPanel>("Panel-BG").alpha);
        Assert.Equal(1f, UI<UIPanel>("Panel-Outro").alpha);
        // Escape does not open the pause menu while the outro shows.
        Press("Escape");
        Play.Frames(20);
        Assert.Equal(0f, UI<UIPanel>("Panel-Pause").alpha);
        // Restart hides the outro at once and reloads the same level scene within 40 frames.
        Click("Panel-Outro/Anchor-Center/01-Restart");
        Assert.Equal(0f, UI<UIPanel>("Panel-Outro").alpha);
        Play.Frames(40);
        Assert.NotSame(lm, GameObject.FindGameObjectWithTag("Level").GetComponent<levelManager>());
        Assert.Equal("level", Application.loadedLevelName);

        Move(new Vector3(77f, 1f, 0.05f));
        Play.Frames(17);
        // NextLevel loads scene 2, the level2 copy.
        Click("Panel-Outro/Anchor-Center/03-NextLevel");
        Play.Frames(22);
        Assert.Equal("level2", Application.loadedLevelName);
        Move(new Vector3(77f, 1f, 0.05f));
        Play.Frames(17);
        // Finishing level2 raises levelProgression to 3.
        Assert.Equal(3, PlayerPrefs.GetInt("levelProgression"));
        Click("Panel-Outro/Anchor-Center/02-Quit");
        Play.Frames(20);
        Assert.Equal("mainMenu", Application.loadedLevelName);
    }
}
