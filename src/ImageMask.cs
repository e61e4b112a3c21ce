/*
 * Masks the graphic's linked plane with a rendered image: a camera renders culling layer 8 into a
 * square render texture, and a quad placed over the plane's mask object shows that texture through
 * the mask material. On a CsFesPlane the quad follows that plane's own mask object instead.
 * Changing plane tears everything down and rebuilds it, and the last sorting order set is stored
 * so Invalidate can reapply it to a rebuilt renderer before rendering the camera.
 */
using DalraDor.File;
using UnityEngine;
using DalraDor.TextDalraDor;

namespace DalraDor
{
    class ImageMask : SubRenderer
    {
	    public GameObject maskCameraGameObject   = null;
        public Camera     maskCamera = null;
        public RenderTexture  maskTexture = null;
        public GameObject maskRenderGameObject = null;
        public MeshRenderer maskRenderer = null;
        /// <summary>
        /// Last order passed to SetRenderingOrder, kept so a renderer recreated by ChangePlane gets
        /// it back on the next Invalidate.
        /// </summary>
        int renderingOrder = 0;

        public ImageMask(CsGraphic cg) : base(cg)
        {
        }

        public override void Dispose()
        {
            if (maskCameraGameObject != null)
            {
                Object.Destroy(maskCameraGameObject);
                maskCameraGameObject = null;
            }
            if (maskTexture != null)
            {
                maskTexture.Release();
                maskTexture = null;
            }
            maskCamera = null;
            if (maskRenderer != null)
            {
                Object.Destroy(maskRenderer.material);
                Object.Destroy(maskRenderer);
                maskRenderer = null;
            }
            if (maskRenderGameObject != null)
            {
                Object.Destroy(maskRenderGameObject);
            }
        }

        public override void Create()
        {
            // Steps run in this order because the mesh step reads the texture size and binds the
            // camera to it, and the renderer step adds to the object the mesh step made.
            CreateCamera();
            CreateTexture();
            CreateMesh();
            CreateMaskRenderer();
            // The camera is missing when there is no linked plane; 1<<8 limits it to layer 8.
            if (maskCamera!=null)
            {
                maskCamera.cullingMask = 1<<8;
            }
        }

        public override void ChangePlane(CsPlane parent)
        {
            var plane = OwnerGraphic.GetLinkPlane() as CsPlane;
            if (plane==null)
            {
                return;
            }

            // Rebuilding, rather than reparenting, also resizes the texture and quad to the new
            // plane; with no linked plane the old objects stay as they are.
            Dispose();
            Create();
        }

        void CreateCamera()
        {
            var plane = OwnerGraphic.GetLinkPlane() as CsPlane;
            if (plane == null)
            {
                return;
            }

            var obj = new UnityEngine.GameObject("MaskCamera");
            maskCamera = obj.AddComponent<Camera>();
            maskCamera.orthographic = true;
            maskCamera.clearFlags   = CameraClearFlags.SolidColor;
            maskCamera.backgroundColor = new Color32(0, 0, 0, 0);
            maskCamera.nearClipPlane   = -1.0f;
            maskCamera.farClipPlane    = 1000;

            if (plane != null)
            {
                obj.transform.SetParent(plane.PlaneVramGameObject.transform, false);
            }
            var size = OwnerGraphic.GetLinkPlaneSize();
            obj.transform.localPosition = new Vector3(size.x / 2.0f, -size.y / 2.0f, 0.0f);
            maskCameraGameObject = obj;
        }

        void CreateTexture()
        {
            var size = OwnerGraphic.GetLinkPlaneSize();
            // Rounds both sides up to powers of two and squares at the larger: a 300×200 plane
            // gives 512×256, then 512×512.
            int x = 1;
            while(x < (int)size.x)
            {
                x <<= 1;
            }
            int y = 1;
            while(y < (int)size.y)
            {
                y <<= 1;
            }
            // 縦横同一にする
            if (x >= y)
            {
                y = x;
            }
            else
            {
                x = y;
            }

            maskTexture = new RenderTexture(x, y, 16, RenderTextureFormat.ARGB32);
        }

