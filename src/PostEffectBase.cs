/*
 * Base for camera post effects that builds a Material from the assigned shader the first time
 * _Material is read.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(Camera))]

public class PostEffectBase : MonoBehaviour
{
    public Shader shader;
    private Material _material = null;


    public Material _Material
    {
        get
        {
            // The build is retried on every access while the result is null, for example with a
            // missing or unsupported shader.
            if (_material == null)
            {
                _material = GenerateMaterial(shader);
            }

            return _material;
        }
    }

    protected Material GenerateMaterial(Shader shader)
    {
        if (shader == null)
        {
            return null;
        }
        if (!shader.isSupported)
        {
            return null;
        }

        Material m = new Material(shader);
        // DontSave keeps this runtime material from being saved with the scene in edit mode.
        m.hideFlags = HideFlags.DontSave;
        if (m)
            return m;

        return null;
    }
}
