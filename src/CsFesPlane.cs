using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// FeScript のプレーン: a plane whose VRAM area is masked by its own mask object.
	/// </summary>
	public class CsFesPlane : CsPlane
	{
		public PlaneFesVramMaskGameObject PlaneFesVramMaskGameObject { get; private set; }

		protected override void Initialize()
		{
			base.Initialize();
			PlaneFesVramMaskGameObject = new GameObject().AddComponent<PlaneFesVramMaskGameObject>();
			PlaneFesVramMaskGameObject.Initialize(this);
		}

		protected override void UpdateObjectName(string name)
		{
			base.UpdateObjectName(name);
			PlaneFesVramMaskGameObject?.SetName();
		}

		public override void SetVramPosition(Vector2Int vramPosition, Vector2Int size)
		{
			base.SetVramPosition(vramPosition, size);
			PlaneFesVramMaskGameObject?.SetSize(size);
		}

		/// <summary>
		/// Whether the plane's objects sort as one group.
		/// </summary>
		public void EnableSortingOrder(bool enable)
		{
			PlaneVramGameObject?.EnableSortingOrder(enable);
		}
	}
}
