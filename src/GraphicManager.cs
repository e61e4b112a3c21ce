/*
 * Keeps every graphic in one keyed table whose keys are a type name, a space and an optional
 * identifier, so all keys of one type can be listed by prefix. When a key is overwritten, the
 * outgoing graphic hands its settings to the incoming one and is disposed. PushStatus and
 * PopStatus take and restore a snapshot of each graphic's current visual status. For saving, each
 * graphic is serialized into its own nested buffer stored under its key, and loading reads back
 * only the keys the table holds at that moment.
 */
using UnityEngine;
using System.Collections.Generic;
using DalraDor.Controller;
using DalraDor.Develop;
using DalraDor.File;
using DalraDor.Status;

namespace DalraDor
{
    // キャラ、テキスト、背景、画像、画像フォルダ、アニメーション
    // すべてのGraphicを管理する
    public class GraphicManager : KeyManager<GraphicManager, CsGraphic>, ISaveData
    {
        Dictionary<string, CommonVisualStatus> statusBuffer = null;
        /// <summary>
        /// Returns early when the same instance is stored again under the same key; without that
        /// check the graphic would copy status from itself and then be disposed while still in use.
        /// </summary>
        public override void BeforeOverWrite(string key, CsGraphic newGraphic)
        {
            var oldGraphic = this[key];
            if (oldGraphic == newGraphic)
            {
                return;
            }
            if (oldGraphic != null)
            {
                // 設定を引き継ぐ
                newGraphic.CopyStatus(oldGraphic);
                oldGraphic.Dispose();
            }
        }

        //--

        // 名前文字列を取得
        public string GetKeyString(GraphicType type, int index = -1)
        {
            // A negative index means no identifier, which gives the bare type prefix that
            // GetTypeKeys matches against.
            string key = index < 0 ? null : index.ToString();
            return GetKeyString(type, key);
        }

        // 名前文字列を取得
        public string GetKeyString(GraphicType type, string key)
        {
            if (key == null)
            {
                // The trailing space is kept so the prefix matches whole type names only: a
                // hypothetical prefix "Char " would not match the key "Chara 1".
                return $"{type.NameString()} ";
            }
            return $"{type.NameString()} {key}";
        }

        // タイプ指定したもののKeyを返す
        public System.Collections.Generic.IReadOnlyList<string> GetTypeKeys(GraphicType type)
        {
            var ary = new List<string>();
            string name   = GetKeyString(type);
            int    length = name.Length;
            foreach (var key in Keys)
            {
                // Compares the first length characters of key with the prefix; a key shorter than
                // the prefix, such as the type name without its space, does not match.
                if (string.Compare(key, 0, name, 0, length) == 0)
                {
                    ary.Add(key);
                }
            }
            return ary;
        }


        public void PushStatus()
        {
            // Each status is copied into a fresh object so later changes to the live status do not
            // alter the snapshot; a second push replaces the earlier snapshot.
            statusBuffer = new Dictionary<string, CommonVisualStatus>();
            foreach (var keyObj in objectList)
            {
                var key = keyObj.Key;
                var obj = keyObj.Value;

                var status = new CommonVisualStatus();
                status.Copy(obj.VisualStatusSet.Now);
                statusBuffer[key] = status;
            }
        }

        public void PopStatus()
        {
            // マクロ保存してなかった場合は無視する
            if (statusBuffer == null)
            {
                return;
            }

            // Only graphics present both now and at push time are restored; graphics added since
            // keep their status. Clearing the buffer afterwards makes a second pop a no-op.
            foreach (var keyObj in objectList)
            {
                var key = keyObj.Key;
                var obj = keyObj.Value;

                CommonVisualStatus status;
                if (statusBuffer.TryGetValue(key, out status))
                {
                    var now = obj.VisualStatusSet.Now;
                    now.Copy(status);
                    now.SetUpdate();
                }
            }

            statusBuffer = null;
        }


        // 外部保存
        public void OnSaveData(SaveBuffer saveBuffer)
        {
            foreach (var i in Keys)
            {
                if (saveBuffer.isDebug)
                {
                    saveBuffer.AddError($"[{i}]");
                }
                var message = new SaveBuffer();
                message.OnSaveDataProcess(this[i], false);		// マクロ実行中を引き継ぐ
                saveBuffer[i] = message.ToByteArray();

                if (saveBuffer.isDebug)
                {
                    if (message.IsError)
                    {
                        saveBuffer.AddErrorWithIndent(message.Errors);
                    }
                }
            }
        }
        public bool OnLoadData(SaveBuffer saveBuffer)
        {
            bool result = true;

            // Iterates the keys held now, not those in the save data, so saved graphics that do
            // not exist at load time are skipped, as is an entry that decodes to null; one failed
            // graphic makes the result false while the rest still load.
            foreach (var i in Keys)
            {
                saveBuffer.DebugKey(i);
                byte[] bin = saveBuffer[i];
                var message = SaveBuffer.FromByteArray(bin);
                if (message != null)
                {
                    var graphic = this[i];
                    graphic.GetSavePackKeys();

                    result &= message.OnLoadDataProcess(graphic);

                    saveBuffer.DebugError(message);
                }
            }

            return result;
        }

        public void OnDebugData(SaveBuffer saveBuffer, SaveDebugText text)
        {
            // タグリストを出力
            var keys = new List<string>(Keys);
            // Sorted so the dump lists graphics in a stable order regardless of table order.
            keys.Sort();
            text.Add("[GraphicManager]");

            foreach (var i in keys)
            {
                byte[] bin = saveBuffer[i];
                var message = SaveBuffer.FromByteArray(bin);
                if (message != null)
                {
                    text.Add($"{i}:");
                    message.OnDebugDataProcess(this[i], text);
                }
            }
        }

        //--

        public List<string> GetSavePackKeys()
        {
            return null;		// 全部Keyとして登録しているのでNULL
        }
        public bool OnAfterLoad()
        {
            return true;
        }


    }
}
