/*
 * Draws a captured RenderTexture as a textured quad on a plane's GameObject. SetTexture builds the
 * quad mesh to the texture's pixel size, instantiates a material chosen by render mode and binds
 * the texture, plus a mask in wipe mode. It must run before any color, alpha, level, blur or blend
 * call, since those all write to the material it creates. SetBlendMode changes blend factors only
 * in Normal render mode, and Dispose destroys the material instance and the GameObject.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace DalraDor{
    // キャプチャープレーンでの基本Gameobject
    public class PlaneCaptureGameObject : CsMeshRenderer{
        // どのプレーンに属しているか
        CsCapturePlane OwnerPlane;

        // 描画
        MeshRenderer meshRenderer;
        /// <summary>
        /// Set by SetTexture; SetBlendMode reads it to decide whether blend factors may be changed.
        /// </summary>
        CsCapturePlane.RenderMode renderMode;
        CsCapturePlane.BlurMode blurMode;
        CsPlaneBase.BlendMode blendMode;

        // 色
        Color32 Color = new Color32(255, 255, 255, 255);

        //------------------------------------------------------------

        protected override void Start(){
            base.Start();
        }

        protected override void Update(){
            base.Update();
        }

        //------------------------------------------------------------

        public void Initialize(CsCapturePlane plane){
            OwnerPlane = plane;

            // Parents the object to the layer at once. When there is no parent layer or it has no
            // GameObject, the transform is left where it is.
            SetHierarchy();
        }

        public void SetName(){
            name = "PlaneCapture : " + OwnerPlane.KeyName;
        }

        public void SetHierarchy(){
            // 親レイヤーにつけかえる
            var parentLayer = OwnerPlane.ParentLayer;
            var layerObject = parentLayer?.BaseGameObject;
            if(layerObject != null){
                var myTransform = gameObject.transform;
                myTransform.SetParent(layerObject.transform, false);		// 親を再設定
            }
        }

        public void Dispose(){
            if(meshRenderer != null){
                if(meshRenderer.material != null){
                    // Destroys the material instance that SetTexture assigned to the renderer,
                    // before the GameObject itself is destroyed.
                    Object.Destroy(meshRenderer.material);
                }
            }

            UnityEngine.Object.Destroy(gameObject);
        }

        public void SetTexture(CsCapturePlane.RenderMode mode,RenderTexture tex,Texture2D mask){
            int[] triangles;

            Vector3[] vertices = new Vector3[4];

            // Halves use integer division. A 1280x720 texture gives w=640 and h=360, with corners
            // at ±640, ±360. An odd width of 1281 also gives w=640, so the quad spans -640 to 641.
            float w = tex.width / 2;
            float h = tex.height / 2;

            // 描画モード
            renderMode = mode;

            // メッシュ生成
            var mesh = gameObject.GetComponent<MeshFilter>().mesh;
            // Vertex order is bottom-left, top-right, bottom-right, top-left, and the UVs below
            // map the same corners to (0,0), (1,1), (1,0), (0,1).
            vertices[0].x = -w;
            vertices[0].y = -h;
            vertices[0].z = 0;

            vertices[1].x = tex.width - w;
            vertices[1].y = tex.height - h;
            vertices[1].z = 0;

            vertices[2].x = tex.width - w;
            vertices[2].y = -h;
            vertices[2].z = 0;

            vertices[3].x = -w;
            vertices[3].y = tex.height - h;
            vertices[3].z = 0;

            mesh.vertices = vertices;

            Vector2[] uv = new Vector2[4];
            uv[0].x = 0;
            uv[0].y = 0;

            uv[1].x = 1;
            uv[1].y = 1;

            uv[2].x = 1;
            uv[2].y = 0;

            uv[3].x = 0;
            uv[3].y = 1;
            mesh.uv = uv;

            // Two triangles share the 0-1 diagonal: 0,3,1 is bottom-left, top-left, top-right, and
            // 0,1,2 is bottom-left, top-right, bottom-right.
            triangles = new int[] { 0, 3, 1, 0, 1, 2 };
            mesh.triangles = triangles;

            // Bounds are set by hand to the texture size, centred on the origin, matching the
            // quad's extent.
            mesh.bounds = new Bounds(Vector3.zero, new Vector3(tex.width, tex.height));
            mesh.RecalculateNormals();

            // 描画マテリアルの設定
            meshRenderer = gameObject.GetComponent<MeshRenderer>();

            switch (renderMode)
            {
                case CsCapturePlane.RenderMode.Normal:
                    // Each case instantiates its own copy of the loaded material, so setting the
                    // texture or shader values on one plane does not change the shared asset or
                    // other planes.
                    meshRenderer.material = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Materials/PlaneMaterial") as Material);
                    meshRenderer.material.mainTexture = tex;
                    break;

                case CsCapturePlane.RenderMode.Rdraw:
                    meshRenderer.material = Object.Instantiate(Resources.Load("Materials/RdrawMaterial") as Material);
                    meshRenderer.material.mainTexture = tex;
                    break;

                // rwipe
                case CsCapturePlane.RenderMode.Rwipe:
                    meshRenderer.material = Object.Instantiate(Resources.Load("Materials/RwipeMaterial") as Material);
                    // Wipe mode binds textures by property name because it needs the mask in
                    // _MaskTex alongside the main texture.
                    meshRenderer.material.SetTexture("_MainTex", tex);
                    meshRenderer.material.SetTexture("_MaskTex", mask);
                    break;

                // RFMOSの場合
                case CsCapturePlane.RenderMode.RfmosMosaic:
                    meshRenderer.material = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Materials/RfmosMosaicMaterial") as Material);
                    meshRenderer.material.mainTexture = tex;
                    break;
                case CsCapturePlane.RenderMode.RfmosBlur:
                    meshRenderer.material = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Materials/RfmosBlurMaterial") as Material);
                    meshRenderer.material.mainTexture = tex;
                    break;

                // リソースが見つからない時のエラー再生見送り
                // エラー回避のため原画像を表示するようにする
                default:
                    meshRenderer.material = Object.Instantiate(Resources.Load("Materials/RdrawMaterial") as Material);
                    meshRenderer.material.mainTexture = tex;
                    break; 
            }

            var res = SingletonClass<SystemData>.Instance.ScreenResolution;
            // The quad is placed at local z 5, and this position is reset on every SetTexture
            // call.
            gameObject.transform.localPosition = new Vector3(0, 0, 5);
        }

        /// <summary>
        /// SetColor and both SetAlpha overloads keep the Color field and write it whole. Alpha
        /// changes therefore keep the last RGB, while color changes replace alpha as well.
        /// </summary>
        public override void SetColor(Color32 color){
            Color = color;
            meshRenderer.material.color = Color;
        }

        // アルファ値を設定
        public void SetAlpha(byte alpha){
            Color.a = alpha;
            meshRenderer.material.color = Color;
        }

        // アルファ値を設定
        public void SetAlpha(float alpha){
            // Float alpha is scaled to 0-255 and truncated: 0.5 gives 127.5, which is stored as
            // 127.
            Color.a = (byte)(255 * alpha);
            meshRenderer.material.color = Color;
        }
        //------------------------------------------------------------

        public void SetLevel(float lv){
            // _Level and _Blur are written straight to the material instance; their effect depends
            // on the shader of the chosen render mode.
            meshRenderer.material.SetFloat("_Level", lv);
        }

        public void SetBlurMode(CsCapturePlane.BlurMode mode){
            blurMode = mode;
        }

        public void SetBlurLevel(float level){
            meshRenderer.material.SetFloat("_Blur", level);
        }

        public void SetActive(bool active){
            gameObject.SetActive(active);
        }

        public void SetBlendMode(CsPlaneBase.BlendMode mode){
            // In any render mode other than Normal the call returns at once, and blendMode keeps
            // its previous value.
            if(renderMode != CsCapturePlane.RenderMode.Normal){
                return;
            }
            // Read as src*SrcFactor + dst*DstFactor: Normal is alpha blending, and Add1 adds
            // colour weighted by source alpha. Add2 gives src + dst*(1-srcAlpha), Multiple gives
            // src*dst, Inversion gives src*(1-dst), and Double gives src*dst + dst.
            switch(mode){
                case CsPlaneBase.BlendMode.Normal:
                    meshRenderer.material.SetFloat("_SrcFactor", (float)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    meshRenderer.material.SetFloat("_DstFactor", (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    break;

                case CsPlaneBase.BlendMode.Add1:
                    meshRenderer.material.SetFloat("_SrcFactor", (float)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    meshRenderer.material.SetFloat("_DstFactor", (float)UnityEngine.Rendering.BlendMode.One);
                    break;

                case CsPlaneBase.BlendMode.Add2:
                    meshRenderer.material.SetFloat("_SrcFactor", (float)UnityEngine.Rendering.BlendMode.One);
                    meshRenderer.material.SetFloat("_DstFactor", (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    break;

                case CsPlaneBase.BlendMode.Multiple:
                    meshRenderer.material.SetFloat("_SrcFactor", (float)UnityEngine.Rendering.BlendMode.Zero);
                    meshRenderer.material.SetFloat("_DstFactor", (float)UnityEngine.Rendering.BlendMode.SrcColor);
                    break;

                case CsPlaneBase.BlendMode.Inversion:
                    meshRenderer.material.SetFloat("_SrcFactor", (float)UnityEngine.Rendering.BlendMode.OneMinusDstColor);
                    meshRenderer.material.SetFloat("_DstFactor", (float)UnityEngine.Rendering.BlendMode.Zero);
                    break;

                case CsPlaneBase.BlendMode.Double:
                    meshRenderer.material.SetFloat("_SrcFactor", (float)UnityEngine.Rendering.BlendMode.DstColor);
                    meshRenderer.material.SetFloat("_DstFactor", (float)UnityEngine.Rendering.BlendMode.One);
                    break;

                default:
                    meshRenderer.material.SetFloat("_SrcFactor", (float)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    meshRenderer.material.SetFloat("_DstFactor", (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    break;
            }
            blendMode = mode;
        }
    }

}
