// Stand-in for UnityEngine.GameObject: components, active state, tag, layer, finding, messages.
using System;
using UnityEngine.StandIn;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> comps = new List<Component>();
        internal Transform tr;
        internal bool activeField = true, keep, asset, pending, dying;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Engine.Created(this);
            tr = (Transform)Engine.AddRaw(this, typeof(Transform));
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform => tr;
        /// <summary>
        /// Any string is accepted as a tag here, whether it is set, passed to CompareTag or used in
        /// the tag finds. Unity rejects a tag that is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// No range check is made on layer here, whereas Unity allows only layers 0 to 31 and logs
        /// an error for any other value.
        /// </summary>
        public int layer { get; set; }
        public GameObject gameObject => this;
        public bool activeSelf => activeField;
        public bool activeInHierarchy => activeField && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeField == value) return;
            activeField = value;
            Engine.Refresh(this, true);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && GetComponent(need) == null) AddComponent(need);
            if (type == typeof(Transform)) return tr;
            Component c = Engine.AddRaw(this, type);
            if (c is Behaviour b) Engine.Sync(b);
            return c;
        }

        public T GetComponent<T>() { foreach (Component c in comps) if (c is T t && !c.dead) return t; return default; }
        public Component GetComponent(Type type) { foreach (Component c in comps) if (type.IsInstanceOfType(c) && !c.dead) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (Component c in comps) if (c is T t && !c.dead) l.Add(t); return l.ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(this, includeInactive, l, true);
            return l.Count > 0 ? l[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            Collect(this, includeInactive, l, false);
            return l.ToArray();
        }
        static bool Collect<T>(GameObject g, bool inactive, List<T> l, bool first)
        {
            if (!inactive && !g.activeInHierarchy) return false;
            foreach (Component c in g.comps)
                if (c is T t && !c.dead) { l.Add(t); if (first) return true; }
            for (int i = 0; i < g.tr.childCount; i++)
                if (Collect(g.tr.GetChild(i).gameObject, inactive, l, first) && first) return true;
            return false;
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = tr; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy) { T c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            bool rootOnly = name.StartsWith("/");
            string[] parts = name.TrimStart('/').Split('/');
            string rest = string.Join("/", parts, 1, parts.Length - 1);
            foreach (GameObject g in Engine.SceneObjects())
            {
                if (g.name != parts[0] || !g.activeInHierarchy || (rootOnly && g.tr.parent != null)) continue;
                if (parts.Length == 1) return g;
                Transform t = g.tr.Find(rest);
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject g in Engine.SceneObjects()) if (g.tag == tag && g.activeInHierarchy) return g;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (GameObject g in Engine.SceneObjects()) if (g.tag == tag && g.activeInHierarchy) l.Add(g);
            return l.ToArray();
        }
    }
}
