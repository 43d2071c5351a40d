// Stand-in for the Highlighting System plug-in (no rendering): HighlightableObject's highlight calls do
// nothing; HighlightingEffect holds the blur settings of the camera's highlight pass.
using UnityEngine;

public class HighlightableObject : MonoBehaviour
{
    public void ConstantOn(Color color)
    {
    }

    public void ConstantOnImmediate()
    {
    }

    public void ConstantOffImmediate()
    {
    }

    public void FlashingOn()
    {
    }

    public void FlashingOff()
    {
    }
}

public class HighlightingEffect : MonoBehaviour
{
    public float blurMinSpread;

    public float blurSpread;

    public float _blurIntensity;
}
