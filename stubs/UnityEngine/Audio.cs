// Stand-in for the Unity engine's audio: sources keep their settings and play state; nothing is heard.
namespace UnityEngine
{
    /// <summary>A blank clip with a name and a length in seconds (0: plays until paused).</summary>
    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length = 0f) { this.name = name; this.length = length; }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    /// <summary>Plays from Play until Pause, or until the clip's length has passed.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        float startedAt = float.NaN;

        public bool isPlaying
        {
            get { return !float.IsNaN(startedAt) && (clip == null || clip.length <= 0 || Time.time - startedAt < clip.length); }
        }

        public void Play() { startedAt = Time.time; }
        public void Pause() { startedAt = float.NaN; }
    }
}
