/*
 * Streams an XML file and returns the text of the first element with the given name, stopping at
 * that match without loading the whole document.
 */
using System.Xml;

namespace XmlTools
{
    public class XmlHelper
    {
        /// <summary>
        /// 用XmlTextReader读取第一个名为elementName的元素的文本，没有时返回""
        /// </summary>
        public static string GetValueByXmlTextReader(string path, string elementName)
        {
            using (XmlTextReader reader = new XmlTextReader(path))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == elementName)
                    {
                        // An empty element such as <x/> gives "". Child elements make
                        // ReadElementContentAsString throw. The name is matched against the
                        // qualified name, including any prefix.
                        return reader.IsEmptyElement ? "" : reader.ReadElementContentAsString();
                    }
                }
            }
            return "";
        }
    }
}
