namespace DalraDor.Wait
{
	/// <summary>
	/// What a CS2 command makes the scene wait for before its next line; Normal goes on.
	/// WaitTime counts 60 fps frames.
	/// </summary>
	public class WaitStatus
	{
		public enum StatusType
		{
			Normal,
			WaitTime,
			Effect,
			TagTick,
			Se,
			Particle,
			Tick,
			Quit,
		}

		public StatusType Status { get; private set; }

		public float WaitTime { get; private set; }

		public string[] Param { get; private set; }

		public void Clear()
		{
			this.Status = StatusType.Normal;
			this.WaitTime = 0;
			this.Param = null;
		}

		public void Set(StatusType type, params string[] param)
		{
			this.Status = type;
			this.WaitTime = 0;
			this.Param = param;
		}

		public void SetTime(float time)
		{
			this.Status = StatusType.WaitTime;
			this.WaitTime = time;
			this.Param = null;
		}
	}
}
