/*
 * Blurs the content of the graphic's linked plane in three chained render passes. The first camera
 * renders its culling layer into the first texture; a quad showing that texture through the X blur
 * material sits on the layer the second camera renders, that camera's quad with the Y blur
 * material sits on the layer the third camera renders, and the third quad shows the final texture
 * with a plain image material. The objects exist only after Create; Invalidate arms two rounds of
 * rendering that Update carries out, and Dispose frees every object the passes own.
 */
using DalraDor.File;
using UnityEngine;
using DalraDor.TextDalraDor;

namespace DalraDor
{
    class ImageBlur : SubRenderer
    {
	    /// <summary>
	    /// Blur strength sent to both blur materials as _Blur, 1.5 times the constructor's level; a
	    /// level of 2 gives 3.
	    /// </summary>
	    float Level;

	    public GameObject[]   blurCameraGameObject = new GameObject[3]{null, null, null};
        public Camera[]       blurCamera = new Camera[3]{null, null, null};
        public RenderTexture[]  blurTexture = new RenderTexture[3]{null, null, null};
        public GameObject[]   blurRenderGameObject = new GameObject[3]{null, null, null};
        public MeshRenderer[] blurRenderer = new MeshRenderer[3]{null, null, null};
        /// <summary>
        /// Number of Update calls that will still render the passes; Invalidate sets it to 2 and
        /// each rendering Update lowers it by one.
        /// </summary>
        int  renderCounter = 0;

        public ImageBlur(CsGraphic cg, float level) : base(cg)
        {
	        Level = level * 1.5f;
        }

        public override void Dispose()
        {
            // Each slot is nulled after release, so calling Dispose again, or on a partly built
            // blur, does nothing further.
            for (int i=0; i<3; i++)
            {
                if (blurCameraGameObject[i] != null)
                {
                    Object.Destroy(blurCameraGameObject[i]);
                    blurCameraGameObject[i] = null;
                }
                blurCamera[i] = null;
                if (blurTexture[i] != null)
                {
                    // Release frees the texture's GPU memory; the texture object itself is not
                    // destroyed here.
                    blurTexture[i].Release();
                    blurTexture[i] = null;
                }
                if (blurRenderer[i] != null)
                {
                    // The material was instantiated per renderer in CreateMaskRenderer, so it is
                    // destroyed along with the renderer.
                    Object.Destroy(blurRenderer[i].material);
                    Object.Destroy(blurRenderer[i]);
                    blurRenderer[i] = null;
                }
                if (blurRenderGameObject[i] != null)
                {
                    Object.Destroy(blurRenderGameObject[i]);
                    blurRenderGameObject[i] = null;
                }
            }
        }

        public override void Create()
        {
            CreateCamera();
            // CreateCamera builds nothing when there is no linked plane; the remaining steps need
            // the cameras, so creation stops here.
            if (blurCamera[0] == null)
            {
                return;
            }
            // Order matters: CreateMesh reads the texture sizes and assigns the textures to the
            // cameras, and CreateMaskRenderer adds renderers to the objects CreateMesh made.
            CreateTexture();
            CreateMesh();
            CreateMaskRenderer();

            blurCamera[0].cullingMask = CullingMask.GetMask(CullingMask.Layer.BlurFlow01);
            blurCamera[1].cullingMask = CullingMask.GetMask(CullingMask.Layer.BlurFlow02);
            blurCamera[2].cullingMask = CullingMask.GetMask(CullingMask.Layer.BlurFlow03);

            // Each intermediate quad is moved onto the layer the next camera sees, linking pass 1
            // to pass 2 and pass 2 to pass 3; the last quad keeps the default layer of a new
            // object.
            blurRenderGameObject[0].layer = (int)CullingMask.Layer.BlurFlow02;
            blurRenderGameObject[1].layer = (int)CullingMask.Layer.BlurFlow03;
        }

        public override void Update()
        {
            _Invalidate();
        }

