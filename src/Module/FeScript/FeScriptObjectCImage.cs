namespace DalraDor.Module.FeScript
{
	public class FeScriptObjectCImage : FeScriptObject
	{
		public FeScriptObjectCImage(FeScriptObjectManager manager, int id) : base(manager, id)
		{
		}

		protected virtual void ChangePlane()
		{
		}

		public virtual void SetPriority()
		{
		}
	}
}
