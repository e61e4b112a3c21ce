using System;
using System.Collections.Generic;
using System.IO;

namespace DalraDor.File
{
    /// <summary>
    /// Finds the game's data files. The data root holds loose files: OpenPackages records the
    /// folder to search and mounts no package.
    /// </summary>
    public class PackageManager : SingletonClass<PackageManager>
    {
        /// <summary>
        /// The data root given at start.
        /// </summary>
        public static string CurrentDataPath { get; private set; }

        /// <summary>
        /// Folders searched by SearchFile, the first opened first.
        /// </summary>
        List<string> folders = new List<string>();

        /// <summary>
        /// Records the data root before anything is opened.
        /// </summary>
        public static void InitializeInstance(string currentDataPath)
        {
            CurrentDataPath = currentDataPath;
        }

        /// <summary>
        /// Records folder as a place to search. No package format or cipher exists, so the
        /// package name and the key name open nothing.
        /// </summary>
        public void OpenPackages(string packageName, string folder, string keyName)
        {
            if (!folders.Contains(folder))
            {
                folders.Add(folder);
            }
        }

        /// <summary>
        /// Returns the file at the path relative to an opened folder, or null when no folder holds
        /// it. With ignoreCase, each part of the path matches without case.
        /// </summary>
        public File SearchFile(string path, bool ignoreCase)
        {
            foreach (string folder in folders)
            {
                string fullPath = FindPath(folder, path, ignoreCase);
                if (fullPath != null)
                {
                    return new File(fullPath);
                }
            }
            return null;
        }

        static string FindPath(string folder, string path, bool ignoreCase)
        {
            string fullPath = Path.Combine(folder, path);
            if (System.IO.File.Exists(fullPath))
            {
                return fullPath;
            }
            if (!ignoreCase)
            {
                return null;
            }

            // Walks the path one part at a time, matching each entry of the folder without case.
            string current = folder;
            string[] parts = path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < parts.Length; i++)
            {
                if (!Directory.Exists(current))
                {
                    return null;
                }
                bool last = i == parts.Length - 1;
                string found = null;
                IEnumerable<string> entries = last ? Directory.EnumerateFiles(current) : Directory.EnumerateDirectories(current);
                foreach (string entry in entries)
                {
                    if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        found = entry;
                        break;
                    }
                }
                if (found == null)
                {
                    return null;
                }
                current = found;
            }
            return parts.Length > 0 ? current : null;
        }
    }
}
