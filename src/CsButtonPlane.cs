using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// ボタンの当たり判定: a layer holding a BoxCollider that the FeScript buttons are hit-tested by.
	/// </summary>
	public class CsButtonPlane : CsGameObjectLayer
	{
		private readonly BoxCollider collider;

		public CsButtonPlane()
		{
			BaseGameObject = new GameObject("Button");
			collider = BaseGameObject.AddComponent<BoxCollider>();
			Status.IsDisplay = true;
		}

		public BoxCollider GetCollider()
		{
			return collider;
		}

		public void SetName(string name)
		{
			BaseGameObject.name = name;
		}

		/// <summary>
		/// Position in layer coordinates (Y up: FeScriptButtonManager has flipped the script's Y);
		/// Z is the depth.
		/// </summary>
		public override void UpdateStatus()
		{
			if (VisualStatusSet.GetUpdatePosition(out var position) && BaseGameObject != null)
			{
				BaseGameObject.transform.localPosition = position;
			}
			base.UpdateStatus();
		}
	}
}
