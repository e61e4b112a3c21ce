/*
 * Plays a movie on a CsVideoPlane placed at the centre of the screen in the default 2D layer set,
 * scaled to fit the screen, and pops itself from the flow manager when done. Exec moves one state
 * per frame from Initialize through WaitPrepared and Play to Wait. A skip by input fades picture
 * and sound out over fadeTime before Stop, while reaching the end goes straight to Stop. Exit
 * disposes the plane before the pop.
 */
using DalraDor.Controller;
using UnityEngine;
using UnityEngine.Video;

namespace DalraDor.Module.DalraDor2
{
    internal class Cs2FlowMovieWithFade : Cs2FlowBase
    {
        private enum LocalFlow
        {
            Initialize,
            WaitPrepared,
            Play,
            Wait,
            FadeOut1,
            FadeOut2,
            Stop,
            Exit
        }

        private Cs2FlowMovieWithFade.LocalFlow localFlow;
        private CsVideoPlane videoPlane;
        private int cancelFlag;
        /// <summary>
        /// Length of the skip fade, in seconds.
        /// </summary>
        private float fadeTime = 1f;
        private Color fadeColor;
        /// <summary>
        /// Seconds elapsed in the current fade, capped at fadeTime.
        /// </summary>
        private float fadePass;

        public Cs2FlowMovieWithFade(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
        {
            this.localFlow = Cs2FlowMovieWithFade.LocalFlow.Initialize;
        }

        public override void Exec(float deltaTime)
        {
            switch (this.localFlow)
            {
                case Cs2FlowMovieWithFade.LocalFlow.Initialize:
                    this.Initialize();
                    this.localFlow = Cs2FlowMovieWithFade.LocalFlow.WaitPrepared;
                    break;
                // Stays in this state frame after frame until IsPrepared returns true; only then
                // is the video size read and playback started.
                case Cs2FlowMovieWithFade.LocalFlow.WaitPrepared:
                    if (this.videoPlane.IsPrepared())
                    {
                        Vector3 scale = Vector3.zero;
                        Vector2 videoSize = this.videoPlane.GetVideoSize();
                        scale.x = SingletonClass<SystemData>.Instance.ScreenResolution.x / videoSize.x;
                        scale.y = SingletonClass<SystemData>.Instance.ScreenResolution.y / videoSize.y;
                        scale.z = 1f;
                        // Uses the smaller of the two screen-to-video ratios on both axes, so the
                        // whole picture fits and keeps its aspect ratio; for example, a 1920x1080
                        // screen and a 1440x1080 video give 1.33 and 1.0, so both axes become 1.0.
                        if (scale.x < scale.y)
                        {
                            scale.y = scale.x;
                        }
                        else
                        {
                            scale.x = scale.y;
                        }
                        this.videoPlane.SetStatusScale(scale);
                        this.localFlow = Cs2FlowMovieWithFade.LocalFlow.Play;
                    }
                    break;
                case Cs2FlowMovieWithFade.LocalFlow.Play:
                    this.videoPlane.PlayVideo(1);
                    this.localFlow = Cs2FlowMovieWithFade.LocalFlow.Wait;
                    break;
                case Cs2FlowMovieWithFade.LocalFlow.Wait:
                    if (this.cancelFlag != 0)
                    {
                        bool decidePressed = SingletonMonoBehaviour<Cs2InputManager>.Instance.IsAction(Cs2InputManager.KEY.DECIDE);
                        bool cancelPressed = SingletonMonoBehaviour<Cs2InputManager>.Instance.IsAction(Cs2InputManager.KEY.CANCEL);
                        if ((this.cancelFlag & 1) != 0 && cancelPressed)
                        {
                            this.localFlow = Cs2FlowMovieWithFade.LocalFlow.FadeOut1;
                        }
                        if ((this.cancelFlag & 2) != 0 && decidePressed)
                        {
                            this.localFlow = Cs2FlowMovieWithFade.LocalFlow.FadeOut1;
                        }
                    }
                    // Checked after the skip input, so a movie that finishes in the same frame as
                    // a skip goes to Stop without fading.
                    if (this.videoPlane.IsPlayAll())
                    {
                        this.localFlow = Cs2FlowMovieWithFade.LocalFlow.Stop;
                    }
                    break;
                case Cs2FlowMovieWithFade.LocalFlow.FadeOut1:
                    // The fade runs from opaque white toward transparent, and fadePass starts
                    // again at zero.
                    this.fadeColor = Color.white;
                    this.fadePass = 0f;
                    this.localFlow = Cs2FlowMovieWithFade.LocalFlow.FadeOut2;
                    break;
                case Cs2FlowMovieWithFade.LocalFlow.FadeOut2:
                    this.fadePass += deltaTime;
                    // Capping fadePass keeps alpha from going below zero after a long frame.
                    if (this.fadePass >= this.fadeTime)
                    {
                        this.fadePass = this.fadeTime;
                    }
                    // Alpha falls linearly and also sets the volume; for example, with fadeTime 1,
                    // after 0.25 s both alpha and volume are 0.75.
                    this.fadeColor.a = 1f - this.fadePass / this.fadeTime;
                    this.videoPlane.SetStatusColor(this.fadeColor);
                    this.videoPlane.SetVolume(this.fadeColor.a);
                    if (this.fadePass >= this.fadeTime)
                    {
                        this.fadeColor.a = 0f;
                        this.localFlow = Cs2FlowMovieWithFade.LocalFlow.Stop;
                    }
                    break;
                case Cs2FlowMovieWithFade.LocalFlow.Stop:
                    this.videoPlane.StopVideo();
                    this.localFlow = Cs2FlowMovieWithFade.LocalFlow.Exit;
                    break;
                case Cs2FlowMovieWithFade.LocalFlow.Exit:
                    this.Exit();
                    this.flowManager.PopFlow();
                    break;
            }
        }

        private void Initialize()
        {
            SingletonClass<Controller.SoundController>.Instance.CommandClearAll();
            this.videoPlane = new CsVideoPlane();
            this.videoPlane.ReadVideo(this.cs2Data.playMovieFileName);
            this.videoPlane.UpdateKeyName("MoviePlayer");
            CsLayer rootLayer = KeyManager<LayerSetManager, CsLayerSet>.Instance.DefaultVisual2DLayerSet.RootLayer;
            this.videoPlane.SetParentLayer(rootLayer);
            // Anchor and position share z 5; the position places the anchor at the middle of the
            // screen resolution.
            Vector3 vector = new Vector3(0f, 0f, 5f);
            this.videoPlane.SetStatusAnchor(vector);
            vector = new Vector3(SingletonClass<SystemData>.Instance.ScreenResolution.x / 2f, SingletonClass<SystemData>.Instance.ScreenResolution.y / 2f, 5f);
            this.videoPlane.SetStatusPosition(vector);
            this.videoPlane.SetStatusDisplay(true);
            // Bit 1 allows a skip with the cancel key, and bit 2 with the decide key.
            this.cancelFlag = this.cs2Data.playMovieCancelFlag;
        }

        private void Exit()
        {
            // The null check lets Exit run even when the plane was never created or has already
            // been disposed.
            if (this.videoPlane != null)
            {
                this.videoPlane.Dispose();
                this.videoPlane = null;
            }
        }

        private void ErrorReceived(VideoPlayer vp, string message)
        {
            this.localFlow = Cs2FlowMovieWithFade.LocalFlow.Exit;
        }

        private void EndReached(VideoPlayer vp)
        {
            this.localFlow = Cs2FlowMovieWithFade.LocalFlow.Exit;
        }
    }
}
