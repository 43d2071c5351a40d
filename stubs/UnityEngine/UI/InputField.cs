// Stand-in for UnityEngine.UI's InputField: the text typed into it.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public string text = "";
    }
}
