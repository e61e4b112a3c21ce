/*
 * Plays a movie file through a VideoPlayer added to the main camera and drawn on the camera's near
 * plane, then pops itself from the flow manager once the movie ends, fails or is skipped. Exec
 * moves through Initialize, Wait, Stop and Exit, one state per frame, while the player's end and
 * error events jump straight to Exit.
 */
using System;
using DalraDor.Controller;
using UnityEngine;
using UnityEngine.Video;

namespace DalraDor.Module.DalraDor2
{
    internal class Cs2FlowMovie : Cs2FlowBase
    {
        private enum LocalFlow
        {
            Initialize,
            Wait,
            Stop,
            Exit
        }

        private Cs2FlowMovie.LocalFlow localFlow;
        private GameObject gameObject;
        private VideoPlayer videoPlayer;
        /// <summary>
        /// Bit 1 lets the cancel key skip the movie and bit 2 the decide key; for example, 3 allows
        /// both keys, and 0 allows neither, so the movie then ends only by finishing or failing.
        /// </summary>
        private int cancelFlag;

        public Cs2FlowMovie(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
        {
            this.localFlow = Cs2FlowMovie.LocalFlow.Initialize;
        }

        public override void Exec(float deltaTime)
        {
            switch (this.localFlow)
            {
                case Cs2FlowMovie.LocalFlow.Initialize:
                    this.Initialize();
                    this.localFlow = Cs2FlowMovie.LocalFlow.Wait;
                    break;
                case Cs2FlowMovie.LocalFlow.Wait:
                    if (this.cancelFlag != 0)
                    {
                        bool decidePressed = SingletonMonoBehaviour<Cs2InputManager>.Instance.IsAction(Cs2InputManager.KEY.DECIDE);
                        bool cancelPressed = SingletonMonoBehaviour<Cs2InputManager>.Instance.IsAction(Cs2InputManager.KEY.CANCEL);
                        if ((this.cancelFlag & 1) != 0 && cancelPressed)
                        {
                            this.localFlow = Cs2FlowMovie.LocalFlow.Stop;
                        }
                        if ((this.cancelFlag & 2) != 0 && decidePressed)
                        {
                            this.localFlow = Cs2FlowMovie.LocalFlow.Stop;
                        }
                    }
                    break;
                case Cs2FlowMovie.LocalFlow.Stop:
                    // Stops the player here and exits on the next frame; a natural end or an error
                    // skips this state and goes straight to Exit.
                    this.videoPlayer.Stop();
                    this.localFlow = Cs2FlowMovie.LocalFlow.Exit;
                    break;
                case Cs2FlowMovie.LocalFlow.Exit:
                    this.Exit();
                    this.flowManager.PopFlow();
                    break;
            }
        }

        private void Initialize()
        {
            SingletonClass<Controller.SoundController>.Instance.CommandClearAll();
            string path = SingletonClass<File.FileManager>.Instance.GetPath("MOVIE", this.cs2Data.playMovieFileName);
            GameObject cameraObject = Camera.main.gameObject;
            this.videoPlayer = cameraObject.AddComponent<VideoPlayer>();
            this.videoPlayer.renderMode = VideoRenderMode.CameraNearPlane;
            // The path from the file manager's MOVIE location is turned into a file URL for the
            // player.
            this.videoPlayer.url = "file://" + path;
            this.videoPlayer.isLooping = false;
            this.videoPlayer.errorReceived += new VideoPlayer.ErrorEventHandler(ErrorReceived);
            this.videoPlayer.loopPointReached += new VideoPlayer.EventHandler(EndReached);
            this.videoPlayer.aspectRatio = VideoAspectRatio.FitInside;
            // Audio track 0 is set to the configured master volume when playback starts.
            this.videoPlayer.SetDirectAudioVolume(0, SingletonClass<Config.ConfigData>.Instance.Sound.GetVolume("master", null));
            this.cancelFlag = this.cs2Data.playMovieCancelFlag;
            this.videoPlayer.Play();
        }

        private void Exit()
        {
            // Finds the component on the camera again instead of using the stored field, then
            // destroys it.
            UnityEngine.Object.Destroy(Camera.main.gameObject.GetComponent<VideoPlayer>());
        }

        private void ErrorReceived(VideoPlayer vp, string message)
        {
            this.localFlow = Cs2FlowMovie.LocalFlow.Exit;
        }

        private void EndReached(VideoPlayer vp)
        {
            this.localFlow = Cs2FlowMovie.LocalFlow.Exit;
        }
    }
}
