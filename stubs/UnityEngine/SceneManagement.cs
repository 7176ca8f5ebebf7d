// Stand-in for the Unity engine's scene manager: the active scene's name and the sceneLoaded
// event. Loading a scene by name makes it active and raises sceneLoaded; the host builds the
// scene's objects itself.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static Scene _activeScene;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return _activeScene;
        }

        public static void LoadScene(string sceneName)
        {
            _activeScene = new Scene { name = sceneName };
            sceneLoaded?.Invoke(_activeScene, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            _activeScene = default(Scene);
            sceneLoaded = null;
        }
    }
}
