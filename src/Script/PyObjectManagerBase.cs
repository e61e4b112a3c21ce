/*
 * Released objects are disposed first, then passed to the inherited release logic.
 */
namespace DalraDor.Script
{
	public class PyObjectManagerBase<T> : PyManagerBase<T> where T : CsObject,new()
	{
		override protected void ReleaseObject( T obj )
		{
			obj.Dispose();
			base.ReleaseObject(obj);
		}
	}
}
