// Stand-in for the Unity engine (UnityEngine): Application (data folder and language the host can set, OpenURL and Quit recorded), SystemLanguage.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string dataPath = Path.Combine(Path.GetTempPath(), "HitUp");
        // The folder for saved files; the host (tests) may point it elsewhere. Made when read.
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(dataPath); return dataPath; }
            set { dataPath = value; }
        }
        // Every address passed to OpenURL, in order.
        public static readonly List<string> OpenedURLs = new List<string>();
        public static void OpenURL(string url) => OpenedURLs.Add(url);
        // Whether the app was told to quit; nothing stops, the host reads it.
        public static bool HasQuit { get; internal set; }
        public static void Quit() => HasQuit = true;
        // The device language; the host may set it.
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }
}
