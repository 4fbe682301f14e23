using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelJobTests
{
    // The host's level scene entered as scene 1 of [mainMenu, level], run data in a fresh temp folder.
    static levelManager Level(int portal = 0)
    {
        Play.Reset();
        Engine.quit = false;
        playerscript.lastPortalID = portal;
        string dir = Path.Combine(AppContext.BaseDirectory, "scenes");
        Application.scenes.Clear();
        Application.scenes.AddRange(new[] { "mainMenu", "level" }.Select(n => Path.Combine(dir, n + ".scene")));
        Application.dataPath = Path.Combine(Path.GetTempPath(), "LevelJobTests");
        if (Directory.Exists(Application.dataPath)) Directory.Delete(Application.dataPath, true);
        Application.loadedLevel = 1;
        Application.loadedLevelName = "level";
        Prefab.LoadScene(Application.scenes[1]);
        return GameObject.FindWithTag("Level").GetComponent<levelManager>();
    }

    static T UI<T>(string path) where T : Component { return UserInterfaceManager.UIroot.transform.Find(path).GetComponent<T>(); }
    static playerscript Player() { return GameObject.FindWithTag("Player").GetComponent<playerscript>(); }

    [Fact]
    public void LevelStartBuildsTheLevelAroundThePlayer()
    {
        Level(1);
        Play.Frames(20);
        Assert.True(levelManager.levelReady);
        var music = GameObject.FindGameObjectsWithTag("Music");
        Assert.Equal(3, music.Single().GetComponents(typeof(AudioSource)).Length);
        foreach (var n in new[] { "_Localization(Clone)", "_UIRoot(Clone)", "_CameraSystem(Clone)", "_VirtualCursorManager(Clone)", "simple", "enemy-model5",
            "laserStatic", "mine", "ElectricFloor/elecSprite", "citizen-simple", "PortalStart/TextMesh", "PortalExit/TextMesh" })
            Assert.True(GameObject.Find(n) != null, n);
        var player = Player();
        Assert.Equal(70.5f, player.transform.position.x);
        Assert.Equal(-1f, player.transform.Find("player-sprite").GetComponent<tk2dSprite>().scale.x);
        Assert.Equal("East District", UI<UILabel>("Panel-HUD/Center/AreaLabel").text);
        Assert.Equal("Sector 00 - The Docks", UI<UILabel>("Panel-HUD/Center/DistrictLabel").text);
        Play.Frames(5);
        Assert.True(UI<UILabel>("Panel-HUD/Center/AreaLabel").color.a > 0f);
    }

    [Fact]
    public void HudIntroSpinsFadesZoomsAndUnlocks()
    {
        Level();
        PlayerPrefs.SetInt("haveTaser", 1);
        Play.Frames(5);
        var loading = UserInterfaceManager.UIroot.transform.Find("Panel-HUD/Bottom/Loading");
        Assert.True(loading.gameObject.activeSelf && loading.localRotation != Quaternion.identity);
        Assert.True(UserInterfaceManager.lockControls);
        Play.Frames(45);
        Assert.False(loading.gameObject.activeSelf);
        Assert.Equal(1f, UI<UILabel>("Panel-HUD/Center/AreaLabel").color.a);
        Play.Frames(150);
        Assert.Equal(0f, UI<UILabel>("Panel-HUD/Center/DistrictLabel").color.a);
        Assert.Equal(0f, UI<UIPanel>("Panel-BG").alpha);
        Assert.Equal(cameraSystem.minCamSize, cameraSystem.camSizes);
        Assert.False(UserInterfaceManager.lockControls || UserInterfaceManager.isFrozen);
        Assert.True(Player().haveTaser);
    }
}
