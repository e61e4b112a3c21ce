/*
 * Loads VRAM layout settings from a CONFIG XML file into public lists and dictionaries: up to 32
 * planes, six images for each of the bg, cg, eg and fg banks, named rectangles under vram, and the
 * place and jump positions. Every value is read through ReadInt or ReadBool, which push a tag onto
 * a shared path, query the XmlReader, then pop it again so the path returns to its prior state. If
 * the file yields no string, all collections stay empty.
 */
using System.Collections.Generic;
using DalraDor;
using DalraDor.File;
using UnityEngine;

namespace DalraDor.Module.Setting
{
    /// <summary>
    /// vram.xml内容
    /// </summary>
    public class VramInfo
    {
        /// <summary>
        /// PLANE情報
        /// </summary>
        public class Plane
        {
            public bool enable;
            public Vector3 vram;        // テクスチャ座標
            public Vector3 size;        // サイズ
            public bool disp;
            public Vector3 shift;       // 描画シフト座標
            public Vector3 posAnchor;   // システム上で設定するアンカー
            public Vector3 posView;     // 描画座標
        }

        /// <summary>
        /// IMAGE情報
        /// </summary>
        public class Image
        {

            public int attachPlane;     // バインドPLANE（文字列をidに変換する
            public Vector3 shift;       // 描画シフト座標
            public Vector3 posAnchor;   // システム上で設定するアンカー
            public Vector3 posView;     // 描画座標
        }

        /// <summary>
        /// Filled in order from pl00 upward, so the list index equals the plane number because
        /// reading stops at the first gap.
        /// </summary>
        public List<Plane> listPlane = new List<Plane>(); // 32枚

        public List<Image> listImageBG = new List<Image>(); // 6枚
        public List<Image> listImageCG = new List<Image>(); // 6枚
        public List<Image> listImageEG = new List<Image>(); // 6枚
        public List<Image> listImageFG = new List<Image>(); // 6枚

        public Dictionary<string, RectInt> vramArea = new Dictionary<string, RectInt>();
        public Dictionary<string, Vector2Int> vramPos = new Dictionary<string, Vector2Int>();


        public VramInfo(string configFile = "vram.xml")
        {
            string string_data = FileManager.Instance.ReadString("CONFIG", configFile);
            if (string_data != null)
            {
                XmlReader reader = new XmlReader(string_data, "document");
                if (reader != null)
                {
                    // 32枚分のPLANE情報の読み込み
                    for(int index = 0; index < 32; index++)
                    {
                        VramInfo.Plane plane = this.ReadPlaneSetting(reader, index);
                        // A missing plNN tag ends the loop, so with pl00 to pl04 and pl06 present
                        // only five planes load and pl06 is ignored.
                        if (plane == null) break;
                        this.listPlane.Add(plane);
                    }
                    // BG,CG,EG,FGの六枚分のIMAGE情報を読み込む
                    for (int index = 0; index < 6; index++)
                    {
                        VramInfo.Image image;
                        // Unlike planes, an image is added for every index whether or not its tag
                        // exists, so each of the four lists always ends with six entries; absent
                        // ones keep attachPlane 0 and zero vectors.
                        image = this.ReadImageSetting(reader, "bg", index);
                        listImageBG.Add(image);
                        image = this.ReadImageSetting(reader, "cg", index);
                        listImageCG.Add(image);
                        image = this.ReadImageSetting(reader, "eg", index);
                        listImageEG.Add(image);
                        image= this.ReadImageSetting(reader, "fg", index);
                        listImageFG.Add(image);
                    }

                    // sprite_area の取得
                    ReadVramArea(reader);

                    Vector2Int pos;
                    
                    // place_position の取得
                    pos = ReadVramPosition(reader, "place");
                    // The place position comes from place/x and place/y, and each part is 0 when
                    // missing.
                    vramPos.Add("place", pos);

                    // jump_position の取得
                    pos = ReadVramPosition(reader, "jump");
                    vramPos.Add("jump", pos);

                }
            }
        }

