/*
 * Sits on a plane's root GameObject and links it to its owning CsPlaneBase. After Initialize
 * stores the owner, SetName and SetHierarchy read the owner's KeyName and ParentLayer. The private
 * properties read the owner's Status afresh on every access rather than caching values.
 */
using UnityEngine;

namespace DalraDor {
    // プレーンでの基本Gameobject
    public class PlaneBaseGameObject : MonoBehaviour {
        // どのプレーンに属しているか
        CsPlaneBase OwnerPlane;

        /// <summary>
        /// Each property below dereferences OwnerPlane.Status on every read, so it throws until
        /// Initialize has set the owner.
        /// </summary>
        private bool                IsDisplay { get { return OwnerPlane.Status.IsDisplay; } } // 表示状態 Status.VisualStatusで持つように通知

        private Vector3            Anchor   { get { return OwnerPlane.Status.Anchor; } }       // アンカー値 Status.VisualStatusで持つように通知
        private Vector3            Position { get { return OwnerPlane.Status.Position; } }    // 平行移動値 Status.VisualStatusで持つように通知
        private Vector3            Scale    { get { return OwnerPlane.Status.Scale; } }       // 拡大値 Status.VisualStatusで持つように通知
        private Vector3            Rotate { get { return OwnerPlane.Status.Rotate; } }       // 回転値 Status.VisualStatusで持つように通知
        private Vector3            Shift { get { return OwnerPlane.Status.Shift; } }        // 振動値 Status.VisualStatusで持つように通知

        private Color32            Color    { get { return OwnerPlane.Status.Color; } }       // 色 Status.VisualStatusで持つように通知
        private Color              Tone     { get { return OwnerPlane.Status.Tone; } }        // 調整


        //------------------------------------------------------------

        // Use this for initialization
        void Start() {

        }

        // Update is called once per frame
        void Update() {

        }

        //------------------------------------------------------------

        public void Initialize(CsPlaneBase plane) {
            OwnerPlane = plane;
        }

        public void SetName() {
            name = "PlaneBase : " + OwnerPlane.KeyName;
        }

        public void SetHierarchy() {
            // 親レイヤーにつけかえる
            var parentLayer = OwnerPlane.ParentLayer;
            var layerObject = parentLayer.BaseGameObject;
            var myTransform = gameObject.transform;
            // Passing false keeps the local position, rotation and scale unchanged, so the layer's
            // transform is applied on top. ParentLayer and its BaseGameObject must both be
            // non-null here.
            myTransform.SetParent(layerObject.transform, false); // 親を再設定
        }

        public void Dispose() {

        }
    }

}
