/*
 * A solid-colour plane: BaseGameObject carries the position and display state, and
 * PlaneColorGameObject draws the colour and size. It also owns a separate VRAM GameObject, which
 * it names alongside the others and destroys itself. UpdateStatus pushes only the parts of the
 * visual status that changed, and the base class then commits them.
 */
using UnityEngine;

namespace DalraDor
{
	/// <summary>
	/// 単色プレーン: a coloured rectangle of a given size; graphics linked to it hang under its
	/// VRAM object.
	/// </summary>
	public class CsColorPlane : CsPlaneBase
	{
		public PlaneColorGameObject PlaneColorGameObject { get; private set; }
		public PlaneVramGameObject PlaneVramGameObject { get; private set; }

		public CsColorPlane()
		{
			LayerType = LayerType.Plane;
			BaseGameObject = new GameObject();
			PlaneBaseGameObject = BaseGameObject.AddComponent<PlaneBaseGameObject>();
			PlaneBaseGameObject.Initialize(this);

			PlaneColorGameObject = new GameObject().AddComponent<PlaneColorGameObject>();
			PlaneColorGameObject.Initialize(this);

			PlaneVramGameObject = new GameObject().AddComponent<PlaneVramGameObject>();
			// This VRAM object is created as its own GameObject, which is why Dispose destroys it
			// on its own.
			PlaneVramGameObject.Initialize(null);
		}

		public override void Dispose()
		{
			if (!isDispose)
			{
				if (PlaneVramGameObject != null)
				{
					Object.Destroy(PlaneVramGameObject.gameObject);
					PlaneVramGameObject = null;
				}
				if (BaseGameObject != null)
				{
					Object.Destroy(BaseGameObject);
					BaseGameObject = null;
				}
			}
			base.Dispose();
		}

		protected override void UpdateObjectName(string name)
		{
			PlaneBaseGameObject?.SetName();
			PlaneColorGameObject?.SetName();
			PlaneVramGameObject?.SetName();
		}

		protected override void OnChangeParent(CsLayerBase parentLayer)
		{
			base.OnChangeParent(parentLayer);
			PlaneBaseGameObject.SetHierarchy();
		}

		public void SetSize(Vector2Int size)
		{
			PlaneColorGameObject.SetSize(size);
		}

		/// <summary>
		/// Position in script coordinates (Y down) from the screen's top-left corner, as CsPlane.
		/// </summary>
		public override void UpdateStatus()
		{
			// The non-short-circuit | runs both getters, so both out values are assigned; a change
			// to either one moves the plane.
			bool moved = VisualStatusSet.GetUpdatePosition(out var position) | VisualStatusSet.GetUpdateShift(out var shift);
			if (moved && BaseGameObject != null)
			{
				Vector3 pos = position.FlipY() + shift.FlipY();
				if (enableCorrectPosition)
				{
					// This shifts the origin by half the screen (640, 360 before flipping on a
					// 1280x720 screen), so script position zero lands on the screen's top-left
					// corner.
					pos -= ((Vector3)SystemData.Instance.ScreenResolution / 2.0f).FlipY();
				}
				BaseGameObject.transform.localPosition = pos;
			}
			if (VisualStatusSet.GetUpdateColor(out var color))
			{
				PlaneColorGameObject?.SetColor(color);
			}
			if (VisualStatusSet.GetUpdateDisplay(out var display) && BaseGameObject != null)
			{
				// A temporary hide overrides the scripted display, but the scripted value stays in
				// the status.
				BaseGameObject.SetActive(display && !temporaryHide);
			}
			base.UpdateStatus();
		}

		public override void TemporaryHide(bool hide)
		{
			base.TemporaryHide(hide);
			// Showing the plane again after a temporary hide falls back to Status.IsDisplay, so a
			// plane the script has hidden stays hidden.
			BaseGameObject?.SetActive(Status.IsDisplay && !hide);
		}
	}
}
