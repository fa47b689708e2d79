// Stands in for Unity's UnityEngine.SceneManagement: scenes are the builders the host registered (Host.RegisterScene).
namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name { get; internal set; }
        public string path => string.IsNullOrEmpty(name) ? string.Empty : "Assets/Scenes/" + name + ".unity";
    }

    public static class SceneManager {
        public static Scene GetActiveScene() => new Scene { name = Host.activeScene ?? string.Empty };

        /// <summary>
        /// At the end of the frame (the next one, when called between frames): every object but the
        /// DontDestroyOnLoad ones goes, then the scene's builder runs. A path ".../Game.unity" names "Game".
        /// </summary>
        public static void LoadScene(string sceneName) => Host.RequestLoad(sceneName);
    }
}
