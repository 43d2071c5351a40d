// Stand-in for the Highlighting System plug-in (no rendering): HighlightableObject holds its
// highlight state, HighlightingEffect the blur settings of the camera's highlight pass.
using UnityEngine;

public class HighlightableObject : MonoBehaviour
{
    private bool _constantly;
    private bool _flashing;
    private Color _constantColor;

    public void ConstantOn(Color color)
    {
        _constantColor = color;
        _constantly = true;
    }

    public void ConstantOnImmediate()
    {
        _constantly = true;
    }

    public void ConstantOffImmediate()
    {
        _constantly = false;
    }

    public void FlashingOn()
    {
        _flashing = true;
    }

    public void FlashingOff()
    {
        _flashing = false;
    }
}

public class HighlightingEffect : MonoBehaviour
{
    public float blurMinSpread;

    public float blurSpread;

    public float _blurIntensity;
}
