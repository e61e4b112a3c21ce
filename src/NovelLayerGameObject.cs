/*
 * MonoBehaviour on a novel layer's object that polls its owner each frame for a new position and
 * applies it with y negated. For debugging, it can also draw the text area as a translucent blue
 * mesh, which is redrawn whenever the area changes.
 */
using UnityEngine;

namespace DalraDor
{
    public class NovelLayerGameObject : MonoBehaviour
    {
        private NovelLayer OwnerLayer;
        private Vector3 Position;
        private Color32 Color = new Color32(0, 0, 128, 128);
        private CsColorMesh ColorGameObject;

        private void Start() { }

        private void Update()
        {
            // The object is moved only when the owner reports a change, so unchanged frames write
            // nothing to the transform.
            bool isUpdate = OwnerLayer.GetUpdatePosition(out Position);
            if (isUpdate)
            {
                UpdatePosition();
            }
        }

        /// <summary>
        /// Children are destroyed first, then this object; Unity defers the actual destruction
        /// until after the current update loop.
        /// </summary>
        public void Dispose()
        {
            foreach(Transform t in transform)
            {
                Destroy(t.gameObject);
            }

            Destroy(gameObject);
        }

        private void UpdatePosition()
        {
            transform.localPosition = new Vector3(Position.x, -Position.y, Position.z);
        }

        public void Initialize(NovelLayer layer)
        {
            OwnerLayer = layer;
        }

        public void SetParent(LayerGameObject parentLayer)
        {
            // Passing false keeps the local position, rotation and scale, so layer coordinates
            // stay relative to the new parent.
            transform.SetParent(parentLayer.transform, false);
        }

        public void SetParent(GameObject gameObject)
        {
            transform.SetParent(gameObject.transform, false);
        }

        public void ChangeArea(Rect rect)
        {
            // Without the debug mesh nothing is drawn, so area changes cost nothing in normal use.
            if(ColorGameObject != null)
            {
                Vector3 a = rect.min.FlipY();
                Vector3 b = rect.max.FlipY();
                ColorGameObject.SetSquare(a, b, Color);
            }
        }

        /// <summary>
        /// デバック用
        /// </summary>
        public void CreateAreaColor()
        {
            if(ColorGameObject != null)
            {
                return;
            }

            // Created at most once, and sized at once to the owner's current text area.
            ColorGameObject = gameObject.CreateChild<CsColorMesh>(null);
            ChangeArea(OwnerLayer.TextArea);
        }
    }
}
