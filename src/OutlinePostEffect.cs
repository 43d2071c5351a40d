/*
 * Draws an outline around objects on the layer named "8". A helper camera parented to this one
 * renders those objects with outlineShader into a downsampled mask before each frame;
 * OnRenderImage blurs the mask, and the material's second pass combines blur, mask and
 * outlineColor with the camera image. The helper camera is rebuilt in Awake, kept in step with
 * this component's enable state, and destroyed with it together with the mask texture.
 */
using UnityEngine;

public class OutlinePostEffect : PostEffectBase
{
    private Camera mainCam;
    private Camera additionalCam;
    private RenderTexture renderTexture;

    public Shader outlineShader;
    /// <summary>
    /// Right shift on pixel sizes: 1 halves each side (1920 becomes 960), 2 quarters it.
    /// </summary>
    public int downSample;
    /// <summary>
    /// Extra blur rounds after the first; each round is a vertical then a horizontal pass, so 2
    /// gives 6 blits.
    /// </summary>
    public int iteration;
    public Color outlineColor = Color.green;
    public float samplerScale = 0.01f;

    void Awake()
    {
        InitAdditionalCam();
    }

    void InitAdditionalCam()
    {
        mainCam = GetComponent<Camera>();
        if (mainCam == null)
        {
            return;
        }

        // Removes any existing child of that name, so only the newly created camera remains under
        // this one.
        Transform addtional = transform.FindChild("additionalCam");
        if (addtional != null)
        {
            DestroyImmediate(addtional.gameObject);
        }

        GameObject camGameobj = new GameObject("additionalCam");
        additionalCam = camGameobj.AddComponent<Camera>();
        SetAdditionalCam();
    }

    void SetAdditionalCam()
    {
        if (additionalCam)
        {
            additionalCam.transform.parent = mainCam.transform;
            additionalCam.transform.localPosition = Vector3.zero;
            additionalCam.transform.localRotation = Quaternion.identity;
            additionalCam.transform.localScale = Vector3.one;
            additionalCam.farClipPlane = mainCam.farClipPlane;
            additionalCam.nearClipPlane = mainCam.nearClipPlane;
            additionalCam.fieldOfView = mainCam.fieldOfView;
            // Always orthographic, with the main camera's size and clip planes, so its image lines
            // up with an orthographic main camera.
            additionalCam.orthographic = true;
            additionalCam.orthographicSize = mainCam.orthographicSize;

            additionalCam.backgroundColor = Color.clear;
            additionalCam.clearFlags = CameraClearFlags.SolidColor;
            // Sees only the layer named "8", clears to transparent, and with depth -999 draws
            // before other cameras; the mask texture is allocated here only once.
            additionalCam.cullingMask = 1 << LayerMask.NameToLayer("8");
            additionalCam.depth = -999;
            if (renderTexture == null)
                renderTexture = RenderTexture.GetTemporary(additionalCam.pixelWidth >> downSample, additionalCam.pixelHeight >> downSample, 0);
        }
    }

    void OnEnable()
    {
        SetAdditionalCam();
        additionalCam.enabled = true;
    }

    void OnDisable()
    {
        additionalCam.enabled = false;
    }

    void OnDestroy()
    {
        if (renderTexture)
        {
            RenderTexture.ReleaseTemporary(renderTexture);
        }
        DestroyImmediate(additionalCam.gameObject);
    }

    void OnPreRender()
    {
        if (additionalCam.enabled)
        {
            if (renderTexture != null)
            {
                // Reallocates the mask when the screen size changes, since it was first sized from
                // the helper camera.
                if (renderTexture.width != Screen.width >> downSample || renderTexture.height != Screen.height >> downSample)
                {
                    RenderTexture.ReleaseTemporary(renderTexture);
                    renderTexture = RenderTexture.GetTemporary(Screen.width >> downSample, Screen.height >> downSample, 0);
                }
            }
            additionalCam.targetTexture = renderTexture;
            // An empty replacement tag draws every visible object with outlineShader.
            additionalCam.RenderWithShader(outlineShader, string.Empty);
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        // Without a material or a mask the frame is copied through unchanged.
        if (_Material && renderTexture)
        {
            RenderTexture rt1 = RenderTexture.GetTemporary(source.width >> downSample, source.height >> downSample, 0);
            RenderTexture rt2 = RenderTexture.GetTemporary(source.width >> downSample, source.height >> downSample, 0);

            //blur
            _Material.SetVector("_offsets", new Vector4(0, samplerScale, 0, 0));
            // First round: vertical then horizontal, ending in rt2, which each further round
            // refines.
            Graphics.Blit(renderTexture, rt1, _Material, 0);
            _Material.SetVector("_offsets", new Vector4(samplerScale, 0, 0, 0));
            Graphics.Blit(rt1, rt2, _Material, 0);

            for (int i = 0; i < iteration; i++)
            {
                _Material.SetVector("_offsets", new Vector4(0, samplerScale, 0, 0));
                Graphics.Blit(rt2, rt1, _Material, 0);
                _Material.SetVector("_offsets", new Vector4(samplerScale, 0, 0, 0));
                Graphics.Blit(rt1, rt2, _Material, 0);
            }
            _Material.SetTexture("_OriTex", renderTexture);
            _Material.SetTexture("_BlurTex", rt2);
            _Material.SetColor("_OutlineColor", outlineColor);
            // Pass 1 builds the final image from source, mask (_OriTex) and blur (_BlurTex); both
            // temporaries are released every frame.
            Graphics.Blit(source, destination, _Material, 1);
            RenderTexture.ReleaseTemporary(rt1);
            RenderTexture.ReleaseTemporary(rt2);
        }
        else
        {
            Graphics.Blit(source, destination);
        }
    }
}
