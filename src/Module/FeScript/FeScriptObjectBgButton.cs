using UnityEngine;

namespace DalraDor.Module.FeScript
{
	/// <summary>
	/// The background button every player makes at index 0: a screen-sized button behind the
	/// script's own buttons, so a click that hits none of them still reaches the script (as
	/// _CLICK_L_ -1). A child script gets a higher priority than its parent, which puts its
	/// background in front of the parent's buttons.
	/// </summary>
	public class FeScriptObjectBgButton : FeScriptObject
	{
		protected FeScriptButtonManager buttonManager;

		public float Priority { get; private set; } = 1000;

		public FeScriptObjectBgButton(FeScriptObjectManager manager, int id) : base(manager, id)
		{
			buttonManager = manager.scriptPlayer.fesButtonManager;
			objectType = ObjectType._BGBUTTON_;
		}

		public override void Dispose()
		{
			base.Dispose();
			buttonManager.EraseButton(objectID);
		}

		public override void Initialize()
		{
			base.Initialize();
			buttonManager.AddButton(objectID, finalObjectName, Priority, this);
			// The layer set's origin is the centre of the screen, so the button's top left is
			// minus half the screen.
			Vector2 screen = SingletonClass<SystemData>.Instance.ScreenResolution;
			buttonManager.SetPosition(objectID, screen * -0.5f);
			buttonManager.SetSize(objectID, screen);
			buttonManager.Enable(objectID);
		}

		public void ChangePriority(int priority)
		{
			Priority = priority;
			buttonManager.ChangePriority(objectID, priority);
		}

		public override void Sleep()
		{
			base.Sleep();
			buttonManager.Disable(objectID);
		}

		public override void Resume()
		{
			base.Resume();
			buttonManager.Enable(objectID);
		}
	}
}
