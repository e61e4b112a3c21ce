/*
 * Blurs the linked plane's content in a single pass: one camera renders culling layer 8 into a
 * square render texture, and a quad on the plane shows that texture through the blur material with
 * a clip rectangle. Create builds camera, texture, quad and renderer in that order, Invalidate
 * renders the camera at once each time it is called, and Dispose releases what Create made.
 * Update, Enable and ChangePlane keep the base class's empty behaviour.
 */
using DalraDor.File;
using UnityEngine;
using DalraDor.TextDalraDor;

namespace DalraDor
{
    class ImageBlur2 : SubRenderer
    {
	    public GameObject blurCameraGameObject   = null;
        public Camera     blurCamera = null;
        public RenderTexture  blurTexture = null;
        public GameObject blurRenderGameObject = null;
        public MeshRenderer blurRenderer = null;
        /// <summary>
        /// Blur strength sent as _Blur, ten times the constructor's level; a level of 0.5 gives 5.
        /// </summary>
        float Level;

        public ImageBlur2(CsGraphic cg, float level) : base(cg)
        {
	        Level = level * 10.0f;
        }

        public override void Dispose()
        {
            if (blurCameraGameObject != null)
            {
                Object.Destroy(blurCameraGameObject);
                blurCameraGameObject = null;
            }
            if (blurTexture != null)
            {
                blurTexture.Release();
                blurTexture = null;
            }
            blurCamera = null;
            if (blurRenderer != null)
            {
                // The renderer's material is a per-renderer copy from CreateMaskRenderer, so it is
                // destroyed with the renderer.
                Object.Destroy(blurRenderer.material);
                Object.Destroy(blurRenderer);
                blurRenderer = null;
            }
            if (blurRenderGameObject != null)
            {
                Object.Destroy(blurRenderGameObject);
            }
        }

        public override void Create()
        {
            CreateCamera();
            // No linked plane means no camera, and nothing else is built.
            if (blurCamera == null)
            {
                return;
            }
            CreateTexture();
            CreateMesh();
            CreateMaskRenderer();

            // 1<<8 is the bit for layer 8, so the camera renders only objects on that layer.
            blurCamera.cullingMask = 1<<8;
        }

        void CreateCamera()
        {
            var plane = OwnerGraphic.GetLinkPlane() as CsPlane;
            if (plane == null)
            {
                return;
            }

            var obj = new UnityEngine.GameObject("BlurCamera");
            blurCamera = obj.AddComponent<Camera>();
            blurCamera.orthographic = true;
            blurCamera.clearFlags   = CameraClearFlags.SolidColor;
            blurCamera.backgroundColor = new Color32(0, 0, 0, 0);
            blurCamera.nearClipPlane   = -1.0f;
            blurCamera.farClipPlane    = 1000;

            obj.transform.SetParent(plane.PlaneVramGameObject.transform, false);
            var size = OwnerGraphic.GetLinkPlaneSize();
            // Centres the camera on a rectangle of the plane's size that extends right and down
            // from the plane's origin.
            obj.transform.localPosition = new Vector3(size.x / 2.0f, -size.y / 2.0f, 0.0f);
            blurCameraGameObject = obj;
        }

        void CreateTexture()
        {
            var size = OwnerGraphic.GetLinkPlaneSize();
            // Smallest power of two at or above each side, then square at the larger one: a
            // 600×900 plane gives 1024×1024.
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

            blurTexture = new RenderTexture(x, y, 16, RenderTextureFormat.ARGB32);
        }

        void CreateMesh()
        {
            var plane = OwnerGraphic.GetLinkPlane() as CsPlane;
            if (plane == null)
            {
                return;
            }

            blurRenderGameObject = new UnityEngine.GameObject("BlurRenderer");
            blurRenderGameObject.transform.SetParent(plane.PlaneVramGameObject.transform, false);
            blurRenderGameObject.transform.position = plane.PlaneVramMaskGameObject.transform.position;
            var position = blurRenderGameObject.transform.localPosition;
            position.z = 100.0f;
            blurRenderGameObject.transform.localPosition = position;

            float fullWidth  = blurTexture.width;
            float fullHeight = blurTexture.height;

            blurCamera.targetTexture    = blurTexture;
            // Half the texture height makes the view one world unit per texel; the texture is
            // square, so the width matches.
            blurCamera.orthographicSize = fullHeight / 2.0f;

            var scale = plane.PlaneVramMaskGameObject.transform;
            float width  = scale.localScale.x;
            float height = scale.localScale.y;

            float width2  = width  / 2.0f;
            float height2 = height / 2.0f;

            var mesh = blurRenderGameObject.AddComponent<MeshFilter>().mesh;

            Vector3[] vertices = {
                new Vector3(-width2, -height2, 0),
                new Vector3( width2,  height2, 0),
                new Vector3( width2, -height2, 0),
                new Vector3(-width2,  height2, 0)
            };
            mesh.vertices = vertices;

            // Takes the centred plane-sized part of the texture: with a 1024 texture and height
            // 900, v runs from 62/1024 ≈ 0.061 to 962/1024 ≈ 0.939.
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
            blurRenderer = blurRenderGameObject.AddComponent<MeshRenderer>();
            // Instantiated so this renderer's _Blur and texture settings stay off the loaded
            // asset.
            blurRenderer.material = GameObject.Instantiate(Resources.Load("Materials/ImageBlurMaterial") as Material);
            blurRenderer.material.mainTexture = blurTexture;
            blurRenderer.material.SetFloat("_Blur", Level);
            var rect = OwnerGraphic.GetLinkPlaneRect();
            var rectVec = new Vector4(rect.xMin, rect.yMin, rect.xMax, rect.yMax);
            blurRenderer.material.SetVector("_ClipRect", rectVec);
        }

        public override void Invalidate()
        {
            if (blurCamera != null)
            {
                // Renders right away on each call, unlike ImageBlur, which defers rendering to
                // Update.
                blurCamera.Render();
            }
        }

        public override void SetRenderingOrder(int order)
        {
            if (blurRenderer != null)
            {
                blurRenderer.sortingOrder = order;
                blurRenderer.sortingLayerName = "Default";
            }
        }
    }
}
