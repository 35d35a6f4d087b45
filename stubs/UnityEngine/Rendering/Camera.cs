// Stand-in for UnityEngine.Camera, Light and QualitySettings: plain state, nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        // Pinhole projection: pixels from the bottom left, z the depth along the camera's forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            Vector3 f = t.forward, u = t.up, r = Vector3.Cross(u, f);
            float z = Vector3.Dot(d, f);
            float half = Screen.height * 0.5f;
            float scale = half / (Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z);
            return new Vector3(Screen.width * 0.5f + Vector3.Dot(d, r) * scale, half + Vector3.Dot(d, u) * scale, z);
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public static class QualitySettings
    {
        public static float shadowDistance = 150f;
    }
}
