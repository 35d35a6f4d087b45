// Stand-in for Standard Assets' CrossPlatformInputManager: a registry of virtual axes that falls back to UnityEngine.Input.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

        public static bool AxisExists(string name) { return axes.ContainsKey(name); }

        /// <summary>
        /// This stub silently replaces a name that is already registered. The Standard Assets
        /// version logs an error and keeps the first axis.
        /// </summary>
        public static void RegisterVirtualAxis(VirtualAxis axis) { axes[axis.name] = axis; }

        public static void UnRegisterVirtualAxis(string name) { axes.Remove(name); }

        public static float GetAxis(string name)
        {
            VirtualAxis axis;
            return axes.TryGetValue(name, out axis) ? axis.GetValue : Input.GetAxis(name);
        }

        public static float GetAxisRaw(string name)
        {
            VirtualAxis axis;
            return axes.TryGetValue(name, out axis) ? axis.GetValue : Input.GetAxisRaw(name);
        }

        public class VirtualAxis
        {
            float value;

            public VirtualAxis(string name) { this.name = name; }

            public string name { get; private set; }

            public float GetValue { get { return value; } }

            public void Update(float value) { this.value = value; }
        }
    }
}
