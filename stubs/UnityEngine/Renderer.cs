// Stand-in for UnityEngine.Renderer: holds the materials and sorting of a drawn object. Nothing is
// drawn (no renderer).
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] rendererMaterials = new Material[0];

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        public Material[] materials
        {
            get { return (Material[])this.rendererMaterials.Clone(); }
            set { this.rendererMaterials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        /// <summary>The first material; setting it replaces all of them.</summary>
        public Material material
        {
            get { return this.rendererMaterials.Length > 0 ? this.rendererMaterials[0] : null; }
            set { this.rendererMaterials = new Material[] { value }; }
        }

        /// <summary>World box of the mesh on the same object, moved by the object's position.</summary>
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = this.GetComponent<MeshFilter>();
                if (filter == null || filter.sharedMesh == null)
                {
                    return new Bounds(this.transform.position, Vector3.zero);
                }
                Bounds b = filter.sharedMesh.bounds;
                return new Bounds(b.center + this.transform.position, b.size);
            }
        }
    }
}
