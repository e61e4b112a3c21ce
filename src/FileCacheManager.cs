/*
 * Keeps one FileCache per tag and routes open, close and read calls to it by tag. A tag's cache is
 * created on its first open and kept afterwards. Cache names are split by
 * CommandModel.SplitFileName into a tag and a file name. The "IMAGE" tag gets an AtxFileCache and
 * expands the name through FileManager.GetAtxBaseNames, while other tags cache the single name.
 * LookAhead opens the files of upcoming script label blocks and marks those blocks. ClearLookAhead
 * closes the files of marked blocks and clears the marks.
 */
using System.Collections.Generic;
using UnityEngine;
using DalraDor.File;
using DalraDor.Platform;
using DalraDor.Config;
using DalraDor.Command;

namespace DalraDor
{
    /// <summary>
    /// システム標準のファイルキャッシング機構
    /// </summary>
    public class FileCacheManager : SingletonClass<FileCacheManager>
    {
        Dictionary<string, FileCache> Caches = new Dictionary<string, FileCache>();

        private FileCache CreateFileCache(string tagName)
        {
            // "IMAGE" uses the ATX-specific cache, and every other tag uses the plain FileCache.
            switch (tagName)
            {
                case "IMAGE":
                    return new AtxFileCache(tagName);
                default:
                    return new FileCache(tagName);
            }
        }

        public bool CacheOpen(string cacheName)
        {
            var split = CommandModel.SplitFileName(cacheName);
            string tagName = split.Item1;
            // A name without a tag is rejected before any cache is created.
            if (tagName == null)
            {
                return false;
            }

            FileCache fileCache;
            // The cache is added to the map before opening, so it stays there even when the open
            // below fails.
            if (!Caches.TryGetValue(tagName, out fileCache))
            {
                fileCache = CreateFileCache(tagName);
                Caches[tagName] = fileCache;
            }

            string fileName = split.Item2;
            string[] archievFileNames;
            switch (tagName)
            {
                case "IMAGE":
                    archievFileNames = SingletonClass<FileManager>.Instance.GetAtxBaseNames(fileName);
                    break;
                default:
                    archievFileNames = new string[] { fileName };
                    break;
            }

            // Success depends only on whether Open returned a result. The returned memory is not
            // kept here.
            var fileMem = fileCache.Open(archievFileNames);

            if (fileMem == null)
            {
                return false;
            }

            return true;
        }

        public void CacheClose(string cacheName)
        {
            var split = CommandModel.SplitFileName(cacheName);
            string tagName = split.Item1;
            if (tagName == null)
            {
                return;
            }

            CacheClose(tagName, split.Item2);
        }

        public void CacheClose(string tagName, string fileName)
        {
            // ファイルキャッシュをクローズ
            FileCache fileCache;
            // Closing under a tag that was never opened is ignored.
            if (!Caches.TryGetValue(tagName, out fileCache))
            {
                return;
            }

            fileCache.Close(fileName);
        }

        public FileMem CacheRead(string tagName, string fileName)
        {
            FileCache fileCache;
            // An unknown tag gives null, and no cache is created for it.
            if (!Caches.TryGetValue(tagName, out fileCache))
            {
                return null;
            }

            return fileCache.Read(fileName);
        }

        public CacheFileInfo CacheReadInfo(string tagName, string fileName)
        {
            FileCache fileCache;
            if (!Caches.TryGetValue(tagName, out fileCache))
            {
                return null;
            }

            return fileCache.ReadInfo(fileName);
        }

        /// <summary>
        /// Together with the inclusive loop, this visits six label offsets, 0 through 5.
        /// </summary>
        int LookAheadCount = 5;
        public void LookAhead(global::DalraDor.Script.LabelBlocks labelBlock)
        {
            List<string> label;

            for (int i = 0; i <= LookAheadCount; i++)
            {
                label = labelBlock.GetLabel(i);
                global::DalraDor.Script.LabelBlocks.Block block = labelBlock[labelBlock.JoinName(label)];
                if (block == null)
                {
                    // Look-ahead stops at the first offset that has no block, so later offsets are
                    // not visited.
                    return;
                }
                // CacheFlag makes repeated calls skip blocks whose files are already open, so no
                // file is opened twice.
                if (block.CacheFlag == false)
                {
                    if (block.Files != null)
                    {
                        foreach (var file in block.Files)
                        {
                            CacheOpen(file);
                        }
                    }
                    block.CacheFlag = true;
                }
            }
        }

        public void ClearLookAhead(global::DalraDor.Script.LabelBlocks labelBlock)
        {
            // Calls StepLabel(1) until it returns false, taking CurrentBlock after each step.
            // Blocks marked by LookAhead have their files closed and their mark cleared, so a
            // later LookAhead opens them again.
            while (labelBlock.StepLabel(1))
            {
                global::DalraDor.Script.LabelBlocks.Block block;
                block = labelBlock.CurrentBlock;
                if (block.CacheFlag != false)
                {
                    if (block.Files != null)
                    {
                        foreach (var file in block.Files)
                        {
                            CacheClose(file);
                        }
                    }
                    block.CacheFlag = false;
                }
            }
        }
    }
}
