/*
 * Singleton event hub through which components subscribe to window resolution changes; DalraDor's
 * resize check raises the event with the new and old sizes.
 */
using System;

namespace DalraDor
{
	public class DalraDorEvent : SingletonClass<DalraDorEvent>
	{
		public event EventHandler<ResolutionEventArgs> ResolutionEvent;

		protected override void _Initialize()
		{
		}

		public void AddResolutionEvent(EventHandler<ResolutionEventArgs> eventHandler)
		{
			this.ResolutionEvent += eventHandler;
		}

		public void RemoveResolutionEvent(EventHandler<ResolutionEventArgs> eventHandler)
		{
			this.ResolutionEvent -= eventHandler;
		}

		public void CallResolutionEvent(object sender, ResolutionEventArgs e)
		{
			this.ResolutionEvent(sender, e);
		}
	}
}
