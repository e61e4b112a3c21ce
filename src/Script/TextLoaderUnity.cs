/*
 * Lets the script text loader read through the shared FileManager: Load returns a file's text by
 * tag and name, and GetFileNames lists the names under a tag.
 */
using DalraDor.File;

namespace DalraDor.Script
{
    class TextLoaderUnity : TextLoader
    {
        FileManager fileManager;

        public TextLoaderUnity()
        {
            fileManager = SingletonClass<FileManager>.Instance;
        }
        public override string Load(string tagName, string fileName)
        {
            return fileManager.ReadString(tagName, fileName);
        }

        public override System.Collections.Generic.IEnumerable<string> GetFileNames(string tagName)
        {
            return fileManager.GetFileNames(tagName);
        }
    }
}
