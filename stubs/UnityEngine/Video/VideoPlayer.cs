// Stand-in for UnityEngine.Video's VideoPlayer (no decoding): Play runs a clip of a set length on
// the frame loop (VideoPlayer.SetClipLength, default 0: it ends on the next frame), then stops and
// raises loopPointReached.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private static double s_ClipLength;

        public static void SetClipLength(double seconds)
        {
            s_ClipLength = seconds;
        }

        public event EventHandler loopPointReached;

        public string url;

        private double _time;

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
            _time = 0;
        }

        private void Tick()
        {
            if (this == null)
            {
                Player.AfterUpdate -= Tick;
                return;
            }
            _time += Time.deltaTime;
            if (_time < s_ClipLength)
            {
                return;
            }
            Stop();
            loopPointReached?.Invoke(this);
        }
    }
}
