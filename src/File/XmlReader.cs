using System.Collections.Generic;
using System.Xml;

namespace DalraDor.File
{
    /// <summary>
    /// Reads values from an XML config. A path names nested elements below the root element; a
    /// value is the element's text.
    /// </summary>
    public class XmlReader
    {
        XmlElement root;

        /// <summary>
        /// Parses the text; with no root element of that name, every path is missing.
        /// </summary>
        public XmlReader(string xml, string rootName)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            if (document.DocumentElement != null && document.DocumentElement.Name == rootName)
            {
                root = document.DocumentElement;
            }
        }

        XmlElement Find(IEnumerable<string> path)
        {
            XmlElement element = root;
            foreach (string name in path)
            {
                if (element == null)
                {
                    return null;
                }
                element = element[name];
            }
            return element;
        }

        public bool IsExistTag(IEnumerable<string> path)
        {
            return Find(path) != null;
        }

        /// <summary>
        /// The names of the child elements at a "/"-separated path; "" is the root.
        /// </summary>
        public List<string> GetChildTag(string path)
        {
            var tags = new List<string>();
            XmlElement element = Find(path.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries));
            if (element != null)
            {
                foreach (XmlNode node in element.ChildNodes)
                {
                    if (node is XmlElement)
                    {
                        tags.Add(node.Name);
                    }
                }
            }
            return tags;
        }

        public string GetString(IEnumerable<string> path, string defaultValue)
        {
            XmlElement element = Find(path);
            return element == null ? defaultValue : element.InnerText.Trim();
        }

        /// <summary>
        /// The default when the element is missing or is no integer.
        /// </summary>
        public int GetInt(IEnumerable<string> path, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(path, null), out value) ? value : defaultValue;
        }

        /// <summary>
        /// 0/1/true/false; the default for anything else.
        /// </summary>
        public bool GetBool(IEnumerable<string> path, bool defaultValue)
        {
            switch (GetString(path, null)?.ToLowerInvariant())
            {
                case "1":
                case "true":
                    return true;
                case "0":
                case "false":
                    return false;
                default:
                    return defaultValue;
            }
        }
    }
}
