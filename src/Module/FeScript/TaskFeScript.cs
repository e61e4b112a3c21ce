/*
 * Script task that drives a FeScriptPlayer. Initialize builds the player over this task's label
 * blocks and variables, each OnUpdate passes the frame time to Play, and EndTask disposes the
 * player before the base teardown. Sleep and Resume only forward when the sleep state actually
 * changes.
 */
using System.IO;
using System.Text;

using DalraDor;
using DalraDor.File;
using DalraDor.Platform;
using DalraDor.Script;
using DalraDor.Value;

namespace DalraDor.Module.FeScript
{
    public class TaskFeScript : ScriptTask
    {
        public FeScriptPlayer fesPlayer { get; private set; }

        public TaskFeScript()
        {
        }

        public override ScriptTask CreateTask()
        {
            return new TaskFeScript();
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Created after base.Initialize; the player's constructor reads this task's
            // LabelBlocks and Variable.
            fesPlayer = new FeScriptPlayer(LabelBlocks, this);
        }

        public override void EndTask()
        {
            // Disposing first ends any child task and saves pending configuration before the base
            // task ends.
            fesPlayer.Dispose();
            base.EndTask();
        }

        public override void OnUpdate(float deltaTime)
        {
            fesPlayer.Play(deltaTime);
        }

        public void ChangeSceneTask(global::DalraDor.Script.ScriptTask task)
        {
            if(fesPlayer != null)
            {
                fesPlayer.ChangeSceneTask(task);
            }
        }

        public override void Sleep()
        {
            if (IsSleep == false)
            {
                base.Sleep();
                if (fesPlayer != null)
                {
                    fesPlayer.Sleep();
                }
            }
        }

        public override void Resume()
        {
            if (IsSleep)
            {
                base.Resume();
                if (fesPlayer != null)
                {
                    fesPlayer.Resume();
                }
            }
        }

        public override bool OnLoadData(global::DalraDor.File.SaveBuffer saveBuffer)
        {
            // Only names and the label and line position are restored, into fields of the base
            // class; the player itself is not touched here.
            saveParentModelName = saveBuffer.GetString("parentModel");
            saveParentTaskName  = saveBuffer.GetString("parentTask");
            saveCurrentLabel    = saveBuffer.GetString("currentLabel");
            saveCurrentLine     = saveBuffer.GetInt("currentLine");
            return true;
        }
    }
}
