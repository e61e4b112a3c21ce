/*
 * Renders a solid-colour rectangle for a colour plane. The mesh is a single quad of plSize pixels
 * using a white texture, tinted through SetColor. SetSize only raises isUpdateMesh, and the next
 * Update rebuilds the mesh, while UpdateNow rebuilds immediately. The object is parented under the
 * owning plane's base GameObject rather than under the layer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor {
    // カラープレーンでの基本Gameobject
    public class PlaneColorGameObject : CsMeshRenderer {
        // どのプレーンに属しているか
        CsColorPlane OwnerPlane;


        private List<Vector3> Vertices = new List<Vector3>();
        private List<Vector2> UVs = new List<Vector2>();
        public List<Material> Materials = new List<Material>();


        // 色
        private Color32 Color = new Color32(255, 255, 255, 255);

        // Plane情報（サイズなど）
        private Vector2Int plSize = new Vector2Int(1280, 720);

        // 作りなおし
        bool isUpdateMesh;

        //------------------------------------------------------------

        protected override void Start() {
            base.Start();
        }

        protected override void Update() {
            // The rebuild runs once per flagged frame and then clears the flag, so several SetSize
            // calls in one frame cost one rebuild.
            if (isUpdateMesh) {
                UpdateMesh();
                isUpdateMesh = false;
            }
            base.Update();
        }

        //------------------------------------------------------------

        public void Initialize(CsColorPlane plane) {
            OwnerPlane = plane;

            SetHierarchy();
        }

        public void SetName() {
            name = "PlaneColor : " + OwnerPlane.KeyName;
        }

        public void SetHierarchy() {
            // 親レイヤーにつけかえる
            var parentLayer = OwnerPlane.PlaneBaseGameObject.gameObject;
            var myTransform = gameObject.transform;
            myTransform.SetParent(parentLayer.transform, false);		// 親を再設定
        }

        public void Dispose() {

        }

        public void UpdateNow() {
            // Builds at once and also raises the flag, so the next Update rebuilds the mesh a
            // second time.
            UpdateMesh();
            isUpdateMesh = true;
        }

        private void UpdateMesh()
        {
            // Every rebuild creates a fresh material list holding one Sprites/Default material on
            // the white texture; colour comes only from SetColor.
            var shader = Shader.Find("Sprites/Default");
            Materials = new List<Material>();

            // 全体の構造を作るための土台
            int x_split = 1;
            int y_split = 1;

            UVs = new List<Vector2>();

            Vertices = new List<Vector3>();
            // まんなか
            Material newMaterial = new Material(shader);
            newMaterial.mainTexture = Texture2D.whiteTexture;
            Materials.Add(newMaterial);

            // プレーンとしてのサイズを取得
            var screenSizeDivBy = new Vector2Int();
            // With one split each way, the cell is the full size: 1280x720 gives one 1280x720
            // cell.
            screenSizeDivBy.x = plSize.x / x_split;
            screenSizeDivBy.y = plSize.y / y_split;

            // 設定済みのサイズを使って切り分ける。
            var drawOffset = new Vector2Int(0, 0);
            for (int y = 0; y < y_split; y++) {
                for (int x = 0; x < x_split; x++) {
                    float U = 0;
                    float V = 0;
                    float Us = 1;
                    float Vs = 1;
                    float LeftEdge = drawOffset.x + x * screenSizeDivBy.x;
                    float RightEdge = drawOffset.x + (x + 1) * screenSizeDivBy.x;
                    float TopEdge = drawOffset.y + y * screenSizeDivBy.y;
                    float BottomEdge = drawOffset.y + (y + 1) * screenSizeDivBy.y;

                    // Y is negated so the quad extends downward from the origin. For 1280x720 the
                    // corners are (0,0), (1280,0), (0,-720) and (1280,-720).
                    Vector3 V00 = new Vector3(LeftEdge, -1 * TopEdge, 0);
                    Vector3 V10 = new Vector3(RightEdge, -1 * TopEdge, 0);
                    Vector3 V01 = new Vector3(LeftEdge, -1 * BottomEdge, 0);
                    Vector3 V11 = new Vector3(RightEdge, -1 * BottomEdge, 0);

                    Vector2 UV00 = new Vector2(U, 1 - Vs);
                    Vector2 UV10 = new Vector2(Us, 1 - Vs);
                    Vector2 UV01 = new Vector2(U, 1 - V);
                    Vector2 UV11 = new Vector2(Us, 1 - V);

                    // Vertices are added as bottom-left, top-left, top-right, bottom-right, and
                    // the index list 0,1,2 then 2,3,0 splits the quad in that order.
                    Vertices.Add(V01);
                    Vertices.Add(V00);
                    Vertices.Add(V10);
                    Vertices.Add(V11);

                    UVs.Add(UV01);
                    UVs.Add(UV00);
                    UVs.Add(UV10);
                    UVs.Add(UV11);
                }
            }

            var MatCount = Materials.Count;

            SetMaterials(Materials.ToArray());
            SetVertices(Vertices.ToArray());
            SetUVs(UVs.ToArray());
            // The stored Color is reapplied after the mesh data, so a rebuild keeps the current
            // tint.
            SetColor(Color);

            var OffSet = 0;
            // Index offset stays 0 because only one cell is built; both triangles go to submesh 0.
            int[] tri = new int[] { OffSet + 0, OffSet + 1, OffSet + 2, OffSet + 2, OffSet + 3, OffSet + 0 };

            SetTriangles(tri, 0);
        }

        public void SetSize(Vector2Int size) {
            // Only flags a rebuild; the new size takes effect at the next Update.
            plSize = size;
            isUpdateMesh = true;
        }


        public override void SetColor(Color32 color) {
            Color = color;
            base.SetColor(color);
        }

        // アルファ値を設定
        public void SetAlpha(byte alpha) {
            // Alpha changes keep the stored RGB and update the Color field, so a later rebuild
            // reapplies the same alpha.
            Color.a = alpha;
            base.SetColor(Color);
        }
    }

}
