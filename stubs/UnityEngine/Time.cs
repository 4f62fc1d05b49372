// Stand-in for the Unity engine (UnityEngine): Time, Input and KeyCode, set by the Host's frames.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        internal static bool down, up;
        public static Vector3 mousePosition { get; internal set; }
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        internal static KeyCode? key;
        public static bool GetKeyDown(KeyCode k) => key == k;
    }

    public enum KeyCode { Escape }
}
