// Stand-in for the Unity engine (UnityEngine): Debug logging, quiet unless Host.LogEnabled.
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { if (Host.LogEnabled) System.Console.WriteLine(message); }
        public static void LogError(object message) { if (Host.LogEnabled) System.Console.Error.WriteLine("Error: " + message); }
    }
}
