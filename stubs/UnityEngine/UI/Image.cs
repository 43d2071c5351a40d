// Stand-in for UnityEngine.UI's Image and RawImage (no rendering): what they show is held only.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }
}
