/*
 * Runs the main menu. On start it clears saved mission data, fades in the music and optionally an
 * intro credits panel, then fades out a black panel and reveals the main menu. Panels are shown
 * and hidden only through their alpha, and mouse or controller input follows the Controls
 * preference. ShowCurrentPopUp gives a pop-up the name of a handler here (Language, Controls,
 * Reset, Quit), which the pop-up later sends by message to the object tagged Level. StartGame,
 * StartMission, Quit and Reset each call LockUI, fade the volume to zero and fade the black panel
 * in before they act.
 */
using System;
using UnityEngine;
using System.Collections;
using System.IO;

[System.Serializable]
public class mainMenuManager : MonoBehaviour
{
    public UICamera uiSettings;
    public bool showIntro;
    public float introWaitingTime;
    public UIPanel creditsIntro;
    public UIPanel black;
    public UIPanel mainMenu;
    public UIPanel missions;
    public UIPanel options;
    public mainMenuPopUp currentPopUp;

    /// <summary>
    /// By default the intro is shown and held for 7 seconds.
    /// </summary>
    public mainMenuManager()
    {
        this.showIntro = true;
        this.introWaitingTime = 7f;
    }

    /// <summary>
    /// Clears mission progress: the static last portal ID, the gadget and ammo keys, and the
    /// Matrices folder under the data path together with everything inside it.
    /// </summary>
    public virtual void DeleteMissionsData()
    {
        playerscript.lastPortalID = 0;
        PlayerPrefs.DeleteKey("haveGlitcher");
        PlayerPrefs.DeleteKey("haveTaser");
        PlayerPrefs.DeleteKey("TaserAmmo");
        if (Directory.Exists(Application.dataPath + "/Matrices"))
        {
            Directory.Delete(Application.dataPath + "/Matrices", true);
        }
    }

    public virtual System.Collections.IEnumerator Start()
    {
        // Destroys an existing object tagged Music, if there is one; this object plays its own
        // track through MakeMusic.
        GameObject music = GameObject.FindGameObjectWithTag("Music");
        if (music)
        {
            Destroy(music);
        }
        // Everything starts hidden behind a fully opaque black panel, which is faded to 0 further
        // down.
        mainMenu.alpha = 0f;
        missions.alpha = 0f;
        options.alpha = 0f;
        creditsIntro.alpha = 0f;
        black.alpha = 1f;
        // This runs on every Start, including the restart from Reset, so reaching the menu always
        // wipes mission progress.
        DeleteMissionsData();
        yield return new WaitForSeconds(0.5f);
        // ApplyUIsettings is started but not awaited; its keyboard branch finishes one frame
        // later.
        this.StartCoroutine_Auto(ApplyUIsettings());
        // On the restart from Reset an AudioSource already exists, so MakeMusic returns early, but
        // by then Reset's fade has already brought the volume to 0.
        MakeMusic();
        // Timing with the intro: credits fade in over 1 s, stay for introWaitingTime (7 s by
        // default) and fade out over 1 s, while the music rises to 0.7 over 8 s. Without the intro
        // the music rises over 3 s.
        if (showIntro)
        {
            this.StartCoroutine_Auto(MusicFade(0.7f, 8f));
            yield return this.StartCoroutine_Auto(Fade(creditsIntro, 1f, 1f));
            yield return new WaitForSeconds(introWaitingTime);
            yield return this.StartCoroutine_Auto(Fade(creditsIntro, 0f, 1f));
        }
        else
        {
            this.StartCoroutine_Auto(MusicFade(0.7f, 3f));
        }
        // The black fade lasts 4 s, but only 3 s are waited, so the main menu starts its 1 s
        // fade-in while the black panel is still fading.
        this.StartCoroutine_Auto(Fade(black, 0f, 4f));
        yield return new WaitForSeconds(3f);
        yield return this.StartCoroutine_Auto(Fade(mainMenu, 1f, 1f));
        // Gives selection to the Missions button, so controller navigation starts there.
        UICamera.selectedObject = uiSettings.transform.Find("Anchor-Main/Panel-Main/MainMenu-Missions").gameObject;
    }

