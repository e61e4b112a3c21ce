/*
 * Draws a stencil mask over a plane's VRAM area. Every Update submits the shared white mesh with
 * the VramStencilMaskMaterial at this object's world transform. SetSize sets that transform's
 * position and scale from the VRAM size, and the object hangs under the owner's
 * PlaneVramGameObject.
 */
using UnityEngine;

namespace DalraDor {
    // VRAMマスク用のGameobject
    public class PlaneFesVramMaskGameObject : MonoBehaviour {
        // どのプレーンに属しているか
        CsPlane OwnerPlane;

        SpriteMask spriteMask;

        Vector2Int vramSize;

        // マスク情報
        Mesh meshMask;
        Material vramMaskMaterial;

        //------------------------------------------------------------

        // Use this for initialization
        void Start() {

        }

        // Update is called once per frame
        void Update() {
            // Drawing starts only after Initialize has loaded the mesh.
            if (meshMask != null) {
                UnityEngine.Graphics.DrawMesh(meshMask, gameObject.transform.localToWorldMatrix, vramMaskMaterial, 0, null, 0);
            }
        }

        //------------------------------------------------------------

        public void Initialize(CsPlane plane) {
            OwnerPlane = plane;

            SetHierarchy();

            meshMask = SingletonMonoBehaviour<DalraDor>.Instance.Resource.whiteMesh;
            vramMaskMaterial = Resources.Load("Materials/VramStencilMaskMaterial") as Material;

        }

        public void SetName() {
            name = "PlaneVramMask : " + OwnerPlane.KeyName;
        }

        public void SetHierarchy() {
            // 親レイヤーにつけかえる
            var parentLayer = OwnerPlane.PlaneVramGameObject.gameObject;
            var myTransform = gameObject.transform;
            myTransform.SetParent(parentLayer.transform, false);		// 親を再設定

            // When called before any size is given, vramSize is still (0,0), so the mask is scaled
            // to zero until SetSize(size) runs.
            SetSize();
        }

        public void Dispose() {

        }

        public void SetSize(Vector2Int size) {
            vramSize = size;
            SetSize();
        }

        public void SetSize() {
            var size = vramSize;
            // Integer division: 1280x720 gives position (640,-360) and scale (1280,720).
            Vector3 pos = new Vector3(size.x / 2, -size.y / 2);
            Vector3 scl = new Vector3(size.x, size.y);
            gameObject.transform.localPosition = pos;
            gameObject.transform.localScale = scl;
        }
    }

}
