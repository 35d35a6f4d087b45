// Stand-in for UnityEngine.ParticleSystem with its main and emission modules: values kept, nothing is emitted.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        // Modules are views: writing through a copy changes the system, as in Unity.
        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
            public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }
            public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
        }

        /// <summary>
        /// Only a constant: Unity's MinMaxCurve can also hold two constants or one or two curves,
        /// with a mode choosing between them.
        /// </summary>
        [Serializable]
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        /// <summary>
        /// Only one colour: Unity's MinMaxGradient can also hold two colours or gradients, chosen
        /// by a mode.
        /// </summary>
        [Serializable]
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }
}
