// Stand-ins for UnityEngine.Time, Application, Screen and Debug (virtual time, log to standard output).
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public static class Time
    {
        internal const float Frame = 1f / 60f;
        internal static double timeD, unscaledD, fixedD;
        internal static bool inFixed;
        static float scale = 1f, dt;

        public static float timeScale { get => scale; set => scale = Math.Max(0f, value); }
        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float unscaledDeltaTime { get; private set; }
        public static float time => (float)(inFixed ? fixedD : timeD);
        public static float realtimeSinceStartup => (float)unscaledD;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        /// <summary>
        /// Each frame adds a fixed 1/60 second, scaled by timeScale, whatever real time has passed
        /// and whatever targetFrameRate is set to. realtimeSinceStartup therefore counts these
        /// virtual frames rather than the real clock, unlike Unity.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Frame;
            dt = Frame * scale;
            timeD += dt;
            unscaledD += Frame;
        }

        internal static void Reset()
        {
            timeD = unscaledD = fixedD = 0;
            inFixed = false;
            scale = 1f; dt = 0f;
            unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        // The platform the game is built for: an Android game, whose Google Play and ad plug-ins are stood in for.
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static string version { get; set; } = "1.0";
        public static int targetFrameRate { get; set; } = -1;

        // The machine's user-interface language, as Unity reads it on a desktop: the language of the
        // locale (LC_ALL, else LC_MESSAGES, else LANG), e.g. de_DE.UTF-8 is German; none known is Unknown.
        public static SystemLanguage systemLanguage
        {
            get
            {
                string locale = "";
                foreach (string name in new[] { "LC_ALL", "LC_MESSAGES", "LANG" })
                    if (string.IsNullOrEmpty(locale)) locale = Environment.GetEnvironmentVariable(name) ?? "";
                string[] parts = locale.Split('_', '.', '@');
                string code = parts[0].ToLowerInvariant();
                if (code == "zh")
                    return parts.Length > 1 && Array.IndexOf(new[] { "TW", "HK", "MO" }, parts[1].ToUpperInvariant()) >= 0 ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                if (code == "nb" || code == "nn") code = "no";
                int i = Array.IndexOf(LanguageCodes, code);
                return i < 0 ? SystemLanguage.Unknown : (SystemLanguage)i;
            }
        }

        // ISO 639-1 codes in SystemLanguage's order, Afrikaans to Vietnamese.
        static readonly string[] LanguageCodes = { "af", "ar", "eu", "be", "bg", "ca", "zh", "cs", "da", "nl", "en", "et",
            "fo", "fi", "fr", "de", "el", "he", "hu", "is", "id", "it", "ja", "ko", "lv", "lt", "no", "pl", "pt", "ro", "ru",
            "sh", "sk", "sl", "es", "sv", "th", "tr", "uk", "vi" };
        /// <summary>
        /// Unity opens the URL in a browser, while this stub only logs it.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.Quit();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen is fixed at 1920 by 1080 here, unlike Unity, which reports the actual screen
        /// or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Debug
    {
        static string Text(object m) => m == null ? "Null" : m.ToString();

        public static void Log(object message) => Engine.Write(Text(message), null);
        /// <summary>
        /// The context object is dropped here, whereas in Unity it links the message to that object
        /// in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Engine.Write("WARNING: " + Text(message), null);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Engine.Write("ERROR: " + Text(message), null);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) =>
            Engine.Write("ERROR: " + exception.GetType().Name + ": " + exception.Message, exception.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }
}
