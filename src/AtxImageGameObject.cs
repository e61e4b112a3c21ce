/*
 * Displays an image graphic as a Unity mesh. An AtxFileInfo loads the image, CreateMesh turns its
 * vertices, UVs and per-texture index ranges into one sub-mesh per texture, GetMaterial builds one
 * material per sub-mesh, and MakeMeshRenderer puts them on a child GameObject. Colour, stencil,
 * shader and custom material are kept in fields, so materials built by a later load pick them up.
 * After a load, a mask or blur sub-renderer may be created, and LateUpdate finishes its setup on
 * the next frame. Initialize must run first, since loading reads the owning CsGraphic.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Introloop;

namespace DalraDor
{
    public class AtxImageGameObject : MonoBehaviour
    {
        /// <summary>
        /// Supplies the colour mode, blur level and link-plane rect that loading reads; set by
        /// Initialize, which must therefore come before any load.
        /// </summary>
        private CsGraphic OwnerGraphic;
        public Vector2 imageAnchor { get; private set; } = Vector2.zero;
        public Vector2 imageOffset { get; private set; } = Vector2.zero;
        public Vector3 anchor
        {
            get
            {
                return _anchor;
            }
            set
            {
                _anchor = value;
            }
        }

        public Rect boundingBox { get; private set; }
        private Vector3 _anchor = new Vector3(0, 0, 0);
        private GameObject rendererObject;
        private Material[] materials; 
        /// <summary>
        /// Replaced by each load and emptied, not replaced, by ClearObject.
        /// </summary>
        private List<RectInt> rectangleList = new List<RectInt>();
        public IReadOnlyList<RectInt> RectangleList { get { return rectangleList; } }
        public bool IsTextureReadable;
        public int orderInLayer;

        private MeshRenderer meshRenderer;
        private MeshFilter meshFilter;
        public List<LayoutInfo.AttributeInfo> Attribute { get; private set; }
        /// <summary>
        /// Stencil reference that LoadImage and CreateColorBox apply again to the fresh materials
        /// once the new renderer exists.
        /// </summary>
        private int Stencil = 1;
        private Color currentColor = Color.white;
        /// <summary>
        /// Written to _StencilComp by SetMaterialParam. EnableStencil switches it between 3 and 8.
        /// </summary>
        private int enableStencil = 3;

        /// <summary>
        /// Set by GetMaterial when a flip attribute names a mask channel, and reset by ClearObject.
        /// After the materials are built, it tells whether this load needs an ImageMask.
        /// </summary>
        private bool isMaskMode = false;
        private SubRenderer subRenderer;
        /// <summary>
        /// Raised when a sub-renderer is created. LateUpdate then reapplies the sorting order and
        /// invalidates the owner once, a frame after creation.
        /// </summary>
        private bool preInvaridate;
        private Shader customShader = null;
        private Material customMaterial = null;
        /// <summary>
        /// Layer last given to the child objects. Enable keeps it while hidden so that it can be
        /// restored.
        /// </summary>
        private int subRendererLayer;

        private AtxFileInfo AtxFileInfo;
        /// <summary>
        /// Zero when no image is loaded, since ClearObject sets AtxFileInfo to null.
        /// </summary>
        private int TextureCount
        {
            get
            {
                return AtxFileInfo?.TextureCount ?? 0;
            }
        }



        // Use this for initialization
        void Start()
        {
        }

        /// <summary>
        /// A pending setup left by a load or blur change is finished once here, while an active
        /// sub-renderer is updated every frame.
        /// </summary>
        private void LateUpdate()
        {
            if (preInvaridate)
            {
                SetRenderingOrder(orderInLayer);
                OwnerGraphic.Invalidate();
                preInvaridate = false;
            }

            if (subRenderer != null)
            {
                subRenderer.Update();
            }
        }
        void OnDestroy()
        {
            // The custom material belongs to this component once ChangeMaterial hands it over, so
            // it is destroyed here.
            if (customMaterial != null)
            {
                Destroy(customMaterial);
                customMaterial = null;
            }
            // The blur or mask objects lie under the plane's VRAM object and go with the picture.
            subRenderer?.Dispose();
        }

        public void Initialize(CsGraphic cg)
        {
            OwnerGraphic = cg;
        }

        /// <summary>
        /// Returns the object to its empty state before a new image is built. Every child
        /// GameObject is destroyed, the per-load materials are destroyed, and the sub-renderer is
        /// disposed with its layer reset to 0. The cached renderer, mask flag and file info are
        /// dropped. The custom material and shader and the stored colour and stencil values are
        /// kept, so they carry over to the next load.
        /// </summary>
        public void ClearObject()
        {
            rectangleList.Clear();

            foreach(Transform t in transform)
            {
                GameObject.Destroy(t.gameObject);
            }

            if (materials != null)
            {
                foreach (var mat in materials)
                {
                    // カスタムマテリアルはここで破棄しない。
                    if (mat != customMaterial)
                    {
                        Destroy(mat);
                    }
                }
                materials = null;
            }

            if (subRenderer != null)
            {
                subRenderer.Dispose();
                subRenderer = null;
                SetSubRendererLayer(0);
            }
            isMaskMode = false;
            meshFilter = null;
            meshRenderer = null;

            AtxFileInfo = null;
            name = "Cleared Image";
            SystemResource.Instance.ResourceRelease();
        }

        /// <summary>
        /// Moves the sub-renderer to the new plane. It then reapplies colour, clip rect and stencil
        /// compare to each current material, so the clip rectangle is read again from the owner.
        /// </summary>
        public void ChangePlane(CsPlane pl)
        {
            if(subRenderer != null)
            {
                subRenderer.ChangePlane(pl);
            }

            if(rendererObject != null )
            {
                MeshRenderer mr = rendererObject.GetComponent<MeshRenderer>();
                if(mr != null)
                {
                    foreach(var mat in mr.materials)
                    {
                        SetMaterialParam(mat);
                    }
                }
            }
        }
        /// <summary>
        ///  AtxImageの読み込み
        /// </summary>
        public bool LoadImage(string dif, ImageFlipAttribute flip = null)
        {
            name = "atxGraphic : " + dif;
            var atxFileInfo = new AtxFileInfoUnity(dif, flip);
            return LoadImage(atxFileInfo);
        }

        /// <summary>
        /// Loads one image by id from an already read AtxImage instead of from a file name.
        /// </summary>
        public bool LoadImage(AtxImage atxImage, string filename, int id, ImageFlipAttribute flip = null)
        {
            name = string.Format("atxGraphic : {0}", id);
            var atxFileInfo = new AtxFileInfoUnity(atxImage, filename, id, flip);
            return LoadImage(atxFileInfo);
        }
        /// <summary>
        /// AtxImageの読み込み（コア）
        /// </summary>
        bool LoadImage(AtxFileInfo atxFileInfo)
        {
            // 今回使わないオブジェクトをクリア
            var name = this.name;
            // ClearObject renames the object, so the name set by the public overload is saved just
            // before and put back right after.
            ClearObject();
            this.name = name;

            // Copied before Load so that the file reader sees it. ReadAtxImageFromFile passes its
            // negation to the file manager.
            atxFileInfo.IsTextureReadable = this.IsTextureReadable;

            // On failure the object stays cleared, with no mesh and a null AtxFileInfo, so
            // ReloadMaterials and the pixel tests do nothing afterwards.
            if (!atxFileInfo.Load())
            {
                return false;
            }

            // Assigned after ClearObject, which sets AtxFileInfo to null, so ReloadMaterials can use it.
            this.AtxFileInfo = atxFileInfo;

            GetAttribute(atxFileInfo);

            var imageflip = atxFileInfo.imageFlipAttribute;
            var textureSets = atxFileInfo.TextureSets;
            boundingBox = atxFileInfo.BoundingBox;
            rectangleList = atxFileInfo.RectangleList;


            // テクスチャの数（マテリアルの数）
            int textureCount = atxFileInfo.TextureCount;
            // One sub-mesh per texture, in the same order in which the material slots are filled
            // below.
            var mesh = CreateMesh(atxFileInfo);
            imageAnchor = atxFileInfo.Anchor;
            imageOffset = atxFileInfo.BoundingBox.position;
            // マテリアル作成

            Material[] materials = new Material[textureCount];
            // Slot counter shared across all texture sets: each texture index of each set takes
            // the next slot. The total number of texture indexes must therefore equal TextureCount
            // for slots to match sub-meshes. Example: sets with indexes {0,1} and {0} fill slots
            // 0, 1 and 2.
            int materialtrunk = 0;

            foreach (var set in textureSets)
            {
                foreach (var t in set.TextureIndexList)
                {
                    // With a custom material set, every slot gets its own copy of it.
                    GetMaterial(imageflip, true, out materials[materialtrunk]);
                    // Only an AtxImage source supplies a texture. Any other AtxImageBase leaves
                    // the material's own texture in place.
                    if (set.AtxImage as AtxImage is AtxImage atximage)
                    {
                        materials[materialtrunk].mainTexture = atximage.texture2D[t];
                    }
                    materialtrunk++;
                }
            }
            rendererObject = MakeMeshRenderer(mesh, materials, imageflip);

            // Applied after the renderer exists, since SetStencil writes only to the renderer's
            // current materials.
            SetStencil(Stencil);

            // True only when GetMaterial met a mask channel in this image's flip attribute, since
            // ClearObject reset the flag first.
            if (isMaskMode)
            {
                subRenderer = new ImageMask(OwnerGraphic);
                subRenderer.Create();
                // Sub-renderer children go to layer 8. ClearObject and ChangeBlur put them back to
                // 0 when the sub-renderer is removed.
                SetSubRendererLayer(8);
                OwnerGraphic.Invalidate();
                preInvaridate = true;
            }
            else
            {
                // Blur is used only for a non-mask image, and only for levels above 1.0.
                if (OwnerGraphic.GetBlurLevel() > 1.0f)
                {
                    subRenderer = new ImageBlur(OwnerGraphic, OwnerGraphic.GetBlurLevel());
                    subRenderer.Create();
                    SetSubRendererLayer(8);
                    preInvaridate = true;
                }
            }

            SetRenderingOrder(orderInLayer);
            return true;
        }

        /// <summary>
        /// マテリアルを再読み込みする（Blurのコピー時に使用）
        /// </summary>
        /// <param name="materials"></param>
        public void ReloadMaterials(Material[] materials = null)
        {
            // Without a loaded image there is nothing to rebuild from.
            if (AtxFileInfo == null)
            {
                return;
            }

            // With no argument, the slots of this component's own array are overwritten. The array
            // is not handed to the renderer here.
            if (materials == null)
            {
                materials = this.materials;
            }


            var imageflip = AtxFileInfo.imageFlipAttribute;
            var textureSets = AtxFileInfo.TextureSets;

            // Same slot walk as in LoadImage, so a passed array needs at least as many entries as
            // the loaded image has texture indexes.
            int i = 0;
            foreach (var set in textureSets)
            {
                foreach (var t in set.TextureIndexList)
                {
                    GetMaterial(imageflip, true, out materials[i]);
                    if (set.AtxImage as AtxImage is AtxImage atximage)
                    {
                        materials[i].mainTexture = atximage.texture2D[t];
                    }
                    i++;
                }
            }

        }
        /// <summary>
        /// Replaces whichever sub-renderer exists, mask or blur, with a blur for the owner's
        /// current level. When the level is 1.0 or lower, no sub-renderer is left.
        /// </summary>
        public void ChangeBlur()
        {
            if (subRenderer != null)
            {
                subRenderer.Dispose();
                subRenderer = null;
                SetSubRendererLayer(0);
            }

            if (OwnerGraphic.GetBlurLevel() > 1.0f)
            {
                subRenderer = new ImageBlur(OwnerGraphic, OwnerGraphic.GetBlurLevel());
                subRenderer.Create();
                SetSubRendererLayer(8);
                preInvaridate = true;
            }
            SetRenderingOrder(orderInLayer);  //Blur後に表示順を調整
        }

        /// <summary>
        /// Builds one quad of the given size with Unity's white texture, so the shown colour comes
        /// from _Color, which SetMaterialParam takes from the stored colour. AtxFileInfo stays
        /// null, so ReloadMaterials does nothing for a colour box.
        /// </summary>
        public bool CreateColorBox(Color32 color, Vector2 size)
        {
            // 今回使わないオブジェクトをクリア
            ClearObject();

            name = "atxGraphic : " + "(ColorBox)";
            var mesh = CreateMesh(size);
            imageAnchor = Vector2.zero;
            imageOffset = Vector2.zero;
            // マテリアル作成

            Material[] materials = new Material[1];
            int materialtrunk = 0;

            // A null attribute skips the mask branch. This gets the custom material, the custom
            // shader or the colour-mode material.
            GetMaterial(null, true, out materials[materialtrunk]);
            materials[0].mainTexture = UnityEngine.Texture2D.whiteTexture;

            rendererObject = MakeMeshRenderer(mesh, materials, null);
            // Called after the renderer exists, so the stencil reaches the new material.
            SetStencil(Stencil);
            SetRenderingOrder(orderInLayer);

            return true;
        }

        void GetAttribute(AtxFileInfo atxFileInfo)
        {
            Attribute = atxFileInfo.atxImage.GetAttributeInfoList();
        }

        //=========================================================================
        //
        //   ↓↓以下は、AtxMeshManager関連のソースをコピー
        //
        //=========================================================================

        public Mesh CreateMesh(AtxFileInfo atxFileInfo)
        {
            // Vertices and UVs are shared by all sub-meshes. StartIndex marks where each
            // sub-mesh's run starts in IndexList and holds one more entry than the loop fills.
            // Example: StartIndex {0, 6, 12} gives sub-mesh 0 indexes 0–5 and sub-mesh 1 indexes
            // 6–11.
            Mesh mesh = new Mesh();
            mesh.subMeshCount = atxFileInfo.TextureCount;

            mesh.SetVertices(atxFileInfo.Vertices);
            mesh.SetUVs(0, atxFileInfo.Uvs);
            int[] startIndexes = atxFileInfo.StartIndex; //int型の配列
            List<int> enabledIndexList = atxFileInfo.IndexList;  //int型のList
            for (var i = 0; i < startIndexes.Length - 1; i++)
            {
                mesh.SetTriangles(enabledIndexList.GetRange(startIndexes[i], startIndexes[i + 1] - startIndexes[i]), i);
            }

            // Bounds are recomputed from the vertices because TryGetPixel and TryGetPixelByOffset
            // test against them.
            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
            return mesh;
        }
        /// <summary>
        /// Builds a quad with its top-left corner at the origin, extending to +x and −y, with UV
        /// (0,0) at top-left and v growing downward. Example: size (100, 50) gives corners (0,0),
        /// (100,−50), (100,0) and (0,−50).
        /// </summary>
        public Mesh CreateMesh(Vector2 size)
        {
            Mesh mesh = new Mesh();
            mesh.subMeshCount = 1;

            var vertices = new List<Vector3>();
            vertices.Add(new Vector3(0, 0, 0));
            vertices.Add(new Vector3(size.x, -size.y, 0));
            vertices.Add(new Vector3(size.x, 0, 0));
            vertices.Add(new Vector3(0, -size.y, 0));

            var uvs = new List<Vector2>();
            uvs.Add(new Vector2(0, 0));
            uvs.Add(new Vector2(1, 1));
            uvs.Add(new Vector2(1, 0));
            uvs.Add(new Vector2(0, 1));

            // Both triangles share the diagonal from vertex 0 to vertex 1. These are the opposite
            // corners that TryGetPixel reads first in each group of four.
            List<int> enabledIndexList = new List<int>();

            enabledIndexList.Add(0);
            enabledIndexList.Add(3);
            enabledIndexList.Add(1);

            enabledIndexList.Add(0);
            enabledIndexList.Add(1);
            enabledIndexList.Add(2);

            mesh.SetVertices(vertices);
            mesh.SetUVs(0, uvs);
            mesh.SetTriangles(enabledIndexList, 0);

            return mesh;
        }
        /// <summary>
        /// The filter, renderer and material array are cached because the colour, stencil, shader
        /// and hit-test methods work only through them.
        /// </summary>
        private GameObject MakeMeshRenderer(Mesh mesh, Material[] materials, ImageFlipAttribute attribute)
        {
            GameObject atxImageObject = new GameObject();
            MeshFilter meshFilter = atxImageObject.AddComponent<MeshFilter>();
            meshFilter.sharedMesh = mesh;
            MeshRenderer meshRenderer = atxImageObject.AddComponent<MeshRenderer>();
            meshRenderer.materials = materials;
            Bounds boundingBox = meshRenderer.bounds;
            this.meshFilter = meshFilter;
            this.meshRenderer = meshRenderer;

            // With worldPositionStays false, the new object keeps its identity local transform
            // under this object and moves with it.
            atxImageObject.transform.SetParent(gameObject.transform, false);
            SetRotation(atxImageObject, attribute);
            this.materials = materials;

            return atxImageObject;
        }

        /// <summary>
        /// Flips are half turns about X (FlipX) or Y (FlipY), and rotations turn about Z in the
        /// negative direction. With several rotation flags the last check wins, so Rotation90 with
        /// Rotation270 gives −270. Example: FlipY with Rotation90 gives Euler(0, 180, −90).
        /// </summary>
        private void SetRotation(GameObject go, ImageFlipAttribute attribute)
        {

                float x = 0;
                float y = 0;
                float z = 0;
                if (attribute != null)
                {
                    if (attribute.HasAttribute(ImageFlipAttribute.AttributeType.FlipY))
                    {
                        y = 180;
                    }

                    if (attribute.HasAttribute(ImageFlipAttribute.AttributeType.FlipX))
                    {
                        x = 180;
                    }


                    if (attribute.HasAttribute(ImageFlipAttribute.AttributeType.Rotation90))
                    {
                        z = -90;
                    }

                    if (attribute.HasAttribute(ImageFlipAttribute.AttributeType.Rotation180))
                    {
                        z = -180;
                    }

                    if (attribute.HasAttribute(ImageFlipAttribute.AttributeType.Rotation270))
                    {
                        z = -270;
                    }
                }
                go.transform.localRotation = Quaternion.Euler(x, y, z);
        }

        /// <summary>
        /// Picks the source in a fixed order: a clone of the custom material, a new material on the
        /// custom shader, a mask material when the attribute names a mask channel, else the
        /// colour-mode material. Every path but the mask one gets colour, clip rect and stencil
        /// compare from SetMaterialParam. It returns true on every path.
        /// </summary>
        private bool GetMaterial(ImageFlipAttribute attribute, bool dif, out Material mat)
        {
            //ユーザーが与えたマテリアルが有ったら優先的に使用する（マスク画像として利用）。
            if (customMaterial != null)
            {
                mat = Instantiate(customMaterial);
                SetMaterialParam(mat);
                return true;
            }

            //ユーザーが与えたシェーダーが有ったら、それを使用する場合がある。
            if (customShader != null)
            {
                mat = new Material(customShader);
                SetMaterialParam(mat);
                return true;
            }

            //通常シェーダーを使用
            bool isMask = false;
            Color maskColor = Color.clear;
            mat = null;
            // Only the first mask channel found counts, tested R, G, B, then A. maskColor has that
            // channel at 1 and the others at 0.
            if (attribute != null)
            {
                if (attribute.HasAttribute(ImageFlipAttribute.AttributeType.MaskR))
                {
                    isMask = true;
                    maskColor.r = 1.0f;
                }
                else if (attribute.HasAttribute(ImageFlipAttribute.AttributeType.MaskG))
                {
                    isMask = true;
                    maskColor.g = 1.0f;
                }
                else if (attribute.HasAttribute(ImageFlipAttribute.AttributeType.MaskB))
                {
                    isMask = true;
                    maskColor.b = 1.0f;
                }
                else if (attribute.HasAttribute(ImageFlipAttribute.AttributeType.MaskA))
                {
                    isMask = true;
                    maskColor.a = 1.0f;
                }


            }

            if (isMask)
            {
                mat = Instantiate(Resources.Load("Materials/ImageMaskMaterial1") as Material);
                mat.SetColor("_Mask", maskColor);
                // Side effect read by LoadImage to decide whether to create an ImageMask.
                isMaskMode = true;
            }
            else
            {

                // Normal leaves the suffix empty and loads Materials/AtxImageMaterial. Sepia, for
                // example, loads Materials/AtxImageMaterialSepia.
                string matname = "";
                switch (OwnerGraphic.GetColorMode())
                {
                    case CsGraphic.ColorMode.Mono:
                        matname = "Mono";
                        break;
                    case CsGraphic.ColorMode.Sepia:
                        matname = "Sepia";
                        break;
                    case CsGraphic.ColorMode.NP:
                        matname = "NP";
                        break;
                    case CsGraphic.ColorMode.Normal:
                        break;

                }

                mat = Instantiate(Resources.Load("Materials/AtxImageMaterial" + matname) as Material);
                SetMaterialParam(mat);
            }

            return true;
        }

        /// <summary>
        /// The clip rectangle is sent as (xMin, yMin, xMax, yMax), and only when the owner's
        /// link-plane rect is not empty. Otherwise the material keeps whatever _ClipRect it had.
        /// Example: a rect at (10, 20) of size 100×50 becomes (10, 20, 110, 70).
        /// </summary>
        private void SetMaterialParam(Material mat)
        {
            mat.SetColor("_Color", currentColor);
            Rect linkPlaneRect = Rect.zero;
            if (OwnerGraphic != null)
            {
                linkPlaneRect = OwnerGraphic.GetLinkPlaneRect();
            }

            Vector4 v4_ClipRect = Vector4.zero;
            if (linkPlaneRect != Rect.zero)
            {
                v4_ClipRect = new Vector4(linkPlaneRect.xMin, linkPlaneRect.yMin, linkPlaneRect.xMax, linkPlaneRect.yMax);
            }
            if (v4_ClipRect != Vector4.zero)
            {
                mat.SetVector("_ClipRect", v4_ClipRect);
            }

            mat.SetInt("_StencilComp", enableStencil);
        }

        //=================================================================================
        //
        //  ↓↓　AtxImageGameObjectの様々な関数
        //
        //================================================================================

        public void Invalidate()
        {
            // Only a sub-renderer has anything to redraw here.
            if (subRenderer != null)
            {
                subRenderer.Invalidate();
            }
        }

        /// <summary>
        /// Hiding sets the children's layer to 0, which also overwrites subRendererLayer. The saved
        /// layer is therefore written back afterwards, and showing again restores it.
        /// </summary>
        public void Enable(bool enable)
        {
            gameObject.SetActive(enable);
            if (subRenderer != null)
            {
                subRenderer.Enable(enable);
            }
            var layer = subRendererLayer;
            if (enable)
            {
                SetSubRendererLayer(layer);
            }
            else
            {
                SetSubRendererLayer(0);
                subRendererLayer = layer;
            }
        }

        void SetSubRendererLayer(int layer)
        {
            // GetComponentInChildren returns this object's own Transform first, and enumerating a
            // Transform yields only its direct children, so only the immediate child objects
            // change layer.
            var transforms = gameObject.GetComponentInChildren<Transform>();
            if (transforms != null)
            {
                foreach (Transform t in transforms)
                {
                    t.gameObject.layer = layer;
                }
            }
            subRendererLayer = layer;
        }


        /// <summary>
        /// Stored before the checks, so materials built by a later load or colour box get it
        /// through SetMaterialParam.
        /// </summary>
        public void SetColor(Color col)
        {
            currentColor = col;
            if (meshRenderer == null) { return; }
            if (meshRenderer.materials == null) { return; }

            foreach (var mat in meshRenderer.materials)
            {
                mat.SetColor("_Color", col);
            }
        }
        /// <summary>
        /// Stored even with no renderer, so the next load can apply it once its materials exist.
        /// </summary>
        public void SetStencil(int stencil)
        {
            Stencil = stencil;
            if (meshRenderer == null) { return; }
            if (meshRenderer.materials == null) { return; }

            foreach (var mat in meshRenderer.materials)
            {
                mat.SetInt("_Stencil", stencil);
            }
        }
        /// <summary>
        /// The chosen value is kept, so materials built later by SetMaterialParam use the same
        /// compare.
        /// </summary>
        public void EnableStencil(bool enable)
        {
            enableStencil = enable ? 3 : 8; // equal: 3, notequal: 8
            if (meshRenderer == null) { return; }
            if (meshRenderer.materials == null) { return; }
            foreach (var mat in meshRenderer.materials)
            {
                mat.SetInt("_StencilComp", enableStencil);
            }
        }
        /// <summary>
        /// Keeps the order for later loads, puts the mesh on the Default sorting layer and passes
        /// the order to any sub-renderer. LateUpdate calls this again after a sub-renderer is
        /// created.
        /// </summary>
        public void SetRenderingOrder(int order)
        {
            orderInLayer = order;
            if (meshRenderer != null)
            {
                meshRenderer.sortingOrder = order;
                meshRenderer.sortingLayerName = "Default";
            }

            if (subRenderer != null)
            {
                subRenderer.SetRenderingOrder(order);
            }
        }


        /// <summary>
        /// Atxマテリアルのシェーダーを変更する。
        /// ちょっとした特殊効果が可能(砂漠シェーダー参照)
        /// </summary>
        /// <param name="shader"></param>
        public void ChangeShader(Shader shader)
        {
            // Kept so that GetMaterial builds later materials on this shader. A custom material,
            // when set, takes precedence over it.
            customShader = shader;
            if (meshRenderer == null) { return; }
            if (meshRenderer.materials != null)
            {
                foreach (var mat in meshRenderer.materials)
                {
                    mat.shader = shader;
                }
            }
        }

        /// <summary>
        /// Atxマテリアルを変更する。
        /// ちょっとした特殊効果が可能(テレビ画像参照)
        /// </summary>
        /// <param name="mat"></param>
        public void ChangeMaterial(Material mat)
        {
            // This component owns the custom material: a replaced one is destroyed here, the
            // current one in OnDestroy. The new material affects only materials built by a later
            // load or reload, not those already on the renderer.
            if (customMaterial != null)
            {
                UnityEngine.Object.Destroy(customMaterial);
            }
            customMaterial = mat;
        }

        /// <summary>
        /// 簡易ピクセル当たり判定（画像左上からのオフセット指定）
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public bool TryGetPixelByOffset(Vector2 pos, out Color32 color32, byte limitAlpha = 128)
        {
            if (meshRenderer == null || meshFilter == null)
            {
                color32 = new Color32();
                return false;
            }
            // Turns an offset from the image's top-left, with y growing downward, into mesh
            // coordinates. Example: bounds min (0, −50) and size (100, 50) map offset (10, 5) to
            // (10, 50 − 1 − 5 − 50) = (10, −6).
            Mesh mesh = meshFilter.mesh;

            //Y +下
            pos.x += mesh.bounds.min.x;
            pos.y = mesh.bounds.size.y - 1 - pos.y + mesh.bounds.min.y;

            return TryGetPixel(pos, out color32, limitAlpha);
        }

        /// <summary>
        /// 簡易ピクセル当たり判定
        /// </summary>
        /// <param name="pos"></param>
        /// <returns></returns>
        public bool TryGetPixel(Vector2 pos, out Color32 color32, byte limitAlpha = 128)
        {
            color32 = new Color32();
            if (meshRenderer == null || meshFilter == null)
            {
                return false;
            }

            Mesh mesh = meshFilter.mesh;
            Vector3 pos3 = new Vector3(pos.x, pos.y, mesh.bounds.center.z);
            // Points outside the mesh bounds are rejected before any per-quad work. z comes from
            // the bounds centre, so only x and y decide.
            if (mesh.bounds.Contains(pos3) == false)
            {
                //衝突してない
                return false;
            }

            List<Vector3> mesh_vertices = new List<Vector3>();
            mesh.GetVertices(mesh_vertices);

            List<Vector2> mesh_uvs = new List<Vector2>();
            mesh.GetUVs(0, mesh_uvs);

            Material[] materials = meshRenderer.materials;
            // Vertices are read in groups of four. The first two of each group are taken as
            // opposite corners of an axis-aligned quad.
            var count = mesh_vertices.Count / 4;
            for (int m = 0, index = 0; m < count; m++, index += 4)
            {
                Vector3 p1 = mesh_vertices[index];
                Vector3 p2 = mesh_vertices[index + 1];
                (float lox, float hix) = p1.x < p2.x ? (p1.x, p2.x) : (p2.x, p1.x);
                (float loy, float hiy) = p1.y < p2.y ? (p1.y, p2.y) : (p2.y, p1.y);

                bool x_n = pos.x < lox;
                bool x_p = pos.x > hix;
                bool y_n = pos.y < loy;
                bool y_p = pos.y > hiy;
                if (!x_n && !x_p && !y_n && !y_p)
                {
                    // Example for a 100×50 colour box: the point (25, −10) gives xpos 25/100 =
                    // 0.25 and ypos −10/−50 = 0.2, so u = 0.25 and v = 0.2. A 256×256 texture then
                    // gives texel (64, 51).
                    float xpos = (pos.x - p1.x) / (p2.x - p1.x);
                    float ypos = (pos.y - p1.y) / (p2.y - p1.y);

                    Vector2 u1 = mesh_uvs[index];
                    Vector2 u2 = mesh_uvs[index + 1];
                    float u = (u2.x - u1.x) * xpos + u1.x;
                    float v = (u2.y - u1.y) * ypos + u1.y;


                    //一致
                    //一致したデータのマテリアルを持ってくる
                    int matIndex = -1;
                    // The material is that of the first sub-mesh whose triangle list uses the
                    // quad's first vertex.
                    for (int i = 0; i < mesh.subMeshCount; i++)
                    {
                        if (mesh.GetTriangles(i).Contains(index))
                        {
                            matIndex = i;
                            break;
                        }
                    }
                    if (matIndex >= 0)
                    {
                        if (materials[matIndex].mainTexture is Texture2D texture2d)
                        {
                            var tx = (int)(texture2d.width * u);
                            var ty = (int)(texture2d.height * v);

                            Color c = texture2d.GetPixel(tx, ty);
                            color32 = c; // 判定用としてのみ使用
                            // color32 is still set when the alpha is below limitAlpha, and the
                            // search then goes on to later quads.
                            if (color32.a >= limitAlpha)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            // Also reached when no quad covers the point or the covering quad's material has no
            // Texture2D.
            return false;
        }
    }

    /// <summary>
    /// Connects AtxFileInfo loading to this program's file manager and image cache.
    /// </summary>
    internal class AtxFileInfoUnity : AtxFileInfo
    {
        public AtxFileInfoUnity(string dif, ImageFlipAttribute flip)
            : base(dif, flip)
        {
        }

        public AtxFileInfoUnity(AtxImageBase atx, string filename, int id, ImageFlipAttribute flip, bool posMode = false)
            : base(atx, filename, id, flip, posMode)
        {
        }

        public override AtxMeshGroup NewAtxMeshGroup()
        {
            return new AtxMeshGroup();
        }
        protected override AtxImageBase ReadAtxImageFromFile(string baseName)
        {
            var fm = global::DalraDor.File.FileManager.Instance;
            AtxImageBase result = null;

            // The cache is checked by base name first, so a cached image is returned without a
            // file read and without touching its textures.
            var cache = ImageCacheManager.Instance;
            result = cache.Get(baseName);
            if (result != null)
            {
                cache.Add(baseName, result);
                return result;
            }

            // On a miss the image is read from the IMAGE area. The last argument is the negation
            // of IsTextureReadable.
            result = fm.ReadAtxImage("IMAGE", baseName, !IsTextureReadable);
            if (result == null)
            {
                return null;
            }
            if (result as AtxImage is AtxImage atximage)
            {
                // Clamp keeps sampling at the texture edges from wrapping to the opposite side.
                foreach (var t in atximage.texture2D)
                {
                    t.wrapMode = TextureWrapMode.Clamp;
                }

            }
            if (result != null)
            {
                // Cached so that later loads of the same base name reuse this image.
                cache.Add(baseName, result);

            }
            return result;
        }
    }


}
