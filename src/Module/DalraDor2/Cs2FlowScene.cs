/*
 * Drives normal scene playback each frame: it handles input first, either advancing on a next
 * press or handling other actions, then plays novel commands and updates sound with the frame's
 * delta time.
 */
using DalraDor.Controller;

namespace DalraDor.Module.DalraDor2
{
    internal class Cs2FlowScene : Cs2FlowBase
    {
        private NovelCommand novelCommand;

        public Cs2FlowScene(Cs2FlowManager manager, Cs2FlowManager.Flow flow, TaskCs2Scene task) : base(manager, flow, task)
        {
            // Taken from the player once at construction; Exec uses this reference.
            this.novelCommand = this.cs2Player.novelCommand;
        }

        public override void Exec(float deltaTime)
        {
            if (this.cs2Player.InputIsNext())
            {
                this.cs2Player.PressNext();
            }
            else
            {
                this.cs2Player.InputAction();
            }
            this.novelCommand.Play(deltaTime);
            this.CheckSound(deltaTime);
        }

        private void CheckSound(float deltaTime)
        {
            SingletonClass<Controller.SoundController>.Instance.Update(deltaTime);
            SingletonClass<Controller.SoundController>.Instance.CheckAutoClose();
        }
    }
}
