/*
 * Renders the texture pieces registered for its owning plane as one mesh, with one material and
 * one submesh per piece. Callers clear and add pieces, swap the mask or toggle the raster effect;
 * these calls only set isUpdateMesh, and the next Update rebuilds materials, vertices, UVs and
 * triangles in one pass. While the raster effect is on and no rebuild is pending, each Update
 * advances the nested RasterParam timer and pushes its values into every material. Blend mode
 * changes are recorded first and written in LateUpdate or at the end of a rebuild, so they also
 * reach materials created later.
 */
using DalraDor;
using DalraDor.Utility;
using System.Collections.Generic;
using UnityEngine;

namespace DalraDor {
    public class PlaneRenderGameObject : CsMeshRenderer {
        /// <summary>
        /// Set by Initialize; SetName and SetHierarchy read it, so both need Initialize to have run
        /// first.
        /// </summary>
        private CsPlaneBase OwnerPlane = null;

        /// <summary>
        /// Pieces recorded by AddVramTexture; UpdateMesh makes one material and one submesh per
        /// entry, in this order.
        /// </summary>
        private List<PlaneTexture> Textures = new List<PlaneTexture>();
        private List<Vector3> Vertices = new List<Vector3>();
        private List<Vector2> UVs = new List<Vector2>();
        /// <summary>
        /// Rebuilt from scratch by every UpdateMesh, which destroys the previous materials, so a
        /// reference taken from this list goes stale after the next rebuild.
        /// </summary>
        public List<Material> Materials = new List<Material>();

        /// <summary>
        /// Rebuild request served by the next Update. ClearVramTexture, Raster and SetMaskTextrue
        /// set it, but AddVramTexture does not, so added pieces are drawn only once one of those
        /// calls has requested a rebuild.
        /// </summary>
        private bool isUpdateMesh = false;

        /// <summary>
        /// Mode last written into the materials; changeBlendMode holds the requested one, and
        /// LateUpdate applies the request when the two differ.
        /// </summary>
        private CsPlaneBase.BlendMode blendMode = CsPlaneBase.BlendMode.Normal;
        private CsPlaneBase.BlendMode changeBlendMode = CsPlaneBase.BlendMode.Normal;

        /// <summary>
        /// Cached so SetAlpha can change only alpha and UpdateMesh can reapply the colour to the
        /// rebuilt mesh.
        /// </summary>
        private Color32 Color = new Color32(255, 255, 255, 255);

        /// <summary>
        /// When set, rebuilt materials use the masked material and receive this texture as
        /// _MaskTex; the component destroys it once SetMaskTextrue replaces it.
        /// </summary>
        private Texture maskTexture = null;

        /// <summary>
        /// Holds the raster settings and a phase timer, and moves raster, cycle and speed linearly
        /// toward target values during a fade.
        /// </summary>
        class RasterParam {
            public bool enable;
            public bool horizontal;
            public float raster;
            public float cycle;
            public float speed;

            bool fade;
            float fadeTime;
            float elapsedTime;
            float startRaster;
            float startCycle;
            float startSpeed;
            float targetRaster;
            float targetCycle;
            float targetSpeed;
            /// <summary>
            /// Phase counter in 60 fps frame units, sent to the shader as _RasterTime; Update
            /// subtracts one cycle when it reaches cycle.
            /// </summary>
            public float _time;

            public RasterParam() {
                enable = false;
                fade = false;
            }

            public void ResetTime() {
                _time = 0;
            }
            /// <summary>
            /// Enables the effect with new values, cancels any running fade and restarts the phase
            /// at zero.
            /// </summary>
            public void Start(bool horizontal, float raster, float cycle, float speed) {
                enable = true;
                this.horizontal = horizontal;
                this.raster = raster;
                this.cycle = cycle;
                this.speed = speed;
                fade = false;
                ResetTime();
            }
            public void Stop() {
                enable = false;
                fade = false;
                ResetTime();
            }

