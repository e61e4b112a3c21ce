/*
 * DRAW-typed object that only sets its type. Its empty Initialize skips the base default-status
 * setup and creates no layer object.
 */
using System.Collections.Generic;

namespace DalraDor.Module.FeScript
{
    internal class FeScriptObjectDraw : FeScriptObject
    {
        public FeScriptObjectDraw(FeScriptObjectManager manager, int id) : base(manager,id)
        {
            objectType = ObjectType.DRAW;
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);
        }

        /// <summary>
        /// Because csObject stays null, motion and status calls inherited from the base do nothing.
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
