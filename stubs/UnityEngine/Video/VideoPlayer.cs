// Stand-in for UnityEngine.Video's VideoPlayer (no decoding): Play runs a clip of length 0 on the
// frame loop: on the next frame it stops and raises loopPointReached.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        public string url;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            if (isPlaying)
            {
                return;
            }
            isPlaying = true;
            Player.AfterUpdate += Tick;
        }

        public void Stop()
        {
            if (isPlaying)
            {
                isPlaying = false;
                Player.AfterUpdate -= Tick;
            }
        }

        private void Tick()
        {
            if (this == null)
            {
                Player.AfterUpdate -= Tick;
                return;
            }
            Stop();
            loopPointReached?.Invoke(this);
        }
    }
}