            /// <summary>
            /// Starts a fade from the current values to the given ones over time seconds. Only
            /// Update moves it, the owner calls Update only while enable is true, and Start cancels
            /// a pending fade, so a fade runs only on an already enabled effect.
            /// </summary>
            public void SetFade(float time, float raster, float cycle, float speed) {

                fade = true;

                fadeTime = time;
                targetRaster = raster;
                targetCycle = cycle;
                targetSpeed = speed;
                startRaster = this.raster;
                startCycle = this.cycle;
                startSpeed = this.speed;

                elapsedTime = 0;
            }
            public void Update(float deltaTime = 0) {
                if (fade) {
                    elapsedTime += deltaTime;
                    // Mathf.Lerp clamps t to [0, 1], so once elapsed time passes fadeTime the
                    // values sit exactly on the targets; fadeTime 2 with elapsed 1 gives t = 0.5,
                    // halfway.
                    float t = elapsedTime / fadeTime;

                    raster = Mathf.Lerp(startRaster, targetRaster, t);
                    cycle = Mathf.Lerp(startCycle, targetCycle, t);
                    speed = Mathf.Lerp(startSpeed, targetSpeed, t);

                    if (t >= 1.0f) {
                        fade = false;
                    }
                }
                // 60fps固定化
                _time += deltaTime * 60;
                // Example: deltaTime 1/30 adds 2 frames; with cycle 120 and _time 119.5 the sum
                // 121.5 wraps to 1.5. Only one cycle is subtracted per call.
                if(_time >= cycle) {
                    _time -= cycle;
                }
            }
        }
        /// <summary>
        /// Shared by Update, UpdateMesh and UpdateRasterShaderParam: enable and horizontal decide
        /// the mesh layout, the other values feed the shader.
        /// </summary>
        private RasterParam rasterParam = new RasterParam();

        protected override void Start() {
            base.Start();
        }
        /// <summary>
        /// A pending rebuild takes this frame instead of advancing the raster timer; UpdateMesh
        /// still pushes the current raster values into the new materials.
        /// </summary>
        protected override void Update() {
            
            if(isUpdateMesh) {
                UpdateMesh();
                isUpdateMesh = false;
            }
            else {
                if (rasterParam.enable) {
                    rasterParam.Update(Time.deltaTime);

                    UpdateRasterShaderParam();
                }
            }

            base.Update();
        }

        /// <summary>
        /// Runs after Update, so the last SetBlendMode of a frame is the one written to the
        /// materials that frame.
        /// </summary>
        void LateUpdate() {
            if(changeBlendMode != blendMode) {
                ChangeBlendMode(changeBlendMode);
            }
        }


        public void Initialize(CsPlaneBase plane) {
            OwnerPlane = plane;
            SetHierarchy();
        }

        public void SetName() {
            name = "PlaneRender : " + OwnerPlane.KeyName;
        }
        /// <summary>
        /// SetParent with worldPositionStays false keeps the local position, rotation and scale, so
        /// the mesh coordinates become relative to the owner's base object.
        /// </summary>
        public void SetHierarchy() {
            GameObject parentObject = OwnerPlane.PlaneBaseGameObject.gameObject;
            // 親を再設定
            gameObject.transform.SetParent(parentObject.transform, false);
        }

        /// <summary>
        /// Destroys the current materials, then clears the piece list, which also sets the rebuild
        /// flag.
        /// </summary>
        public void Dispose() {
            // Destroy
            if(Materials != null) {
                foreach (var mat in Materials) {
                    
                    if(mat != null) {
                        Destroy(mat);
                    }
                }
            }
            ClearVramTexture();
        }

        // Vram上のテクスチャ設定関連
        public void ClearVramTexture() {
            Textures.Clear();       // Vramに乗っているテクスチャ情報

            // Requesting a rebuild here lets an empty piece list clear the mesh, and covers pieces
            // added after this call.
            isUpdateMesh = true;
        }

