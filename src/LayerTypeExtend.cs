using System;

namespace DalraDor
{
	/// <summary>
	/// LayerType の判定
	/// </summary>
	public static class LayerTypeExtend
	{
		/// <summary>
		/// A named type other than Unknown.
		/// </summary>
		public static bool IsValid(this LayerType type)
		{
			return type != LayerType.Unknown && Enum.IsDefined(typeof(LayerType), type);
		}
	}
}
