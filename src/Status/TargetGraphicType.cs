/*
 * The private constructor confines instances to the static fields; the shown one is Pl1, carrying
 * its type name.
 */
namespace DalraDor.Status
{
	/// <summary>
	/// 開発ツールから同期するグラフィックの種類
	/// </summary>
	public class TargetGraphicType
	{
		public static readonly TargetGraphicType Pl1 = new TargetGraphicType("pl1");

		private readonly string typeName;

		private TargetGraphicType(string typeName)
		{
			this.typeName = typeName;
		}

		public string GetTypeName()
		{
			return typeName;
		}
	}
}
