namespace DalraDor
{
	/// <summary>
	/// 読み込んだ画像: DataSize is what the image cache counts.
	/// </summary>
	public class AtxImageBase
	{
		public int DataSize { get; protected set; }

		public virtual void Dispose()
		{
		}
	}
}
