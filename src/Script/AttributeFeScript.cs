namespace DalraDor.Script
{
	/// <summary>
	/// What a block's opening line "*NAME rest" says after the name.
	/// </summary>
	public class AttributeFeScript
	{
		public string fixStatement { get; private set; }

		public AttributeFeScript(string fixStatement)
		{
			this.fixStatement = fixStatement;
		}
	}
}
