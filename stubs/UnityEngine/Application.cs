// Stands in for Unity's Application, Screen, Debug (to standard error) and WWW.EscapeURL.
using System;
using System.IO;
using System.Net;

namespace UnityEngine {
    public enum RuntimePlatform { LinuxPlayer = 13 }

    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3 }

    public static class Application {
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        /// <summary>The StreamingAssets folder copied beside the program.</summary>
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>Where PlayerPrefs keeps its file; the host or a test may move it.</summary>
        public static string persistentDataPath { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-saves");
        /// <summary>Tells the host to stop (Host.quitRequested).</summary>
        public static void Quit() => Host.quitRequested = true;
    }

    public static class Screen {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static Rect safeArea => new Rect(0f, 0f, width, height);

        public static void SetResolution(int width, int height, bool fullscreen) {
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>Writes to Console.Error at each call, so a redirected error stream gets it.</summary>
    public static class Debug {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public class WWW {
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }
}
