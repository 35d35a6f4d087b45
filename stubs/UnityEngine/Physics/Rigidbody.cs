// Stand-in for UnityEngine.Rigidbody and ForceMode: velocity integrated by Physics.Simulate each fixed step.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public class Rigidbody : Component
    {
        public float mass = 1f;
        public float drag;
        public bool useGravity = true;
        public bool isKinematic;

        public Vector3 velocity { get; set; }
        /// <summary>
        /// Only stored: no step turns the body by it, while Unity rotates a body by its angular
        /// velocity.
        /// </summary>
        public Vector3 angularVelocity { get; set; }

        Vector3 m_Accel, m_DeltaV;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: m_Accel += force / mass; break;
                case ForceMode.Acceleration: m_Accel += force; break;
                case ForceMode.Impulse: m_DeltaV += force / mass; break;
                default: m_DeltaV += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);

        internal void Integrate(float dt)
        {
            Vector3 a = m_Accel, dv = m_DeltaV;
            m_Accel = m_DeltaV = Vector3.zero;
            if (isKinematic) return;
            if (useGravity) a += Physics.gravity;
            Vector3 v = (velocity + a * dt + dv) * Math.Max(0f, 1f - drag * dt);
            velocity = v;
            transform.position += v * dt;
        }

        // Moves the body out of a contact by offset, dropping the velocity that points back into it.
        internal void Push(Vector3 offset, Vector3 dir)
        {
            transform.position += offset;
            float vn = Vector3.Dot(velocity, dir);
            if (vn < 0f) velocity -= dir * vn;
        }
    }
}
