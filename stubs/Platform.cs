// Stand-in for Unity's platform services: touch input fed by the host, the screen, the application,
// quality settings, the debug console and the immediate-mode GUI labels.

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        // Not Unity's: the host's feed. The host puts here the touches of the coming frame.
        public static System.Collections.Generic.List<Touch> touches = new System.Collections.Generic.List<Touch>();

        public static int touchCount => touches.Count;

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        // The window, 1920x1080 at start; SetResolution changes it.
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        // The display's resolution, which does not change.
        public static Resolution currentResolution
        {
            get
            {
                Resolution resolution = new Resolution();
                resolution.width = 1920;
                resolution.height = 1080;
                return resolution;
            }
        }

        // fullscreen is ignored.
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        // This machine's network state.
        public static NetworkReachability internetReachability =>
            System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable()
                ? NetworkReachability.ReachableViaLocalAreaNetwork
                : NetworkReachability.NotReachable;

        // Prints the address instead of opening it.
        public static void OpenURL(string url)
        {
            System.Console.WriteLine("Open URL: " + url);
        }
    }

    public static class QualitySettings
    {
        private static int qualityLevel = 0;

        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; } = 0;

        public static void SetQualityLevel(int index)
        {
            qualityLevel = index;
        }

        public static int GetQualityLevel()
        {
            return qualityLevel;
        }
    }

    public static class Debug
    {
        private static string Text(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        public static void Log(object message)
        {
            System.Console.Out.WriteLine(Text(message));
        }

        public static void LogError(object message)
        {
            System.Console.Out.WriteLine("Error: " + Text(message));
        }

        // The message, then the first line of the stack trace (where it was thrown), if any.
        public static void LogException(System.Exception exception)
        {
            System.Console.Out.WriteLine("Exception: " + exception.Message);
            string trace = exception.StackTrace;
            if (!string.IsNullOrEmpty(trace))
            {
                string first = trace.Split('\n')[0].Trim();
                System.Console.Out.WriteLine(first);
            }
        }
    }

    public static class GUI
    {
        // Not Unity's: the texts of this frame's labels. The host clears it before each frame's
        // OnGUI and shows it in its `show` command.
        public static System.Collections.Generic.List<string> labels = new System.Collections.Generic.List<string>();

        public static void Label(Rect position, string text)
        {
            labels.Add(text);
        }
    }
}
