/*
 * Records why the script engine is paused as a reason code plus a wait time, an effect parameter
 * array, or a list of objects being waited on. Each Set overload and SetTime replaces the whole
 * state, clearing the fields it does not take, and Backup and Restore snapshot and reinstate that
 * state through CopyMember.
 */
using System.Collections.Generic;
using System;

namespace DalraDor.Module.FeScript
{
    /// <summary>
    /// スクリプトエンジンの途中一時停止を管理
    /// </summary>
    public class WaitStatus
    {
        public enum StatusType : int
        {
            None = 0,
            WaitTime,   // wait 指定が設定されている
            Effect,     // エフェクト関数の処理待ち
            Object,     // FserialObjectエンジンの処理待ち
            Break       // Breakを検出
        }

        public StatusType Status { get; private set; }

        public bool IsNone
        {
            get { return (this.Status == StatusType.None); }
        }

        public float WaitTime{ get; private set; }

        /// <summary>
        /// Only SetParam and CopyMember fill this, and every Set call resets it to null, so
        /// SetParam must come after the Set that selects the wait reason.
        /// </summary>
        public string[] Param { get; private set; }

        public List<FeScriptObject> objectList { get; private set; }



        public WaitStatus()
        {
            this.Clear();
        }

        public WaitStatus(StatusType type, float time = 0f)
        {
            this.Set(type, time);
        }

        /// <summary>
        /// Behaves the same as SetTime: new WaitStatus(1.5f) gives Status WaitTime and WaitTime
        /// 1.5, with no params or objects.
        /// </summary>
        public WaitStatus(float time)
        {
            SetTime(time);
        }

        public WaitStatus(List<FeScriptObject> objects)
        {
            this.Set(StatusType.Object, objects);
        }

        public void Clear()
        {
            this.Status = StatusType.None;
            this.WaitTime = 0;
            this.Param = null;
            this.objectList = null;
        }

        public void Set(StatusType type, float time = 0f)
        { 
            this.Status = type;
            this.WaitTime = time;
            this.Param = null;
            this.objectList = null;
        }

        /// <summary>
        /// The list is stored by reference here, so later changes to the caller's list show up in
        /// this status; CopyMember is where copies are made.
        /// </summary>
        public void Set(StatusType type, List<FeScriptObject> objects)
        {
            this.Status = type;
            this.WaitTime = 0f;
            this.Param = null;
            this.objectList = objects;
        }

        public void SetTime(float time)
        {
            this.Status = StatusType.WaitTime;
            this.WaitTime = time;
            this.Param = null;
            this.objectList = null;
        }

        /// <summary>
        /// 待機に付加情報を設定する
        /// </summary>
        /// <param name="param">エフェクト関数名 + パラメータ郡</param>
        public void SetParam(string[] param)
        {
            this.Param = param;
        }

        /// <summary>
        /// 現在のステータス状態を取得
        /// </summary>
        /// <returns>現在のステータス情報</returns>
        public virtual WaitStatus Backup()
        {
            WaitStatus o = new WaitStatus();
            o.CopyMember(this);
            return o;
        }

        /// <summary>
        /// ステータス情報を保管しておいたものに復帰
        /// </summary>
        /// <param name="status">復帰させるステータス情報</param>
        public virtual void Restore(WaitStatus status)
        {
            this.CopyMember(status);
        }

        /// <summary>
        /// Param gets a fresh array and objectList a new List holding the same FeScriptObject
        /// references, so a backup survives later edits to the source's array or list but not
        /// changes to the objects themselves. Null fields stay null.
        /// </summary>
        protected virtual void CopyMember(WaitStatus src)
        {
            this.Status = src.Status;
            this.WaitTime = src.WaitTime;
            if (src.Param == null)
            {
                this.Param = null;
            }
            else
            {
                this.Param = new string[src.Param.Length];
                src.Param.CopyTo(this.Param, 0);
            }
            if (src.objectList == null) this.objectList = null;
            else this.objectList = new List<FeScriptObject>(src.objectList);
        }

    }

}
