// Stand-in for UnityEngine.LineRenderer and TrailRenderer: plain state, nothing is drawn.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = { Vector3.zero, Vector3.forward };
        [SerializeField] Gradient m_Gradient = new Gradient();
        public float startWidth = 1f;
        public float endWidth = 1f;
        /// <summary>
        /// Kept apart from the gradient here, so setting them leaves colorGradient unchanged, while
        /// in Unity startColor and endColor read and write the ends of colorGradient.
        /// </summary>
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value < 0 ? 0 : value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }

        public Gradient colorGradient { get { return m_Gradient.Copy(); } set { m_Gradient = value.Copy(); } }
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField] Gradient m_Gradient = new Gradient();
        public float time = 5f;

        public Gradient colorGradient { get { return m_Gradient.Copy(); } set { m_Gradient = value.Copy(); } }

        public void Clear() { }
    }
}
