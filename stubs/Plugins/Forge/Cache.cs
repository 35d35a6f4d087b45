// Stand-in for Forge Networking classic's Cache (offline: a local key/value store).
using System;
using System.Collections.Generic;

namespace BeardedManStudios.Network
{
    public static class Cache
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static readonly Dictionary<string, List<Action<object>>> waiting = new Dictionary<string, List<Action<object>>>();

        public static void Set<T>(string key, T value)
        {
            values[key] = value;
            List<Action<object>> callbacks;
            if (!waiting.TryGetValue(key, out callbacks))
                return;
            waiting.Remove(key);
            foreach (Action<object> callback in callbacks)
                callback(value);
        }

        // Calls back with the stored value, or once it is set.
        public static void Request<T>(string key, Action<object> callback)
        {
            object value;
            if (values.TryGetValue(key, out value))
            {
                callback(value);
                return;
            }
            List<Action<object>> callbacks;
            if (!waiting.TryGetValue(key, out callbacks))
                waiting[key] = callbacks = new List<Action<object>>();
            callbacks.Add(callback);
        }
    }
}
