// Stand-in for UnityEngine's Camera: perspective and orthographic projection with Unity's conventions (looks along
// its transform's +z, screen origin bottom-left, screen z = distance along the view axis); rendering does nothing.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.CompareTag("MainCamera"))
                        return c;
                }
                return null;
            }
        }

        float TargetWidth
        {
            get { return targetTexture != null ? targetTexture.width : Screen.width; }
        }

        float TargetHeight
        {
            get { return targetTexture != null ? targetTexture.height : Screen.height; }
        }

        public int pixelWidth
        {
            get { return (int)(TargetWidth * rect.width); }
        }

        public int pixelHeight
        {
            get { return (int)(TargetHeight * rect.height); }
        }

        /// <summary>
        /// This is read-only and always the pixel rect's ratio, whereas Unity's aspect can also be
        /// set.
        /// </summary>
        public float aspect
        {
            get { return (float)pixelWidth / pixelHeight; }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 p = Quaternion.Inverse(t.rotation) * (position - t.position);
            float halfHeight = orthographic ? orthographicSize : p.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector3(0.5f + 0.5f * p.x / (halfHeight * aspect), 0.5f + 0.5f * p.y / halfHeight, p.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographic ? orthographicSize : position.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 p = new Vector3((2f * position.x - 1f) * halfHeight * aspect, (2f * position.y - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * p;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth + rect.x * TargetWidth, v.y * pixelHeight + rect.y * TargetHeight, v.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3((position.x - rect.x * TargetWidth) / pixelWidth, (position.y - rect.y * TargetHeight) / pixelHeight, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }

        // The ray starts on the near plane; orthographic rays run along the view axis.
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, orthographic ? transform.forward : origin - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return ViewportPointToRay(ScreenToViewportPoint(position));
        }

        /// <summary>
        /// Nothing is drawn here, whereas Unity renders the camera once with the replacement
        /// shader.
        /// </summary>
        public void RenderWithShader(Shader shader, string replacementTag)
        {
        }

        /// <summary>
        /// Nothing is kept here, so later renders are unaffected and ResetReplacementShader has
        /// nothing to undo, whereas Unity's camera keeps the replacement shader until it is reset.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag)
        {
        }

        public void ResetReplacementShader()
        {
        }
    }
}
