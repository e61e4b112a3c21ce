using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// スクリプトのカメラ: a layer holding a Unity camera; its status moves and turns the camera.
	/// </summary>
	public class CsCameraBase : CsGameObjectLayer
	{
		public CameraType CameraType { get; protected set; }
		public Camera Camera { get; private set; }

		public CsCameraBase()
		{
			Initialize();
		}

		protected virtual void Initialize()
		{
			BaseGameObject = new GameObject("Camera");
			Camera = BaseGameObject.AddComponent<Camera>();
		}

		/// <summary>
		/// Settings taken from the key the camera is registered under.
		/// </summary>
		public virtual void InitialSetting(string key)
		{
		}

		public override void UpdateStatus()
		{
			if (VisualStatusSet.GetUpdatePosition(out var position) | VisualStatusSet.GetUpdateRotate(out var rotate))
			{
				var t = BaseGameObject.transform;
				t.localPosition = position.FlipY();
				t.localRotation = Quaternion.Euler(rotate.x, rotate.y, -rotate.z);
			}
			base.UpdateStatus();
		}
	}
}