    public virtual System.Collections.IEnumerator ApplyUIsettings()
    {
        // A missing Controls key reads as 0, which means keyboard and mouse; any other value
        // switches to controller.
        if (PlayerPrefs.GetInt("Controls", 0) == 0)
        {
            Screen.lockCursor = true;
            Screen.lockCursor = false;
            Screen.showCursor = true;
            // The selection and hover are cleared one frame after the cursor changes.
            yield return null;
            UICamera.selectedObject = null;
            UICamera.hoveredObject = null;
            uiSettings.useController = false;
            uiSettings.useMouse = true;
        }
        else
        {
            uiSettings.useController = true;
            Screen.showCursor = false;
            uiSettings.useMouse = false;
        }
    }

    public virtual void MakeMusic()
    {
        // Adds at most one music source: if this object already has an audio component, nothing
        // happens.
        if (audio)
        {
            return;
        }
        AudioSource musicSource = (AudioSource) gameObject.AddComponent(typeof(AudioSource));
        musicSource.playOnAwake = true;
        musicSource.loop = true;
        musicSource.clip = Resources.Load("Sounds/Musics/Interference Main Theme") as AudioClip;
        // The global listener volume is set to 0 before playing, and MusicFade raises it
        // afterwards.
        AudioListener.volume = 0f;
        musicSource.Play();
    }

    /// <summary>
    /// The timer climbs by 1/time per second, so a fade lasts about time seconds. For example, time
    /// 2 at 60 fps adds about 0.0083 per frame, which is around 120 frames. Lerp clamps to 1, so
    /// the last step lands exactly on toVolume, and a time of 0 reaches it on the first frame.
    /// </summary>
    public virtual System.Collections.IEnumerator MusicFade(float toVolume, float time)
    {
        float timer = 0f;
        float fromVolume = AudioListener.volume;
        while (true)
        {
            if (!(timer <= 1f))
            {
                break;
            }
            timer += Time.deltaTime * (1 / time);
            AudioListener.volume = Mathf.Lerp(fromVolume, toVolume, timer);
            yield return null;
        }
    }

    /// <summary>
    /// Uses the same timing as MusicFade, applied to a panel's alpha. The start value is read when
    /// the fade begins, so a fade continues from whatever alpha the panel has at that moment.
    /// </summary>
    public virtual System.Collections.IEnumerator Fade(UIPanel panel, float toAlpha, float time)
    {
        float timer = 0f;
        float fromAlpha = panel.alpha;
        while (true)
        {
            if (!(timer <= 1f))
            {
                break;
            }
            timer += Time.deltaTime * (1 / time);
            panel.alpha = Mathf.Lerp(fromAlpha, toAlpha, timer);
            yield return null;
        }
    }

    /// <summary>
    /// At most one of the three menu panels is visible after each of these calls; hidden panels
    /// only get alpha 0.
    /// </summary>
    public virtual void ShowOptions()
    {
        mainMenu.alpha = 0f;
        missions.alpha = 0f;
        options.alpha = 1f;
    }

    public virtual void ShowMissions()
    {
        mainMenu.alpha = 0f;
        missions.alpha = 1f;
        options.alpha = 0f;
    }

    public virtual void ShowMainMenu()
    {
        mainMenu.alpha = 1f;
        missions.alpha = 0f;
        options.alpha = 0f;
    }

    /// <summary>
    /// Loads the scene at build index 1 once the screen is black.
    /// </summary>
    public virtual System.Collections.IEnumerator StartGame()
    {
        LockUI();
        this.StartCoroutine_Auto(MusicFade(0f, 2f));
        yield return this.StartCoroutine_Auto(Fade(black, 1f, 2f));
        Application.LoadLevel(1);
    }

