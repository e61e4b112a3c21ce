/*
 * Presents one save slot for a load or save screen. Open previews the slot through the shared save
 * manager, and later getters read from that preview. Flag values are deserialized from the saved
 * variable bytes on the first GetFlag call and cached until the next Open. The getters return an
 * empty string, zero or null when no preview is loaded.
 */
using UnityEngine;

using System;

using DalraDor;
using DalraDor.Config;
using DalraDor.File;
using DalraDor.Module.DalraDor2;
using DalraDor.Value;

namespace DalraDor.Module.FeScript
{
    public class SaveData
    {
        readonly SaveManagerCS2 saveManager = ModuleDalraDor2.DalraDor2.SaveManager;
        int saveNo = -1;
        SaveDataCS2 saveData = null;
        VariableSet variableSet = null;

        public static bool IsExistSaveData(int no)
        {
            if (ModuleDalraDor2.DalraDor2.SaveManager.IsExistSaveFile(no))
            {
                return true;
            }
            return false;
        }

        public bool Open(int no)
        {
            saveNo = no;
            variableSet = null;

            // A null preview, such as for a missing slot, makes Open return false and leaves the
            // getters on their empty results.
            saveData = saveManager.PreviewLoad(no);
            if (saveData != null)
            {
                return true;
            }

            return false;
        }

        public DateTime GetFileTime()
        {
            return saveManager.GetTime(saveNo);
        }


        public string GetMessage()
        {
            if (saveData == null)
            {
                return "";
            }
            return saveData.MessageText;
        }


        public string GetSceneTitle()
        {
            if (saveData == null)
            {
                return "";
            }
            // A fixed string is returned for any loaded slot; nothing is read from the save.
            return "シーンタイトル";
        }


        public int GetFlag(int no)
        {
            if (saveData == null)
            {
                return 0;
            }

            if (variableSet == null)
            {
                byte[] bin = saveData.VariableData;
                variableSet = SaveBuffer.ObjectFromByteArray<VariableSet>(bin);
            }

            if (variableSet == null)
            {
                return 0;
            }

            return variableSet.IntVariable[no];
        }

        public CsGraphicMeshContainer GetThumbnail(int width, int height)
        {
            if (saveData == null)
            {
                return null;
            }

            if (saveData.ThumbnailData == null)
            {
                return null;
            }

            // LoadImage resizes the 1x1 placeholder to the stored image. A decode failure returns
            // null.
            Texture2D texture = new Texture2D(1, 1);
            if (texture.LoadImage(saveData.ThumbnailData, true) == false)
            {
                return null;
            }

            float w = SingletonClass<ConfigData>.Instance.SaveInfo.ThumbnailWidth;
            float h = SingletonClass<ConfigData>.Instance.SaveInfo.ThumbnailHeight;
            Rect rect = new Rect(0, 0, w, h);
            CsGraphicMeshContainer cs = new CsGraphicMeshContainer();
            cs.CreateFromTexture(texture, rect);

            // Scales to the requested size, e.g. a 160x90 config with a 320x180 request gives
            // scale (2,2). A zero width or height keeps the configured size.
            if (width != 0 && height != 0)
            {
                float scalex = (float)width / w;
                float scaley = (float)height / h;
                cs.SetStatusScale(new Vector3(scalex, scaley, 1));
            }

            return cs;
        }
    }
}
