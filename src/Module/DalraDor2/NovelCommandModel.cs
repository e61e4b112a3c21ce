using System;
using DalraDor.File;
using DalraDor.Wait;

namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// A CS2 command line parsed into its handler and words; Play runs the handler, which may set
	/// a wait.
	/// </summary>
	public class NovelCommandModel : CommandModel
	{
		private readonly Action<NovelCommandModel> action;

		public NovelCommand NovelCommand { get; private set; }

		/// <summary>
		/// The words of the line, the command's name first.
		/// </summary>
		public string[] Param { get; private set; }

		public WaitStatus WaitStatus { get; private set; } = new WaitStatus();

		public NovelCommandModel(NovelCommand novelCommand, string[] param, Action<NovelCommandModel> action)
		{
			this.NovelCommand = novelCommand;
			this.Param = param;
			this.action = action;
		}

		public override void Play()
		{
			this.WaitStatus.Clear();
			this.action(this);
		}
	}
}
