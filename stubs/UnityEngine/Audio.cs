// Stand-in for UnityEngine's audio types (Unity 4): no sound is heard. An AudioSource keeps its
// settings and whether it was told to play.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume = 1f;
        public float pitch = 1f;
        public float pan;
        public float maxDistance = 500f;
        public bool mute;
        public bool loop;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void Stop() { isPlaying = false; }
    }
}
