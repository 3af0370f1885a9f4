// Stand-in for UnityEngine.Cursor (+ CursorLockMode): the mouse cursor's visibility and lock state.
namespace UnityEngine
{
    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2,
    }

    public class Cursor
    {
        private static bool s_Visible = true;
        private static CursorLockMode s_LockState = CursorLockMode.None;

        static Cursor()
        {
            EngineLoop.AfterReset += () =>
            {
                s_Visible = true;
                s_LockState = CursorLockMode.None;
            };
        }

        public static bool visible
        {
            get { return s_Visible; }
            set { s_Visible = value; }
        }

        public static CursorLockMode lockState
        {
            get { return s_LockState; }
            // The mode is only stored here, unlike Unity, which locks or confines the real cursor.
            set { s_LockState = value; }
        }
    }
}