        public override void ChangePlane(CsPlane parent)
        {
            // Reparents the existing cameras and quads under the new plane and refreshes the clip
            // rectangle; texture size and mesh stay as built in Create. With no linked plane
            // nothing changes.
            var plane = OwnerGraphic.GetLinkPlane() as CsPlane;
            if (plane == null)
            {
                return;
            }

            var rect = OwnerGraphic.GetLinkPlaneRect();
            var rectVec = new Vector4(rect.xMin, rect.yMin, rect.xMax, rect.yMax);

            for(int i=0; i<3; i++)
            {
                if (blurCamera[i] != null)
                {
                    blurCamera[i].gameObject.transform.SetParent(plane.PlaneVramGameObject.transform, false);
                }
                if (blurRenderGameObject[i] != null)
                {
                    blurRenderGameObject[i].gameObject.transform.SetParent(plane.PlaneVramGameObject.transform, false);
                }

                blurRenderer[0].material.SetVector("_ClipRect", rectVec);
                blurRenderer[1].material.SetVector("_ClipRect", rectVec);
                blurRenderer[2].material.SetVector("_ClipRect", rectVec);
            }
        }

        //----

        void CreateCamera()
        {
            var plane = OwnerGraphic.GetLinkPlane() as CsPlane;
            if (plane == null)
            {
                return;
            }

            for(int i=0; i<3; i++)
            {
                var obj = new UnityEngine.GameObject(string.Format("BlurCamera{0}", i));
                blurCamera[i] = obj.AddComponent<Camera>();
                blurCamera[i].orthographic = true;
                blurCamera[i].clearFlags   = CameraClearFlags.SolidColor;
                blurCamera[i].backgroundColor = new Color32(0, 0, 0, 0);
                blurCamera[i].nearClipPlane   = -1.0f;
                blurCamera[i].farClipPlane    = 1000;

                obj.transform.SetParent(plane.PlaneVramGameObject.transform, false);
                var size = OwnerGraphic.GetLinkPlaneSize();
                // Places the camera at the centre of a rectangle of the plane's size that extends
                // right and down from the plane's origin.
                obj.transform.localPosition = new Vector3(size.x / 2.0f, -size.y / 2.0f, 0.0f);
                blurCameraGameObject[i] = obj;
            }
        }

        void CreateTexture()
        {
            var size = OwnerGraphic.GetLinkPlaneSize();
            // Rounds each side up to the next power of two, then makes the texture square at the
            // larger side; a 1280×720 plane gives 2048×1024 and then 2048×2048, and sides of 1 or
            // less stay 1.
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

            blurTexture[0] = new RenderTexture(x, y, 16, RenderTextureFormat.ARGB32);
            blurTexture[1] = new RenderTexture(x, y, 16, RenderTextureFormat.ARGB32);
            blurTexture[2] = new RenderTexture(x, y, 16, RenderTextureFormat.ARGB32);
        }

        void CreateMesh()
        {
            var plane = OwnerGraphic.GetLinkPlane() as CsPlane;
            if (plane == null)
            {
                return;
            }

            for(int i=0; i<3; i++)
            {
                blurRenderGameObject[i] = new UnityEngine.GameObject(string.Format("BlurRenderer{0}", i));
                blurRenderGameObject[i].transform.SetParent(plane.PlaneVramGameObject.transform, false);
                blurRenderGameObject[i].transform.position = plane.PlaneVramMaskGameObject.transform.position;
                var position = blurRenderGameObject[i].transform.localPosition;
                position.z = 100.0f;
                blurRenderGameObject[i].transform.localPosition = position;

                float fullWidth  = blurTexture[i].width;
                float fullHeight = blurTexture[i].height;

                blurCamera[i].targetTexture    = blurTexture[i];
                // Half the texture height, so the camera view spans one world unit per texel
                // vertically; the square texture makes the width match too.
                blurCamera[i].orthographicSize = fullHeight / 2.0f;

                var scale = plane.PlaneVramMaskGameObject.transform;
                float width  = scale.localScale.x;
                float height = scale.localScale.y;

                float width2  = width  / 2.0f;
                float height2 = height / 2.0f;

                var mesh = blurRenderGameObject[i].AddComponent<MeshFilter>().mesh;

                // Quad the size of the plane's mask object, centred on it: corners are
                // bottom-left, top-right, bottom-right, top-left, matching the index order used by
                // the triangles below.
                Vector3[] vertices = {
                    new Vector3(-width2, -height2, 0),
                    new Vector3( width2,  height2, 0),
                    new Vector3( width2, -height2, 0),
                    new Vector3(-width2,  height2, 0)
                };
                mesh.vertices = vertices;

                // UVs cut the centred plane-sized window out of the larger square texture; with a
                // 2048 texture and width 1280, u runs from (2048-1280)/2/2048 = 0.1875 to 0.1875 +
                // 1280/2048 = 0.8125.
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
                // Bounds are set directly to the quad's extent rather than recalculated from the
                // vertices.
                Bounds bounds = new Bounds(Vector3.zero, new Vector3(width, height));
                mesh.bounds = bounds;
                mesh.RecalculateNormals();
            }
        }

