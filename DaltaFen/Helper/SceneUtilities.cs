using UnityEngine.SceneManagement;

namespace DaltaFen.Helper
{
    public static class SceneUtilities
    {
        /// <summary>
        /// Loads the named scene in place of the open ones; the engine switches scenes at the end
        /// of the frame.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
