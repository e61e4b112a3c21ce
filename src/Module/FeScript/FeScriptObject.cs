/*
 * Base for script-driven visual objects. It holds an ID, a "name:dim" key, one parent and a set of
 * children, and a CommonVisualStatusSet whose new status both Status and NewStatus return.
 * Subclasses create csObject in Initialize, and every call into it here is guarded against null.
 * ApplyStatus pushes Status into the layer object, while ExecMotion and TerminateMotion copy the
 * motion's results back into Status. SetParentObject links the objects logically but only raises a
 * flag; the next Update then reparents the GameObject transforms. Callers run SetInitializeParam,
 * then Initialize, then Update.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor;
using DalraDor.Status;

namespace DalraDor.Module.FeScript
{
    public class FeScriptObject
    {
        public enum ObjectType
        {
            BASE,
            CIMAGE,
            IMAGE,
            CPLANE,
            PLANE,
            VIEW,
            BUTTON,
            DRAW,
            WIPE,
            SOUND,
            SNDTABLE,
            PANEL,
            SAVEPANEL,
            SCROLL,
            SCROLL2,
            SLIDER,
            BGTABLE,
            BGTABLE2,
            CHTABLE,
            CHTABLE2,
            CHTABLE3,
            STRING,
            IMGWND,
            PARTICLE,
            LOGSTRING,
            DIFIMAGE,
            RDRAW,
            RWIPE,
            NUMIMG,
            NVSTRING,
            WBREAK,
            RWMOS,
            RFMOS,
            M2PLANE,
            STRTABLE,
            FILELIST,
            EFKPLANE,
            STRINGUTF8,
            LOGSTRINGUTF8,
            NVSTRINGUTF8,
            VIEWPORT,

            _BGBUTTON_,
            MAX,
        };

        public enum ButtonStatus
        {
            Normal,
            Active,

            PrePush,
            Push,
            Release,
        }

        public enum InitializeHead : int
        {
            UNKOWN = 0,
            FILE,
            POSISION,
            PLANE,
            BLEND,
            PARENT,
            BASE,
            SIZE,
            VRAM,
            IDN,
            PRI,
            DISP,
            ENABLE,
            DEF,

            COLOR,
            STYPE,
            CHANNEL,

            KEY_U,
            KEY_D,
            KEY_L,
            KEY_R,

            POS2,
            SIZE2,
            PRI_P,

            TYPE,

            KEYBLOCK,
            TABLE,
            SGROUP,

            SYSKEY,

            MASK,
            COUNT,

            BTYPE,
            DIV,

            EXPOS,
            DIRECTPATH,
            VIEWPORT,

            GROUP,

            /// <summary>
            /// Heads at or above ID encode a table index as their offset from ID, so ID + 3
            /// addresses index 3 (read by FeScriptObjectImage).
            /// </summary>
            ID = 0x10000,
        };

        /// <summary>
        /// Pairs with the head at the same list position, and only the field matching that head is
        /// read: PARENT reads paramObject, FILE reads paramString, PRI reads paramInt.
        /// </summary>
        public struct InitializeParam
        {
            public string paramString;
            public Vector2 paramVector2;
            public FeScriptObject paramObject;
            public int paramInt;
            public bool paramBool;
            public Color32 paramColor;
            public Vector3Int paramInt3;

            public int paramID;
        }

        protected string objectName;
        protected int objectDim;
        /// <summary>
        /// Null until SetObjectName runs; it is used as the layer and mesh key name.
        /// </summary>
        protected string finalObjectName;

        protected FeScriptPlayer scriptPlayer;
        protected FeScriptObjectManager objectManager;

        /// <summary>
        /// A HashSet, so a child appears at most once, and its enumeration order is not insertion
        /// order.
        /// </summary>
        protected HashSet<FeScriptObject> objectChildlen;

        protected float motDelay;
        protected float baseFrame;

        protected FeScriptObject objectParent;

        protected CsLayerBase csObject;
        /// <summary>
        /// Pending-reparent flag, which the next Update consumes.
        /// </summary>
        protected bool isAttachParent;

        public ObjectType objectType { get; protected set; }
        /// <summary>
        /// Status and NewStatus return the same object, so writes through either change the values
        /// that ApplyStatus pushes out.
        /// </summary>
        public CommonVisualStatus Status { get { return VisualStatusSet.newVisualStatus; } }
        public CommonVisualStatus OldStatus { get { return VisualStatusSet.oldVisualStatus; } }

        protected CommonVisualStatus NewStatus { get { return VisualStatusSet.newVisualStatus; } }

        protected bool isSleep;

        public int objectID { get; private set; }

        public bool isDestroy { get; protected set; }

        public CommonVisualStatusSet VisualStatusSet { get; protected set; } = new CommonVisualStatusSet();

        /// <summary>
        /// The manager must be non-null because its scriptPlayer is read here; csObject stays null
        /// until a subclass's Initialize sets it.
        /// </summary>
        public FeScriptObject(FeScriptObjectManager manager, int id)
        {
            objectManager = manager;
            scriptPlayer = manager.scriptPlayer;
            objectID = id;
            objectChildlen = new HashSet<FeScriptObject>();
            objectParent = null;
            motDelay = 0.0f;
            baseFrame = 0.0f;
            objectType = ObjectType.BASE;
        }

        ~FeScriptObject()
        {
        }

        /// <summary>
        /// Only removes this object from its parent's child set; its own children keep their
        /// objectParent reference.
        /// </summary>
        public virtual void Dispose()
        {
            if (objectParent != null)
            {
                objectParent.NotifyChildDelete(this);
            }
        }

        /// <summary>
        /// For example, ("btn", 2) gives the key "btn:2".
        /// </summary>
        public void SetObjectName(string name, int dim)
        {
            objectName = name;
            objectDim = dim;
            finalObjectName = string.Format("{0}:{1}", name, dim);
        }

        public string GetObjectName()
        {
            return finalObjectName;
        }

        public void SetParentObject(FeScriptObject parent)
        {
            // Leaves the old parent's child set first, so moving an object never leaves it listed
            // under two parents.
            if (objectParent != null)
            {
                objectParent.NotifyChildDelete(this);
            }

            if (parent != null)
            {
                parent.SetChildObj(this);
            }

            objectParent = parent;
            // A null parent detaches the object logically but does not undo a transform parenting
            // that has already happened.
            isAttachParent = (parent != null);
        }

        //　オブジェクトの親属性に合わせて配置を調整する
        private void AttachToParent()
        {
            // Reparenting needs both layer objects and both GameObjects; if any is missing,
            // nothing happens and the flag is still cleared by Update.
            if (csObject != null && objectParent != null && objectParent.csObject != null)
            {
                GameObject csgo = csObject.BaseGameObject;
                GameObject pgo = objectParent.csObject.BaseGameObject;
                if (csgo != null && pgo != null)
                {
                    // With worldPositionStays false, the local transform values are kept, so the
                    // position becomes relative to the parent.
                    csgo.transform.SetParent(pgo.transform, false);
                }
            }
        }

        /// <summary>
        /// Walks the set counting up to no; for example, with 3 children no = 3 returns null at the
        /// count check, and a negative no never matches i and also returns null.
        /// </summary>
        public FeScriptObject GetChildObject(int no)
        {
            if (objectChildlen.Count <= no)
            {
                return null;
            }

            int i = 0;
            foreach (var obj in objectChildlen)
            {
                if (i == no)
                {
                    return obj;
                }
                i++;
            }

            return null;
        }

        public FeScriptObject GetParentObject()
        {
            return objectParent;
        }

        public ObjectType GetObjectType()
        {
            return objectType;
        }

        public virtual void SetMotionParam(string param)
        {
            if (csObject != null)
            {
                csObject.SetMotion(param);
            }
        }

        public void ResetMotionFrame(float frame)
        {
            baseFrame = frame;
        }

        public virtual void ClearMotion()
        {
            if (csObject != null)
            {
                csObject.ClearMotion();
            }

            motDelay = 0.0f;
        }

        /// <summary>
        /// Returns what UpdateMotion reports; only when that is true is the layer status refreshed
        /// and copied back into Status.
        /// </summary>
        public virtual bool ExecMotion(float deltaTime)
        {
            bool exec = false;

            if (csObject != null)
            {
                exec = csObject.UpdateMotion(deltaTime);
                if (exec)
                {
                    csObject.UpdateStatus();
                    ApplyMotionStatus();
                }
            }
            return exec;
        }

        public virtual bool IsExecMotion()
        {
            bool exec = false;

            if (csObject != null)
            {
                exec = !csObject.IsTerminateMotion;
            }

            return exec;
        }

        /// <summary>
        /// Terminates, steps the motion by zero time so the layer lands on its final values, copies
        /// those into Status, and only then clears the motion; clearing first would lose the final
        /// values.
        /// </summary>
        public virtual void TerminateMotion()
        {
            if (csObject != null)
            {
                csObject.TerminateMotion();
                csObject.UpdateMotion(0.0f);
                csObject.UpdateStatus();
                ApplyMotionStatus();
                csObject.ClearMotion();
            }
        }

        public void SetMotionDelay(float delay)
        {
            this.motDelay = delay;
        }

        /// <summary>
        /// Status flows into the layer object; ApplyMotionStatus copies in the other direction.
        /// </summary>
        public virtual void ApplyStatus()
        {
            if (csObject != null)
            {
                csObject.SetStatusAnchor(Status.Anchor);
                csObject.SetStatusPosition(Status.Position);
                csObject.SetStatusColor(Status.Color);
                csObject.SetStatusDisplay(Status.IsDisplay);
                csObject.UpdateStatus();
            }
        }

        /// <summary>
        /// Every out value is written into Status whether or not its getter reports a change, and
        /// the flags are OR-ed, so the result is true if any one value changed.
        /// </summary>
        protected virtual bool ApplyMotionStatus()
        {
            bool ret = false;

            if (csObject != null)
            {
                Vector3 pos;
                ret |= csObject.GetUpdateAnchor(out pos);
                Status.Anchor = pos;

                ret |= csObject.GetUpdatePosition(out pos);
                Status.Position = pos;

                Color32 col;
                ret |= csObject.GetUpdateColor(out col);
                Status.Color = col;

                bool disp;
                ret |= csObject.GetUpdateDisplay(out disp);
                Status.IsDisplay = disp;
            }

            return ret;
        }

        public virtual void ChangeLangPrefixUI()
        {

        }

        /// <summary>
        /// Walks the pairs up to the shorter list. PARENT forces isAttachParent to true even when
        /// paramObject is null, which differs from SetParentObject alone.
        /// </summary>
        public virtual void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            for (int i = 0; i < head.Count && i < param.Count; ++i)
            {
                if (head[i] == InitializeHead.PARENT)
                {
                    SetParentObject(param[i].paramObject);
                    isAttachParent = true;
                }
            }
        }

        public virtual void Initialize()
        {
            VisualStatusSet.SetDefault();
        }

        /// <summary>
        /// Reparenting happens once, on the first Update after the flag is set.
        /// FeScriptObjectImage.Initialize clears the flag, so the base Update never reparents that
        /// type.
        /// </summary>
        public virtual void Update(float deltaTime)
        {
            if (isAttachParent)
            {
                AttachToParent();
                isAttachParent = false;
            }
        }

        // ボタンオブジェクト
        public virtual void ChangeButtonStatus(ButtonStatus status)
        {

        }

        /// <summary>
        /// Only records the state; nothing in this class reads isSleep.
        /// </summary>
        public virtual void Sleep()
        {
            isSleep = true;
        }

        public virtual void Resume()
        {
            isSleep = false;
        }

        protected void NotifyChildDelete(FeScriptObject child)
        {
            if (child != null)
            {
                objectChildlen.Remove(child);
            }
        }

        /// <summary>
        /// Calls ExecMotion on each direct child and discards the results.
        /// </summary>
        protected void ChildMotionExec(float deltaTime)
        {
            foreach (var obj in objectChildlen)
            {
                if (obj != null)
                {
                    obj.ExecMotion(deltaTime);
                }
            }
        }

        /// <summary>
        /// Returns true as soon as any child still has a motion running; with no children it
        /// returns false.
        /// </summary>
        protected bool IsChildMotionExec()
        {
            foreach (var obj in objectChildlen)
            {
                if (obj != null)
                {
                    if (obj.IsExecMotion())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected void ChildMotionTerminate()
        {
            foreach (var obj in objectChildlen)
            {
                if (obj != null)
                {
                    obj.TerminateMotion();
                }
            }
        }

        /// <summary>
        /// Adding a child that is already present is a no-op.
        /// </summary>
        protected void SetChildObj(FeScriptObject child)
        {
            if (objectChildlen.Contains(child) == false)
            {
                objectChildlen.Add(child);
            }
        }

        /// <summary>
        /// Maps priority to a z offset: 5000 gives -(60000 / 100) = -600, 65000 gives 0, and 0
        /// gives -650. A higher priority therefore lies nearer z = 0, and priorities above 65000
        /// give a positive z.
        /// </summary>
        protected float PlanePriorityToZ(float pri)
        {
            const float priMax = 65000.0f;
            return -((priMax - pri) / 100.0f);
        }

    }

}
