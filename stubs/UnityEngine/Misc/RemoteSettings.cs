// Stand-in for UnityEngine.RemoteSettings: no remote values.
namespace UnityEngine
{
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        // Never raised: no remote settings ever arrive.
        public static event UpdatedEventHandler Updated { add { } remove { } }

        public static int GetInt(string key, int defaultValue = 0) { return defaultValue; }
        public static float GetFloat(string key, float defaultValue = 0f) { return defaultValue; }
    }
}
