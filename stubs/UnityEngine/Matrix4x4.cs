// Stands in for the Unity engine: a 4x4 transformation matrix (translation, rotation, scale).
namespace UnityEngine
{
    public struct Matrix4x4
    {
        private Vector3 translation;
        private Quaternion rotation;
        private Vector3 scale;

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            return new Matrix4x4 { translation = pos, rotation = q, scale = s };
        }

        public Vector3 MultiplyPoint(Vector3 point)
        {
            return translation + rotation * Vector3.Scale(scale, point);
        }
    }
}
