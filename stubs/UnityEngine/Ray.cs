// Stand-in for UnityEngine.Ray and UnityEngine.RaycastHit: a ray and what Physics.Raycast hit.
namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin => m_Origin;
        public Vector3 direction => m_Direction;

        public override string ToString() => $"Origin: {m_Origin}, Dir: {m_Direction}";
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the hit collider is kept, unlike Unity's point, normal and distance.
        /// </summary>
        public Collider collider { get; internal set; }
    }
}
