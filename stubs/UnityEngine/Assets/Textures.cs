// Stand-in for UnityEngine's Texture, Texture2D, RenderTexture, Sprite, ScreenCapture and Graphics: sizes as
// state, no pixels, nothing drawn.
namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public enum FilterMode
    {
        Trilinear = 2
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    // A screenshot is a blank texture of the screen's size.
    public static class ScreenCapture
    {
        public static Texture2D CaptureScreenshotAsTexture()
        {
            return new Texture2D(Screen.width, Screen.height);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.ARGB32)
        {
            this.width = width;
            this.height = height;
        }

        public bool useMipMap { get; set; }
        public int antiAliasing { get; set; }

        public bool Create()
        {
            return true;
        }

        /// <summary>
        /// Always makes a new texture, where Unity reuses pooled ones; ReleaseTemporary below frees
        /// nothing.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
        }
    }

    public class Sprite : Object
    {
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies nothing, so the destination gets no pixels.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass)
        {
        }
    }
}