        /// <summary>
        /// Only records the piece; nothing is drawn until a rebuild request is served.
        /// </summary>
        public void AddVramTexture(Vector2Int position, Vector2Int size, ref TextureArea textureArea) {
            Textures.Add(new PlaneTexture(position, size, textureArea));
        }

        /// <summary>
        /// Rebuilds materials, vertices, UVs and triangles from Textures. The old materials are
        /// destroyed and replaced.
        /// </summary>
        private void UpdateMesh() {
            if(Materials != null) {
                foreach (var mat in Materials) {
                    if(mat != null) {
                        Destroy(mat);
                    }
                }
            }
            Materials = new List<Material>();
            UVs = new List<Vector2>();
            Vertices = new List<Vector3>();

            List<int> ListNum = new List<int>();

            // マスク
            if (maskTexture == null) {
                // Each piece gets its own Instantiate copy of the loaded material, so the SetFloat
                // and SetTexture calls on it never change the loaded asset. The masked branch
                // below builds the same geometry.
                foreach (var t in Textures) {
                    Material mat = Instantiate(Resources.Load("Materials/PlaneMaterial")) as Material;
                    mat.mainTexture = t.Texture;

                    Materials.Add(mat);
                    if (!rasterParam.enable) {
                        // Raster off: one quad for the whole piece. Plane coordinates grow
                        // downward, so y is negated for Unity's upward y axis.
                        float x0 = t.Position.x;
                        float y0 = t.Position.y;
                        float x1 = x0 + t.Size.x;
                        float y1 = y0 + t.Size.y;

                        float uvX0 = t.UVOffset.x;
                        float uvY0 = t.UVOffset.y;
                        float uvX1 = uvX0 + t.UVSize.x;
                        float uvY1 = uvY0 + t.UVSize.y;

                        // Example: Position (10, 20) and Size (100, 50) give corners at x 10..110
                        // and y -20..-70.
                        Vector3 p0 = new Vector3(x0, -y0, 0);
                        Vector3 p1 = new Vector3(x1, -y0, 0);
                        Vector3 p2 = new Vector3(x0, -y1, 0);
                        Vector3 p3 = new Vector3(x1, -y1, 0);

                        // V is flipped with 1 - v because the area's offset counts from the top;
                        // uv0, the bottom of the area, is paired with p2, the bottom-left corner.
                        Vector2 uv0 = new Vector2(uvX0, 1 - uvY1);
                        Vector2 uv1 = new Vector2(uvX1, 1 - uvY1);
                        Vector2 uv2 = new Vector2(uvX0, 1 - uvY0);
                        Vector2 uv3 = new Vector2(uvX1, 1 - uvY0);
                        // Order p2, p0, p1, p3 runs bottom-left, top-left, top-right,
                        // bottom-right; the UVs below follow the same order and the triangle loop
                        // relies on it.
                        Vertices.Add(p2);
                        Vertices.Add(p0);
                        Vertices.Add(p1);
                        Vertices.Add(p3);

                        UVs.Add(uv0);
                        UVs.Add(uv2);
                        UVs.Add(uv3);
                        UVs.Add(uv1);

                        // One quad for this piece; ListNum is read in step with Materials when
                        // triangles are built.
                        ListNum.Add(1);
                    }
                    else {
                        // Raster on: the piece is cut into strips one unit thick, rows when
                        // horizontal and columns otherwise, each with its own four vertices.
                        if (rasterParam.horizontal) {
                            // A piece with Size.y of 0 adds no quads but still gets a material and
                            // an empty submesh.
                            int loopCount = (int)t.Size.y;
                            for (int i = 0; i < loopCount; ++i) {
                                float x0 = t.Position.x;
                                float y0 = t.Position.y + i;

                                float x1 = x0 + t.Size.x;
                                float y1 = y0 + 1;

                                float uvX0 = t.UVOffset.x;
                                // The strip's V steps by UVSize.y / Size.y, so the strips stay
                                // within the piece's texture area.
                                float uvY0 = t.UVOffset.y + (i * t.UVSize.y / t.Size.y);     // Y座標先頭
                                // Example: Size.y 4, UVOffset.y 0.5, UVSize.y 0.25: strip 1 spans
                                // y +1..+2 below Position.y and V 0.5625..0.625 before flipping.
                                float uvX1 = uvX0 + t.UVSize.x;
                                float uvY1 = uvY0 + (t.UVSize.y / t.Size.y);     // Y座標座標一行

                                Vector3 p0 = new Vector3(x0, -y0, 0);
                                Vector3 p1 = new Vector3(x1, -y0, 0);
                                Vector3 p2 = new Vector3(x0, -y1, 0);
                                Vector3 p3 = new Vector3(x1, -y1, 0);

                                Vector2 uv0 = new Vector2(uvX0, 1 - uvY1);
                                Vector2 uv1 = new Vector2(uvX1, 1 - uvY1);
                                Vector2 uv2 = new Vector2(uvX0, 1 - uvY0);
                                Vector2 uv3 = new Vector2(uvX1, 1 - uvY0);
                                Vertices.Add(p2);
                                Vertices.Add(p0);
                                Vertices.Add(p1);
                                Vertices.Add(p3);

                                UVs.Add(uv0);
                                UVs.Add(uv2);
                                UVs.Add(uv3);
                                UVs.Add(uv1);
                            }
                            ListNum.Add(loopCount);
                        }
                        else {
                            // Same as the row case with the axes swapped: Size.x columns, each one
                            // unit wide and taking UVSize.x / Size.x of the area's width.
                            int loopCount = (int)t.Size.x;      // X座標カウント
                            for (int i = 0; i < loopCount; ++i) {
                                float x0 = t.Position.x + i;
                                float y0 = t.Position.y;

                                float x1 = x0 + 1;
                                float y1 = y0 + t.Size.y;

                                float uvX0 = t.UVOffset.x + (i * t.UVSize.x / t.Size.x);     // X座標先頭
                                float uvY0 = t.UVOffset.y;
                                float uvX1 = uvX0 + (t.UVSize.x / t.Size.x);         // X座標一行
                                float uvY1 = uvY0 + t.UVSize.y;

                                Vector3 p0 = new Vector3(x0, -y0, 0);
                                Vector3 p1 = new Vector3(x1, -y0, 0);
                                Vector3 p2 = new Vector3(x0, -y1, 0);
                                Vector3 p3 = new Vector3(x1, -y1, 0);

                                Vector2 uv0 = new Vector2(uvX0, 1 - uvY1);
                                Vector2 uv1 = new Vector2(uvX1, 1 - uvY1);
                                Vector2 uv2 = new Vector2(uvX0, 1 - uvY0);
                                Vector2 uv3 = new Vector2(uvX1, 1 - uvY0);
                                Vertices.Add(p2);
                                Vertices.Add(p0);
                                Vertices.Add(p1);
                                Vertices.Add(p3);

                                UVs.Add(uv0);
                                UVs.Add(uv2);
                                UVs.Add(uv3);
                                UVs.Add(uv1);
                            }
                            ListNum.Add(loopCount);
                        }
                    }
                }
            }
            else {
                // Same geometry as the unmasked branch; only the material differs, and each
                // instance receives the mask as _MaskTex.
                foreach (var t in Textures) {
                    Material mat = Instantiate(Resources.Load("Materials/PlaneMaterialWithMask")) as Material;
                    mat.SetTexture("_MaskTex", maskTexture);
                    mat.mainTexture = t.Texture;

                    Materials.Add(mat);
                    if (!rasterParam.enable) {
                        float x0 = t.Position.x;
                        float y0 = t.Position.y;
                        float x1 = x0 + t.Size.x;
                        float y1 = y0 + t.Size.y;

                        float uvX0 = t.UVOffset.x;
                        float uvY0 = t.UVOffset.y;
                        float uvX1 = uvX0 + t.UVSize.x;
                        float uvY1 = uvY0 + t.UVSize.y;

                        Vector3 p0 = new Vector3(x0, -y0, 0);
                        Vector3 p1 = new Vector3(x1, -y0, 0);
                        Vector3 p2 = new Vector3(x0, -y1, 0);
                        Vector3 p3 = new Vector3(x1, -y1, 0);

                        Vector2 uv0 = new Vector2(uvX0, 1 - uvY1);
                        Vector2 uv1 = new Vector2(uvX1, 1 - uvY1);
                        Vector2 uv2 = new Vector2(uvX0, 1 - uvY0);
                        Vector2 uv3 = new Vector2(uvX1, 1 - uvY0);
                        Vertices.Add(p2);
                        Vertices.Add(p0);
                        Vertices.Add(p1);
                        Vertices.Add(p3);

                        UVs.Add(uv0);
                        UVs.Add(uv2);
                        UVs.Add(uv3);
                        UVs.Add(uv1);

                        ListNum.Add(1);
                    }
                    else {
                        if (rasterParam.horizontal) {
                            int loopCount = (int)t.Size.y;
                            for (int i = 0; i < loopCount; ++i) {
                                float x0 = t.Position.x;
                                float y0 = t.Position.y + i;

                                float x1 = x0 + t.Size.x;
                                float y1 = y0 + 1;

                                float uvX0 = t.UVOffset.x;
                                float uvY0 = t.UVOffset.y + (i * t.UVSize.y / t.Size.y);     // Y座標先頭
                                float uvX1 = uvX0 + t.UVSize.x;
                                float uvY1 = uvY0 + (t.UVSize.y / t.Size.y);     // Y座標座標一行

                                Vector3 p0 = new Vector3(x0, -y0, 0);
                                Vector3 p1 = new Vector3(x1, -y0, 0);
                                Vector3 p2 = new Vector3(x0, -y1, 0);
                                Vector3 p3 = new Vector3(x1, -y1, 0);

                                Vector2 uv0 = new Vector2(uvX0, 1 - uvY1);
                                Vector2 uv1 = new Vector2(uvX1, 1 - uvY1);
                                Vector2 uv2 = new Vector2(uvX0, 1 - uvY0);
                                Vector2 uv3 = new Vector2(uvX1, 1 - uvY0);
                                Vertices.Add(p2);
                                Vertices.Add(p0);
                                Vertices.Add(p1);
                                Vertices.Add(p3);

                                UVs.Add(uv0);
                                UVs.Add(uv2);
                                UVs.Add(uv3);
                                UVs.Add(uv1);
                            }
                            ListNum.Add(loopCount);
                        }
                        else {
                            int loopCount = (int)t.Size.x;      // X座標カウント
                            for (int i = 0; i < loopCount; ++i) {
                                float x0 = t.Position.x + i;
                                float y0 = t.Position.y;

                                float x1 = x0 + 1;
                                float y1 = y0 + t.Size.y;

                                float uvX0 = t.UVOffset.x + (i * t.UVSize.x / t.Size.x);     // X座標先頭
                                float uvY0 = t.UVOffset.y;
                                float uvX1 = uvX0 + (t.UVSize.x / t.Size.x);         // X座標一行
                                float uvY1 = uvY0 + t.UVSize.y;

                                Vector3 p0 = new Vector3(x0, -y0, 0);
                                Vector3 p1 = new Vector3(x1, -y0, 0);
                                Vector3 p2 = new Vector3(x0, -y1, 0);
                                Vector3 p3 = new Vector3(x1, -y1, 0);

                                Vector2 uv0 = new Vector2(uvX0, 1 - uvY1);
                                Vector2 uv1 = new Vector2(uvX1, 1 - uvY1);
                                Vector2 uv2 = new Vector2(uvX0, 1 - uvY0);
                                Vector2 uv3 = new Vector2(uvX1, 1 - uvY0);
                                Vertices.Add(p2);
                                Vertices.Add(p0);
                                Vertices.Add(p1);
                                Vertices.Add(p3);

                                UVs.Add(uv0);
                                UVs.Add(uv2);
                                UVs.Add(uv3);
                                UVs.Add(uv1);
                            }
                            ListNum.Add(loopCount);
                        }
                    }
                }
            }
            
            // All pieces share one vertex array, and submesh j draws the quads of piece j.
            int submesh = Materials.Count;

            SetMaterials(Materials.ToArray());
            SetVertices(Vertices.ToArray());
            SetUVs(UVs.ToArray());
            // Reapplies the cached colour, since the mesh data was just replaced.
            base.SetColor(Color);

            // indice is the first vertex of the current quad and keeps counting across submeshes,
            // because every piece's vertices were appended to one array in Textures order.
            int indice = 0;
            for (int j = 0; j < submesh; j++) {
                int[] face = new int[6 * ListNum[j]];
                int f = 0;
                for (int i = 0; i < ListNum[j]; i++) {
                    // Each quad becomes (b, b+1, b+2) and (b+2, b+3, b), that is p2-p0-p1 and
                    // p1-p3-p2; for the second quad b = 4, giving 4,5,6,6,7,4.
                    face[f] = face[5 + f] = indice;
                    face[2 + f] = face[3 + f] = 2 + indice;
                    face[1 + f] = 1 + indice;
                    face[4 + f] = 3 + indice;

                    f += 6;
                    indice += 4;
                }
                SetTriangles(face, j);
            }

            // Keeps the pending request; the mode actually applied comes from ChangeBlendMode
            // below.
            SetBlendMode(changeBlendMode);

            // Writes the current raster values, or a zero _Raster when the effect is off, into the
            // new materials.
            UpdateRasterShaderParam();

            // Writes the requested mode into the new materials and records it, so LateUpdate finds
            // nothing pending.
            ChangeBlendMode(changeBlendMode);
        }