    /// <summary>
    /// missionName is used as a scene name for LoadLevel.
    /// </summary>
    public virtual System.Collections.IEnumerator StartMission(string missionName)
    {
        LockUI();
        this.StartCoroutine_Auto(MusicFade(0f, 2f));
        yield return this.StartCoroutine_Auto(Fade(black, 1f, 2f));
        Application.LoadLevel(missionName);
    }

    /// <summary>
    /// The checks are not exclusive, so a name matching several keys ends with the last match, in
    /// the order Language, Controls, Reset, Credits, Quit. A name matching none is stored as
    /// current but never shown.
    /// </summary>
    public virtual void ShowCurrentPopUp(mainMenuPopUp popup)
    {
        currentPopUp = popup;
        string name = currentPopUp.gameObject.name;
        if (name.Contains("Language"))
        {
            currentPopUp.ShowPopUp("Language");
        }
        if (name.Contains("Controls"))
        {
            currentPopUp.ShowPopUp("Controls");
        }
        if (name.Contains("Reset"))
        {
            currentPopUp.ShowPopUp("Reset");
        }
        if (name.Contains("Credits"))
        {
            currentPopUp.ShowPopUp("Credits");
        }
        if (name.Contains("Quit"))
        {
            currentPopUp.ShowPopUp("Quit");
        }
    }

    /// <summary>
    /// The saved preference is reduced to English or French, while Localization receives the
    /// selection string exactly as passed; the pop-up sends "English" or "French".
    /// </summary>
    public virtual void Language(string selection)
    {
        if (selection.Contains("English"))
        {
            PlayerPrefs.SetString("Language", "English");
        }
        else
        {
            PlayerPrefs.SetString("Language", "French");
        }
        Localization.instance.currentLanguage = selection;
        currentPopUp.Close();
    }

    /// <summary>
    /// "Keyboard" maps to 0 and anything else to 1. ApplyUIsettings is rerun so the new input mode
    /// takes effect at once.
    /// </summary>
    public virtual void Controls(string selection)
    {
        if (selection.Contains("Keyboard"))
        {
            PlayerPrefs.SetInt("Controls", 0);
        }
        else
        {
            PlayerPrefs.SetInt("Controls", 1);
        }
        currentPopUp.Close();
        this.StartCoroutine_Auto(ApplyUIsettings());
    }

    /// <summary>
    /// The pop-up is closed only after the screen is black, and one more frame passes before
    /// Application.Quit.
    /// </summary>
    public virtual System.Collections.IEnumerator Quit()
    {
        LockUI();
        this.StartCoroutine_Auto(MusicFade(0f, 2f));
        yield return this.StartCoroutine_Auto(Fade(black, 1f, 2f));
        currentPopUp.Close();
        yield return null;
        Application.Quit();
    }

    /// <summary>
    /// Resets the preferences, fades out, sets the language to English and reruns Start with the
    /// intro skipped. That Start calls DeleteMissionsData again and runs ApplyUIsettings, which
    /// falls back to keyboard and mouse because Controls was deleted.
    /// </summary>
    public virtual System.Collections.IEnumerator Reset()
    {
        LockUI();
        PlayerPrefs.DeleteKey("Language");
        PlayerPrefs.DeleteKey("Controls");
        PlayerPrefs.DeleteKey("haveGlitcher");
        PlayerPrefs.DeleteKey("haveTaser");
        PlayerPrefs.DeleteKey("TaserAmmo");
        this.StartCoroutine_Auto(MusicFade(0f, 2f));
        yield return this.StartCoroutine_Auto(Fade(black, 1f, 2f));
        Localization.instance.currentLanguage = "English";
        currentPopUp.Close();
        showIntro = false;
        this.StartCoroutine_Auto(Start());
    }

    /// <summary>
    /// Clears hover and selection and turns off both mouse and controller handling on the UI
    /// camera; ApplyUIsettings turns one of them back on.
    /// </summary>
    public virtual void LockUI()
    {
        UICamera.hoveredObject = null;
        UICamera.selectedObject = null;
        uiSettings.useMouse = false;
        uiSettings.useController = false;
    }
}
