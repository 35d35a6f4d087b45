// Stand-in for UnityEngine.Animator, Animation and AvatarIKGoal: parameters kept, nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    public class Animation : Behaviour { }

    public class Animator : Behaviour
    {
        public float speed = 1f;

        readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        readonly List<string> m_Layers = new List<string> { "Base Layer" };

        public static int StringToHash(string name) => Shader.PropertyToID(name);

        /// <summary>
        /// Any id is stored, so a parameter that no controller defines still reads back. Unity only
        /// sets parameters that its controller defines and logs a warning for others.
        /// </summary>
        public void SetFloat(int id, float value) { m_Floats[id] = value; }
        public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
        public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }

        public void SetInteger(int id, int value) { m_Ints[id] = value; }
        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }

        // A trigger is a bool that stays set: no transition consumes it here.
        public void SetBool(int id, bool value) { m_Bools[id] = value; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetTrigger(int id) { SetBool(id, true); }
        public void SetTrigger(string name) { SetBool(name, true); }

        /// <summary>
        /// Does nothing here, so no state changes. In Unity it switches the layer to the named
        /// state.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { }

        // With no controller to read, every layer asked for exists, numbered in order of asking.
        public int GetLayerIndex(string layerName)
        {
            int i = m_Layers.IndexOf(layerName);
            if (i < 0) { m_Layers.Add(layerName); i = m_Layers.Count - 1; }
            return i;
        }

        public void SetLayerWeight(int layerIndex, float weight) { }
        public void SetLookAtWeight(float weight) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
    }
}
