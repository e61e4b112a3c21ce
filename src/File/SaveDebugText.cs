/*
 * Builds multi-line debug text in which each added line starts with two spaces per indent level.
 * Callers raise and lower the level around nested content, and the level never drops below zero.
 */
using System.Text;

namespace DalraDor.File
{
    /// <summary>
    /// Indented text that describes the contents of a save.
    /// </summary>
    public class SaveDebugText
    {
        StringBuilder text = new StringBuilder();

        int indent;

        public void Add(string line)
        {
            // At indent 3, six spaces come before the line, and every line ends with a bare '\n'.
            text.Append(' ', indent * 2).Append(line).Append('\n');
        }

        public void IncrementIndent()
        {
            indent++;
        }

        public void DecrementIndent()
        {
            if (indent > 0)
            {
                indent--;
            }
        }

        public override string ToString()
        {
            return text.ToString();
        }
    }
}
