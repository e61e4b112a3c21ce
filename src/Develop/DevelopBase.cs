using System;
using DalraDor.Script;
using UnityEngine;

namespace DalraDor.Develop
{
	/// <summary>
	/// The engine's side of the develop tools: the events the boot components listen to, the
	/// script model whose labels the scene selector lists, and the log.
	/// </summary>
	public class DevelopBase
	{
		/// <summary>
		/// Raised on the main thread when a scene is chosen (scene list, or the develop tool
		/// through DalraDor.CheckChangeScene). Static, so a boot component can subscribe before
		/// the engine has made its instance.
		/// </summary>
		public static event Action<DevelopEventArgs> EventSelectScene;

		/// <summary>
		/// Asks the engine to quit.
		/// </summary>
		public static event Action<DevelopEventArgs> EventQuitSystem;

		/// <summary>
		/// The script model whose labels the develop tools list and search; null until the
		/// engine selects one.
		/// </summary>
		public ScriptModel CurrentScriptModel { get; private set; }

		public void SetSelectScriptModel(ScriptModel scriptModel)
		{
			this.CurrentScriptModel = scriptModel;
		}

		public void CallEventSelectScene(LabelInfo labelInfo)
		{
			DevelopBase.EventSelectScene?.Invoke(new DevelopEventArgs(labelInfo));
		}

		/// <summary>
		/// Writes a line to the log; an error goes out as an error.
		/// </summary>
		public void WriteLine(string message, LogMessageType type = LogMessageType.Normal)
		{
			if (type == LogMessageType.Error)
			{
				Debug.LogError(message);
				return;
			}
			Debug.Log(message);
		}

		/// <summary>
		/// Runs each frame after the engine's updates; the base tool has nothing to poll.
		/// </summary>
		public virtual void Update(float deltaTime)
		{
		}

		/// <summary>
		/// Runs when the application quits. The events are static and outlive the engine, so
		/// their handlers are dropped here to keep a destroyed engine from being called.
		/// </summary>
		public virtual void EndDebug()
		{
			DevelopBase.EventSelectScene = null;
			DevelopBase.EventQuitSystem = null;
		}
	}
}
