/*
 * FILELIST-typed object that only sets its type; parameters still reach the base parser.
 */
using System.Collections.Generic;

namespace DalraDor.Module.FeScript
{
    internal class FeScriptObjectFileList : FeScriptObject
    {
        public FeScriptObjectFileList(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = ObjectType.FILELIST;
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);
        }

        /// <summary>
        /// This is empty, so VisualStatusSet.SetDefault is not run and no layer object is created.
        /// </summary>
        public override void Initialize()
        {
        }

        // 基本処理
        public override void Sleep()
        {
            base.Sleep();
        }

        public override void Resume()
        {
            base.Resume();
        }
    }
}
