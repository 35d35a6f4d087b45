// Stand-in for Forge Networking classic's Cache: a key/value store kept by the server (offline, by
// the local peer); a client's Request asks the server, which answers once the key has a value.
using System;
using System.Collections.Generic;

namespace BeardedManStudios.Network
{
    public static class Cache
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static readonly Dictionary<string, List<Action<object>>> waiting = new Dictionary<string, List<Action<object>>>();
        // The server's clients waiting for a key; a client's callbacks waiting for the server's answer.
        static readonly Dictionary<string, List<Link>> asked = new Dictionary<string, List<Link>>();
        static readonly Dictionary<string, List<Action<object>>> requested = new Dictionary<string, List<Action<object>>>();

        public static void Set<T>(string key, T value)
        {
            values[key] = value;
            List<Link> links;
            if (asked.TryGetValue(key, out links))
            {
                asked.Remove(key);
                foreach (Link link in links)
                    link.Send(Kind.CacheValue, key, value);
            }
            Call(waiting, key, value);
        }

        // Calls back with the stored value, or once it is set.
        public static void Request<T>(string key, Action<object> callback)
        {
            NetWorker socket = Networking.PrimarySocket;
            if (socket != null && !socket.IsServer)
            {
                Add(requested, key, callback);
                socket.Send(Kind.CacheRequest, key);
                return;
            }
            object value;
            if (values.TryGetValue(key, out value))
            {
                callback(value);
                return;
            }
            Add(waiting, key, callback);
        }

        internal static void Asked(Link from, string key)
        {
            object value;
            if (values.TryGetValue(key, out value))
                from.Send(Kind.CacheValue, key, value);
            else
                Add(asked, key, from);
        }

        internal static void Answered(string key, object value)
        {
            Call(requested, key, value);
        }

        static void Add<T>(Dictionary<string, List<T>> lists, string key, T item)
        {
            List<T> list;
            if (!lists.TryGetValue(key, out list))
                lists[key] = list = new List<T>();
            list.Add(item);
        }

        static void Call(Dictionary<string, List<Action<object>>> lists, string key, object value)
        {
            List<Action<object>> callbacks;
            if (!lists.TryGetValue(key, out callbacks))
                return;
            lists.Remove(key);
            foreach (Action<object> callback in callbacks)
                callback(value);
        }
    }
}
