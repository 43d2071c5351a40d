// Stand-in for UnityEngine.Networking's DownloadHandler, DownloadHandlerBuffer, UploadHandler and
// UploadHandlerRaw: the bytes a request sends and receives.
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] _data;

        public string text
        {
            get { return _data == null ? null : Encoding.UTF8.GetString(_data); }
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler
    {
        internal byte[] _data;

        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            _data = data;
        }
    }
}
