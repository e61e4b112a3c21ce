/*
 * Holds shared game-wide state: read positions, viewed images, variables, an integer map and the
 * base image. Initialize registers the global variable set with VariableData, creates the
 * configured save folder and sets the window title from the game information. Update lets the base
 * image check whether it should be destroyed.
 */
using DalraDor.Config;
using DalraDor.File;
using DalraDor.Script;
using DalraDor.Value;
using System;
using System.IO;

namespace DalraDor
{
    /// <summary>
    /// 共有データクラス
    /// </summary>
    public class GlobalData : SingletonClass<GlobalData>
    {
        public String sceneSelectFile;
        public ScriptTask loadedSceneTask;

        public AlreadyReadInformation alreadyReadInformation = new AlreadyReadInformation();
        public AlreadyViewedImageList alreadyViewedImageList = new AlreadyViewedImageList();
        /// <summary>
        /// Refers to the same object as SingletonClass&lt;StringVariable&gt;.Instance at the time
        /// GlobalData is constructed.
        /// </summary>
        public StringVariable stringVariable = SingletonClass<StringVariable>.Instance;
        public VariableSet globalVariableSet = new VariableSet(1024, 2048);
        public IntMap intMap { get; set; } = new IntMap();
        public BaseImage baseImage = new BaseImage();

        public void Initialize()
        {
            this._Initialize();

            SingletonClass<VariableData>.Instance.Data.SetVariable(globalVariableSet);

            MakeSaveFolder(SingletonClass<ConfigData>.Instance.SaveFolder);

            SingletonMonoBehaviour<DalraDor>.Instance.SetWindowTitle(SingletonClass<ConfigData>.Instance.gameInformation.Title);
        }

        public void Update()
        {
            if(this.baseImage != null)
            {
                this.baseImage.CheckDestroy();
            }
        }

        void MakeSaveFolder(string path)
        {
            // Paths shorter than three characters, or with only one segment, create nothing.
            // Example: "C:/Game/Save" splits into C:, Game and Save, then creates C:<sep>Game and
            // C:<sep>Game<sep>Save where they are missing.
            if (path.Length < 3)
            {
                return;
            }
            char[] delimiter = { '/', '\\' };
            string[] folders = path.Split(delimiter);
            if (folders.Length <= 1)
            {
                return;
            }
            string dir = "";
            if (path[0] == '\\')
            {
                dir = "\\\\" + folders[0];
            }
            dir += folders[0];
            // The first segment is never created here; only each deeper level is made when
            // missing, joined with the platform's separator.
            for (int i = 1; i < folders.Length; i++)
            {
                dir += (Path.DirectorySeparatorChar + folders[i]);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }
        }
    }
}
