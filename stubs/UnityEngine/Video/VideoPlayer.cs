// Stand-in for UnityEngine.Video's VideoPlayer (no decoding): Play opens the url's file (a relative url is taken
// under Resources/ beside the running assembly, where the build ships its data) and reads the movie's length from
// its MP4 header (moov/mvhd); once that much time has passed on the frame loop, it stops and raises
// loopPointReached. A url it cannot read logs an error and never reaches its end, as in Unity.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        public string url;

        public bool isPlaying { get; private set; }

        double _length;
        double _time;

        public void Play()
        {
            if (isPlaying)
            {
                return;
            }
            _length = ReadLength(Path.Combine(AppContext.BaseDirectory, "Resources", url));
            if (_length < 0)
            {
                Debug.LogError("VideoPlayer cannot play url " + url);
                return;
            }
            _time = 0;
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
            _time += Time.deltaTime;
            if (_time < _length)
            {
                return;
            }
            Stop();
            loopPointReached?.Invoke(this);
        }

        // The movie header's duration over its time scale, in seconds; -1 for a file that is missing or holds none.
        static double ReadLength(string path)
        {
            if (!File.Exists(path))
                return -1;
            byte[] data = File.ReadAllBytes(path);
            int moov = FindBox(data, 0, data.Length, "moov");
            int mvhd = moov < 0 ? -1 : FindBox(data, moov + 8, moov + (int)Read(data, moov, 4), "mvhd");
            if (mvhd < 0)
                return -1;
            // Version 0 holds 32-bit times, version 1 64-bit ones, before the time scale and the duration.
            int at = data[mvhd + 8] == 0 ? mvhd + 20 : mvhd + 28;
            return (double)Read(data, at + 4, data[mvhd + 8] == 0 ? 4 : 8) / Read(data, at, 4);
        }

        // The offset of the first box of the type between start and end, each box a 32-bit big-endian size and a type.
        static int FindBox(byte[] data, int start, int end, string type)
        {
            for (int at = start; at + 8 <= end && at + 8 <= data.Length; at += (int)Read(data, at, 4))
            {
                if (Encoding.ASCII.GetString(data, at + 4, 4) == type)
                    return at;
                if (Read(data, at, 4) < 8)
                    return -1;
            }
            return -1;
        }

        static long Read(byte[] data, int at, int count)
        {
            long value = 0;
            for (int i = 0; i < count; i++)
                value = (value << 8) | data[at + i];
            return value;
        }
    }
}
