// Stand-in for UnityEngine.MeshFilter: holds the mesh of its object. Unity's mesh getter makes a
// private copy of a shared mesh; with no renderer, both names hold the same mesh here.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        /// <summary>Creates an empty mesh when there is none, as Unity does.</summary>
        public Mesh mesh
        {
            get
            {
                if (this.sharedMesh == null)
                {
                    this.sharedMesh = new Mesh();
                }
                return this.sharedMesh;
            }
        }
    }
}
