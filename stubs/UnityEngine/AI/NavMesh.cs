// Stand-in for UnityEngine.AI navigation: the nav mesh is everywhere, agents walk straight (level) to their destination
// and keep out of each other.
using System;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Always reports a hit at the source point itself and ignores maxDistance and areaMask.
        /// Unity returns false when no nav mesh lies within maxDistance, and otherwise moves the
        /// hit onto the mesh.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float angularSpeed = 120f;
        public float stoppingDistance;
        public float baseOffset;
        public float radius = 0.5f;
        public bool isStopped;

        Vector3 m_Destination;
        bool m_HasPath;
        float m_AppliedOffset;

        /// <summary>
        /// Returns true for any target once the agent is active and enabled. Unity returns false
        /// when the destination cannot be placed on the nav mesh.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            m_Destination = target;
            m_HasPath = true;
            return true;
        }

        void OnEnable() => m_AppliedOffset = baseOffset;

        void OnDisable() => m_HasPath = false;

        void Update()
        {
            Transform t = transform;
            Vector3 pos = t.position, start = pos;
            if (baseOffset != m_AppliedOffset)
            {
                pos.y += baseOffset - m_AppliedOffset;
                m_AppliedOffset = baseOffset;
            }
            float dt = Time.deltaTime;
            if (m_HasPath && !isStopped && dt > 0f)
            {
                Vector3 to = new Vector3(m_Destination.x - pos.x, 0f, m_Destination.z - pos.z);
                float dist = to.magnitude, move = Math.Min(speed * dt, dist - stoppingDistance);
                if (move > 0f)
                {
                    Vector3 dir = to / dist;
                    pos += dir * move;
                    Quaternion look = Quaternion.LookRotation(dir);
                    float angle = Quaternion.Angle(t.rotation, look), turn = angularSpeed * dt;
                    t.rotation = angle <= turn ? look : Quaternion.Slerp(t.rotation, look, turn / angle);
                }
            }
            // On its way it keeps out of the other agents, as Unity's avoidance steers it around them.
            if (m_HasPath)
                foreach (NavMeshAgent other in FindObjectsOfType<NavMeshAgent>())
                {
                    Vector3 off = new Vector3(pos.x - other.transform.position.x, 0f, pos.z - other.transform.position.z);
                    float gap = radius + other.radius;
                    if (other == this || !other.isActiveAndEnabled || off.sqrMagnitude >= gap * gap) continue;
                    Vector3 away = off == Vector3.zero ? -t.forward : off.normalized;
                    pos += away * gap - off;
                }
            if (pos != start) t.position = pos;
        }
    }
}
