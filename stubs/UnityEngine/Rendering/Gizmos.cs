// Stand-in for UnityEngine.Gizmos and Graphics: editor gizmos and blits that keep their colour and draw nothing.
namespace UnityEngine
{
    public static class Gizmos
    {
        private static Color s_Color = Color.white;

        static Gizmos()
        {
            EngineLoop.AfterReset += () => s_Color = Color.white;
        }

        public static Color color
        {
            get { return s_Color; }
            set { s_Color = value; }
        }

        /// <summary>
        /// These calls draw nothing; Unity's Gizmos draw in the Scene view and Graphics.Blit copies
        /// into dest.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawMesh(Mesh mesh)
        {
        }

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }
}
