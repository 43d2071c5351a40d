// Stand-in for UnityEngine's Screen (plain C#, no display): a size that the host or a test sets (default 1280 x 720).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        public static void SetSize(int w, int h)
        {
            width = w;
            height = h;
        }
    }
}
