/*
 * Saves and restores numbered game slots and one shared global file, all under SaveFolderPath. A
 * slot is a protobuf SaveDataCS2 whose header comes from SetSaveInfo and whose game, variable and
 * string data come from SetSaveData. Every file goes through BinaryFile hashing, and slot game
 * data also carries a checksum. LoadData rejects a slot that is missing, unreadable or fails that
 * checksum. Load then clears the screen and sound, replays the game data, then the variables, then
 * the step data, and then the Cs2Data fields. Slot management (exists, time, move, copy, delete,
 * sort) works on file timestamps and file names only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography;

using ProtoBuf;

using UnityEngine;

using DalraDor.KeyInput;
using DalraDor.Status;
using DalraDor.Script;
using DalraDor.Controller;
using DalraDor.Sound;
using DalraDor.File;
using DalraDor.Config;
using DalraDor.Module.FeScript;
using DalraDor.ScriptModels;

using DalraDor.Value;
using DalraDor.Text;
using DalraDor.Thread;
using DalraDor.Platform;

namespace DalraDor.Module.DalraDor2
{
    /// <summary>
    /// セーブデータ
    /// </summary>
    [ProtoContract]
    public class SaveDataCS2
    {
        /// <summary>
        /// ゲームセーブデータ
        /// </summary>
        [ProtoMember(3)]
        public byte[] GameSaveData = null;
        /// <summary>
        /// ゲームセーブデータチェックサム
        /// </summary>
        [ProtoMember(4)]
        public UInt32 GameSaveDataCheckSum = 0;

        /// <summary>
        /// 変数
        /// </summary>
        [ProtoMember(5)]
        public byte[] VariableData = null;

        /// <summary>
        /// サムネール
        /// </summary>
        [ProtoMember(6)]
        public byte[] ThumbnailData = null;

        /// <summary>
        /// メッセージ履歴
        /// </summary>
        [ProtoMember(7)]
        public string MessageText = null;

        [ProtoMember(8)]
        public List<int> PreviewVariable = null;

        /// <summary>
        /// 文字列変数
        /// </summary>
        [ProtoMember(9)]
        public Dictionary<int, string> stringTable = null;

        /// <summary>
        /// Filled from cs2Data.routePathInfo.ExportRoute on save and handed back through
        /// InportRoute on load.
        /// </summary>
        [ProtoMember(10)]
        public List<SceneRoutePathInformation.RouteNode> routePathInfo = null;

        /// <summary>
        /// Filled from ExportInitList and handed back through InportInitList on load, alongside
        /// routePathInfo.
        /// </summary>
        [ProtoMember(11)]
        public List<SceneRoutePathInformation.InitializeNode> initializePositionList = null;

        [ProtoMember(12)]
        public string MessageWindowName = null;

        /// <summary>
        /// 二重音声保存用
        /// </summary>
        [ProtoMember(13)]
        public bool enableAutoFace = false;
        /// <summary>
        /// Paired with beforeSelStep to rebuild cs2Data.beforeSelInfo on load. The protobuf tags
        /// are not in field order, so each tag number must stay fixed for old files to deserialize.
        /// </summary>
        [ProtoMember(14)]
        public int beforeSelPathIndex;
        [ProtoMember(17)]
        public int beforeSelStep;

        /// <summary>
        /// Holds a snapshot of cs2Data.intMap. SetSaveInfo copies it into a new dictionary, so
        /// edits to the live map after saving do not alter this data.
        /// </summary>
        [ProtoMember(15)]
        public Dictionary<int, int> intMap = null;
        /// <summary>
        /// Stores only the r, g and b bytes of cs2Data.currentTone, in that order. Alpha is not
        /// saved, and Load rebuilds the tone with alpha 255.
        /// </summary>
        [ProtoMember(16)]
        public byte[] currentTone = null;

        /// <summary>
        /// This default is replaced by SetSaveInfo with "Brand-Title-Package" from the game
        /// information.
        /// </summary>
        [ProtoMember(1)]
        public string SaveDataID = "GameTitle";
        [ProtoMember(2)]
        public int SaveDataVersion = 100;

        public SaveDataCS2()
        {
        }

        /// <summary>
        /// セーブデータのヘッダー情報を登録します。
        /// </summary>
        public void SetSaveInfo()
        {
            // Gathers header and scene state from ConfigData and the live Cs2Data. Save calls this
            // before SetSaveData fills the heavy buffers.
            GameInformation info = ConfigData.Instance.gameInformation;
            Cs2Data cs2Data = ModuleDalraDor2.DalraDor2.cs2Player.GetCs2Data();

            // For example, Brand "A", Title "B" and Package "C" give "A-B-C".
            this.SaveDataID = info.Brand + "-" + info.Title + "-" + info.Package;
            this.SaveDataVersion = info.SaveVersion;

            this.ThumbnailData = ModuleDalraDor2.DalraDor2.cs2Player.GetCs2Data().saveThumbnail;
            this.MessageText = MakeCurrentMessage();

            this.stringTable = GlobalData.Instance.stringVariable.Export();
            this.routePathInfo = cs2Data.routePathInfo.ExportRoute();
            this.initializePositionList = cs2Data.routePathInfo.ExportInitList();

            this.MessageWindowName = cs2Data.wndInfo.currentSetName;
            this.enableAutoFace = cs2Data.autoFace;
            this.beforeSelPathIndex = cs2Data.beforeSelInfo.index;
            this.beforeSelStep = cs2Data.beforeSelInfo.step;
            this.intMap = new Dictionary<int, int>(cs2Data.intMap.map);
            // The array is always exactly three bytes, so Load's Length >= 3 check passes for any
            // file written here.
            this.currentTone = new byte[3];
            this.currentTone[0] = cs2Data.currentTone.r;
            this.currentTone[1] = cs2Data.currentTone.g;
            this.currentTone[2] = cs2Data.currentTone.b;
        }

        /// <summary>
        /// メッセージ履歴保存データを生成します。
        /// </summary>
        /// <returns>メッセージ履歴保存データ</returns>
        private string MakeCurrentMessage()
        {
            // Builds the preview text of the last shown line from the message window's current
            // speaker name and message.
            Cs2MessageWindow window = ModuleDalraDor2.DalraDor2.cs2Player.GetCs2Data().messageWindow;
            string name = window.currentName;
            string mes = window.currentMessage;

            if (string.IsNullOrEmpty(name))
            {
                return mes;
            }
            else
            {
                // The name is joined to the message with no separator, so name "X" and message
                // "hello" give "Xhello".
                return name + mes;
            }
        }
    };

    /// <summary>
    /// セーブ管理クラス
    /// </summary>
    public class SaveManagerCS2
    {
        /// <summary>
        /// ロードされたセーブデータ
        /// </summary>
        public SaveDataCS2 SaveData = null;
        /// <summary>
        /// Used as a raw prefix with no separator added, so it must end with a path separator or be
        /// empty. An empty prefix resolves file names against the working directory.
        /// </summary>
        public string SaveFolderPath = "";

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SaveManagerCS2()
        {
            // 初回初期化
            Initialize();
        }

        /// <summary>
        /// 初期化関数
        /// </summary>
        private void Initialize()
        {
            // Registers the objects that SaveLoadManager serializes under two types. The scene
            // model goes under the game type, stored as GameSaveData. Graphic, plane, camera,
            // sound and effect-plane managers go under the step type. The constructor runs this,
            // so each new instance registers them again.
            SaveLoadManager manager = SaveLoadManager.Instance;

            // セーブオブジェクトを登録
            ScriptModelCs2Scene saveData = GetSceneScriptModel();
            manager.AddSaveObject(SaveLoadManager.strSaveTypeGame, "scene", saveData);
            manager.AddSaveObject(SaveLoadManager.strSaveTypeStep, "graphic", GraphicManager.Instance);
            manager.AddSaveObject(SaveLoadManager.strSaveTypeStep, "plane", PlaneManager.Instance);
            manager.AddSaveObject(SaveLoadManager.strSaveTypeStep, "camera", RelativeStatusManager.Instance);
            manager.AddSaveObject(SaveLoadManager.strSaveTypeStep, "sound", SoundManager.Instance);
            manager.AddSaveObject(SaveLoadManager.strSaveTypeStep, "effectplane", EplPlaneManager.Instance);
        }

        /// <summary>
        /// 指定された番号のセーブデータのファイルパスを取得します。
        /// </summary>
        /// <param name="no">セーブデータ番号</param>
        /// <returns>セーブデータのファイルパス</returns>
        private string GetSaveFilePath(int no)
        {
            // D4 pads to at least four digits. With prefix "s/": 7 gives "s/savedata0007.dat",
            // 12345 gives "s/savedata12345.dat", and -3 gives "s/savedata-0003.dat".
            string path = String.Format("{0}savedata{1:D4}.dat", SaveFolderPath, no);
            return path;
        }

        /// <summary>
        /// グローバルセーブデータのファイルパスを取得します。
        /// </summary>
        /// <returns>グローバルセーブデータのファイルパス</returns>
        private string GetGlobalSaveFilePath()
        {
            string path = SaveFolderPath + "savedatageneral.dat";
            return path;
        }

        /// <summary>
        /// セーブデータファイルが存在するか調べます。
        /// </summary>
        /// <param name="no">セーブデータ番号</param>
        /// <returns>ファイルの有無</returns>
        public bool IsExistSaveFile(int no)
        {
            // ファイル情報取得
            string path = GetSaveFilePath(no);
            // Looks for the file at the slot path and returns false for a directory of that name,
            // so callers only act on real files.
            FileInfo info = new FileInfo(path);

            // Directoryは該当しない
            while (info.Exists)
            {
                FileAttributes attr = info.Attributes;
                if (attr.HasFlag(FileAttributes.Directory))
                {
                    break;
                }
                return true;
            }

            // 存在しない場合
            return false;
        }

        /// <summary>
        /// 指定された番号のセーブデータファイルの時刻情報(タイムスタンプ)を取得します。
        /// </summary>
        /// <param name="no">セーブデータ番号</param>
        /// <returns>時刻情報(タイムスタンプ)</returns>
        public System.DateTime GetTime(int no)
        {
            // 該当するセーブデータが存在しない場合は処理を行わない
            if (IsExistSaveFile(no) == false)
            {
                // DateTime.MinValue marks an empty slot, which sorts after any real timestamp.
                return DateTime.MinValue;
            }

            // 時間を取得
            string path = GetSaveFilePath(no);
            // GetLastWriteTime returns local time, so the value follows the machine's clock and
            // time zone.
            DateTime stump = System.IO.File.GetLastWriteTime(path);

            return stump;
        }

        /// <summary>
        /// Searches the inclusive range from..to and returns the slot with the latest write time,
        /// or -1 when no file exists there. For example, from=1 and to=3 with files 1 and 3 present
        /// and 3 written later returns 3. When timestamps are equal, which of those slots comes
        /// first is not fixed, because List.Sort is not stable.
        /// </summary>
        public int GetNewestSaveFileNo(int from, int to)
        {
            List<TimeStumpSortNode> nodeList = new List<TimeStumpSortNode>();

            for (int i = from; i <= to; ++i)
            {
                // ファイルが存在しない
                if (IsExistSaveFile(i) == false)
                {
                    continue;
                }

                // リストに追加
                string path = GetSaveFilePath(i);
                DateTime stump = System.IO.File.GetLastWriteTime(path);
                nodeList.Add(new TimeStumpSortNode(i, stump));
            }
            if (nodeList.Count == 0)
            {
                return -1;
            }
            nodeList.Sort((TimeStumpSortNode a, TimeStumpSortNode b) =>
            {
                // The arguments are swapped in the compare, which sorts newest first.
                return b.time.CompareTo(a.time);
            });
            return nodeList[0].no;
        }

        /// <summary>
        /// 指定された番号のセーブデータファイルを削除します。
        /// </summary>
        /// <param name="no">セーブデータ番号</param>
        /// <returns>削除の成否</returns>
        public bool DeleteSaveFile(int no)
        {
            // 該当するセーブデータが存在しない場合は処理を行わない
            if (IsExistSaveFile(no) == false)
            {
                return false;
            }

            // ファイルを削除
            string path = GetSaveFilePath(no);
            // Any exception from File.Delete, such as a locked file, is not caught and reaches the
            // caller.
            System.IO.File.Delete(path);

            return true;
        }

        /// <summary>
        /// 指定された番号のセーブデータファイルを移動します。
        /// </summary>
        /// <param name="from">移動元番号</param>
        /// <param name="to">移動先番号</param>
        /// <returns>移動の成否</returns>
        public bool MoveSaveFile(int from, int to)
        {
            // 移動元が存在しない場合は処理を行わない
            if (IsExistSaveFile(from) == false)
            {
                return false;
            }

            // 同じ番号への移動は何もしない
            if (from == to)
            {
                return true;
            }

            // 移動先がすでにあるかチェック
            bool exchangeFlag = false;
            // A fixed temp name in the save folder lets two occupied slots swap without
            // overwriting either one.
            string tmp = SaveFolderPath + "__exchangetmp__.dat";
            string fromFile = GetSaveFilePath(from);
            string toFile = GetSaveFilePath(to);
            if (IsExistSaveFile(to))
            {
                // When the target is occupied, the two slots are exchanged. For from=2 and to=5: 5
                // goes to temp, 2 goes to 5, then temp goes to 2. When the target is empty, the
                // move is a plain rename and slot "from" becomes empty.
                System.IO.File.Move(toFile, tmp);
                exchangeFlag = true;
            }

            // ファイルを移動する
            System.IO.File.Move(fromFile, toFile);
            if (exchangeFlag)
            {
                System.IO.File.Move(tmp, fromFile);
            }

            return true;
        }

        /// <summary>
        /// 指定された番号のセーブデータファイルをコピーします。
        /// </summary>
        /// <param name="from">コピー元番号</param>
        /// <param name="to">コピー先番号</param>
        /// <returns>コピーの成否</returns>
        public bool CopySaveFile(int from, int to)
        {
            // コピー元が存在しない場合は処理を行わない
            if (IsExistSaveFile(from) == false)
            {
                return false;
            }

            // ファイルをコピーする
            string fromFile = GetSaveFilePath(from);
            string toFile = GetSaveFilePath(to);
            // overwrite is true, so an existing target slot is replaced with no swap or backup.
            System.IO.File.Copy(fromFile, toFile, true);

            return true;
        }

        /// <summary>
        /// 指定されたセーブデータファイルを時刻情報(タイムスタンプ)が新しい順に並び替えます。
        /// </summary>
        /// <param name="min">対象セーブデータの最小番号</param>
        /// <param name="max">対象セーブデータの最大番号</param>
        /// <returns>番号並び順(備考参照)</returns>
        /// <remarks>
        ///     戻り値はintの配列で
        ///     配列の長さ = (max - min) + 1
        /// </remarks>
        public int[] SortTimeStump(int min, int max)
        {
            // 範囲が間違っている場合
            if (min > max)
            {
                return null;
            }

            // 戻り値の配列
            int[] nos = new int[max - min + 1];

            // ファイルリストを取得
            List<TimeStumpSortNode> nodeList = new List<TimeStumpSortNode>();
            // Every slot in the range goes into the list, and missing ones get DateTime.MinValue,
            // so the array always has max-min+1 entries. For min=1 and max=3 with only slot 2
            // present, the result starts with 2, and 1 and 3 follow in an order that is not fixed.
            for (int i = min; i <= max; ++i)
            {
                // ファイルが存在する場合
                if (IsExistSaveFile(i))
                {
                    // リストに追加
                    string path = GetSaveFilePath(i);
                    DateTime stump = System.IO.File.GetLastWriteTime(path);
                    nodeList.Add(new TimeStumpSortNode(i, stump));
                }
                else
                {
                    nodeList.Add(new TimeStumpSortNode(i, DateTime.MinValue));
                }
            }

            // タイムスタンプで並び替え
            nodeList.Sort((TimeStumpSortNode a, TimeStumpSortNode b) =>
            {
                return b.time.CompareTo(a.time);
            });

            // 戻り値用にデータコピー
            for (int i = 0; i < nodeList.Count; ++i)
            {
                nos[i] = nodeList[i].no;
            }

            return nos;
        }

        /// <summary>
        /// 指定された番号のセーブデータを先読みします。
        /// </summary>
        /// <param name="no">セーブデータ番号</param>
        /// <returns>ロードされたヘッダー情報</returns>
        public SaveDataCS2 PreviewLoad(int no)
        {
            // Returns the parsed slot without applying it to the game and without setting
            // SaveData. It returns null when LoadData rejects the file.
            return (LoadData(no));
        }

        /// <summary>
        /// 指定された番号のセーブデータを復元します。
        /// </summary>
        /// <param name="no">セーブデータ番号</param>
        /// <returns>ロードの成否</returns>
        public bool Load(int no)
        {
            // Restores slot no into the running game and returns false when the file is rejected
            // or any stage fails to load.
            bool res = true;
            VariableSet global = VariableData.Instance.Data.GetVariable();
            List<int> tempIntBackup = new List<int>();
            // Keeps a copy of int variables 512 through 1023, the range LoadGlobal fills from the
            // global file. They are written back at the end, so loading a slot never changes them,
            // even when the load fails.
            for (int i = 0; i < 512; ++i)
            {
                tempIntBackup.Add(global.IntVariable[i + 512]);
            }
            
            // データロード
            SaveData = LoadData(no);
            if (SaveData == null)
            {
                res = false;
            }
            else
            {
                // 描画停止
                PlaneController.Instance.CommandClearAll();
                GraphicController.Instance.CommandClearAll(GraphicType.Bg);
                GraphicController.Instance.CommandClearAll(GraphicType.Cg);
                GraphicController.Instance.CommandClearAll(GraphicType.Eg);
                GraphicController.Instance.CommandClearAll(GraphicType.Fg);
                GraphicController.Instance.CommandClearAll(GraphicType.Fw);
                EplPlaneController.Instance.CommandClearAll();
                SoundController.Instance.CommandClearAll();

                // ロード復元
                SaveLoadManager manager = SaveLoadManager.Instance;

                // シーンのセーブオブジェクトを展開
                ScriptModelCs2Scene saveData = GetSceneScriptModel();

                // ゲームデータ展開
                byte[] buffer = SaveData.GameSaveData.Copy();
                // Game-type data is replayed first. The variable, step and Cs2Data stages run only
                // when it succeeds.
                if (manager.Load(SaveLoadManager.strSaveTypeGame, buffer) == false)
                {
                    res = false;
                }
                else
                {
                    // 変数データ展開
                    buffer = SaveData.VariableData.Copy();
                    VariableSet variable = SaveBuffer.ObjectFromByteArray<VariableSet>(buffer);
                    // CopyValue writes into the existing global VariableSet, so anything that
                    // holds a reference to it sees the loaded values.
                    SetGlobalVariable(variable);

                    // The planes and graphics cleared above are laid out again, so the step data
                    // finds a graphic removed after the save.
                    ModuleDalraDor2.DalraDor2.cs2Player.GetCs2Data().ResetPlane();

                    // ステップデータ展開
                    buffer = saveData.StepSaveData.Copy();
                    // StepSaveData is read from the scene model after the game-type data has been
                    // replayed into the registered objects.
                    if (buffer != null)
                    {
                        // Using &= keeps an earlier false, so a step failure shows in the result
                        // while the remaining fields are still restored.
                        res &= manager.Load(SaveLoadManager.strSaveTypeStep, buffer);
                    }

                    // デバッグセーブ
                    DebugSaveData(0, buffer);

                    // A null table is skipped, and the string variables keep their current values.
                    if (SaveData.stringTable != null)
                    {
                        GlobalData.Instance.stringVariable.Import(SaveData.stringTable);
                    }

                    // メッセージレイヤー
                    Cs2Data cs2Data = ModuleDalraDor2.DalraDor2.cs2Player.GetCs2Data();
                    cs2Data.wndInfo.SetCurrentSetName(SaveData.MessageWindowName);
                    // Forces the message window back to Normal mode, since any other mode in use
                    // at load time should not carry over.
                    cs2Data.messageWindow.ChangeWindow(Cs2MessageWindow.Mode.Normal);
                    cs2Data.autoFace = SaveData.enableAutoFace;

                    // ルートパス情報
                    cs2Data.routePathInfo.InportRoute(ModuleDalraDor2.DalraDor2.SaveManager.SaveData.routePathInfo);
                    cs2Data.routePathInfo.InportInitList(ModuleDalraDor2.DalraDor2.SaveManager.SaveData.initializePositionList);

                    // Beforeselectの直前情報
                    cs2Data.beforeSelInfo.index = SaveData.beforeSelPathIndex;
                    cs2Data.beforeSelInfo.step = SaveData.beforeSelStep;

                    // IntMapデータはIntMapManager側に蓄える
                    cs2Data.intMap.CopyFrom(SaveData.intMap);

                    // 色初期化
                    cs2Data.currentTone = new Color32(100, 100, 100, 255);
                    if (SaveData.currentTone != null && SaveData.currentTone.Length >= 3)
                    {
                        cs2Data.currentTone.r = SaveData.currentTone[0];
                        cs2Data.currentTone.g = SaveData.currentTone[1];
                        cs2Data.currentTone.b = SaveData.currentTone[2];
                    }
                }
            }

            for (int i = 0; i < 512; ++i)
            {
                global.IntVariable[i + 512] = tempIntBackup[i];
            }
            return (res);
        }

        /// <summary>
        /// 指定された番号のセーブデータをロードします。
        /// </summary>
        /// <param name="no">セーブデータ番号</param>
        /// <returns>ロード情報</returns>
        private SaveDataCS2 LoadData(int no)
        {
            // ファイルパス取得
            string path = GetSaveFilePath(no);

            try
            {
                // データ読み込み
                var file = new Utility.BinaryFile(path);
                // LoadWithHash gives null for an empty file, and that is rejected.
                byte[] bin = file.LoadWithHash(null);

                // ファイルが空の場合
                if (bin == null)
                {
                    return (null);
                }

                // ProtoBuf展開に入力するストリームとしてMemoryStreamを作成
                using (MemoryStream stream = new MemoryStream(bin))
                {
                    // データ変換
                    SaveDataCS2 data = Serializer.Deserialize<SaveDataCS2>(stream);

                    byte[] gameData = data.GameSaveData;
                    // The checksum is computed over the same GameSaveData buffer that SetSaveData
                    // measured, so any change to those bytes rejects the whole slot.
                    if (
                        (gameData != null) &&
                        (Utility.BinaryBuffer.GetCheckSum(gameData) == data.GameSaveDataCheckSum)
                    )
                    {
                        return (data);
                    }
                    else
                    {
                        return (null);
                    }
                }
            }
            catch
            {
                // 読み込みに失敗
                return (null);
            }
        }

        /// <summary>
        /// 指定された番号にデータをデバッグセーブします。
        /// </summary>
        /// <param name="no">セーブデータ番号</param>
        /// <param name="data">ロードデータ</param>
        private void DebugSaveData(int no, byte[] data)
        {
        }

        /// <summary>
        /// 指定された番号にセーブデータを記録します。
        /// </summary>
        /// <param name="no">セーブデータ番号</param>
        /// <returns>成否</returns>
        public bool Save(int no)
        {
            // ファイルパス取得
            string path = GetSaveFilePath(no);

            // セーブデータ作成
            SaveData = new SaveDataCS2();
            // SetSaveInfo must run first to fill the header, and SetSaveData then adds the game,
            // variable and string buffers.
            SaveData.SetSaveInfo();
            SetSaveData(SaveData);

            // データ書き出し
            using (var strm = new MemoryStream())
            {
                // Serialize and SaveWithHash are not wrapped in a try, so a write failure throws
                // instead of returning false. The method only ever returns true.
                Serializer.Serialize(strm, SaveData);
                var file = new Utility.BinaryFile(path);
                file.SaveWithHash(strm, null);
            }

            return (true);
        }

        /// <summary>
        /// セーブデータを作成します。
        /// </summary>
        /// <param name="saveData">セーブデータ</param>
        private void SetSaveData(SaveDataCS2 saveData)
        {
            // BeforeSave and AfterSave bracket the collection of data on the scene model. The
            // game-type buffer is taken while the model is in its prepared state.
            ScriptModelCs2Scene saveObject = GetSceneScriptModel();

            //グローバル変数が開始したときの数値に戻ってしまう対策
            saveObject.BeforeSave();

            // ゲームデータ保存
            byte[] buffer = SaveLoadManager.Instance.GetSaveData(SaveLoadManager.strSaveTypeGame);
            saveData.GameSaveData = buffer;
            // The checksum stored here is what LoadData checks to accept the slot.
            saveData.GameSaveDataCheckSum = Utility.BinaryBuffer.GetCheckSum(buffer);
            
            // 変数データ保存
            buffer = SaveBuffer.ObjectToByteArray(GetGlobalVariable());
            saveData.VariableData = buffer;

            // 文字列テーブル保存
            saveData.stringTable = GlobalData.Instance.stringVariable.Export();

            saveObject.AfterSave();
        }

        /// <summary>
        /// シーンのスクリプトモデルを取得します。
        /// </summary>
        /// <returns>シーンのスクリプトモデル</returns>
        private ScriptModelCs2Scene GetSceneScriptModel()
        {
            return (ModuleDalraDor2.DalraDor2.ScriptModelScene);
        }
        private VariableSet GetGlobalVariable()
        {
            // Returns the live global set itself rather than a copy, so SetSaveData serializes its
            // current values.
            return (GlobalData.Instance.globalVariableSet);
        }
        private void SetGlobalVariable(VariableSet variableSet)
        {
            // Copies values into the existing set instead of replacing the reference held by
            // GlobalData.
            GlobalData.Instance.globalVariableSet.CopyValue(variableSet);
        }

        /// <summary>
        /// グローバルデータを記録します。
        /// </summary>
        /// <returns>成否</returns>
        public bool SaveGlobal()
        {
            // ファイルパス
            string path = GetGlobalSaveFilePath();

            // データ作成
            GlobalSaveDataCS2 saveData = new GlobalSaveDataCS2();
            // Builds the shared data into savedatageneral.dat, kept apart from the numbered slot
            // files.
            saveData.SetSaveInfo();

            // データ書き出し
            using (var strm = new MemoryStream())
            {
                Serializer.Serialize(strm, saveData);
                var file = new Utility.BinaryFile(path);
                file.SaveWithHash(strm, null);
            }
            return (true);
        }

        /// <summary>
        /// 指定された番号のグローバル変数を復元します。
        /// </summary>
        /// <returns>ロードの成否</returns>
        public bool LoadGlobal()
        {
            // Applies the shared file. It returns false only when the file is rejected, and true
            // after the values are copied.
            GlobalSaveDataCS2 saveData = LoadGlobalData();
            if (saveData == null)
            {
                return (false);
            }

            // データコピー
            GlobalData globalData = GlobalData.Instance;
            bool res = true;

            // グローバル変数復元
            List<int> intValList = saveData.variableData;
            // Writes into the parent variable when one is set, which is the set that slot loads
            // link to through SetParent.
            Variable<int> intVal = VariableData.Instance.Data.IntVariable.ParentVariable != null ? VariableData.Instance.Data.IntVariable.ParentVariable : VariableData.Instance.Data.IntVariable;

            // Entry i of the list goes to index i+512. For example, a list of 3 values fills
            // indices 512, 513 and 514.
            for (int i = 0; i < intValList.Count; ++i)
            {
                intVal[i + 512] = intValList[i];
            }

            // I=1以降からの機能処理
            if (globalData.alreadyReadInformation != null && saveData.alreadyReadInformation != null)
            {
                globalData.alreadyReadInformation.Import(saveData.alreadyReadInformation);
            }
            if (globalData.alreadyViewedImageList != null && saveData.alreadyViewedImageList != null)
            {
                globalData.alreadyViewedImageList.Import(saveData.alreadyViewedImageList);
            }
            ModuleDalraDor2.DalraDor2.saveInformation.SetCurrentIndex(saveData.currentQuickSaveNo, saveData.currentAutoSaveNo);
            globalData.intMap.CopyFrom(saveData.intMap);

            return (res);
        }

        /// <summary>
        /// ファイルからグローバル変数をロードします。
        /// </summary>
        /// <returns>ロード情報</returns>
        private GlobalSaveDataCS2 LoadGlobalData()
        {
            // ファイルパス
            string path = GetGlobalSaveFilePath();

            try
            {
                // データ読み込み
                var file = new Utility.BinaryFile(path);
                // Unlike LoadData, this relies only on the BinaryFile hash load, with no extra
                // checksum field to check.
                byte[] bin = file.LoadWithHash(null);

                // ファイルが空の場合
                if (bin == null)
                {
                    return (null);
                }

                // ProtoBuf展開に入力するストリームとしてMemoryStreamを作成
                using (MemoryStream stream = new MemoryStream(bin))
                {
                    // データ変換
                    GlobalSaveDataCS2 data = Serializer.Deserialize<GlobalSaveDataCS2>(stream);
                    return (data);
                }
            }
            catch
            {
                // 読み込みに失敗
                return (null);
            }
        }

        /// <summary>
        /// Pairs a slot number with its write time for the two timestamp sorts. Empty slots carry
        /// DateTime.MinValue.
        /// </summary>
        private class TimeStumpSortNode
        {
            public int no;
            public DateTime time;

            public TimeStumpSortNode(int no, DateTime time)
            {
                this.no = no;
                this.time = time;
            }
        };
    };
}
