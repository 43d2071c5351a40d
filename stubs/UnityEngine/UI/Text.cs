// Stand-in for UnityEngine.UI's Text (no font): the string, and a preferred height worked out from
// the font size, the line spacing and the rect width, taking a full-width glyph as fontSize wide and
// any other as half that.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text = "";

        public int fontSize = 14;

        public float lineSpacing = 1f;

        public float preferredHeight
        {
            get
            {
                if (string.IsNullOrEmpty(text))
                {
                    return 0f;
                }
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int lines = 0;
                foreach (string line in text.Split('\n'))
                {
                    lines++;
                    float x = 0f;
                    foreach (char c in line)
                    {
                        float w = c < 0x1100 ? fontSize * 0.5f : fontSize;
                        if (width > 0f && x > 0f && x + w > width)
                        {
                            lines++;
                            x = 0f;
                        }
                        x += w;
                    }
                }
                return lines * fontSize * lineSpacing;
            }
        }
    }
}
