/*
 * Places a plane's container object under a VRAM object and gives it a SortingGroup so its
 * children sort as one unit. Initialize uses the plane's linked VRAM, and SetHierarchy falls back
 * to the manager's default when none is given.
 */
using DalraDor;
using DalraDor.Script;
using UnityEngine;
using UnityEngine.Rendering;

namespace DalraDor {
    public class PlaneVramGameObject : MonoBehaviour {
        private CsPlane OwnerPlane = null;

        private SortingGroup sortingGroup = null;

        // Use this for initialization
        void Start() {

        }

        // Update is called once per frame
        void Update() {

        }

        /// <summary>
        /// A null plane is allowed: no VRAM is passed on and SetHierarchy uses the default.
        /// </summary>
        public void Initialize(CsPlane plane) {
            OwnerPlane = plane;

            // 親Vramを再設定
            CsVram oVram = plane?.linkVram;

            // 親を再設定
            SetHierarchy(oVram);

            sortingGroup = gameObject.AddComponent<SortingGroup>();
        }

        public void SetName() {
            if(OwnerPlane != null) {
                name = "PlaneVram : " + OwnerPlane.KeyName;
            }
            else {
                name = "PlaneVram : (ColorPlane)";
            }
        }

        public void SetHierarchy(CsVram parentVram = null) {
            // 親を再設定
            if (parentVram == null) {
                parentVram = VramManager.Instance.GetDefault(OwnerPlane);
            }
            VramGameObject oVram = parentVram.VramGameObject;
            gameObject.transform.SetParent(oVram.transform, false);
        }
        public void Dispose() {
        }

        /// <summary>
        /// Does nothing before Initialize has added the group.
        /// </summary>
        public void EnableSortingOrder(bool enable) {
            if(sortingGroup != null) {
                sortingGroup.enabled = enable;
            }
        }
    }
}
