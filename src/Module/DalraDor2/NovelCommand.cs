/*
 * Runs a line-based novel script frame by frame. Each Play call first asks IsPlayWait whether
 * anything still holds the script: a key wait, an effect, a timed wait, tag timing or a sound
 * effect. If nothing does, Play runs lines through PlayStep until a wait starts, an input wait
 * begins, the block ends or a break flag is seen. InitializeQueue builds the command models ahead
 * of time, tagging each with its source line; PlayStep replays the models for the current line, or
 * evaluates the line as an expression when CommandQueue.SetCurrentLine returns false. Message
 * lines go to the shared message window, and a face can be chosen from the speaker name. Jump-mode
 * methods move forward without showing text and stop at stop commands or unread steps, while a
 * stack of saved positions handles macro calls and read and route progress is stored by label and
 * step.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using DalraDor;
using DalraDor.Command;
using DalraDor.Value;
using DalraDor.Script;
using DalraDor.Status;
using DalraDor.File;
using DalraDor.Utility;
using DalraDor.Config;
using DalraDor.Controller;
using DalraDor.Media;
using DalraDor.Wait;
using DalraDor.Sort;
using DalraDor.Collision;
using DalraDor.GeneralData;
using DalraDor.InputModule;
using DalraDor.SaveData;
using DalraDor.ScriptModels;
using DalraDor.Expansion;
using DalraDor.ScreenEffect;


namespace DalraDor.Module.DalraDor2
{
	//==============================================================
	// DalraDor2のコマンドです。
	//==============================================================
	public class NovelCommand
	{
		//======================================================
		// 変数定義
		//======================================================
		private Cs2Player		cs2Player			= null;
		/// <summary>
		/// Shared scene state: message window, play-mode flags, auto timers, layers and route info.
		/// It is assigned only by ChangePlayer; IsPlayWait returns false while it is null, but most
		/// other methods dereference it directly.
		/// </summary>
		private Cs2Data			cs2Data				= null;
		/// <summary>
		/// Current script position. Replace it only through ChangeLabelBlocks, so that read
		/// progress is recorded on both the old and the new block.
		/// </summary>
		private LabelBlocks		labelBlocks			= null;
		private ScriptModel		scriptModel			= null;
		/// <summary>
		/// Used throughout to strip comments and to tell message-text lines from command lines.
		/// </summary>
		private Flow			flowModel			= null;
		/// <summary>
		/// Frame delta scaled to 60 fps units by Play; for example, 1/30 s becomes 2.0. The
		/// WaitTime case of IsPlayWait subtracts it from the remaining wait.
		/// </summary>
		private float			deltaFrameCount		= 0;
		/// <summary>
		/// Single buffer reused for every message line: PlayStep fills it through IsMessageText,
		/// and PlayNextBlock clears it when the page advances.
		/// </summary>
		private MessageTextCsScene	MessageText		= new MessageTextCsScene();

		/// <summary>
		/// False until Play or PlayJumpStep2 builds the command queue. ChangeLabelBlocks resets it,
		/// so the queue is rebuilt for the new blocks on the next call.
		/// </summary>
		protected bool		isInitializeQueue		= false;
		
		//------------------------------------------------------
		// マクロ命令用スタック
		//------------------------------------------------------
		private Stack<LabelBlocks.CurrentStock> callStack = new Stack<LabelBlocks.CurrentStock>();
		
		//------------------------------------------------------
		// スクリプト進行をとめます。
		//------------------------------------------------------
		private bool dontStepLine = false;
		
		//------------------------------------------------------
		// 現在行命令を中断
		//------------------------------------------------------
		private bool breakCurrentFrame = false;
		
		//メッセージスキップしたフラグ
		private bool justSkipMessage = false;
		//------------------------------------------------------
		//　voiceが再生されるかどうかを判定する
		//------------------------------------------------------
		public bool IncludingVoice = false;
		/// <summary>
		/// Makes the dramatic-mode show or hide of the message window happen only once per page;
		/// ClearStepFlag resets it.
		/// </summary>
		private bool executedDramaticMode = false;

		/// <summary>
		/// Cleared on every page advance by ClearStepFlag.
		/// </summary>
		public List<string> currentVoiceList = new List<string>();
		//------------------------------------------------------
		// 進行停止するコマンド
		//------------------------------------------------------
		private HashSet<string> JumpStopCommand = new HashSet<string>()
			{
				"sel", "end_of_kaisou", "fex2"
			};
		
		//------------------------------------------------------
		// キューに登録中のソース行
		//------------------------------------------------------
		private int _sourceLine;
		
		
		//======================================================
		// プロパティ定義
		//======================================================
		public	CommandQueue	CommandQueue	{ get; private set; } = new CommandQueue();					// コマンドキュー
		public	CommandResult	CommandResult	{ get; private set; }					// 再生するコマンドの実行結果
		/// <summary>
		/// The last played command, cast to NovelCommandModel; it is null when that command was
		/// some other CommandModel. Its WaitStatus decides whether the play loops stop and what
		/// IsPlayWait waits on.
		/// </summary>
		public	NovelCommandModel	PlayingModel	{ get; private set; }

		//------------------------------------------------------
		// ステップ進行で、既読を使用するかどうか
		//------------------------------------------------------
		public	bool			modeJump		{ get; private set; }
		
		
		//======================================================
		// DalraDor2の初期化
		//======================================================
		public void ChangePlayer( Cs2Player player )
		{
			// Order matters here: cs2Player and cs2Data must be assigned before ChangeLabelBlocks,
			// because its route update reads cs2Player.flowManager and cs2Data.routePathInfo.
			this.cs2Player	= player;
			this.cs2Data	= player.GetCs2Data();

			// flowModel is only assigned after this call, which works because ChangeLabelBlocks
			// reaches UpdateRead/RouteInformation but not the flow model.
			ChangeLabelBlocks( cs2Player.GetLabelBlocks() );

			this.scriptModel	= cs2Player.GetScriptModel();
			this.flowModel		= scriptModel.FlowModel;
		}
		
		//======================================================
		// ラベルを変更します。
		//======================================================
		public void ChangeLabelBlocks( LabelBlocks block )
		{
			//----------------------------
			// 現在どこまで読んだかを記録
			//----------------------------
			if( this.labelBlocks != null )
			{
				// Saves the step reached in the outgoing block before the reference is replaced;
				// afterwards that position can no longer be read.
				UpdateReadInformation();
			}
				
			this.labelBlocks	= block;
			// Queued models are keyed by source lines of the old blocks, so they are dropped and
			// the lazy rebuild is re-armed.
			CommandQueue.Clear();
			
			isInitializeQueue = false;
			
			if( this.labelBlocks != null )
			{
				//----------------------------
				// どこまで読んだかを記録
				//----------------------------
				UpdateReadInformation();
				// Records the starting position of the new block. UpdateRouteInformation returns
				// early while the flow manager is in LogRet.
				UpdateRouteInformation();
			}
		}

		//======================================================
		// 読み込みされてからのコマンド
		//======================================================
		public void OnLoad()
		{
			// After a load, clears any pending key wait and frame break, empties the window, and
			// restarts at the head of the current block.
			IsInputWait		= false;
			breakCurrentFrame	= false;
			cs2Data.messageWindow.Clear();

			//---------------------------
			// セーブされたアドレスを復元
			//---------------------------
			labelBlocks.Seek( 0 );
		}

		//======================================================
		// 現在プレイヤーは入力待ち中か
		//======================================================
		public	bool	IsInputWait
		{
			get;
			protected set;
		}

		//======================================================
		// 現在プレイヤーはプレイ中か
		// プレイ中ならスクリプトを進行させないでください。
		//======================================================
		public bool IsPlayWait
		{
			// The getter has side effects and should be read once per frame, as Play does. It
			// consumes preInput, switches play modes, counts down timers, may advance to the next
			// block through PlayNextBlock, clears finished waits and ends one-shot motions. A true
			// result means the script must stay paused this frame.
			get
			{
				bool isPlay = false;
				bool jump = false;
				
				// With no data or window there is nothing to wait on, so the script is treated as
				// free to run.
				if( this.cs2Data == null )
				{
					return false;
				}
				if( this.cs2Data.messageWindow == null )
				{
					return false;
				}
				
				//----------------------------
				// テキストオートモード
				//----------------------------
				if( this.cs2Data.modeAutoNext )
				{
					// キャンセルチェック
					if( cs2Player.InputCancelAuto() )
					{
						// A cancel input during auto mode drops back to Normal play before any
						// auto timing is applied.
						cs2Player.ChangePlayMode( Cs2Player.PlayMode.Normal );
					}
					// 入力処理
					else if( IsMotionUpdateOneshot() == false && IsMessageScroll() == false )
					{
						// メッセージスキップ
						if( ConfigData.Instance.Text.PressDecideToNextAtAuto && cs2Player.InputIsDecide() )
						{
							// With PressDecideToNextAtAuto, a decide press empties the auto timer
							// and is turned into a pending input, which the input-wait branch
							// below then acts on.
							cs2Data.remainAutoTime = 0f;
							cs2Player.preInput = true;
						}
						
						// オート待ち
						if( cs2Data.remainAutoTime <= 0f && IsInputWait )
						{
							// PCM再生完了を待つ
							if( ConfigData.Instance.Text.WaitPcmAtAuto )
							{
								// When WaitPcmAtAuto is set, auto advance is held until no Pcm
								// voice is playing; otherwise it fires as soon as the timer has
								// run out during a key wait.
								if( SoundController.Instance.CommandIsPlay( SoundType.Pcm ) == false )
								{
									cs2Player.preInput = true;
								}
							}
							else
							{
								cs2Player.preInput = true;
							}
						}
						
						// オート待ち前にキー待ちが発生した
						if( ( PlayingModel != null && PlayingModel.WaitStatus.Status != WaitStatus.StatusType.Normal ) || IsInputWait )
						{
							// The timer only runs while a command wait or a key wait is active.
							// The zero check comes before the decrement, so advance happens on the
							// frame after it reaches zero; for example, 1.5 s at 60 fps takes
							// about 90 frames.
							if( cs2Data.remainAutoTime > 0f )
							{
								cs2Data.remainAutoTime -= Time.deltaTime;
							}
						}
					}
				}
				
				//----------------------------
				// 既読スキップモード
				//----------------------------
				if( this.cs2Data.modeReadSkip )
				{
					// キャンセル
					if( cs2Player.InputCancelSkip() )
					{
						// A skip-cancel input ends read-skip mode.
						cs2Player.ChangePlayMode( Cs2Player.PlayMode.Normal );
					}
					// System.Config.txt EnableSkipUnreadMessageがfalseの場合未読スキップを抑止
					else if( ConfigData.Instance.Text.EnableSkipUnreadMessage == false && IsReadCurrent() == false )
					{
						// When unread skipping is disabled, reaching a line that is not recorded
						// as read turns skip mode off.
						cs2Player.ChangePlayMode( Cs2Player.PlayMode.Normal );
					}
				}
				
				//----------------------------
				// 入力待ちのステータス
				//----------------------------
				if( IsInputWait )
				{
					// Any key wait pauses the script unless the pending input below resolves it.
					isPlay = true;		// 入力待ちを挟むときは問答無用でプレイヤーは待ち状態
					
					// プレイヤーが処理待ち中に入力があった
					if( cs2Player.preInput )
					{
						// 入力待ち中で、メッセージスクロールだった場合、飛ばしてしまう
						if( IsMessageScroll() && cs2Data.KeySkip != KeySkipStatus.Off )
						{
							// The first press while text is still scrolling only completes the
							// text; the press is consumed, so a second press is needed to advance.
							SkipMessageScroll();
							cs2Player.preInput = false;
						}
						// 入力待ち中のスキップは勝手に進行させる
						else
						{
							// With StopPcmNextMessage, the current voice is cut when the page
							// advances.
							if( ConfigData.Instance.Text.StopPcmNextMessage )
							{
								SoundController.Instance.CommandClearAll(SoundType.Pcm);
							}

							isPlay = false;
							jump = true;
							
							// PlayNextBlock calls ClearStepFlag, which sets breakCurrentFrame.
							// Play's loop therefore exits at its first check, and the new block
							// starts running on the next frame.
							PlayNextBlock();
						}
					}
					
					//----------------------------
					// キー待ちアイコン表示
					//----------------------------
					if( ! cs2Data.messageWindow.dispInputWait && cs2Data.messageWindow.isDrawText && ! IsMessageScroll() )
					{
						// The key-wait icon is shown only once the text has finished drawing, and
						// only once, because dispInputWait is checked.
						cs2Data.messageWindow.WaitInput( true );
					}
				}
				else if( PlayingModel != null )
				{
					// Local copy of the wait status, named after its type; only the WaitTime case
					// uses it.
					var WaitStatus = PlayingModel.WaitStatus;
					switch( PlayingModel.WaitStatus.Status )
					{
						//-----------------
						// エフェクト待ち
						// 終了したら進める
						//-----------------
						case WaitStatus.StatusType.Effect:
							// An effect wait lasts as long as any layer, the camera or the global
							// motion manager still runs a one-shot motion.
							isPlay = IsMotionUpdateOneshot();
							
							// テキストスキップ
							if( cs2Player.preInput && cs2Data.KeySkip != KeySkipStatus.Off )
							{
								// スキップ
								if( IsMessageScroll() )
								{
									SkipMessageScroll();
									cs2Player.preInput = false;
								}
								// エフェクト
								else if( isPlay )
								{
									// Setting jump here makes the end of the getter terminate the
									// running motions, so the press cuts the effect short.
									jump = true;
								}
							}
							
							// エフェクト
							if( isPlay && cs2Player.preInput && cs2Data.KeySkip != KeySkipStatus.On )
							{
								// Unless key skip is On, the press is consumed. In Control mode,
								// holding the skip input keeps preInput alive, so skipping carries
								// on through later waits.
								if( cs2Data.KeySkip == KeySkipStatus.Control && cs2Player.InputIsSkip() )
								{}
								else
								{
									cs2Player.preInput = false;
								}
							}
							break;
						
						//-----------------
						// ウエイト待ち
						// 何あろうと必ず一定時間は止める
						//-----------------
						case WaitStatus.StatusType.WaitTime:
							// テキストスキップ
							if( cs2Player.preInput && cs2Data.KeySkip != KeySkipStatus.Off )
							{
								// スキップ
								if( IsMessageScroll() )
								{
									// While input is pending and key skip is not Off, the timer
									// branch is skipped and isPlay stays false, so the wait is
									// cleared below; a scrolling message is also completed.
									SkipMessageScroll();
									cs2Player.preInput = false;
								}
							}
							else
							{
								// check
								if( WaitStatus.WaitTime <= deltaFrameCount )
								{
									// WaitTime is counted in 60 fps frames. For example, with 30
									// left and a delta of 2 the remainder becomes 28; once the
									// remainder is at or below the delta, the wait ends.
									isPlay = false;
								}
								else
								{
									WaitStatus.SetTime( WaitStatus.WaitTime - deltaFrameCount );
									isPlay = true;
								}
							}
							break;
							
						//-----------------
						// ウエイトtick待ち
						// 何あろうと必ず一定時間は止める
						//-----------------
						case WaitStatus.StatusType.TagTick:
						{
							// With no elapsed playback time (0 or less), waitPcmTagTime is counted
							// down in real seconds. Otherwise the wait lasts until the elapsed
							// time reaches it; for example, a target of 2.0 with 1.5 elapsed keeps
							// waiting.
							var	time	= SoundController.Instance.GetElapsedTime();

							if( time <= 0.0f )
							{
								cs2Data.waitPcmTagTime -= Time.deltaTime;
								
								if( cs2Data.waitPcmTagTime > 0.0f )
								{
									isPlay = true;
								}
							}
							else if( cs2Data.waitPcmTagTime > time )
							{
								isPlay = true;
							}
							
							// テキストスキップ
							if( cs2Player.preInput && cs2Data.KeySkip != KeySkipStatus.Off )
							{
								// スキップ
								if( IsMessageScroll())
								{
									SkipMessageScroll();
									cs2Player.preInput = false;
								}
								// エフェクト
								else if( IsMotionUpdateOneshot() == false )
								{
									// A press outside text scrolling ends the tag wait, but only
									// when no one-shot motion is still running.
									isPlay = false;
								}
							}
						}
						break;
							
						//-----------------
						// SE待ち
						// 終了したら進める
						//-----------------
						case WaitStatus.StatusType.Se:
						{
							// Param[0] must be an integer, since int.Parse throws otherwise. A
							// value of -1 waits on any sound effect; any other value n waits on
							// the channel named from the Se type name, a space and n.
							int se = int.Parse( PlayingModel.WaitStatus.Param[0] );
							var sc = SoundController.Instance;

							bool wait = false;
							
							isPlay = false;
							
							if( se == -1 )
							{
								wait = sc.CommandIsPlay( SoundType.Se );
							}
							else
							{
								wait = sc.CommandIsPlay( SoundTypeExtend.NameString( SoundType.Se ) + " " + se );
							}

							if( wait )
							{
								isPlay = true;
							}
							
							// テキストスキップ
							if( cs2Player.preInput && cs2Data.KeySkip != KeySkipStatus.Off )
							{
								// スキップ
								if( IsMessageScroll() )
								{
									SkipMessageScroll();
									cs2Player.preInput = false;
								}
								// エフェクト
								else if( IsMotionUpdateOneshot() == false )
								{
									// As in TagTick, a press ends the sound-effect wait once no
									// one-shot motion is running.
									isPlay = false;
								}
							}
						}
						break;

						//-----------------
						// パーティクル待ち
						// 特に何かすることは無い
						//-----------------
						case WaitStatus.StatusType.Particle:
						// Nothing sets isPlay for a particle wait, so it is cleared at once just
						// below.
						break;
					}
					
					//-----------------
					// 処理待ちが終了
					//-----------------
					if( isPlay == false )
					{
						// Clearing the status lets Play's loop run lines again on this frame.
						PlayingModel.WaitStatus.Clear();
					}
				}
				
				//-----------------------
				// オートモードの入力
				//-----------------------
				if( cs2Player.preInput )
				{
					// Any input still pending at this point, including one created by auto mode,
					// counts as a jump request.
					jump = true;
				}

				// ジャンプ値を返し、
				// スキップに使用された場合にはシーンスキップの処理
				if( jump )
				{
					// シーンスキップだったら
					if( IsTerminateOneshotMotion() == false )
					{
						// A jump request finishes every running one-shot motion, so the scene
						// jumps to its end state.
						TerminateOneshotMotion();
					}
				}

				return isPlay;
			}
		}
		
		//======================================================
		// 現在もモーションが動いているか
		//======================================================
		private bool IsMotionUpdateOneshot()
		{
			// Returns true while any layer, the 2D camera (if present) or the global motion
			// manager (if present) still runs a one-shot motion. The effect waits and the
			// auto-mode input use it.
			foreach( var layer in cs2Data.layerGroup.GetLayers() )
			{
				if( layer.IsTerminateOneshotMotion == false )
				{
					return true;
				}
			}
			
			if( cs2Data.cs2Camera2D != null && cs2Data.cs2Camera2D.IsTerminateOneshotMotion == false )
			{
				return true;
			}

			if( cs2Data.globalMotionManager != null && cs2Data.globalMotionManager.isExecOneshot())
			{
				return true;
			}

			return false;
		}
		
		//======================================================
		// クリック押した
		// 次の行まで進めてください。
		//======================================================
		public void ClickStep()
		{
			// breakCurrentFrame makes the next Play loop exit before running a line, after the key
			// wait is dropped and the window is cleared.
			IsInputWait			= false;
			breakCurrentFrame	= true;
			ClearDisplayMessage();
		}
		
		//======================================================
		// ウェイトを無視して、内部カウンタを動作
		//======================================================
		public void Play( float deltaTime )
		{
			//----------------------------
			// セーブ状態確認初期化
			//----------------------------
			justSkipMessage = false;
			
			//----------------------------
			// 先行処理部分
			//----------------------------
			if( ! isInitializeQueue )
			{
				// The queue is built lazily, on the first call and again after each
				// ChangeLabelBlocks.
				InitializeQueue();
				isInitializeQueue = true;
			}

			//----------------------------
			// 先行処理更新部分
			//----------------------------
			AddQueueScript();

			//60FPS換算にする
			deltaFrameCount	= deltaTime	* 60;
			
			// IsPlayWait is read once, before the loop. Inside the loop, play only becomes true
			// when a command starts a key wait.
			bool play = IsPlayWait;
			while( play == false )
			{
				//----------------------------
				// 現在行命令を中断
				//----------------------------
				if( breakCurrentFrame )
				{
					// Consumes the break flag set by ClickStep or ClearStepFlag, so no line runs
					// on the frame the page changed.
					breakCurrentFrame = false;
					break;
				}
				
				//----------------------------
				// メインライン終了
				//----------------------------
				if( labelBlocks.IsEnd )
				{
					// At block end, control returns to a pending macro caller if there is one.
					// Otherwise a key wait begins, which IsPlayWait later resolves by moving on to
					// the next block.
					if( PopCurrent() )
					{
						break;
					}
					
					WaitInput();
					break;
				}
				

				
				//----------------------------
				// 状態初期化
				//----------------------------
				dontStepLine		= false;
				
				
				//----------------------------
				// １行再生
				//----------------------------
				PlayStep( false );
				
				
				//----------------------------
				// 行移動
				//----------------------------
				if( ! dontStepLine )
				{
					// Commands that reposition the script themselves, such as CallLabel and
					// LoadScene, set dontStepLine so their new position is not skipped.
					labelBlocks.StepLine( 1 );
				}
				
				
				//----------------------------
				// プレイ中脱出
				//----------------------------
				if( IsInputWait )
				{
					// A command entered a key wait, so the loop ends after this pass.
					play = true;
				}
				
				// WAIT前にキー入力待ち
				if( PlayingModel != null && PlayingModel.WaitStatus.Status != WaitStatus.StatusType.Normal )
				{
					// Line execution stops as soon as the last command left a non-Normal wait;
					// IsPlayWait handles that wait on later frames.
					break;
				}
			}
			
			//-------------------------
			// フレーム更新処理
			//-------------------------
			if( cs2Data.updateImage )
			{
				// updateImage triggers a fresh face lookup for the current speaker name.
				SetAutoFace( cs2Data.currentMessageName );
				
				cs2Data.updateImage = false;
			}
			
			//-------------------------
			// ポーズチェック
			//-------------------------
			CheckPause();
		}
		

		
		//======================================================
		// ジャンプ開始時にクリアしない処理
		// 進行停止命令があった場合、ジャンプ不一致で
		// スクリプトを更新して先に進む
		//======================================================
		public bool PlayJumpStep2()
		{
			//----------------------------
			// 先行処理部分
			//----------------------------
			if( ! isInitializeQueue )
			{
				// Same lazy queue setup as Play, because a jump may run before any normal frame.
				InitializeQueue();
				isInitializeQueue = true;
			}
			
			//----------------------------
			// 先行処理更新部分
			//----------------------------
			AddQueueScript();

			// The loop runs until one of its breaks or returns is reached. PlayStep is given jump
			// = true, so message lines are consumed without being displayed.
			IsInputWait			= false;

			while( IsInputWait == false )
			{
				//----------------------------
				// メインライン終了
				//----------------------------
				if( labelBlocks.IsEnd )
				{
					// At block end: return to a macro caller, or else move to the next block
					// through PlayNextJump. Returning false means there is no next block, or that
					// block is unread, and the jump must stop.
					if( PopCurrent() )
					{
						break;
					}
					if( PlayNextBlock() )
					{
						break;
					}
					return false;
				}
				
				//----------------------------
				// 状態初期化
				//----------------------------
				dontStepLine		= false;

				//----------------------------
				// １行再生
				//----------------------------
				PlayStep( true );
				
				//----------------------------
				// 行移動
				//----------------------------
				if( ! dontStepLine )
				{
					// Same rule as in Play: lines repositioned by a command are not stepped past.
					labelBlocks.StepLine( 1 );
				}
				
				//----------------------------
				// 処理待ちで中断
				//----------------------------
				// ジャンプで動画再生命令を通ると、危険なのでbreakingする。
				if( PlayingModel != null && PlayingModel.WaitStatus.Status != WaitStatus.StatusType.Normal )
				{
					break;
				}
			}
			
			// Effects started while jumping are finished at once, on both the graphic side and the
			// sound controller.
			TerminateOneshotMotion();
			SoundController.Instance.TerminateOneshotMotion();
			
			// A Quit, Tick or TagTick wait makes the jump stop and returns false; any other state,
			// including no playing model, returns true.
			switch( PlayingModel != null ? PlayingModel.WaitStatus.Status : WaitStatus.StatusType.Normal )
			{
				case WaitStatus.StatusType.Quit:
				case WaitStatus.StatusType.Tick:
				case WaitStatus.StatusType.TagTick:
					return false;
			}
			
			return true;
		}
		
		//======================================================
		// 1行再生
		//======================================================
		public void PlayStep( bool jump )
		{
			// Stored for PlayNextBlock, which uses it to choose between the jump and normal
			// next-label calls and whether to clear the display.
			modeJump = jump;
			
			//----------------------------
			// 文字列抽出
			//----------------------------
			string line = labelBlocks.GetLine();
			// Comments are stripped before the emptiness and message checks, so a comment-only
			// line counts as empty.
			flowModel.CutComment( ref line );

			//----------------------------
			// 空の行は何もしない
			//----------------------------
			if( string.IsNullOrWhiteSpace( line ) )
			{
				return;
			}
			
			//----------------------------
			// 文章を読みましたら
			//----------------------------
			if( flowModel.IsMessageText( line, MessageText ) )
			{
				// In jump mode, message lines are consumed silently.
				if( jump == false )
				{
					//----------------------------
					// ページの名前部分を表示
					//----------------------------
					if( MessageText.IsSetName )
					{
						DisplayMessageName();
					}

					//----------------------------
					// メッセージ開始処理
					//----------------------------
					if( MessageText.CurrentLine > 0 )
					{
						// The text is shown only when CurrentLine is greater than 0, and that
						// index is passed to the MessageText indexer.
						DisplayMessageText( MessageText.CurrentLine );
						
						
						//メッセージスキップ
						if( ConfigData.Instance.Text.SkipScrollReadMessage && IsReadCurrent())
						{
							// With SkipScrollReadMessage, text that was read before appears in
							// full at once.
							SkipMessageScroll();
						}

						if( cs2Data.modeAutoNext && ConfigData.Instance.Effect.EnableDramaticMode && executedDramaticMode == false)
						{
							// Dramatic mode runs once per page and only in auto mode: the window
							// is hidden when a voice is included and shown otherwise.
							if( IncludingVoice)
							{
								cs2Data.messageWindow.Show( false );
							}
							else
							{
								cs2Data.messageWindow.Show( true );
							}

							executedDramaticMode = true;
						}
					}
				}
				
				return;
			}
			
			//----------------------------
			// 条件分岐命令 if(false)print("変数内容")
			//----------------------------
			var enumerator = new StringEnumerator( line );

			// An if line has its condition evaluated, and the rest of the line runs right away
			// through PlayCommand; it never goes through the queue.
			if( IsIfCommand( enumerator ) )
			{
				PlayIf( enumerator );
				return;
			}
			
			// Queued models are keyed by the source line number that QueueBlock recorded while
			// building the queue.
			int sourceLine = labelBlocks.CurrentSourceLine;
			
			//----------------------------
			// プロテクト実行
			//----------------------------
			bool result = CommandQueue.SetCurrentLine( sourceLine );
			
			//----------------------------
			// 代入命令
			//----------------------------
			if( result == false )
			{
				// Without a queued entry, the whole line is evaluated as an expression, such as an
				// assignment; the result string is discarded.
				string resultExpression;
				SingletonClass<VariableData>.Instance.CalcExpression( line, out resultExpression );
				
				return;
			}
			
			//----------------------------
			// 予約された命令
			//----------------------------
			while( true )
			{
				CommandModel command;
				// Plays every model the queue returns for this line, stopping when Dequeue reports
				// none.
				if( ! CommandQueue.Dequeue( out command ) )
				{
					break;
				}
				
				//----------------------------
				// 終了命令
				//----------------------------
				if( cs2Player.isQuit )
				{
					// When the player is quitting, the remaining models for the line are left
					// unplayed.
					return;
				}
				
				command.Play();
				// Any model that is not a NovelCommandModel sets PlayingModel to null, which
				// counts as no wait.
				PlayingModel = command as NovelCommandModel;

				//----------------------------
				// 処理待ち命令が出てきたら終了
				//----------------------------
				if( PlayingModel != null && PlayingModel.WaitStatus.Status != WaitStatus.StatusType.Normal )
				{
					// Models after a waiting command stay in the queue.
					break;
				}
			}
		}

		//======================================================
		// ジャンプ継続か確認する
		//======================================================
		public bool CheckJumpStop()
		{
			// Scans ahead from the current position without running commands, to see whether a
			// jump would reach a stop command in this block. The position is restored before
			// returning, and true means such a command was found.
			IsInputWait = false;
			var stock = labelBlocks.ExportCurrent();
			
			bool result = false;
			
			while( IsInputWait == false )
			{
				//----------------------------
				// メインライン終了
				//----------------------------
				if( labelBlocks.IsEnd )
				{
					break;
				}
				
				//----------------------------
				// 状態初期化
				//----------------------------
				dontStepLine = false;
				
				//----------------------------
				// １行再生
				//----------------------------
				if( CheckJumpStep() == false )
				{
					// CheckJumpStep returns false on a stop command, which ends the scan with a
					// positive result.
					result = true;
					break;
				}
				
				//----------------------------
				// 行移動
				//----------------------------
				if( ! dontStepLine )
				{
					labelBlocks.StepLine( 1 );
				}
			}
			
			IsInputWait			= false;
			
			// Restoring the exported position leaves the real script position unchanged by the
			// scan.
			labelBlocks.ImportCurrent( stock );
			
			return result;
		}
		
		//======================================================
		// ジャンプ時の１行再生
		//======================================================
		protected bool CheckJumpStep()
		{
			//----------------------------
			// 文字列抽出
			//----------------------------
			string line = labelBlocks.GetLine();
			// Lines are classified the same way as in PlayStep: comments stripped, blank and
			// message lines ignored.
			flowModel.CutComment( ref line );

			//----------------------------
			// 空の行は何もしない
			//----------------------------
			if( string.IsNullOrWhiteSpace( line ) )
			{
				return true;
			}
			
			//----------------------------
			// 文章を読みましたら
			//----------------------------
			if( flowModel.IsMessageText( line ) )
			{
			}
			else
			{
				// A false if condition skips the line. A true one leaves the enumerator after the
				// closing parenthesis, and the rest of the line is checked as a command; passing
				// false to PlayIf stops it from running that rest.
				var enumerator = new StringEnumerator( line );
				//----------------------------
				// 条件分岐命令  ※条件が成立した場合は後続の命令を調べる
				//----------------------------
				if( IsIfCommand( enumerator ) )
				{
					if( !PlayIf(enumerator, false) )
					{
						return true;
					}
					
					line = enumerator.Remain;
				}
				
				//----------------------------
				// 処理待ち命令はジャンプ停止命令
				//----------------------------
				string[] sarray = line.Split( new char[] {' ', '\t'} , StringSplitOptions.RemoveEmptyEntries );

				// Only the first word is tested against JumpStopCommand. end_of_kaisou stops the
				// jump only when playModeKaisou is set, and the default case stops on every other
				// listed word.
				if( sarray.Length > 0 && JumpStopCommand.Contains( sarray[0] ) )
				{
					switch( sarray[0] )
					{
						case "end_of_kaisou":
							if( cs2Data.playModeKaisou )
							{
								return false;
							}
							break;
						
						case "fex":
							if( sarray.Length >= 2 && ( sarray[1] == "sel" || sarray[1] == "inf2" ) )
							{
								return false;
							}
							break;
						
						default:
							return false;
					}
				}
			}
			
			return true;
		}
		
		//======================================================
		// 行移動を禁止するフラグを下ろす
		//======================================================
		protected void ClearStepFlag()
		{
			// Resets per-page state on every page advance. breakCurrentFrame set to true makes
			// Play exit before running another line this frame.
			IsInputWait			= false;
			
			// Re-armed so the next page can treat its first voice as the first one.
			cs2Data.firstPcmPlay= true;
			
			cs2Player.preInput	= false;
			
			// セーブフラグ
			breakCurrentFrame	= true;

			// voiceが再生されたかどうかのフラグリセット
			IncludingVoice		= false;
			executedDramaticMode= false;
			currentVoiceList.Clear();
			

			if( PlayingModel != null )
			{
				// Drops any leftover wait, so the new page does not inherit it.
				PlayingModel.WaitStatus.Clear();
			}
			
		}
		
		//======================================================
		// メッセージをクリアして次のラベルに進む
		//======================================================
		protected bool PlayNextBlock()
		{
			// Marks the current step as fully read by storing step + 1 before moving on; for
			// example, step 3 of a label stores 4.
			IncrementReadInformation();
			
			ClearStepFlag();
			
			//---------------------------------------------
			// 音声ログは、PCMが再生されなかったら閉じる
			//---------------------------------------------
			cs2Player.CloseLogVoice();
			
			//---------------------------------------------
			// スタートジャンプ系の処理ではクリアしない
			//---------------------------------------------
			if( modeJump == false )
			{
				// The display is cleared only in normal play; jump mode keeps the window as it is.
				cs2Data.messageWindow.WaitInput( false );
				MessageText.Clear();
				ClearDisplayMessage();
				
				// Looks ahead so a face set automatically can be dropped when no named speaker
				// follows.
				CheckAutoFaceClear();
			}
			
			//---------------------------------------------
			// 次のラベルに移動するCatScript関数
			//---------------------------------------------
			if( modeJump )
			{
				// PlayNextJump is used in jump mode and PlayNext otherwise; either returning false
				// ends the advance.
				if( cs2Player.GetTask().PlayNextJump() == false )
				{
					return false;
				}
			}
			else
			{
				if( cs2Player.GetTask().PlayNext() == false)
				{
					return false;
				}
			}
			
			//---------------------------------------------
			// 既読終わりで、読みに行ったら終了
			//---------------------------------------------
			if( modeJump && IsReadCurrent() == false )
			{
				// A jump that arrives at an unread step ends here, before route info is updated.
				return false;
			}
			
			UpdateRouteInformation();
			
			return true;
		}

		//======================================================
		// 入力待ちを挟む
		//======================================================
		protected void WaitInput()
		{
			// Clearing preInput stops a press made before the wait from ending it at once.
			IsInputWait = true;

			cs2Player.preInput	= false;
		}
		
		//======================================================
		// ポーズの確認
		//======================================================
		private void CheckPause()
		{
		}
		
		//----------------------------------------------------------------------
		//コピーメッセージ
		private void CheckCopyMessage()
		{
		}
		
		//======================================================
		// オート表情を解除する条件を調べて、実行
		//======================================================
		protected void CheckAutoFaceClear()
		{
			// オート表情中か
			if( cs2Data.autoFace )
			{
				//----------------------------
				// 現在位置を保存する
				//----------------------------
				var stock = labelBlocks.ExportCurrent();
				
				// A separate buffer is used so the lookahead does not overwrite MessageText.
				MessageTextCsScene	message = new MessageTextCsScene();
				
				bool name = false;
				
				while( true )
				{
					string line = labelBlocks.GetLine();
					// Scans forward until GetLine returns null, stopping at the first message that
					// carries a name. The saved position is restored afterwards.
					if( line == null )
					{
						break;
					}
					
					//----------------------------
					// 文章が取得できたか
					//----------------------------
					if( flowModel.IsMessageText( line, message ) )
					{
						if( message.IsSetName )
						{
							name = true;
							break;
						}
					}
					
					//----------------------------
					// 行移動
					//----------------------------
					labelBlocks.StepLine( 1 );
				}
				
				//----------------------------
				// 取り出し
				//----------------------------
				labelBlocks.ImportCurrent( stock );
				
				//----------------------------
				// メッセージが取得できなかったら、表情解除
				//----------------------------
				if( name == false && cs2Data.setFace == false && cs2Data.autoFace )
				{
					// The face is cleared only when no named line follows, no face was set by
					// hand, and auto face is still on.
					ClearAutoFace();
				}
			}
		}
		
		
		//======================================================
		// メッセージの名前部分を表示
		//======================================================
		public void DisplayMessageName()
		{
			string s = MessageText.NameText;
			// Only the part after the first full-width ＠ is shown; for example, "A＠B" shows "B".
			// The full string is kept for auto face, which uses the part before ＠.
			int i = s.IndexOf( "＠" );
			
			if( i >= 0 )
			{
				s = s.Remove( 0 , i + 1 );
			}
			
			Debug.Log(s);
			
			// The full name, ＠ included, goes to SetAutoFace and currentMessageName so later
			// frames can look up the face again.
			cs2Data.messageWindow.SetName( s, 0 );
			
			SetAutoFace( MessageText.NameText );
			
			cs2Data.currentMessageName = MessageText.NameText;
		}
		
		//======================================================
		// メッセージを表示
		//======================================================
		public void DisplayMessageText( int index )
		{
			string s = MessageText[ index ];
			
			Debug.Log( s ?? "" );
			
			// The window is forced visible here unless dramatic mode in auto mode is managing
			// visibility in PlayStep.
			if( !ConfigData.Instance.Effect.EnableDramaticMode || cs2Data.modeAutoNext == false)
			{
				if( cs2Data.messageWindow.isDisplay == false )
				{
					cs2Data.messageWindow.Show( true );
					cs2Data.messageWindow.SetAlpha( 255 );
				}
			}
			
			cs2Data.messageWindow.SetString( s );
			cs2Data.messageWindow.Draw( -1 );

			// スキップ中なら一括表示
			if(cs2Player.GetSkipStatus())
			{
				// While skipping, the text appears in full at once and justSkipMessage records it;
				// Play resets that flag each frame.
				cs2Data.messageWindow.Skip();

				justSkipMessage = true;
			}
			
			// The auto-advance wait is computed from the character count of the shown text.
			cs2Player.CalcAutoModeTime( s.Length , false);
		}
		
		//======================================================
		// メッセージを削除
		//======================================================
		public void ClearDisplayMessage()
		{
			cs2Data.messageWindow.Clear();
			cs2Data.currentMessageName = null;
		}
		
		//======================================================
		// メッセージ表示中
		//======================================================
		public bool IsMessageScroll()
		{
			// True while the window is drawing text that has not finished scrolling.
			return ( cs2Data.messageWindow.isDrawText && cs2Data.messageWindow.IsDraw() );
		}

		//======================================================
		// スクロール表示をスキップ
		//======================================================
		public void SkipMessageScroll()
		{
			cs2Data.messageWindow.Skip();
		}
		
		//======================================================
		// 条件分岐命令かどうか
		//======================================================
		public bool IsIfCommand( StringEnumerator enumerator )
		{
			// On success, leaves the enumerator just past "(". On failure it may already be
			// consumed, so callers create a new one.
			enumerator.SkipSpace();
			
			if( ! enumerator.Compare( "if" ) )
			{
				return false;
			}
			
			// Two moves step over the two letters of "if". For "if( x )", the enumerator then sits
			// on "(" after any spaces.
			enumerator.MoveNext();
			enumerator.MoveNext();
			enumerator.SkipSpace();
			
			if( enumerator.Current != '(' )
			{
				return false;
			}
			enumerator.MoveNext();
			
			return true;
		}
		
		//======================================================
		// 条件分岐命令
		//======================================================
		public bool PlayIf( StringEnumerator enumerator, bool play = true )
		{
			//----------------------------
			// 式を実行
			//----------------------------
			if( ! SingletonClass<VariableData>.Instance.CalcExpression( enumerator ) )
			{
				// A failed evaluation counts as a false condition.
				return false;
			}
			
			bool isExec = false;
			
			var value = SingletonClass<VariableData>.Instance.ResultValue;
			
			bool b;
			// Only a true bool or a non-zero int runs the rest of the line; any other result type
			// counts as false.
			if( value.GetBool( out b ) )
			{
				if( b == false )
				{
					return false;
				}
				
				isExec = true;
			}
			
			int i;
			if( isExec == false && value.GetInt( out i ) )
			{
				if( i == 0 )
				{
					return false;
				}
				
				isExec = true;
			}
			
			if( isExec == false )
			{
				return false;
			}
			
			// The evaluator must stop at ")". For "if(a) cmd arg", Remain is then "cmd arg".
			if( enumerator.Current != ')' )
			{
				return false;
			}
			
			enumerator.MoveNext();
			
			enumerator.SkipSpace();
			
			if( play )
			{
				// play is false when called from CheckJumpStep, which only wants to know whether
				// the condition held.
				PlayCommand( enumerator.Remain );
			}

			return true;
		}
		
		//======================================================
		// Cs2コマンドを実行
		//======================================================
		private void PlayCommand( string commandLine )
		{
			// The first word picks a registered command, which is built and played at once and
			// becomes PlayingModel. Any other line is evaluated as an expression.
			string[] split = commandLine.Split( new char[]{ ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
			
			//----------------------------
			// キャンセルコマンドにヒットしなかったら計算式の実行
			//----------------------------
			if( cs2Data.mainCommand.TryGetCommand( split[0] ) )
			{
				NovelCommandModel command;
				cs2Data.mainCommand.CallCommand( this, split, out command );
				
				if( command != null )
				{
					command.Play();
					PlayingModel = command;
				}
			}
			else
			{
				string resultExpression;
				SingletonClass<VariableData>.Instance.CalcExpression( commandLine, out resultExpression );
			}

		}

		//======================================================
		// キューを初期化
		//======================================================
		protected void InitializeQueue()
		{
			// Walks every label once with the position saved and restored, queuing each block's
			// commands. It stops early when QueueBlock returns false.
			var stock = labelBlocks.ExportCurrent();

			_sourceLine = -1;

			var label = new List<string>();
			foreach( var key in labelBlocks.EnumerateLabels() )
			{
				label.Clear();
				label.Add( key );
				
				// The list is reused and holds one key per pass, so SetLabel receives a
				// single-element label.
				if( QueueBlock( label ) == false )
				{
					break;
				}
			}
			
			if( _sourceLine >= 0 )
			{
				// CommandModel.End is appended only when at least one command line was seen, since
				// _sourceLine starts at -1.
				CommandQueue.Enqueue( CommandModel.End );
			}
			
			labelBlocks.ImportCurrent( stock );
		}
		
		//======================================================
		// キュー更新
		//======================================================
		protected void AddQueueScript()
		{
		}

		//======================================================
		// ブロックをQueueに追加
		//======================================================
		protected bool QueueBlock( List<string> label = null )
		{
			// A null label queues the current block; any other label moves there first. The saved
			// position is restored on both exits.
			var stock = labelBlocks.ExportCurrent();
			
			if( label != null )
			{
				labelBlocks.SetLabel( label );
			}
			else
			{
				label = labelBlocks.CurrentLabel;
			}
			
			// A missing block queues nothing and still returns true, so the label walk goes on.
			if( labelBlocks.CurrentBlock != null )
			{
				while( true )
				{
					string line;
					if( ! labelBlocks.GetLine( out line ) )
					{
						break;
					}
					
					//----------------------------
					// 注釈部分はバッサリ切り捨て
					//----------------------------
					flowModel.CutComment( ref line );
					
					//----------------------------
					// メッセージ
					//----------------------------
					if( string.IsNullOrWhiteSpace( line ) || flowModel.IsMessageText( line ) )
					{}
					else
					{
						// Set before QueueCommand so QueueCommandModel tags the model with this
						// line.
						_sourceLine = labelBlocks.CurrentSourceLine;
						if( QueueCommand( labelBlocks, line ) == false )
						{
							// Restores the position before reporting an End result, so the
							// caller's scan stops.
							labelBlocks.ImportCurrent( stock );
							return false;
						}
					}
					
					labelBlocks.StepLine( 1 );
				}
			}

			labelBlocks.ImportCurrent( stock );
			return true;
		}

		//======================================================
		// 1行Queueに追加
		//======================================================

		public bool QueueCommand( global::DalraDor.Script.LabelBlocks labelBlocks, string command )
		{
			// Lines whose first word is not a registered command return true without queuing
			// anything.
			command = command.Trim();
			
			//----------------------------
			// コマンド解析
			//----------------------------
			string[] split = command.Split( new char[]{ ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries );
			
			//----------------------------
			// キャンセルコマンドにヒットしなかったら計算式の実行
			//----------------------------
			if( cs2Data.mainCommand.TryGetCommand( split[0] ) == false )
			{
				return true;
			}
			
			NovelCommandModel NovelCommand;
			
			//----------------------------
			// コマンド解析
			//----------------------------
			var result = cs2Data.mainCommand.CallCommand( this, split, out NovelCommand );
			// A null model is simply not queued (QueueCommandModel returns false, which is ignored
			// here).
			QueueCommandModel( NovelCommand );
			
			// A result flagged IsEnd returns false, which stops QueueBlock and then the whole
			// InitializeQueue walk.
			return !result.IsEnd;
		}

		//======================================================
		// QueueにNovelCommandModelを追加
		//======================================================
		public bool QueueCommandModel( NovelCommandModel model )
		{
			if( model == null )
			{
				return false;
			}
			// The model is keyed by the source line recorded in _sourceLine; PlayStep later uses
			// the same number to replay it.
			CommandQueue.Enqueue( _sourceLine, model );

			return true;
		}

		//======================================================
		// Queueをクリアする
		//======================================================
		public void ClearQueue()
		{
			CommandQueue.Clear();
		}
		
		//======================================================
		// ワンショットモーションが全て終了しているか
		//======================================================
		public bool IsTerminateOneshotMotion()
		{
			// Checks the plane, graphic and relative-status controllers and the global motion
			// manager; IsMotionUpdateOneshot checks layers and the camera instead.
			if( PlaneController.Instance.IsTerminateOneshotMotion() == false )
			{
				return false;
			}
			
			if( GraphicController.Instance.IsTerminateOneshotMotion() == false )
			{
				return false;
			}
			
			if( RelativeStatusController.Instance.IsTerminateOneshotMotion() == false )
			{
				return false;
			}

			if( cs2Data.globalMotionManager.isExecOneshot())
			{
				return false;
			}

			return true;
		}
		
		//======================================================
		// ワンショットモーションを全て終了させる
		//======================================================
		public void TerminateOneshotMotion()
		{
			// Ends the one-shot motions of the same four sources that IsTerminateOneshotMotion
			// checks.
			PlaneController.Instance.TerminateOneshotMotion();
			GraphicController.Instance.TerminateOneshotMotion();
			RelativeStatusController.Instance.TerminateOneshotMotion();
			cs2Data.globalMotionManager.TerminateOneshot();
		}
		
		
		//======================================================
		// 次の行を記録して、マクロ呼び出し命令用
		//======================================================
		public void PushCurrent()
		{
			// The saved return point is the line after the call, so the calling line does not run
			// again on return.
			labelBlocks.StepLine( 1 );
			
			callStack.Push( labelBlocks.ExportCurrent() );
		}
		
		//======================================================
		// マクロ呼び出し命令の復帰用
		//======================================================
		public bool PopCurrent()
		{
			// Returns false with an empty stack; Play then starts a key wait at block end.
			if( callStack.Count == 0 )
			{
				return false;
			}
			
			var stock = callStack.Pop();
			labelBlocks.ImportCurrent( stock );
			
			return true;
		}
		
		//======================================================
		// マクロ呼び出し
		//======================================================
		public void CallLabel( string label )
		{
			// The target is step 1 of the label; for example, CallLabel("sub") opens block
			// "sub.1". When that block does not exist, the saved position is popped back.
			PushCurrent();
			
			if( ! labelBlocks.SetCurrentBlock( label + ".1" ) )
			{
				PopCurrent();
				return;
			}
			
			labelBlocks.Seek( 0 );
			// Stops Play from stepping past the first line of the called block.
			dontStepLine = true;
		}
		
		//======================================================
		// 現在の進行位置を記録する
		//======================================================
		public void UpdateReadInformation()
		{
			//----------------------------
			// 現在位置記録
			//----------------------------
			string lable;
			int step;
			// Nothing is recorded when the current label cannot be parsed into a label and a step.
			if( ! GetCurrentScene( out lable , out step ) )
			{
				return;
			}

			// 情報更新
			SingletonClass<GlobalData>.Instance.alreadyReadInformation.UpdateInformation( lable , step );
		}
		
		//======================================================
		// 現在の位置を一個進めて記録する
		//======================================================
		public void IncrementReadInformation()
		{
			//----------------------------
			// 現在位置記録
			//----------------------------
			string lable;
			int step;
			// Stores one step further than UpdateReadInformation does, marking the current step as
			// finished.
			if( ! GetCurrentScene( out lable , out step ) )
			{
				return;
			}

			// 情報更新
			SingletonClass<GlobalData>.Instance.alreadyReadInformation.UpdateInformation( lable , step + 1 );
		}
		
		//======================================================
		// ルート情報を更新する
		//======================================================
		private void UpdateRouteInformation()
		{
			// ログ状態の処理で、シナリオが変わったりするのを
			// 積極的に閉め出しておく。
			if( cs2Player.flowManager.GetCurrentFlow() == Cs2FlowManager.Flow.LogRet )
			{
				// Returns early while the flow is in the log-return state, so browsing the log
				// cannot change route data.
				return;
			}
			
			//----------------------------
			// 現在位置記録
			//----------------------------
			string lable;
			int step;
			if( ! GetCurrentScene( out lable , out step ) )
			{
				return;
			}
			
			// 情報更新
			cs2Data.routePathInfo.UpdateStep( lable , step );

			// The first time only, a snapshot is stored: the first 512 global int variables and
			// the exported string variables, together with the current label and step.
			if( cs2Data.routePathInfo.GetInitInfoCount() == 0 )
			{
				var vars = new List<int>();

				var gVar = SingletonClass<GlobalData>.Instance.globalVariableSet;
				for( int loop = 0; loop < 512; ++loop )
				{	
					vars.Add( gVar.intVariable[ loop ] );
				}

				var str = SingletonClass<StringVariable>.Instance.Export();
				cs2Data.routePathInfo.AddInitInfo( lable, step, vars, str );
			}
		}


		//======================================================
		// 現在の行は読んだのか
		//======================================================
		public bool IsReadCurrent()
		{
			string lable;
			int step;
			
			// The return value is ignored; when parsing fails, the defaults that GetCurrentScene
			// sets are queried.
			GetCurrentScene( out lable , out step );
			
			return SingletonClass<GlobalData>.Instance.alreadyReadInformation.IsAlreadyRead( lable , step );
		}

		//======================================================
		// 次の行へ進める
		//======================================================
		public bool StepLine()
		{
			// Returns the result of LabelBlocks.StepLine for a single step.
			return labelBlocks.StepLine( 1 );
		}
		
		
		//======================================================
		// コメント等を省いた状態の１行を取得
		//======================================================
		public string GetCurrentLine()
		{
			// Returns the current line with comments stripped, without moving the position.
			string line = labelBlocks.GetLine();
			flowModel.CutComment( ref line );
			
			return line;
		}
		
		
		//======================================================
		// 名前から表情を変更する
		//======================================================
		public bool SetAutoFace( string name )
		{
			//----------------------------
			// オートフェイスが機能してなかったら抜ける
			//----------------------------
			if( ! cs2Data.autoFace )
			{
				// Does nothing while auto face is off.
				return false;
			}
			
			//----------------------------
			// 表情がクリアされたら
			//----------------------------
			if( string.IsNullOrEmpty( name ) )
			{
				// An empty or null name clears the auto face.
				ClearAutoFace();
				return false;
			}
			
			var manager = KeyManager<GraphicManager, CsGraphic>.Instance;

			//----------------------------
			// すでに手動で設定されているのなら
			//----------------------------
			if( cs2Data.setFace )
			{
				// A face set by hand takes priority over the automatic one.
				return false;
			}
			
			//----------------------------
			// 名前部分取得
			//----------------------------
			string card;
			// The speaker key is the text before ＠. Only a ＠ at position 1 or later splits the
			// name, so "A＠B" gives "A" while a leading ＠ keeps the whole string.
			int cardPos = name.IndexOf("＠");
			if( cardPos > 0 )
			{
				card = name.Substring( 0, cardPos );
			}
			else
			{
				card = name;
			}
			
			//----------------------------
			// 名前に対応したテーブルを元に表情検出
			//----------------------------
			int cardNo = cs2Data.nameTable.GetTableNo( card );
			
			// For a known speaker, every Cg slot whose file name matches the speaker's prefix
			// gives a face name, and Fw slot 0 is loaded with it unless it already holds that
			// file. With several matches, later slots win.
			if( cardNo >= 0 )
			{
				string fwName = manager.GetKeyString( GraphicType.Fw , 0 );
				var fwAtras = manager[ fwName ] as CsGraphicAtrasTexture;
				
				if( fwAtras != null )
				{
					int max = GraphicTypeExtend.MaxCount( GraphicType.Cg );
					
					for( int loop = 0 ; loop < max ; loop ++ )
					{
						string cgName = manager.GetKeyString( GraphicType.Cg , loop );
						var cgAtras = manager[ cgName ] as CsGraphicAtrasTexture;
						
						if( cgAtras == null )
						{
							continue;
						}
						
						var cgStatus = cgAtras.VisualStatusSet as GraphicVisualStatusSet;
						
						// 先頭名が一致したか
						if( cs2Data.nameTable.ComparePrefix( cardNo , cgStatus.FileName ) )
						{
							var faceName = cs2Data.nameTable.ConvertToFace( cardNo , cgStatus.FileName );
							
							// 表情がすでに設定されていたら、再設定しなくて良し。
							if( fwAtras.FileName != faceName )
							{
								fwName = manager.GetKeyString( GraphicType.Fw , 0 );
								
								GraphicController.Instance.CommandLoad( fwName , faceName, null );
								
								CsGraphic setCsGraphic = manager[ fwName ];
								Debug.Log("Set AutoFace");
								// The window is told about the new face graphic through its
								// reference id.
								cs2Data.messageWindow.SetFace( setCsGraphic.referenceId , setCsGraphic );
							}
						}
					}
				}
			}
			else
			{
				// An unknown speaker clears the auto face.
				ClearAutoFace();
			}
			
			// Every path returns false.
			return false;
		}
		
		//======================================================
		// オート表情を削除
		//======================================================
		public void ClearAutoFace()
		{
			GraphicManager manager = KeyManager<GraphicManager, CsGraphic>.Instance;

			//----------------------------
			// 強制解除を行います
			//----------------------------
			string fwName = manager.GetKeyString( GraphicType.Fw , 0 );
			// Clears Fw slot 0 and tells the window, but only when the slot holds a file.
			var fwAtras = manager[ fwName ] as CsGraphicAtrasTexture;
			
			if( !string.IsNullOrEmpty( fwAtras.FileName ) )
			{
				fwAtras.ClearGraphic();
				
				Debug.Log("Clear AutoFace");

				cs2Data.messageWindow.SetFace( fwAtras.referenceId, fwAtras );
			}
		}

		//----------------------------------------------
		// 現在のブロックの先頭に戻す
		//----------------------------------------------
		public void ResetLine()
		{
			// Returns to the head of the current block and resets per-page state, including the
			// frame break.
			labelBlocks.Seek( 0 );
			ClearStepFlag();
		}
		
		//----------------------------------------------
		// 現在のラベルの指定ステップに移動する
		//----------------------------------------------
		public void SeekStep( int step )
		{
			string lable;
			int seekStep;
			// Keeps the current label and switches to the requested step; for example, label "s"
			// with step 3 opens block "s.3". The result of SetCurrentBlock is not checked.
			GetCurrentScene ( out lable , out seekStep );
			labelBlocks.SetCurrentBlock( string.Format( "{0}.{1}", lable, step ) );
			labelBlocks.Seek( 0 );
		}
		
		//======================================================
		// 現在行にいるページのラベル名と、ステップ番号を取り出す。
		//======================================================
		public bool GetCurrentScene( out string label, out int step )
		{
			// CurrentLabel needs at least two entries: the first is the label and the second the
			// step, which is parsed as an int. For example, ["s","3"] gives ("s", 3), while a
			// non-numeric step makes int.Parse throw.
			label	= "";
			step	= 0;
			
			if( labelBlocks == null )
			{
				return false;
			}
			
			List<string> labelList = labelBlocks.CurrentLabel;
			if( labelList == null )
			{
				return false;
			}
			
			if( labelList.Count <= 1 )
			{
				return false;
			}
			
			label	= labelList[ 0 ];
			step	= int.Parse( labelList[ 1 ] );

			return true;
		}

		//======================================================
		// シーンをロードして移動する
		//======================================================
		public bool LoadScene( string label )
		{
			// The parent task is captured before EndTask, so the new scene can be attached to it.
			var currentTask = cs2Player.parentTask;
			cs2Player.EndTask();
			// A result that is not a TaskCs2Scene makes this method return false.
			var next =  global::DalraDor.Module.ModuleDalraDor2.DalraDor2.LoadScene( label );
			var nextCs2 = next as TaskCs2Scene;

			if( nextCs2 == null )
			{
				return false;
			}
			
			if( nextCs2 != null )
			{
				nextCs2.OnLabelChanged();

				// A parent that is a TaskFeScript is told about the new scene task.
				var nextFe = currentTask as global::DalraDor.Module.FeScript.TaskFeScript;
				if(nextFe != null )
				{
					nextFe.ChangeSceneTask( nextCs2 );
				}
				
				// Rewires parent, window and player. From here on, this instance drives the new
				// scene's player through the same cs2Data.
				nextCs2.SetParent( currentTask );
				cs2Data.messageWindow.ResetParentTask( nextCs2 );
				Cs2Player player = nextCs2.GetPlayer();
				this.cs2Player	= player;
				cs2Data.SetPlayer( player );
				player.StartScript( currentTask );

				// ルート情報更新
				UpdateRouteInformation();
				
				// Stops the caller's loop from stepping past the first line after the scene
				// change.
				this.dontStepLine = true;
			}
			
			return true;
		}
	}
}
