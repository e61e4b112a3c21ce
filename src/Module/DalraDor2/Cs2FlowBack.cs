namespace DalraDor.Module.DalraDor2
{
	/// <summary>
	/// Back to the position before the last choice: sets the log-return point there and hands
	/// over to the LogRet flow, which replays the story up to it.
	/// </summary>
	internal class Cs2FlowBack : Cs2FlowBase
	{
		public Cs2FlowBack(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
		{
		}

		public override void Exec(float deltaTime)
		{
			SceneRoutePathInformation routePathInfo = this.cs2Data.routePathInfo;
			int routeIndex = routePathInfo.GetIndexFromRawPosition(this.cs2Data.beforeSelInfo);
			int step = routePathInfo.GetStepFromRawPosition(this.cs2Data.beforeSelInfo);
			this.cs2Data.logReturnCurrentIndex = routePathInfo.GetInitNodeIndex(routeIndex, step);
			this.cs2Data.logReturnTargetIndex = routeIndex;
			this.cs2Data.logReturnInitializeNode = routePathInfo.SearchInitNode(routeIndex, step);
			this.cs2Data.logReturnRouteFile = routePathInfo.GetRoute(routeIndex).sceneName;
			this.cs2Data.logReturnStep = step;
			this.flowManager.ChangeTopFlow(Cs2FlowManager.Flow.LogRet);
		}
	}
}
