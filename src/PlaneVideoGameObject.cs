/*
 * Plays a video file onto one quad: a VideoPlayer added at Initialize renders into a private
 * render texture, which the quad's material shows. ReadVideo loads and prepares the clip and
 * requests a rebuild; Update waits until the player is prepared, sizes the quad from the video
 * unless SetSize fixed a size, rebuilds the mesh and reapplies volume. PlayVideo and the
 * loop-point handler count repetitions so IsPlayAll reports when the requested plays are done.
 * Alpha is forced to zero while the player is not playing, and the started event restores it.
 */
using DalraDor;
using DalraDor.File;
using DalraDor.Graphics;
using DalraDor.Utility;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace DalraDor {

    public class PlaneVideoGameObject : CsMeshRenderer {
        private CsVideoPlane OwnerPlane = null;

        private List<Vector3> Vertices = new List<Vector3>();
        private List<Vector2> UVs = new List<Vector2>();
        public List<Material> Materials = new List<Material>();

        private VideoPlayer videoPlayer = null;

        public VideoPlayer VideoPlayer {
            get { return videoPlayer; }
        }

        private RenderTexture renderTexture = null;

        private bool isUpdateMesh = false;

        private Color32 Color = new Color32(255, 255, 255, 255);

        private CsPlaneBase.BlendMode blendMode = CsPlaneBase.BlendMode.Normal;

        /// <summary>
        /// Quad size in units; replaced by the video's width and height at rebuild while
        /// useVideoSize is true.
        /// </summary>
        private Vector2Int plSize = new Vector2Int(640, 360);
        /// <summary>
        /// Cleared by SetSize, and nothing in this class sets it back, so a fixed size wins over
        /// the video's size from then on.
        /// </summary>
        private bool useVideoSize = true;

        private bool isOpen = false;
        private bool isPlay = false;

        /// <summary>
        /// Plays still to come, set by PlayVideo and counted down by VideoLoopEvent; 0 means loop
        /// forever.
        /// </summary>
        private int playCount = 1;
        /// <summary>
        /// False from PlayVideo until the last requested play ends or StopVideo runs.
        /// </summary>
        private bool isPlayAll = true;
        protected override void Start() {
            base.Start();
        }
        protected override void Update() {

            if (isUpdateMesh) {
                if (useVideoSize) {
                    // The rebuild waits for preparation because width and height are read from the
                    // player.
                    if (!videoPlayer.isPrepared) {
                        base.Update();
                        return;
                    }
                    plSize.x = (int)videoPlayer.width;
                    plSize.y = (int)videoPlayer.height;
                }
                UpdateMesh();
                // Reapplies the plane's volume, scaled by the master volume, each time the mesh
                // is built.
                SetVolume(OwnerPlane.Volume);
                isUpdateMesh = false;
            }
            
            base.Update();
        }


        public void Initialize(CsVideoPlane plane) {
            OwnerPlane = plane;

            // 動画をひとまず2048x2048で出力する
            renderTexture = new RenderTexture(2048, 2048, 32);

            // The 2048x2048 texture, with a 32-bit depth buffer, is created before the player so
            // it can be the player's target; its size does not follow the video.
            SetHierarchy();

            // ビデオプレイヤーをアタッチ
            videoPlayer = gameObject.AddComponent<VideoPlayer>();
            videoPlayer.isLooping = false;
            videoPlayer.renderMode = VideoRenderMode.RenderTexture;
            videoPlayer.targetTexture = renderTexture;

            videoPlayer.loopPointReached += VideoLoopEvent;  // Video再生終了時イベント追加
            videoPlayer.started += videoPlayEvent;  // Video再生最初を検出したい

            // waitForFirstFrame holds playback until the first frame is ready; Direct audio lets
            // SetVolume set track 0's level on the player.
            videoPlayer.waitForFirstFrame = true;
            videoPlayer.audioOutputMode = VideoAudioOutputMode.Direct;

            // The player is idle here, so alpha goes to 0 and the plane stays hidden until
            // videoPlayEvent restores the stored colour.
            SetColor(Color);
        }

        public void SetName() {
            name = "PlaneVideo : " + OwnerPlane.KeyName;
        }
        /// <summary>
        /// worldPositionStays false keeps the local transform values under the new parent.
        /// </summary>
        public void SetHierarchy() {
            GameObject parentObject = OwnerPlane.PlaneBaseGameObject.gameObject;
            // 親を再設定
            gameObject.transform.SetParent(parentObject.transform, false);
        }

        public void Dispose() {

            if (videoPlayer != null && videoPlayer.isPlaying) {
                videoPlayer.Stop();
            }
            // Destroy takes effect at the end of the frame, so the texture release and material
            // cleanup below still run.
            Destroy(gameObject);
            ReleaseTexture();

            // Destroy
            if (Materials != null) {
                foreach (var mat in Materials) {

                    if (mat != null) {
                        Destroy(mat);
                    }
                }
            }
        }


        /// <summary>
        /// Release frees the GPU memory, Destroy removes the texture object, and clearing the field
        /// makes a second call do nothing.
        /// </summary>
        private void ReleaseTexture() {
            if (renderTexture != null) {
                renderTexture.Release();
                Destroy(renderTexture);
                renderTexture = null;
            }
        }

        /// <summary>
        /// Returns false and leaves the plane closed if FileManager cannot load the file; on
        /// success preparation starts asynchronously and Update builds the mesh once it completes.
        /// </summary>
        public bool ReadVideo(string fileName) {
            // MOVIEフォルダの動画を読み込む
            if (SingletonClass<FileManager>.Instance.ReadVideo("MOVIE", fileName, videoPlayer)) {
                isOpen = true;

                videoPlayer.Prepare();

                isUpdateMesh = true;

                return true;
            }
            else {
                isOpen = false;
                return false;
            }
        }

        public void PlayVideo(int count) {
            if (isOpen) {
                // 0 and counts above 1 loop; 1 and negative counts play once. VideoLoopEvent turns
                // looping off when one play remains.
                if (count == 0 || count > 1) {
                    videoPlayer.isLooping = true;
                }
                else {
                    videoPlayer.isLooping = false;
                }
                videoPlayer.Play();
                isPlay = true;
                isPlayAll = false;
                playCount = count;
            }
        }
        public void StopVideo() {
            videoPlayer.Stop();
            isPlay = false;
            isPlayAll = true;
        }

        /// <summary>
        /// True when there is no player, so callers waiting on preparation are not held up.
        /// </summary>
        public bool IsPrepared() {
            if(videoPlayer == null) {
                return true;
            }
            else {
                return videoPlayer.isPrepared;
            }
        }

        public bool IsPlayAll() {
            return isPlayAll;
        }
        // 動画サイズを取得する
        public Vector2 GetVideoSize() {
            Vector2 result = Vector2.zero;
            if(videoPlayer != null) {
                result = new Vector2(videoPlayer.width, videoPlayer.height);
            }
            return result;
        }
        // 動画音量調整
        public void SetVolume(float vol) {
            // Example: plane volume 0.5 with master 0.8 sets track 0 to 0.4.
            float globalVol = SingletonClass<global::DalraDor.Config.ConfigData>.Instance.Sound.GetVolume("master", null);
            vol = vol * globalVol;
            videoPlayer.SetDirectAudioVolume(0, vol);

            Debug.Log(string.Format("SetVideoVolume : {0}", vol));
        }
        
        
        /// <summary>
        /// Replaces the material and builds a quad centred on the local origin showing the whole
        /// texture, UV 0..1. plSize is integer, so halves truncate: 640x360 gives x -320..320 and y
        /// -180..180.
        /// </summary>
        private void UpdateMesh() {
            foreach (var old in Materials) {
                Destroy(old);
            }
            Materials = new List<Material>();
            UVs = new List<Vector2>();
            Vertices = new List<Vector3>();

            Material mat = Instantiate(Resources.Load("Materials/PlaneMaterial")) as Material;
            mat.mainTexture = renderTexture;

            Materials.Add(mat);

            float x0 = -plSize.x / 2;
            float y0 = -plSize.y / 2;
            float x1 = x0 + plSize.x;
            float y1 = y0 + plSize.y;

            float uvX0 = 0;
            float uvY0 = 0;
            float uvX1 = 1;
            float uvY1 = 1;

            // Here y is not negated: y1 is the top edge, so p2 is top-left and p3 top-right.
            Vector3 p0 = new Vector3(x0, y0, 0);
            Vector3 p1 = new Vector3(x1, y0, 0);
            Vector3 p2 = new Vector3(x0, y1, 0);
            Vector3 p3 = new Vector3(x1, y1, 0);

            Vector2 uv0 = new Vector2(uvX0, 1 - uvY1);
            Vector2 uv1 = new Vector2(uvX1, 1 - uvY1);
            Vector2 uv2 = new Vector2(uvX0, 1 - uvY0);
            Vector2 uv3 = new Vector2(uvX1, 1 - uvY0);
            Vertices.Add(p2);
            Vertices.Add(p0);
            Vertices.Add(p1);
            Vertices.Add(p3);

            // UVs follow the vertex order: uv2 (0,1) top-left, uv0 (0,0), uv1 (1,0), uv3 (1,1).
            UVs.Add(uv2);
            UVs.Add(uv0);
            UVs.Add(uv1);
            UVs.Add(uv3);

            int submesh = Materials.Count;
            SetMaterials(Materials.ToArray());
            SetVertices(Vertices.ToArray());
            SetUVs(UVs.ToArray());
            SetColor(Color);

            // Two triangles over the four vertices: 0-1-2 and 2-3-0.
            int[] face = new int[6] { 0 + 0, 1 + 0, 2 + 0, 2 + 0, 3 + 0, 0 + 0 };
            SetTriangles(face, 0);

            // Reapplies the stored blend mode to the new material.
            SetBlendMode(blendMode);
        }

        /// <summary>
        /// Fixes the quad size and requests a rebuild; from here the video's own size is ignored.
        /// </summary>
        public void SetSize(Vector2Int size) {
            plSize = size;
            isUpdateMesh = true;
            useVideoSize = false;
        }

        /// <summary>
        /// Stores the colour as given but draws with alpha 0 while the player is not playing; the
        /// same colour also goes to each material's _Color.
        /// </summary>
        public override void SetColor(Color32 color) {
            Color = color;
            if (!videoPlayer.isPlaying) {
                color.a = 0;
            }
            base.SetColor(color);
            foreach (var mat in Materials) {
                mat.SetColor("_Color", color);
            }
        }

        public void SetAlpha(byte alpha) {
            Color.a = alpha;
            
            Color32 color = Color;
            if (!videoPlayer.isPlaying) {
                color.a = 0;
            }

            base.SetColor(color);
            foreach (var mat in Materials) {
                mat.SetColor("_Color", color);
            }
        }

        /// <summary>
        /// Writes the factors into the current materials at once and stores the mode so UpdateMesh
        /// can reapply it to the next material.
        /// </summary>
        public void SetBlendMode(CsPlaneBase.BlendMode mode) {
            float src;
            float dst;

            switch (mode) {
                case CsPlaneBase.BlendMode.Normal:      // 通常
                src = (float)UnityEngine.Rendering.BlendMode.SrcAlpha;
                dst = (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                break;
                case CsPlaneBase.BlendMode.Add1:        // 加算①
                src = (float)UnityEngine.Rendering.BlendMode.SrcAlpha;
                dst = (float)UnityEngine.Rendering.BlendMode.One;
                break;
                case CsPlaneBase.BlendMode.Add2:        // 加算②
                src = (float)UnityEngine.Rendering.BlendMode.One;
                dst = (float)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha;
                break;
                case CsPlaneBase.BlendMode.Multiple:    // 乗算
                src = (float)UnityEngine.Rendering.BlendMode.Zero;
                dst = (float)UnityEngine.Rendering.BlendMode.SrcColor;
                break;
                case CsPlaneBase.BlendMode.Inversion:   // 反転
                src = (float)UnityEngine.Rendering.BlendMode.OneMinusDstColor;
                dst = (float)UnityEngine.Rendering.BlendMode.Zero;
                break;
                case CsPlaneBase.BlendMode.Double:      // 倍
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

            blendMode = mode;
        }

        /// <summary>
        /// Runs at each end of the clip. With count 3: first end 3 to 2, second 2 to 1 and looping
        /// off, third end sets isPlayAll. A count of 0 matches neither branch, so looping never
        /// stops and isPlayAll stays false.
        /// </summary>
        private void VideoLoopEvent(VideoPlayer vp) {
            if (playCount > 1) {
                playCount--;

                if (playCount == 1) {
                    vp.isLooping = false;
                }
            }
            else if(playCount == 1) {
                isPlayAll = true;
            }
        }

        /// <summary>
        /// Playback has begun, so SetColor now keeps the stored alpha instead of forcing 0.
        /// </summary>
        private void videoPlayEvent(VideoPlayer vp) {
            SetColor(Color);
        }

        public void SetDisplay(bool disp) {
            MeshRenderer.enabled = disp;
        }
    }
}