        /// <summary>
        /// Stores the colour so later rebuilds and SetAlpha start from it.
        /// </summary>
        public override void SetColor(Color32 color) {
            Color = color;
            base.SetColor(color);
        }
        /// <summary>
        /// Keeps the cached RGB and replaces only alpha before reapplying.
        /// </summary>
        public void SetAlpha(byte alpha) {
            Color.a = alpha;
            base.SetColor(Color);
        }

        /// <summary>
        /// Only records the request; LateUpdate or the next rebuild writes it into the materials.
        /// </summary>
        public void SetBlendMode(CsPlaneBase.BlendMode mode) {
            changeBlendMode = mode;
        }
        /// <summary>
        /// Maps a plane blend mode to Unity source and destination factors and writes them as
        /// floats to each material's _SrcFactor and _DstFactor; unlisted modes get the Normal pair.
        /// </summary>
        private void ChangeBlendMode(CsPlaneBase.BlendMode mode) {
            float src;
            float dst;

            switch (mode) {
                case CsPlaneBase.BlendMode.Normal:      // 通常
                // Result = src * srcAlpha + dst * (1 - srcAlpha).
                src = (float)UnityEngine.Rendering.BlendMode.SrcAlpha;
                dst = (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                break;
                case CsPlaneBase.BlendMode.Add1:        // 加算①
                src = (float)UnityEngine.Rendering.BlendMode.SrcAlpha;
                // Adds the source, scaled by its alpha, onto the destination.
                dst = (float)UnityEngine.Rendering.BlendMode.One;
                break;
                case CsPlaneBase.BlendMode.Add2:        // 加算②
                src = (float)UnityEngine.Rendering.BlendMode.One;
                dst = (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                break;
                case CsPlaneBase.BlendMode.Multiple:    // 乗算
                // Result = dst * srcColor; the source is not added.
                src = (float)UnityEngine.Rendering.BlendMode.Zero;
                dst = (float)UnityEngine.Rendering.BlendMode.SrcColor;
                break;
                case CsPlaneBase.BlendMode.Inversion:   // 反転
                // Result = src * (1 - dstColor); the destination is not kept.
                src = (float)UnityEngine.Rendering.BlendMode.OneMinusDstColor;
                dst = (float)UnityEngine.Rendering.BlendMode.Zero;
                break;
                case CsPlaneBase.BlendMode.Double:      // 倍
                // Result = src * dst + dst.
                src = (float)UnityEngine.Rendering.BlendMode.DstColor;
                dst = (float)UnityEngine.Rendering.BlendMode.One;
                break;
                default:
                src = (float)UnityEngine.Rendering.BlendMode.SrcAlpha;
                dst = (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                break;
            }

            foreach (var mat in Materials) {
                mat.SetFloat("_SrcFactor", src);
                mat.SetFloat("_DstFactor", dst);
            }

            // Recorded only after the materials are written, so LateUpdate stops reapplying it.
            blendMode = mode;
        }

        /// <summary>
        /// Starts or stops the effect and requests a rebuild, since the strip layout depends on
        /// enable and horizontal.
        /// </summary>
        public void Raster(bool enable, bool horizontal = false, float raster = 0.0f, float cycle = 0.0f, float speed = 0.0f) {
            if (enable) {
                rasterParam.Start(horizontal, raster, cycle, speed);
            }
            else {
                rasterParam.Stop();
            }
            isUpdateMesh = true;

            // When turning off, _Raster is zeroed on the current materials at once instead of
            // waiting for the rebuild.
            if (!enable) {
                UpdateRasterShaderParam();
            }
        }

        /// <summary>
        /// Only sets fade targets; RasterParam.Update moves them while the effect is enabled.
        /// </summary>
        public void RasterFade(float time, float raster, float cycle, float speed) {
            rasterParam.SetFade(time, raster, cycle, speed);
        }

        /// <summary>
        /// Converts raster from pixels to a fraction of the screen, width when horizontal and
        /// height otherwise, and cycle to its reciprocal. Example: raster 8 on a 1280-wide screen
        /// gives 0.00625, cycle 60 gives 1/60; the other cycle axis is set to 0.
        /// </summary>
        private void UpdateRasterShaderParam() {
            if (rasterParam.enable) {
                float offset = 0;
                float multiple = 0;
                if (rasterParam.horizontal) {
                    offset = rasterParam.raster / SystemData.Instance.ScreenResolution.x;
                    multiple = 1.0f / rasterParam.cycle;
                }
                else {
                    offset = rasterParam.raster / SystemData.Instance.ScreenResolution.y;
                    multiple = 1.0f / rasterParam.cycle;
                }

                foreach (var mat in Materials) {
                    mat.SetFloat("_RasterTime", rasterParam._time);
                    mat.SetFloat("_Raster", offset);
                    if (rasterParam.horizontal) {
                        mat.SetFloat("_RasterCycleX", multiple);
                        mat.SetFloat("_RasterCycleY", 0);
                    }
                    else {
                        mat.SetFloat("_RasterCycleX", 0);
                        mat.SetFloat("_RasterCycleY", multiple);
                    }
                }
            }
            else {
                // Off: only _Raster is reset; the timer and cycle settings stay in the materials.
                foreach (var mat in Materials) {
                    mat.SetFloat("_Raster", 0);
                }
            }
        }

        // マスク用テクスチャ設定
        public void SetMaskTextrue(Texture2D mask) {
            // Takes ownership of the mask: the previous one is destroyed here. Passing null
            // removes the mask, and the next rebuild goes back to the plain material.
            if(maskTexture != null) {
                Destroy(maskTexture);
            }

            maskTexture = mask;

            isUpdateMesh = true;
        }
    }

}
