// Stand-in for the Unity engine's scene manager. Scenes themselves are engine data and are not written here:
// loading one tears down the current scene's objects and records the new scene's name.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string sceneName = "";

        public static Scene GetActiveScene() => new Scene { name = sceneName };

        // At the end of the current frame (at once outside a frame): every root object except those given to
        // DontDestroyOnLoad is destroyed (OnDisable/OnDestroy run), and the name is recorded.
        public static void LoadScene(string sceneName)
        {
            if (Host.inFrame) Host.pendingScene = sceneName;
            else Host.LoadNow(sceneName);
        }
    }
}
