/*
 * Holds the three clips and, in Start, assigns them to the first three AudioSource components on
 * its object at volume 0. levelManager.MakeMusic adds three sources before this component, then
 * waits two frames before calling Play.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class musicManager : MonoBehaviour
{
    public AudioClip originalMusic;

    public AudioClip glitchedMusic;

    public AudioClip ambient;

    private bool oldGlitchMode;

    private AudioSource[] audios;

    [HideInInspector]
    public AudioSource musicNormal;

    [HideInInspector]
    public AudioSource musicGlitch;

    [HideInInspector]
    public AudioSource musicAmbient;

    public virtual void Start()
    {
        // Component order decides which source plays which clip. With fewer than three sources,
        // indexing throws.
        audios = (AudioSource[])new UnityScript.Lang.Array(gameObject.GetComponents(typeof(AudioSource))).ToBuiltin(typeof(AudioSource));
        musicNormal = audios[0];
        musicGlitch = audios[1];
        musicAmbient = audios[2];
        musicNormal.clip = originalMusic;
        musicGlitch.clip = glitchedMusic;
        musicAmbient.clip = ambient;
        musicNormal.volume = 0f;
        musicGlitch.volume = 0f;
        musicAmbient.volume = 0f;
    }

    public virtual void Main()
    {
    }
}
