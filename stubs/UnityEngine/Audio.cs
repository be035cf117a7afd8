// Stand-in for Unity's audio: AudioSource, AudioClip and AudioListener as plain state; nothing sounds.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;

        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }

        public void PlayDelayed(float delay) { Play(); }

        public void PlayOneShot(AudioClip clip) { }

        public void Stop() { isPlaying = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
    }
}
