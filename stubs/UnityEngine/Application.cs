// Stand-in for UnityEngine.Application and UnityEngine.RuntimePlatform: paths (set by the
// host), the platform (LinuxPlayer), the frame-rate setting, OpenURL (prints the address) and
// Quit (ends the player loop, see Player).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        LinuxPlayer = 13,
    }

    public static class Application
    {
        public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Game_Data");

        public static string persistentDataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "persistent");

        // A player's data folder is named "<productName>_Data".
        public static string productName
        {
            get
            {
                string folder = Path.GetFileName(dataPath.TrimEnd('/', '\\'));
                return folder.EndsWith("_Data") ? folder.Substring(0, folder.Length - "_Data".Length) : folder;
            }
        }

        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            Player.Quit();
        }
    }
}
