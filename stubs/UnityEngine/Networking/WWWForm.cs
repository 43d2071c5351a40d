// Stand-in for UnityEngine's WWWForm: fields sent url-encoded, or as multipart/form-data once a
// binary field is added.
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<string> _names = new List<string>();
        private readonly List<byte[]> _values = new List<byte[]>();
        private readonly List<string> _fileNames = new List<string>();
        private readonly List<string> _types = new List<string>();
        private readonly string _boundary = System.Guid.NewGuid().ToString("N");
        private bool _multipart;

        public void AddField(string fieldName, string value)
        {
            // Unity also offers AddField with an int value or with a chosen Encoding. This stub
            // takes only strings and always encodes them as UTF-8.
            Add(fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\"");
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            _multipart = true;
            Add(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
        }

        private void Add(string name, byte[] value, string fileName, string type)
        {
            _names.Add(name);
            _values.Add(value);
            _fileNames.Add(fileName);
            _types.Add(type);
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = _multipart ? "multipart/form-data; boundary=\"" + _boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream s = new MemoryStream();
                for (int i = 0; i < _names.Count; i++)
                {
                    if (!_multipart)
                    {
                        Write(s, (i > 0 ? "&" : "") + WebUtility.UrlEncode(_names[i]) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(_values[i])));
                        continue;
                    }
                    string disposition = "form-data; name=\"" + _names[i] + "\"" + (_fileNames[i] != null ? "; filename=\"" + _fileNames[i] + "\"" : "");
                    Write(s, "--" + _boundary + "\r\nContent-Type: " + _types[i] + "\r\nContent-disposition: " + disposition + "\r\n\r\n");
                    s.Write(_values[i], 0, _values[i].Length);
                    Write(s, "\r\n");
                }
                if (_multipart)
                {
                    Write(s, "--" + _boundary + "--\r\n");
                }
                return s.ToArray();
            }
        }

        private static void Write(MemoryStream s, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            s.Write(bytes, 0, bytes.Length);
        }
    }
}
