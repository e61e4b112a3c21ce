/*
 * A flow whose Exec does nothing, so while it is on top the manager advances nothing.
 */
namespace DalraDor.Module.DalraDor2
{
    internal class Cs2FlowSleep : Cs2FlowBase
    {
        public Cs2FlowSleep(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
        {
        }

        public override void Exec(float deltaTime)
        {
        }
    }
}
