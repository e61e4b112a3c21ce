namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// The config screen over the scene; the message window takes the changed config when it
	/// closes.
	/// </summary>
	internal class Cs2FlowConfig : Cs2FlowExButton
	{
		public Cs2FlowConfig(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
		{
			this.openMessage = Cs2FlowManager.FlowMessage.OpenConfig;
			this.closeMessage = Cs2FlowManager.FlowMessage.CloseConfig;
			this.SetScript(Cs2Data.scriptConfig);
		}

		public override void Dispose()
		{
			base.Dispose();
			this.cs2Data.messageWindow.ChangeConfig();
		}
	}
}
