// Stand-in for UnityEngine.Vector3Int: a 3D int vector.
namespace UnityEngine
{
    /// <summary>
    /// Three ints, converting implicitly to Vector3.
    /// </summary>
    public struct Vector3Int
    {
        public int x;
        public int y;
        public int z;

        public Vector3Int(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator Vector3(Vector3Int v) => new Vector3(v.x, v.y, v.z);

        public override string ToString() => $"({x}, {y}, {z})";
    }
}
