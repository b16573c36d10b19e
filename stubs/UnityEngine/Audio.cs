// Stand-in for the Unity engine's audio: sources keep their settings and play state; nothing is heard.
namespace UnityEngine
{
    /// <summary>A blank clip with a name and a length in seconds (0: plays until stopped).</summary>
    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length = 0f) { this.name = name; this.length = length; }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    /// <summary>Plays from Play until Stop or Pause, or until a non-looping clip's length has passed.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        float startedAt = float.NaN;

        public bool isPlaying
        {
            get { return !float.IsNaN(startedAt) && (loop || clip == null || clip.length <= 0 || Time.time - startedAt < clip.length); }
        }

        public void Play() { startedAt = Time.time; }
        public void Pause() { startedAt = float.NaN; }
        public void Stop() { startedAt = float.NaN; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
