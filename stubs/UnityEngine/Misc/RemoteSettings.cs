// Stand-in for UnityEngine.RemoteSettings and Handheld: no remote values, no device.
namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        // Never raised: no remote settings ever arrive.
        public static event UpdatedEventHandler Updated { add { } remove { } }

        public static int GetInt(string key, int defaultValue = 0) { return defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return defaultValue; }
        public static bool GetBool(string key, bool defaultValue = false) { return defaultValue; }
    }

    public static class Handheld
    {
        public static void Vibrate() { }
    }
}
