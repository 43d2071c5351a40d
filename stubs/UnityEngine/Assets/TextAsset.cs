// Stand-in for UnityEngine's TextAsset: the text of a .json or .txt file under Resources/.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string _text;

        public TextAsset(string text)
        {
            _text = text;
        }

        public string text
        {
            get { return _text; }
        }
    }
}
