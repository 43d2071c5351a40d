// Stand-in for UnityEngine's AudioSource and AudioClip: playing state only, no sound. A source plays from Play
// until Stop (paused in between by Pause/UnPause).
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        bool _playing;
        bool _paused;

        public bool isPlaying
        {
            get { return _playing && !_paused; }
        }

        public void Play()
        {
            _playing = true;
            _paused = false;
        }

        public void Stop()
        {
            _playing = false;
            _paused = false;
        }

        public void Pause()
        {
            _paused = true;
        }

        public void UnPause()
        {
            _paused = false;
        }
    }
}
