// Stand-in for UnityEngine.Camera and UnityEngine.CameraClearFlags: the camera settings and
// ScreenPointToRay (orthographic and perspective). Nothing is rendered: there is no renderer.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
    }

    public class Camera : Behaviour
    {
        private float? m_Aspect;

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
        public int cullingMask { get; set; } = -1;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        // The camera named "Main Camera", else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera camera in Player.FindLive<Camera>())
                {
                    if (!camera.enabled)
                    {
                        continue;
                    }
                    // Matches the object's name "Main Camera" here, unlike Unity, which takes the
                    // first enabled camera tagged MainCamera; where none matches, this stub falls
                    // back to the first enabled camera, where Unity gives null.
                    if (camera.gameObject.name == "Main Camera")
                    {
                        return camera;
                    }
                    first ??= camera;
                }
                return first;
            }
        }

        public float aspect
        {
            get
            {
                Rect px = PixelRect();
                return m_Aspect ?? (px.height > 0f ? px.width / px.height : 1f);
            }
            set { m_Aspect = value; }
        }

        // The area of the screen (or of the target texture) the camera draws to, in pixels.
        private Rect PixelRect()
        {
            float w = targetTexture != null ? targetTexture.width : Screen.width;
            float h = targetTexture != null ? targetTexture.height : Screen.height;
            Rect r = rect;
            return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Rect px = PixelRect();
            float nx = (pos.x - px.x) / px.width * 2f - 1f;
            float ny = (pos.y - px.y) / px.height * 2f - 1f;
            Vector3 origin;
            Vector3 direction;
            if (orthographic)
            {
                origin = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane);
                direction = Vector3.forward;
            }
            else
            {
                float tan = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
                direction = new Vector3(nx * tan * aspect, ny * tan, 1f);
                origin = direction * nearClipPlane;
            }
            Quaternion rotation = transform.rotation;
            return new Ray(transform.position + rotation * origin, rotation * direction);
        }

        // Copies the settings, the transform's pose and the layer of another camera.
        public void CopyFrom(Camera other)
        {
            clearFlags = other.clearFlags;
            backgroundColor = other.backgroundColor;
            cullingMask = other.cullingMask;
            orthographic = other.orthographic;
            orthographicSize = other.orthographicSize;
            fieldOfView = other.fieldOfView;
            nearClipPlane = other.nearClipPlane;
            farClipPlane = other.farClipPlane;
            rect = other.rect;
            targetTexture = other.targetTexture;
            m_Aspect = other.m_Aspect;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        /// <summary>
        /// Renders nothing in this stub, unlike Unity, where a call renders the camera's view at
        /// once.
        /// </summary>
        public void Render()
        {
        }
    }
}
