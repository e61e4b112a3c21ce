/*
 * Adds a white-sprite SpriteMask under the plane's VRAM object and sizes it to the VRAM area.
 * SetSize(size) stores the size and places the mask; the parameterless SetSize reapplies the
 * stored size, as SetHierarchy does after reparenting.
 */
using DalraDor;
using DalraDor.Graphics;
using DalraDor.Script;
using UnityEngine;
using UnityEngine.Rendering;

namespace DalraDor {
    public class PlaneVramMaskGameObject : MonoBehaviour {
        private CsPlane OwnerPlane = null;

        private SpriteMask spriteMask = null;

        private Vector2Int vramSize;

        // Use this for initialization
        void Start() {

        }

        // Update is called once per frame
        void Update() {

        }

        public void Initialize(CsPlane plane) {
            OwnerPlane = plane;

            // Before SetSize(size) is called, vramSize is (0, 0), so the mask starts at zero
            // scale.
            SetHierarchy();

            spriteMask = gameObject.AddComponent<SpriteMask>();
            spriteMask.sprite = SingletonMonoBehaviour<DalraDor>.Instance.Resource.whiteSprite;
        }

        public void SetName() {
            name = "PlaneVramMask : " + OwnerPlane.KeyName;
        }

        public void SetHierarchy() {
            GameObject parentGameObject = OwnerPlane.PlaneVramGameObject.gameObject;

            gameObject.transform.SetParent(parentGameObject.transform, false);

            // 親から見た座標指定
            SetSize();
        }

        public void Dispose() {

        }

        public void SetSize(Vector2Int size) {
            vramSize = size;

            SetSize();
        }

        public void SetSize() {
            Vector2Int vSize = vramSize;

            // Example: size 640x480 gives position (320, -240) and scale (640, 480); integer
            // halves truncate odd sizes.
            Vector3 pos = new Vector3(vSize.x / 2, -vSize.y / 2);
            Vector3 scale = new Vector3(vSize.x, vSize.y);
            transform.localPosition = pos;
            transform.localScale = scale;
        }
    }
}
