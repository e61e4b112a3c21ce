/*
 * Holds the window size and full-screen flag kept in the user's JSON, plus WindowSize, a
 * non-serialized copy of the width and height. OnAfterDeserialize rebuilds that copy after each
 * load, and Reset calls it after copying the default size so the copy stays in step.
 */
using UnityEngine;

namespace DalraDor.Config
{
	public class GraphicConfig : ISerializationCallbackReceiver
	{
		/// <summary>
		/// ウィンドウサイズ
		/// </summary>
		[SerializeField]
		public int WindowWidth = 1280;
		public int WindowHeight = 720;
		/// <summary>
		/// フルスクリーンモード
		/// </summary>
		public bool FullScreen;
		/// <summary>
		/// ウィンドウサイズ
		/// </summary>
    	[System.NonSerialized]
		public Vector2 WindowSize = new Vector2(1280, 720);

		GraphicConfig defaultConfing;

		public void OnBeforeSerialize()
		{
		}

		public void OnAfterDeserialize()
		{
			WindowSize.x = WindowWidth;
			WindowSize.y = WindowHeight;
		}

		public void SetDefault(GraphicConfig defaultValue)
		{
			defaultConfing = defaultValue;
		}

		public void Reset()
		{
			if( defaultConfing != null )
			{
				WindowWidth = defaultConfing.WindowWidth;
				WindowHeight = defaultConfing.WindowHeight;
			}
			OnAfterDeserialize();
		}
	}
}
