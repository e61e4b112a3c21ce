namespace DalraDor
{
	/// <summary>
	/// 画像の反転・回転・マスク属性: a set of AttributeType flags, saved as an int.
	/// </summary>
	public class ImageFlipAttribute
	{
		public enum AttributeType
		{
			FlipX = 1 << 0,
			FlipY = 1 << 1,
			Rotation90 = 1 << 2,
			Rotation180 = 1 << 3,
			Rotation270 = 1 << 4,
			MaskR = 1 << 5,
			MaskG = 1 << 6,
			MaskB = 1 << 7,
			MaskA = 1 << 8,
		}

		private int flags;

		public bool HasAttribute(AttributeType type)
		{
			return (flags & (int)type) != 0;
		}

		public int Export()
		{
			return flags;
		}

		public void Import(int value)
		{
			flags = value;
		}
	}
}