        void CreateMaskRenderer()
        {
            blurRenderer[0] = blurRenderGameObject[0].AddComponent<MeshRenderer>();
            // Instantiating gives each renderer its own material copy, so setting _Blur or the
            // texture does not change the loaded asset.
            blurRenderer[0].material = GameObject.Instantiate(Resources.Load("Materials/ImageBlurMaterialX") as Material);
            blurRenderer[0].material.mainTexture = blurTexture[0];
            blurRenderer[0].material.SetFloat("_Blur", Level);
            var rect = OwnerGraphic.GetLinkPlaneRect();
            var rectVec = new Vector4(rect.xMin, rect.yMin, rect.xMax, rect.yMax);
            blurRenderer[0].material.SetVector("_ClipRect", rectVec);

            blurRenderer[1] = blurRenderGameObject[1].AddComponent<MeshRenderer>();
            blurRenderer[1].material = GameObject.Instantiate(Resources.Load("Materials/ImageBlurMaterialY") as Material);
            blurRenderer[1].material.mainTexture = blurTexture[1];
            blurRenderer[1].material.SetFloat("_Blur", Level);
            blurRenderer[1].material.SetVector("_ClipRect", rectVec);

            blurRenderer[2] = blurRenderGameObject[2].AddComponent<MeshRenderer>();
            blurRenderer[2].material = GameObject.Instantiate(Resources.Load("Materials/AtxImageMaterial") as Material);
            blurRenderer[2].material.mainTexture = blurTexture[2];
            blurRenderer[2].material.SetVector("_ClipRect", rectVec);
        }

        public override void Invalidate()
        {
	        // Only arms rendering; the work happens in the next two Update calls.
	        renderCounter = 2;
        }

        void _Invalidate()
        {
            if (renderCounter>0)
            {
                // Cameras render in index order so each pass reads the texture the previous pass
                // just filled; each camera object is active only around its manual Render call.
                for (int i=0; i<3; i++)
                {
                    if (blurCameraGameObject[i] != null)
                    {
                        blurCameraGameObject[i].SetActive(true);

                        if (blurCamera[i] != null)
                        {
                            blurCamera[i].Render();
                        }

                        blurCameraGameObject[i].SetActive(false);
                    }
                }
	            renderCounter--;
            }
        }

        public override void Enable(bool enable)
        {
            // Switches cameras and quads together; _Invalidate turns each camera object off again
            // after its manual render.
            for (int i=0; i<3; i++)
            {
                if (blurCameraGameObject[i] != null)
                {
                    blurCameraGameObject[i].SetActive(enable);
                }
                if (blurRenderGameObject[i] != null)
                {
                    blurRenderGameObject[i].SetActive(enable);
                }
            }
        }

        public override void SetRenderingOrder(int order)
        {
            if (blurRenderer[0] != null)
            {
                // All three quads take the same sorting order on the Default sorting layer.
                blurRenderer[0].sortingOrder = order;
                blurRenderer[0].sortingLayerName = "Default";
            }
            if (blurRenderer[1] != null)
            {
                blurRenderer[1].sortingOrder = order;
                blurRenderer[1].sortingLayerName = "Default";
            }
            if (blurRenderer[2] != null)
            {
                blurRenderer[2].sortingOrder = order;
                blurRenderer[2].sortingLayerName = "Default";
            }
        }
    }
}
