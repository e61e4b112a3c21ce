/*
 * A flow with no actions: its Exec switch has no cases, so while it is on top the manager's Exec
 * advances nothing until this flow is popped or replaced.
 */
namespace DalraDor.Module.DalraDor2
{
    internal class Cs2FlowPause : Cs2FlowBase
    {
        private enum LocalFlow
        {
            Wait
        }

        private Cs2FlowPause.LocalFlow localFlow;

        public Cs2FlowPause(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
        {
            this.localFlow = Cs2FlowPause.LocalFlow.Wait;
        }

        public override void Exec(float deltaTime)
        {
            switch (this.localFlow)
            {
            }
        }
    }
}
