/*
 * Builds a Unity Mesh and texture array for one picture without a GameObject of its own. The
 * source is either an atlas entry (ReadFile) or an area of a plain texture (CreateFromTexture).
 * UpdateStatus turns the status position, rotation and scale into a matrix. After loads, clears,
 * invalidation and status updates, SendUpdateToOwner calls UpdateMesh with this graphic's
 * referenceId on the CsGraphicMeshPacking set through SetOwner; without an owner, no one is told.
 * Several CsGraphic overrides do no work here: CreateColorBox and SetLinkPlane return false, and
 * MakeClone and GetAttribute return null. Saving adds nothing to the base data, and loading drops
 * the current mesh.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace DalraDor
{
    /// <summary>
    /// メッシュコンテナクラス.
    /// </summary>
    public class CsGraphicMeshContainer : CsGraphic
    {
        /// <summary>
        /// 描画タイプ.
        /// </summary>
        public enum PositionMode
        {
            /// <summary>
            /// SetPositionMode stores Scene as true and any other value as false; ReadFile passes
            /// that flag to AtxFileInfoUnity.
            /// </summary>
            Scene,
            Fes,
        }

        // 自身を所有するグラフィック.
        private CsGraphicMeshPacking ownerGraphic;

        /// <summary>
        /// アトラス画像の表示モード.
        /// </summary>
        public enum ImageMode
        {
            /// <summary>
            /// ReadFile sets Atx and CreateFromTexture sets Reference.
            /// </summary>
            Atx,
            ColorBox,
            Reference,
        }

        // メッシュモデル.
        public Mesh modelMesh { get; private set; }
        // アタッチするテクスチャ.
        public Texture2D[] Textures { get; private set; }

        // 画像モード.
        private ImageMode imageMode = ImageMode.Atx;

        // 読み込んでいる画像のファイル名.
        public new string FileName { get; private set; } = "";
        // 表示するID.
        public int imageID { get; private set; }
        // 画像のアンカー.
        public Vector2 imageAnchor { get; private set; } = Vector2.zero;
        // 画像のオフセット.
        public Vector2 imageOffset { get; private set; } = Vector2.zero;
        // 所有しているアトラス画像.
        private AtxImage atxImage;
        // マトリックス.
        public Matrix4x4 matrix { get; private set; }
        // 境界ボックス.
        public Rect boundingBox { get; private set; }
        // 切り取り座標.
        private List<RectInt> rectangleList = new List<RectInt>();
        /// <summary>
        /// The getter returns whichever list is current; the loaders replace the list, so an
        /// earlier reference keeps the old contents.
        /// </summary>
        public IReadOnlyList<RectInt> RectangleList { get => rectangleList; }
        // 書き込み色.
        private Color preTone = Color.white;

        // 保存用の文字列.
        private const string strFilename = "filename";

        // 座標のモード.
        private bool positionMode;
        // クリッピング設定.
        public bool enableStencil = true;
        // クリッピングで利用する値.
        public int stencilNo = 10;

        // 頂点情報.
        private List<Vector3> vertexList = null;
        // UV情報.
        private List<Vector2> uvList = null;
        // インデックス情報.
        private List<List<int>> indexList = null;

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public CsGraphicMeshContainer() : base()
        {
        }
        /// <summary>
        /// ファイナライザ.
        /// </summary>
        ~CsGraphicMeshContainer()
        {
            // Engine objects may only be touched on the main thread, so nothing is released here.
        }
        /// <summary>
        /// 破棄.
        /// </summary>
        public override void Dispose()
        {
            // The base disposal runs first. ClearGraphic then drops the mesh and notifies the
            // owner. The finalizer does nothing, so finalization is suppressed.
            base.Dispose();
            this.ClearGraphic();
            global::System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 初期化.
        /// </summary>
        protected override void Initialize()
        {
        }
        /// <summary>
        /// ゲームオブジェクトを破棄.
        /// </summary>
        private void DestroyObject()
        {
        }
        /// <summary>
        /// グラフィック情報の初期化.
        /// </summary>
        public override void ClearGraphic()
        {
            // 基本情報の初期化.
            base.ClearGraphic();

            // Clear empties the mesh data; the field is then nulled so the owner sees no mesh.
            if (modelMesh != null)
            {
                modelMesh.Clear();
                modelMesh = null;
            }

            // The owner is notified even when there was no mesh to clear.
            this.SendUpdateToOwner();
        }
        /// <summary>
        /// ファイルを読み込む.
        /// </summary>
        /// <param name="visualStatus"></param>
        public override void Invalidate(Status.CommonVisualStatus visualStatus)
        {
            base.Invalidate(visualStatus);
            // Every invalidation is reported to the owner after the base work.
            this.SendUpdateToOwner();
        }
        /// <summary>
        /// 状態の更新処理.
        /// </summary>
        public override void UpdateStatus()
        {
            base.UpdateStatus();

            // マトリックスを作成.
            this.SetMatrix();

            // オーナー情報に変更を通知する.
            this.SendUpdateToOwner();
        }

        /// <summary>
        /// 表示するZ位置を設定.
        /// </summary>
        /// <param name="mode"></param>
        public void SetPositionMode(PositionMode mode)
        {
            // Anything other than Scene, that is Fes, leaves the flag false.
            this.positionMode = false;
            if (mode == PositionMode.Scene)
            {
                this.positionMode = true;
            }
        }

        /// <summary>
        /// ファイルを読み込む.
        /// </summary>
        /// <param name="atx"></param>
        /// <param name="filename"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool ReadFile(AtxImage atx, string filename, int id)
        {
            // The atlas object is stored before the file info is built, because that constructor
            // reads this field.
            this.atxImage = atx;

            // 色情報の更新.
            this.SetStatusTone(this.preTone);

            // ファイルを開く.
            AtxFileInfoUnity atxFileInfo = new AtxFileInfoUnity(
                this.atxImage, filename, id, null, this.positionMode);
            // Name, id and mode below are stored whether or not the load succeeds.
            bool retLoad = LoadImage(atxFileInfo);

            this.FileName = filename;
            this.imageID = id;
            this.atxImage = atx;

            this.imageMode = ImageMode.Atx;

            this.SendUpdateToOwner();
            return retLoad;
        }
        /// <summary>
        /// テクスチャから生成する.
        /// </summary>
        /// <param name="tex"></param>
        /// <param name="area"></param>
        /// <returns></returns>
        public bool CreateFromTexture(Texture2D tex, Rect area)
        {
            // A null texture returns false without changing any state.
            if (tex == null) return false;

            // This loader always succeeds, so the method returns true for any non-null texture.
            this.LoadImage(tex, area);

            this.FileName = "";
            // Reference mode has no file and no atlas, so the id is 0 here rather than -1.
            this.imageID = 0;
            this.atxImage = null;

            this.imageMode = ImageMode.Reference;

            this.SendUpdateToOwner();

            return true;
        }
        /// <summary>
        /// アトラス情報から準備.
        /// </summary>
        /// <param name="atxFileInfo"></param>
        /// <returns></returns>
        private bool LoadImage(AtxFileInfo atxFileInfo)
        {
            // The old mesh is cleared first, so a failed Load leaves no mesh at all.
            if (modelMesh != null)
            {
                modelMesh.Clear();
                modelMesh = null;
            }

            if (!atxFileInfo.Load()) return false;

            // アトラス画像を開く.
            AtxMeshGroup.TextureSet[] textureSets = atxFileInfo.TextureSets;
            int textureCount = atxFileInfo.TextureCount;
            // Bounding box and rectangles come from the file info, and the rectangles are copied
            // into the status right away.
            boundingBox = atxFileInfo.BoundingBox;
            rectangleList = atxFileInfo.RectangleList;
            SetRectangles();

            modelMesh = CreateMesh(atxFileInfo);

            imageAnchor = atxFileInfo.Anchor;
            // The offset is the bounding box's corner position.
            imageOffset = atxFileInfo.BoundingBox.position;

            // The array is sized by TextureCount and filled in order: each texture set, then each
            // index in it. The index lists are expected to hold TextureCount entries in total.
            Textures = new Texture2D[textureCount];
            int index = 0;
            foreach (AtxMeshGroup.TextureSet textureSet in textureSets)
            {
                AtxImage atx = textureSet.AtxImage as AtxImage;
                foreach (int texIndex in textureSet.TextureIndexList)
                {
                    Textures[index] = atx.texture2D[texIndex];
                    // These are the atlas's own texture objects, so setting Clamp here also
                    // changes them for every other user of that atlas.
                    Textures[index].wrapMode = TextureWrapMode.Clamp;
                    index++;
                }
            }

            return true;
        }
        /// <summary>
        /// テクスチャを直接読み込む.
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="area"></param>
        /// <returns></returns>
        private bool LoadImage(Texture2D texture, Rect area)
        {
            if (modelMesh != null)
            {
                modelMesh.Clear();
                modelMesh = null;
            }

            // アトラス画像を開く.
            boundingBox = new Rect(0, 0, texture.width, texture.height);
            rectangleList = new List<RectInt>();
            rectangleList.Add(new RectInt(0, 0, texture.width, texture.height));
            SetRectangles();


            modelMesh = CreateMesh(texture, area);

            imageAnchor = Vector2.zero;
            imageOffset = Vector2.zero;

            this.Textures = new Texture2D[1];
            // The caller's texture itself is stored and switched to Clamp wrapping.
            this.Textures[0] = texture;
            this.Textures[0].wrapMode = TextureWrapMode.Clamp;

            return true;
        }

        /// <summary>
        /// 表示のためのメッシュを生成.
        /// </summary>
        /// <param name="atxFileInfo"></param>
        /// <returns></returns>
        public Mesh CreateMesh(AtxFileInfo atxFileInfo)
        {
            // メッシュを作成.
            Mesh mesh = new Mesh();
            // One submesh per texture, matching the Textures array built in LoadImage.
            mesh.subMeshCount = atxFileInfo.TextureCount;

            mesh.SetVertices(atxFileInfo.Vertices);
            mesh.SetUVs(0, atxFileInfo.Uvs);
            int[] startIndex = atxFileInfo.StartIndex;
            List<int> allList = atxFileInfo.IndexList;
            // StartIndex holds one boundary more than there are submeshes. Submesh i takes
            // IndexList from StartIndex[i] up to StartIndex[i+1]. For example, {0, 6, 12} gives
            // two submeshes of six indices, two triangles each.
            for (int index = 0; index < startIndex.Length - 1; index++)
            {
                mesh.SetTriangles(allList.GetRange(startIndex[index], startIndex[index + 1] - startIndex[index]), index);
            }
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();

            return mesh;
        }

        /// <summary>
        /// 表示のためのメッシュを生成.
        /// </summary>
        /// <param name="texture"></param>
        /// <param name="area"></param>
        /// <returns></returns>
        public Mesh CreateMesh(Texture2D texture, Rect area)
        {
            Mesh mesh = new Mesh();

            mesh.subMeshCount = 1;

            // The quad is centred on the area's position. Area (10, 20, 100, 50) gives x from -40
            // to 60 and y from -5 to 45.
            float x = area.position.x;
            float y = area.position.y;
            float w = area.width;
            float h = area.height;
            float tw = texture.width;
            float th = texture.height;
            float aw = w * 0.5f;
            float ah = h * 0.5f;

            int[] index;
            {
                Vector3[] vertices = new Vector3[4];
                // Vertex 0 is bottom-left, 1 top-right, 2 bottom-right and 3 top-left.
                vertices[0].x = x - aw;
                vertices[0].y = y - h + ah;
                vertices[0].z = 0.0f;

                vertices[1].x = x + w - aw;
                vertices[1].y = y + h - h + ah;
                vertices[1].z = 0.0f;

                vertices[2].x = x + w - aw;
                vertices[2].y = y - h + ah;
                vertices[2].z = 0.0f;

                vertices[3].x = x - aw;
                vertices[3].y = y + h - h + ah;
                vertices[3].z = 0.0f;

                mesh.vertices = vertices;
            }
            {
                Vector2[] uv = new Vector2[4];
                // UVs are area corners divided by texture size. The same area on a 200 by 100
                // texture maps u 0.05 to 0.55 and v 0.2 to 0.7.
                uv[0].x = x / tw;
                uv[0].y = y / th;

                uv[1].x = (x + w) / tw;
                uv[1].y = (y + h) / th;

                uv[2].x = (x + w) / tw;
                uv[2].y = y / th;

                uv[3].x = x / tw;
                uv[3].y = (y + h) / th;

                mesh.uv = uv;
            }
            // Two triangles, 0-3-1 and 0-1-2, cover the quad.
            index = new int[] { 0, 3, 1, 0, 1, 2 };
            mesh.triangles = index;

            // The bounds are centred on the origin with size w by h and zero depth, not on the
            // quad's centre.
            mesh.bounds = new Bounds(Vector3.zero, new Vector2(w, h));
            mesh.RecalculateNormals();

            return mesh;
        }

        /// <summary>
        /// カラーボックスを生成.
        /// </summary>
        /// <param name="color"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public override bool CreateColorBox(Color32 color, Vector2 size)
        {
            // Colour boxes are not built by this class; it always returns false.
            return false;
        }
        /// <summary>
        /// プレーンのリンクを更新する.
        /// </summary>
        /// <param name="plane"></param>
        /// <returns></returns>
        public override bool SetLinkPlane(CsPlane plane)
        {
            // Plane linking is refused, and the base link is not set.
            return false;
        }
        /// <summary>
        /// 親グラフィックを設定.
        /// </summary>
        /// <param name="cg"></param>
        public void SetOwner(CsGraphicMeshPacking cg)
        {
            // Without an owner, SendUpdateToOwner does nothing.
            ownerGraphic = cg;
        }
        /// <summary>
        /// オーナーに対して更新を伝える.
        /// </summary>
        private void SendUpdateToOwner()
        {
            if (ownerGraphic != null)
            {
                // The owner receives this graphic's referenceId, which identifies which of its
                // meshes to rebuild.
                ownerGraphic.UpdateMesh(referenceId);
            }
        }
        /// <summary>
        /// 切り出し座標のコピーを保持する.
        /// </summary>
        private void SetRectangles()
        {
            Status.GraphicVisualStatus vs = newVisualStatus as Status.GraphicVisualStatus;
            // Does nothing when the new visual status is not a graphic visual status.
            if (vs == null) return;

            // The status gets its own copy of the rectangles.
            vs.RectangleList = new List<RectInt>(RectangleList);
        }
        /// <summary>
        /// 境界ボックスを取得.
        /// </summary>
        /// <returns></returns>
        public override Rect GetBoundingBox()
        {
            // Returns the box stored by the last load, without any status transform.
            return boundingBox;
        }
        /// <summary>
        /// 画像の属性情報を取得.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override AttributeInfo GetAttribute(int id)
        {
            AttributeInfo attrbiute = null;

            // Always null; this class keeps no attributes.
            return attrbiute;
        }
        /// <summary>
        /// 画像のアンカーを取得.
        /// </summary>
        /// <returns></returns>
        public Vector2 GetImageAnchor()
        {
            // The local variable hides the imageAnchor property, so the result is always
            // Vector2.zero.
            Vector2 imageAnchor = Vector2.zero;
            return imageAnchor;
        }
        /// <summary>
        /// 描画順を設定.
        /// </summary>
        /// <param name="order"></param>
        public override void SetRenderingOrder(int order)
        {
            // Only the base class keeps the order; the mesh itself holds none.
            base.SetRenderingOrder(order);
        }
        /// <summary>
        /// テクスチャにシェーダーを設定する.
        /// </summary>
        /// <param name="shadername"></param>
        public void ChangeShader(string shadername)
        {
        }
        /// <summary>
        /// オブジェクトのコピーを作成.
        /// </summary>
        /// <returns></returns>
        public override CsGraphic MakeClone()
        {
            // Cloning is not supported; callers receive null.
            return null;
        }
        /// <summary>
        /// 書き込み色の設定.
        /// </summary>
        /// <param name="tone"></param>
        public void SetPreTone(Color tone)
        {
            // The tone is only stored here; it takes effect at the next ReadFile.
            this.preTone = tone;
        }
        /// <summary>
        /// マトリックスの更新.
        /// </summary>
        private void SetMatrix()
        {
            Vector3 position = this.Status.Position.FlipY();
            Vector3 rotate = this.Status.Rotate;
            Vector3 scale = this.Status.Scale;

            // スポット情報を減算.
            Vector3 anchor;
            base.GetUpdateAnchor(out anchor);
            // Depth comes from the updated anchor instead of the flipped position.
            position.z = anchor.z;

            // レイヤー情報があれば、加算する.
            if (ParentLayer != null)
            {
                Status.CommonVisualStatus parentStatus = ParentLayer.Status;
                // The parent layer's position is added after the flip, without flipping it.
                position += parentStatus.Position;
            }

            this.matrix = Matrix4x4.Translate(position);
            // This is 180/π, about 57.2958, so the status rotation is in radians. For example,
            // rotate.z of π/2 gives -90 degrees about Z.
            float rad2deg = 360.0f / (3.141592653589f * 2.0f);
            // The product is T·Rz·Ry·Rx·S, so a vertex is scaled, rotated about X, then Y, then Z
            // with negated angles, and then translated.
            this.matrix *= Matrix4x4.Rotate(Quaternion.Euler(0.0f, 0.0f, rad2deg * -rotate.z));
            this.matrix *= Matrix4x4.Rotate(Quaternion.Euler(0.0f, rad2deg * -rotate.y, 0.0f));
            this.matrix *= Matrix4x4.Rotate(Quaternion.Euler(rad2deg * -rotate.x, 0.0f, 0.0f));
            this.matrix *= Matrix4x4.Scale(scale);
        }

        /// <summary>
        /// 保存処理.
        /// </summary>
        /// <param name="saveBuffer"></param>
        public override void OnSaveData(File.SaveBuffer saveBuffer)
        {
            // Nothing is saved beyond the base data; the mesh is rebuilt by reloading, not from
            // the save.
            base.OnSaveData(saveBuffer);
        }
        /// <summary>
        /// 読み込み処理.
        /// </summary>
        /// <param name="saveBuffer"></param>
        public override bool OnLoadData(File.SaveBuffer saveBuffer)
        {
            bool ret = base.OnLoadData(saveBuffer);

            // Meshを初期化.
            if (modelMesh != null)
            {
                // After a load the old mesh no longer matches the status, so it is emptied and
                // dropped; the owner is not notified here.
                modelMesh.Clear();
                modelMesh = null;
            }

            return ret;
        }
        /// <summary>
        /// 読み込み用のキーを取得.
        /// </summary>
        /// <returns></returns>
        public override List<string> GetSavePackKeys()
        {
            // No keys of its own are added, matching OnSaveData.
            List<string> keys = base.GetSavePackKeys();

            return keys;
        }
    }
}
