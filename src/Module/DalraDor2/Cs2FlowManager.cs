/*
 * Keeps a stack of scene flows, each a small state machine built from a Flow value by MakeFlow,
 * and runs only the top one each frame through Exec. PushFlow puts a new flow over the current
 * one. PopFlow disposes and removes the top flow, but never the last one left. ChangeTopFlow swaps
 * the top flow in place. After each of these calls currentFlow points at the stack top, while
 * Message and ChangeTask reach every flow on the stack. Flows call back into this manager, usually
 * to pop themselves when done or to push a follow-up flow.
 */
using System.Collections;
using System.Collections.Generic;

namespace DalraDor.Module.DalraDor2
{
    public class Cs2FlowManager
    {
        /// <summary>
        /// Task handed to every flow that MakeFlow creates; flows built earlier get the new task
        /// through ChangeTask.
        /// </summary>
        private TaskCs2Scene cs2Task;
        /// <summary>
        /// Cached top of flowStack, or null when the stack is empty; Exec and GetCurrentFlow read
        /// only this field.
        /// </summary>
        private Cs2FlowBase currentFlow = null;

        private Stack<Cs2FlowBase> flowStack = new Stack<Cs2FlowBase>();

        public Cs2FlowManager(TaskCs2Scene task)
        {
            this.ChangeTask(task);
        }

        /// <summary>
        /// Disposes every flow still on the stack but leaves the stack as it is; Clear is the
        /// separate call that empties it.
        /// </summary>
        public void Dispose()
        {
            foreach (Cs2FlowBase cs2FlowBase in this.flowStack)
            {
                if (cs2FlowBase != null)
                {
                    cs2FlowBase.Dispose();
                }
            }
        }

        public void ChangeTask(TaskCs2Scene task)
        {
            this.cs2Task = task;
            foreach (Cs2FlowBase cs2FlowBase in this.flowStack)
            {
                if (cs2FlowBase != null)
                {
                    cs2FlowBase.ChangeTask(task);
                }
            }
        }

        /// <summary>
        /// Creates the flow and puts it on top, so lower flows get no Exec calls until it is
        /// popped. Returns the new flow, or returns null and leaves the stack alone when MakeFlow
        /// has no case for the value.
        /// </summary>
        public Cs2FlowBase PushFlow(Cs2FlowManager.Flow flow)
        {
            Cs2FlowBase cs2FlowBase = this.MakeFlow(flow);
            if (cs2FlowBase != null)
            {
                this.flowStack.Push(cs2FlowBase);
                this.currentFlow = this.flowStack.Peek();
            }
            return cs2FlowBase;
        }

        /// <summary>
        /// Acts only when two or more flows are stacked, so the bottom flow is never removed: with
        /// just a Scene flow on the stack, nothing happens. The top flow is disposed before it is
        /// popped, and the one below becomes current.
        /// </summary>
        public void PopFlow()
        {
            if (this.flowStack.Count >= 2)
            {
                if (this.currentFlow != null)
                {
                    this.currentFlow.Dispose();
                }
                this.flowStack.Pop();
                this.currentFlow = this.flowStack.Peek();
            }
        }

        /// <summary>
        /// Replaces the top flow without changing the stack depth. The new flow is built first, so
        /// if MakeFlow returns null the old top stays and is not disposed; an empty stack is left
        /// untouched.
        /// </summary>
        public void ChangeTopFlow(Cs2FlowManager.Flow flow)
        {
            if (this.flowStack.Count > 0)
            {
                Cs2FlowBase cs2FlowBase = this.MakeFlow(flow);
                if (cs2FlowBase != null)
                {
                    if (this.currentFlow != null)
                    {
                        this.currentFlow.Dispose();
                    }
                    this.flowStack.Pop();
                    this.flowStack.Push(cs2FlowBase);
                    this.currentFlow = this.flowStack.Peek();
                }
            }
        }

