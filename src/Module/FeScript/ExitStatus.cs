/*
 * Holds one script-exit state value that starts as None, can be set or cleared, and is duplicated
 * by Clone through the virtual CopyMember.
 */
using UnityEngine;

namespace DalraDor.Module.FeScript
{
    public class ExitStatus
    {
        public enum StatusType : int
        {
            None = 0,
            NothingScene
        }

        public StatusType Status { get; private set; }

        public bool IsNone

        {
            get { return (this.Status == StatusType.None); }
        }

        public ExitStatus()
        {
            this.Clear();
        }

        public ExitStatus(StatusType type)
        {
            this.Status = type;
        }

        public void Clear()
        {
            this.Status = StatusType.None;
        }

        public void Set(StatusType type)
        {
            this.Status = type;
        }

        /// <summary>
        /// The copy is built as a plain ExitStatus, so when called on a derived instance it carries
        /// only what the base CopyMember copies, unless Clone itself is overridden.
        /// </summary>
        public virtual ExitStatus Clone()
        {
            ExitStatus o = new ExitStatus();
            o.CopyMember(this);
            return o;
        }

        protected virtual void CopyMember(ExitStatus src)
        {
            this.Status = src.Status;
        }
    }
}
