// Stand-in for Unity's audio (UnityEngine): sources play over time by their clip's length; no sound is made.
namespace UnityEngine
{
    public class AudioClip : Object { public float length; }
    public enum AudioRolloffMode { Linear }
    public class AudioSource : Behaviour
    {
        public AudioClip clip; public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f; public bool loop, playOnAwake = true;
        public AudioRolloffMode rolloffMode;
        bool played; float playUntil = -1f, shotUntil = -1f;
        public bool isPlaying { get { return played && loop || Time.time < Mathf.Max(playUntil, shotUntil); } }
        public void Play() { if (clip == null) return; played = true; playUntil = Time.time + clip.length; }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        /// <summary>
        /// volumeScale is ignored here, while Unity scales the shot's loudness by it.
        /// </summary>
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) shotUntil = Mathf.Max(shotUntil, Time.time + c.length); }
    }
    public static class AudioListener { public static float volume = 1f; }
}