        /// <summary>
        /// Maps each Flow value to its class. Several values share a class and differ only by the
        /// bool argument; for example, OpenSave and OpenLoad both build Cs2FlowSaveLoad, with false
        /// and true. Movie builds Cs2FlowMovieWithFade, not Cs2FlowMovie. A value without a case
        /// returns null.
        /// </summary>
        private Cs2FlowBase MakeFlow(Cs2FlowManager.Flow flow)
        {
            Cs2FlowBase cs2FlowBase = null;
            switch (flow)
            {
                case Cs2FlowManager.Flow.Sleep:
                    cs2FlowBase = new Cs2FlowSleep(this, flow, this.cs2Task);
                    break;
                case Cs2FlowManager.Flow.Scene:
                    cs2FlowBase = new Cs2FlowScene(this, flow, this.cs2Task);
                    break;
                case Cs2FlowManager.Flow.Movie:
                    cs2FlowBase = new Cs2FlowMovieWithFade(this, flow, this.cs2Task);
                    break;
                case Cs2FlowManager.Flow.FeScript:
                    cs2FlowBase = new Cs2FlowFeScript(this, flow, this.cs2Task);
                    break;
                case Cs2FlowManager.Flow.Select:
                    cs2FlowBase = new Cs2FlowSelect(this, flow, this.cs2Task);
                    break;
                case Cs2FlowManager.Flow.FrameOff:
                    cs2FlowBase = new Cs2FlowFadeMessageWindow(this, flow, this.cs2Task, false);
                    break;
                case Cs2FlowManager.Flow.FrameOn:
                    cs2FlowBase = new Cs2FlowFadeMessageWindow(this, flow, this.cs2Task, true);
                    break;
                case Cs2FlowManager.Flow.Config:
                    cs2FlowBase = new Cs2FlowConfig(this, flow, this.cs2Task);
                    break;
                case Cs2FlowManager.Flow.OpenSave:
                    cs2FlowBase = new Cs2FlowSaveLoad(this, flow, this.cs2Task, false);
                    break;
                case Cs2FlowManager.Flow.OpenLoad:
                    cs2FlowBase = new Cs2FlowSaveLoad(this, flow, this.cs2Task, true);
                    break;
                case Cs2FlowManager.Flow.OpenLog:
                    cs2FlowBase = new Cs2FlowLog(this, flow, this.cs2Task);
                    break;
                case Cs2FlowManager.Flow.Load:
                    cs2FlowBase = new Cs2FlowLoad(this, flow, this.cs2Task, false);
                    break;
                case Cs2FlowManager.Flow.StartLoad:
                    cs2FlowBase = new Cs2FlowStartLoad(this, flow, this.cs2Task);
                    break;
                case Cs2FlowManager.Flow.LoadNoFade:
                    cs2FlowBase = new Cs2FlowLoad(this, flow, this.cs2Task, true);
                    break;
                case Cs2FlowManager.Flow.Pause:
                    cs2FlowBase = new Cs2FlowPause(this, flow, this.cs2Task);
                    break;
                case Cs2FlowManager.Flow.Jump:
                    cs2FlowBase = new Cs2FlowJump(this, flow, this.cs2Task, false);
                    break;
                case Cs2FlowManager.Flow.LogRet:
                    cs2FlowBase = new Cs2FlowJump(this, flow, this.cs2Task, true);
                    break;
                case Cs2FlowManager.Flow.Back:
                    cs2FlowBase = new Cs2FlowBack(this, flow, this.cs2Task);
                    break;
                case Cs2FlowManager.Flow.ExButton:
                    cs2FlowBase = new Cs2FlowExButton(this, flow, this.cs2Task);
                    break;
            }
            return cs2FlowBase;
        }

        /// <summary>
        /// Runs only the current top flow; with an empty stack, nothing runs.
        /// </summary>
        public void Exec(float deltaTime)
        {
            if (this.currentFlow != null)
            {
                this.currentFlow.Exec(deltaTime);
            }
        }

        /// <summary>
        /// Empties the stack without calling Dispose on the flows it held.
        /// </summary>
        public void Clear()
        {
            this.flowStack.Clear();
            this.currentFlow = null;
        }

        public int GetFlowStackCount()
        {
            return this.flowStack.Count;
        }

        /// <summary>
        /// Returns Sleep when there is no current flow, so this result alone cannot tell an empty
        /// stack from a real Sleep flow.
        /// </summary>
        public Cs2FlowManager.Flow GetCurrentFlow()
        {
            if (this.currentFlow == null)
            {
                return Cs2FlowManager.Flow.Sleep;
            }
            return this.currentFlow.Flow;
        }

        /// <summary>
        /// Sends the message to every flow on the stack, starting at the top as Stack enumerates,
        /// so flows paused below can react too; for example, Cs2FlowSelect puts its script to sleep
        /// on OpenSaveLoad.
        /// </summary>
        public void Message(Cs2FlowManager.FlowMessage mes)
        {
            foreach (Cs2FlowBase cs2FlowBase in this.flowStack)
            {
                if (cs2FlowBase != null)
                {
                    cs2FlowBase.Message(mes);
                }
            }
        }

        public enum Flow
        {
            Sleep,
            Scene,
            Movie,
            FeScript,
            Select,
            FrameOff,
            FrameOn,
            Config,
            OpenSave,
            OpenLoad,
            OpenLog,
            Load,
            StartLoad,
            LoadNoFade,
            Pause,
            Jump,
            LogRet,
            Back,
            ExButton
        }

        /// <summary>
        /// Open and Close values come in matching pairs, as do HideWindow and ShowWindow;
        /// Cs2FlowSelect sleeps its script on one of a pair and resumes it on the other.
        /// </summary>
        public enum FlowMessage
        {
            OpenConfig,
            OpenSaveLoad,
            OpenLog,
            OpenExScript,
            CloseConfig,
            CloseSaveLoad,
            CloseLog,
            CloseExScript,
            HideWindow,
            ShowWindow
        }
    }
}
