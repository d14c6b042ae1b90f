/*
 * Logs the scene name and starts an asynchronous load, returning Unity's AsyncOperation so callers
 * can yield on it or read its progress.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MainApp.Scripts.Common
{
    public static class SceneResourcesManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Debug.Log("LoadSceneAsync " + sceneName);
            return SceneManager.LoadSceneAsync(sceneName, mode);
        }
    }
}