        void CreateMesh()
        {
            maskRenderGameObject = new UnityEngine.GameObject("MaskRenderer");
            var plane = OwnerGraphic.GetLinkPlane() as CsPlane;
            if (plane == null)
            {
                return;
            }

            maskRenderGameObject.transform.SetParent(plane.PlaneVramGameObject.transform, false);
            Transform cameraOwnerObject;
            {
                // A CsFesPlane supplies its own mask object; its position and scale then decide
                // where the quad sits and how large it is.
                var planeFes = plane as CsFesPlane;
                if (planeFes != null)
                {
                    cameraOwnerObject = planeFes.PlaneFesVramMaskGameObject.transform;
                }
                else
                {
                    cameraOwnerObject = plane.PlaneVramMaskGameObject.transform;
                }
            }

            maskRenderGameObject.transform.position = cameraOwnerObject.position;
            var position = maskRenderGameObject.transform.localPosition;
            position.z = 100.0f;
            maskRenderGameObject.transform.localPosition = position;

            float fullWidth  = maskTexture.width;
            float fullHeight = maskTexture.height;

            maskCamera.targetTexture    = maskTexture;
            // Half the texture height gives one world unit per texel; the square texture keeps the
            // width in step.
            maskCamera.orthographicSize = fullHeight / 2.0f;

            float width  = cameraOwnerObject.localScale.x;
            float height = cameraOwnerObject.localScale.y;

            float width2  = width  / 2.0f;
            float height2 = height / 2.0f;

            var mesh = maskRenderGameObject.AddComponent<MeshFilter>().mesh;

            Vector3[] vertices = {
                new Vector3(-width2, -height2, 0),
                new Vector3( width2,  height2, 0),
                new Vector3( width2, -height2, 0),
                new Vector3(-width2,  height2, 0)
            };
            mesh.vertices = vertices;

            // Picks the centred plane-sized window of the texture; a 512 texture and width 300
            // give u from 106/512 ≈ 0.207 to 406/512 ≈ 0.793.
            Vector2[] uv = {
                new Vector2((fullWidth  - width ) / 2 / fullWidth,  (fullHeight - height) / 2 / fullHeight),
                new Vector2((fullWidth  - width ) / 2 / fullWidth + width  / fullWidth, (fullHeight - height) / 2 / fullHeight +  height / fullHeight),
                new Vector2((fullWidth  - width ) / 2 / fullWidth + width  / fullWidth,  (fullHeight - height) / 2 / fullHeight),
                new Vector2((fullWidth  - width ) / 2 / fullWidth,  (fullHeight - height) / 2 / fullHeight +  height / fullHeight)
            };
            mesh.uv = uv;

            int[] triangles = {
                0, 3, 1,
                0, 1, 2
            };
            mesh.triangles = triangles;
            Bounds bounds = new Bounds(Vector3.zero, new Vector3(width, height));
            mesh.bounds = bounds;
            mesh.RecalculateNormals();
        }

        void CreateMaskRenderer()
        {
            maskRenderer = maskRenderGameObject.AddComponent<MeshRenderer>();
            // Instantiated so the texture and clip rectangle set here belong to this renderer
            // alone; Dispose destroys this copy.
            maskRenderer.material = GameObject.Instantiate(Resources.Load("Materials/ImageMaskMaterial2") as Material);
            maskRenderer.material.mainTexture = maskTexture;		// レンダーテクスチャをマスクに指定
            var rect = OwnerGraphic.GetLinkPlaneRect();
            var rectVec = new Vector4(rect.xMin, rect.yMin, rect.xMax, rect.yMax);
            maskRenderer.material.SetVector("_ClipRect", rectVec);
        }

        public override void Invalidate()
        {
            // Reapplies the stored order first, which matters after ChangePlane has built a new
            // renderer with default settings.
            SetRenderingOrder(renderingOrder);

            if (maskCameraGameObject!=null)
            {
                // The camera object is switched on only for the manual render and left off
                // afterwards.
                maskCameraGameObject.SetActive(true);
                if (maskCamera!=null)
                {
                    maskCamera.Render();
                }
                maskCameraGameObject.SetActive(false);
            }
        }
        
        public override void SetRenderingOrder(int order)
        {
            if (maskRenderer != null)
            {
                maskRenderer.sortingOrder = order;
                maskRenderer.sortingLayerName = "Default";
            }
        
            // Stored even when no renderer exists yet, so the order applies once one is built.
            renderingOrder = order;
        }

        public override void Enable(bool enable)
        {
            // Only the quad is toggled; the camera object's state is left to Invalidate.
            if (maskRenderGameObject != null)
            {
                maskRenderGameObject.SetActive(enable);
            }
        }
    }
}
