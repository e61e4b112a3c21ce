// Stand-in for UnityEngine.Mesh: a data holder for vertices, UVs and per-submesh triangles.
// Nothing renders it; bounds are computed from the vertices on request.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Mesh : Object
    {
        private Vector3[] meshVertices = new Vector3[0];
        private readonly Dictionary<int, Vector2[]> uvChannels = new Dictionary<int, Vector2[]>();
        private List<int[]> subMeshes = new List<int[]> { new int[0] };

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get { return (Vector3[])this.meshVertices.Clone(); }
            set { this.meshVertices = (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return this.uvChannels.TryGetValue(0, out Vector2[] uvs) ? (Vector2[])uvs.Clone() : new Vector2[0]; }
            set { this.uvChannels[0] = (Vector2[])value.Clone(); }
        }

        /// <summary>Setting it makes one submesh of all the indices, as in Unity.</summary>
        public int[] triangles
        {
            get { return this.subMeshes.SelectMany(t => t).ToArray(); }
            // Assigning leaves bounds unchanged here, while Unity recomputes them, and any indices
            // are taken, while Unity rejects a count not divisible by 3 or an index past the
            // vertex count.
            set { this.subMeshes = new List<int[]> { (int[])value.Clone() }; }
        }

        public int subMeshCount
        {
            get { return this.subMeshes.Count; }
            set
            {
                while (this.subMeshes.Count < value)
                {
                    this.subMeshes.Add(new int[0]);
                }
                if (this.subMeshes.Count > value)
                {
                    this.subMeshes.RemoveRange(value, this.subMeshes.Count - value);
                }
            }
        }

        public void SetVertices(IEnumerable<Vector3> inVertices)
        {
            this.meshVertices = inVertices.ToArray();
        }

        public void GetVertices(List<Vector3> result)
        {
            result.Clear();
            result.AddRange(this.meshVertices);
        }

        public void SetUVs(int channel, IEnumerable<Vector2> uvs)
        {
            this.uvChannels[channel] = uvs.ToArray();
        }

        public void GetUVs(int channel, List<Vector2> result)
        {
            result.Clear();
            if (this.uvChannels.TryGetValue(channel, out Vector2[] uvs))
            {
                result.AddRange(uvs);
            }
        }

        public void SetTriangles(IEnumerable<int> inTriangles, int submesh)
        {
            if (submesh < 0 || submesh >= this.subMeshes.Count)
            {
                throw new IndexOutOfRangeException("Failed setting triangles. Submesh index is out of bounds.");
            }
            // The indices are not checked here, while Unity's SetTriangles rejects a count not
            // divisible by 3 or out-of-range indices and by default recomputes the bounds.
            this.subMeshes[submesh] = inTriangles.ToArray();
        }

        public int[] GetTriangles(int submesh)
        {
            return (int[])this.subMeshes[submesh].Clone();
        }

        /// <summary>The box around all vertices.</summary>
        public void RecalculateBounds()
        {
            if (this.meshVertices.Length == 0)
            {
                this.bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = this.meshVertices[0];
            Vector3 max = this.meshVertices[0];
            foreach (Vector3 v in this.meshVertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            this.bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Normals serve lighting only; nothing renders or reads them here.</summary>
        public void RecalculateNormals()
        {
        }

        /// <summary>Drops all vertex data and triangle indices; the submesh count stays.</summary>
        public void Clear()
        {
            this.meshVertices = new Vector3[0];
            this.uvChannels.Clear();
            for (int i = 0; i < this.subMeshes.Count; i++)
            {
                this.subMeshes[i] = new int[0];
            }
        }
    }
}
