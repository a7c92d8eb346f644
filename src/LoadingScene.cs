/*
 * Loads a scene by name, passing it straight to Unity's SceneManager.
 */
using UnityEngine.SceneManagement;

namespace TileTK
{
    public static class LoadingScene
    {
        public static void LoadScene(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