        /// <summary>
        /// PLANE情報の読み込み
        /// </summary>
        /// <param name="reader">XMLデータ</param>
        /// <param name="index">PLANEインデックス</param>
        /// <returns>PLANE情報</returns>
        private VramInfo.Plane ReadPlaneSetting(XmlReader reader, int index)
        {
            VramInfo.Plane plane = null;
            List<string> path = new List<string>();
            path.Add("plane");
            // The "00" format zero-pads the index, so index 3 gives tag pl03 and the full path for
            // its x value becomes plane/pl03/x.
            path.Add("pl" + index.ToString("00"));
            if (reader.IsExistTag(path))
            {
                plane = new VramInfo.Plane();
                // These fields are Vector3 structs held directly in the class, so Set changes them
                // in place; all start at zero, and each value read below uses that zero as its
                // fallback.
                plane.enable = false;
                plane.vram.Set(0, 0, 0);
                plane.size.Set(0, 0, 0);
                plane.shift.Set(0, 0, 0);
                plane.posAnchor.Set(0, 0, 0);
                plane.posView.Set(0, 0, 0);
                plane.disp = false;

                // Reaching here means the tag exists, so the plane counts as enabled even if it
                // has no child values.
                plane.enable = true;
                plane.vram.x = this.ReadInt(reader, ref path, "x", (int)plane.vram.x);
                plane.vram.y = this.ReadInt(reader, ref path, "y", (int)plane.vram.y);
                plane.size.x = this.ReadInt(reader, ref path, "width", (int)plane.size.x);
                plane.size.y = this.ReadInt(reader, ref path, "height", (int)plane.size.y);
                plane.shift.x = this.ReadInt(reader, ref path, "shift_x", (int)plane.shift.x);
                plane.shift.y = this.ReadInt(reader, ref path, "shift_y", (int)plane.shift.y);
                plane.disp = this.ReadBool(reader, ref path, "disp", plane.disp);
                // Pushing base makes the next two reads hit plNN/base/x and base/y; base is popped
                // before pos is pushed, so pos sits beside base, not inside it.
                path.Add("base");
                plane.posAnchor.x = this.ReadInt(reader, ref path, "x", (int)plane.posAnchor.x);
                plane.posAnchor.y = this.ReadInt(reader, ref path, "y", (int)plane.posAnchor.y);
                path.RemoveAt(path.Count - 1);          // removelast
                path.Add("pos");
                plane.posView.x = this.ReadInt(reader, ref path, "x", (int)plane.posView.x);
                plane.posView.y = this.ReadInt(reader, ref path, "y", (int)plane.posView.y);

            }
            return plane;
        }

        /// <summary>
        /// IMAGE情報を読み込む
        /// </summary>
        /// <param name="reader">XMLデータ</param>
        /// <param name="index">対象plane</param>
        /// <returns>IMAGE情報</returns>
        private VramInfo.Image ReadImageSetting(XmlReader reader, string bank, int index)
        {
            VramInfo.Image image = new VramInfo.Image();
            image.shift.Set(0, 0, 0);
            image.posAnchor.Set(0, 0, 0);
            image.posView.Set(0, 0, 0);
            List<string> path = new List<string>();
            path.Add("image");
            path.Add(bank + index.ToString("00"));
            if (reader.IsExistTag(path))
            {
                // The fallback is the field's default of 0, so an image without a pl value binds
                // to plane 0.
                image.attachPlane = this.ReadInt(reader, ref path, "pl", image.attachPlane);
                image.shift.x = this.ReadInt(reader, ref path, "shift_x", (int)image.shift.x);
                image.shift.y = this.ReadInt(reader, ref path, "shift_y", (int)image.shift.y);
                path.Add("base");
                image.posAnchor.x = this.ReadInt(reader, ref path, "x", (int)image.posAnchor.x);
                image.posAnchor.y = this.ReadInt(reader, ref path, "y", (int)image.posAnchor.y);
                path.RemoveAt(path.Count - 1);          // removelast
                path.Add("pos");
                image.posView.x = this.ReadInt(reader, ref path, "x", (int)image.posView.x);
                image.posView.y = this.ReadInt(reader, ref path, "y", (int)image.posView.y);

            }
            return image;
        }


        /// <summary>
        /// The path list is changed in place and handed back at its original length, which lets
        /// callers keep one list and nest further tags such as base and pos around these calls.
        /// </summary>
        private int ReadInt(XmlReader reader, ref List<string> path, string tag, int def)
        {
            path.Add(tag);
            int value = reader.GetInt(path, def);
            path.RemoveAt(path.Count - 1);
            return value;
        }

        private bool ReadBool(XmlReader reader, ref List<string> path, string tag, bool def)
        {
            path.Add(tag);
            bool value = reader.GetBool(path, def);
            path.RemoveAt(path.Count - 1);
            return value;
        }

        private void ReadVramArea(XmlReader reader)
        {
            List<string> path = new List<string>();
            path.Add("vram");
            List<string> tags = reader.GetChildTag("vram");
            foreach(var tag in tags)
            {
                // Each child of vram except all becomes a named rectangle, and any of x, y, width
                // or height that is missing reads as 0.
                if (tag == "all") continue;
                path.Add(tag);
                RectInt area = new RectInt();
                area.x = this.ReadInt(reader, ref path, "x", 0);
                area.y = this.ReadInt(reader, ref path, "y", 0);
                area.width = this.ReadInt(reader, ref path, "width", 0);
                area.height = this.ReadInt(reader, ref path, "height", 0);
                path.RemoveAt(path.Count - 1);
                // Dictionary.Add throws ArgumentException on a repeated key, so two children with
                // the same name among the returned tags would abort the constructor.
                this.vramArea.Add(tag, area);
            }
        }

        private Vector2Int ReadVramPosition(XmlReader reader, string tag)
        {
            List<string> path = new List<string>();
            path.Add(tag);
            // A missing x or y defaults to 0, so a file with no jump tag gives (0, 0) for jump.
            Vector2Int pos = new Vector2Int();
            pos.x = this.ReadInt(reader, ref path, "x", 0);
            pos.y = this.ReadInt(reader, ref path, "y", 0);
            return pos;
        }



    }
}
