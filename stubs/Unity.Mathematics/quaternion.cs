// Stand-in for Unity.Mathematics' quaternion (namespace Unity.Mathematics): the identity and its conversion to the engine's Quaternion.
namespace Unity.Mathematics
{
    public struct quaternion
    {
        private readonly float x, y, z, w;

        public quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static readonly quaternion identity = new quaternion(0f, 0f, 0f, 1f);

        public static implicit operator UnityEngine.Quaternion(quaternion q) => new UnityEngine.Quaternion(q.x, q.y, q.z, q.w);
    }
}
