using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Video;

namespace DalraDor.File
{
    /// <summary>
    /// Reads data files by tag and name. config/folder.json maps each tag to a folder of the data
    /// root and the extensions tried after the bare name.
    /// </summary>
    public partial class FileManager : SingletonClass<FileManager>
    {
        /// <summary>
        /// One folder.json entry.
        /// </summary>
        [Serializable]
        public class FolderInfo
        {
            public string tag;
            public string path;
            public List<string> ext;
        }

        /// <summary>
        /// The root of folder.json.
        /// </summary>
        [Serializable]
        public class FolderTable
        {
            public List<FolderInfo> folders;
        }

        Dictionary<string, FolderInfo> folders = new Dictionary<string, FolderInfo>();

        /// <summary>
        /// Reads the tag table; a later entry of the same tag replaces an earlier one. Returns
        /// false when the file is missing or holds no table.
        /// </summary>
        public bool ReadInfoTable(string path)
        {
            string text;
            using (var file = PackageManager.Instance.SearchFile(path, true))
            {
                text = file?.ReadString();
            }
            if (text == null)
            {
                return false;
            }
            FolderTable table = JsonUtility.FromJson<FolderTable>(text);
            if (table == null || table.folders == null)
            {
                return false;
            }
            foreach (var info in table.folders)
            {
                folders[info.tag] = info;
            }
            return true;
        }

        /// <summary>
        /// The file under the tag's folder: the name itself, else the name with each extension in
        /// turn. Names match without case. Null when the tag or the file is unknown.
        /// </summary>
        File OpenFile(string tagName, string fileName)
        {
            FolderInfo info;
            if (tagName == null || fileName == null || !folders.TryGetValue(tagName, out info))
            {
                return null;
            }
            string basePath = string.IsNullOrEmpty(info.path) ? fileName : info.path + "/" + fileName;
            var packageManager = PackageManager.Instance;
            File file = packageManager.SearchFile(basePath, true);
            if (file == null && info.ext != null)
            {
                foreach (string ext in info.ext)
                {
                    file = packageManager.SearchFile(basePath + ext, true);
                    if (file != null)
                    {
                        break;
                    }
                }
            }
            return file;
        }

        /// <summary>
        /// The names, without extension, of the loose files in the tag's folder that have one of
        /// its extensions.
        /// </summary>
        public List<string> GetFileNames(string tagName)
        {
            var names = new List<string>();
            FolderInfo info = null;
            string folder = tagName != null && folders.TryGetValue(tagName, out info) ? System.IO.Path.Combine(PackageManager.CurrentDataPath, info.path ?? "") : null;
            if (folder == null || !System.IO.Directory.Exists(folder))
            {
                return names;
            }
            foreach (string path in System.IO.Directory.GetFiles(folder))
            {
                if (info.ext == null || info.ext.Contains(System.IO.Path.GetExtension(path)))
                {
                    names.Add(System.IO.Path.GetFileNameWithoutExtension(path));
                }
            }
            names.Sort(System.StringComparer.Ordinal);
            return names;
        }

        /// <summary>
        /// The file as text, or null.
        /// </summary>
        public string ReadString(string tagName, string fileName)
        {
            using (var file = OpenFile(tagName, fileName))
            {
                return file?.ReadString();
            }
        }

        /// <summary>
        /// The file's bytes, or null.
        /// </summary>
        public byte[] ReadBytes(string tagName, string fileName)
        {
            using (var file = OpenFile(tagName, fileName))
            {
                return file?.ReadBytes();
            }
        }

        /// <summary>
        /// A read stream over the file that the caller closes, or null.
        /// </summary>
        public Stream GetStream(string tagName, string fileName)
        {
            string path = GetPath(tagName, fileName);
            if (path == null)
            {
                return null;
            }
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// The file's full path, or null.
        /// </summary>
        public string GetPath(string tagName, string fileName)
        {
            using (var file = OpenFile(tagName, fileName))
            {
                return file?.FullPath;
            }
        }

        /// <summary>
        /// A texture decoded from the file (PNG or JPG), or null. markNonReadable is handed to
        /// LoadImage.
        /// </summary>
        public Texture2D ReadTexture2D(string tagName, string fileName, bool markNonReadable)
        {
            byte[] bytes = ReadBytes(tagName, fileName);
            if (bytes == null)
            {
                return null;
            }
            var texture = new Texture2D(2, 2);
            if (!texture.LoadImage(bytes, markNonReadable))
            {
                return null;
            }
            texture.name = fileName;
            return texture;
        }

        /// <summary>
        /// Points the player at the file; false when it is not found.
        /// </summary>
        public bool ReadVideo(string tagName, string fileName, VideoPlayer videoPlayer)
        {
            string path = GetPath(tagName, fileName);
            if (path == null)
            {
                return false;
            }
            videoPlayer.url = "file://" + path;
            return true;
        }

        /// <summary>
        /// The image files an IMAGE name needs: a dif name "base,v0,v1,..." draws from the one
        /// image base.
        /// </summary>
        public string[] GetAtxBaseNames(string fileName)
        {
            return new string[] { fileName.Split(',')[0] };
        }
    }
}
