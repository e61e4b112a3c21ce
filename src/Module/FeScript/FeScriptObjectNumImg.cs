/*
 * NUMIMG-typed image. Its empty Initialize skips graphic creation, the first ChangeID and plane
 * linking, while SetInitializeParam still fills the file and ID table.
 */
using System.Collections.Generic;

namespace DalraDor.Module.FeScript
{
    internal class FeScriptObjectNumImg : FeScriptObjectImage
    {
        public FeScriptObjectNumImg(FeScriptObjectManager manager, int id) : base(manager, id)
        {
            objectType = ObjectType.NUMIMG;
        }

        public override void SetInitializeParam(List<InitializeHead> head, List<InitializeParam> param)
        {
            base.SetInitializeParam(head, param);
        }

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
