// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener: play state only, nothing is heard.
namespace UnityEngine
{
    public class AudioClip : Object { }

    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            // Stays true until Stop or disable, since no clip plays out; Unity clears it when the
            // clip ends.
            isPlaying = true;
        }

        public void Stop() { isPlaying = false; }

        void OnDisable() { isPlaying = false; }
    }
}
