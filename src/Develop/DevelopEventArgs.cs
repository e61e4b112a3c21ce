using System;
using DalraDor.Script;

namespace DalraDor.Develop
{
	/// <summary>
	/// The argument of the develop events: the label a scene jump goes to (null for a quit).
	/// </summary>
	public class DevelopEventArgs : EventArgs
	{
		public LabelInfo LabelInfo { get; private set; }

		public DevelopEventArgs(LabelInfo labelInfo)
		{
			this.LabelInfo = labelInfo;
		}
	}
}
