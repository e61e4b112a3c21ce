/*
 * Runs one stage of a mini-game's flow. FlowBase keeps the main game plus its UI manager and layer
 * input wrapper, and offers empty Start, Update and Dispose hooks for subclasses to override.
 * Subclasses raise exitFlow when their stage is done. FlowEnding is such a stage: it can fade a
 * top mask out over half a second, but its Start goes straight to the exit state.
 */
namespace DalraDor.AddOn.MiniGameLP02
{
    /// <summary>
    /// 小ゲームの制御
    /// </summary>
    class FlowBase
    {
        /// <summary>
        /// ゲームから抜ける
        /// </summary>
        public bool exitFlow
        {
            // Only this class and its subclasses can set it; FlowEnding raises it from Update.
            protected set;
            get;
        }

        protected LP02MiniGameMain mainGame;    // ゲーム制御
        protected UIManager uiManager;          // UI制御

        protected LayerInputWrapper layerInput; // レイヤー制御

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="main">制御元</param>
        public FlowBase(LP02MiniGameMain main)
        {
            // Caches both references from main so subclasses can reach them directly; main must
            // not be null.
            mainGame = main;
            uiManager = main.uiManager;
            layerInput = main.layerInput;
        }

        public virtual void Dispose()
        {
        }

        public virtual void Start()
        {
        }

        public virtual void Update(float deltaTime)
        {
        }
    }

    class FlowEnding : FlowBase
    {
        enum Flow
        {
            FadeOut = 0,
            Exit,
        }
        Flow flow;

        const float fadeTime = 0.5f;    // フェード時間
        float currentTime;              // 現在経過時間

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="main">制御元</param>
        public FlowEnding(LP02MiniGameMain main) : base(main)
        {
        }

        public override void Dispose()
        {
        }

        public override void Start()
        {
            // Starting at Exit skips the fade, so the first Update after Start already sets
            // exitFlow.
            flow = Flow.Exit;
            currentTime = 0.0f;

            // フェードアウトしない
        }

        public override void Update(float deltaTime)
        {
            switch(flow)
            {
                case Flow.FadeOut:  // フェードアウト時間計測
                    currentTime += deltaTime;
                    // Alpha falls linearly from 1 to 0 over fadeTime: after 0.25 s in total, a = 1
                    // - 0.25/0.5 = 0.5. Once a reaches 0 it is clamped, the timer resets and the
                    // stage finishes.
                    float a = 1.0f - currentTime / fadeTime;
                    if(a <= 0.0f)
                    {
                        a = 0.0f;
                        currentTime = 0.0f;
                        flow = Flow.Exit;
                        exitFlow = true;
                    }
                    uiManager.SetTopMaskAlpha(a);
                    break;
                case Flow.Exit: // フェードアウト後終了
                    exitFlow = true;
                    break;
            }
        }
    }
}
