/*
 * Places a graphic's GameObject under its layer in the scene hierarchy and exposes the owning
 * graphic's status values. Each private property reads OwnerGraphic.Status on every access, so
 * Initialize must run before them and before SetName or SetHierarchy.
 */
using DalraDor.ScriptModels.Objects;
using UnityEngine;

namespace DalraDor
{
    public class GraphicBaseGameObject : MonoBehaviour
    {
        protected CsGraphic OwnerGraphic;
        private bool IsDisplay
        {
            get { return OwnerGraphic.Status.IsDisplay; }
        }
        private Vector3 Anchor
        {
            get { return OwnerGraphic.Status.Anchor; }
        }
        private Vector3 Position
        {
            get { return OwnerGraphic.Status.Position; }
        }
        private Vector3 Scale
        {
            get { return OwnerGraphic.Status.Scale; }
        }
        private Vector3 Rotate
        {
            get { return OwnerGraphic.Status.Rotate; }
        }
        private Vector3 Shift
        {
            get { return OwnerGraphic.Status.Shift; }
        }
        private Color32 Color
        {
            get { return OwnerGraphic.Status.Color; }
        }
        private Color Tone
        {
            get { return OwnerGraphic.Status.Tone; }
        }
        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

	    public virtual void Initialize(CsGraphic graphic)
        {
            OwnerGraphic = graphic;
        }

        public virtual void SetName()
        {
            name = "GraphicBase : " + OwnerGraphic.KeyName;
        }

        /// <summary>
        /// A Plane layer that is a CsPlane or CsColorPlane puts the object under the plane's VRAM
        /// object instead of the layer's base object. With worldPositionStays false, the object's
        /// local position, rotation and scale are kept as they are.
        /// </summary>
        public void SetHierarchy()
        {
            var layer = OwnerGraphic.ParentLayer;
            var type = layer.LayerType;
            GameObject layergo = layer.BaseGameObject;
            if (type == global::DalraDor.LayerType.Plane)
            {
                if (layer is CsPlane plane)
                {
                    layergo = plane.PlaneVramGameObject.gameObject;
                }
                else if (layer is CsColorPlane plane_free)
                {
                    layergo = plane_free.PlaneVramGameObject.gameObject;
                }
            }
            this.gameObject.transform.SetParent(layergo.transform, false);
        }

        public void Dispose()
        {

        }
    }
}
