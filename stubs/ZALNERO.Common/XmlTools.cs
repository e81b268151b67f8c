// Stands in for the ZALNERO.Common.XmlTools library: XML helpers for reading and writing
// elements, used by the session conversion.
namespace ZALNERO.Common.XmlTools
{
    using System;
    using System.Globalization;
    using System.Xml;

    public static class XmlHelper
    {
        /// <summary>
        /// The attribute's value converted to T (an enum by name), or defaultValue when it is missing.
        /// </summary>
        public static T GetAttribute<T>(XmlElement element, string name, T defaultValue)
        {
            if (element == null || !element.HasAttribute(name))
            {
                return defaultValue;
            }

            var text = element.GetAttribute(name);
            return typeof(T).IsEnum
                       ? (T)Enum.Parse(typeof(T), text)
                       : (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
        }

        public static XmlDocument Load(string path)
        {
            var document = new XmlDocument();
            document.Load(path);
            return document;
        }

        public static XmlNodeList SelectNodes(XmlNode node, string xpath)
        {
            return node.SelectNodes(xpath);
        }

        /// <summary>
        /// The first element the path selects, or null.
        /// </summary>
        public static XmlElement SelectSingleNode(XmlNode node, string xpath)
        {
            return node.SelectSingleNode(xpath) as XmlElement;
        }

        public static XmlDocument CreateDocument(string rootName)
        {
            var document = new XmlDocument();
            document.AppendChild(document.CreateElement(rootName));
            return document;
        }
    }

    public static class XmlElementExtensions
    {
        /// <summary>
        /// Appends a new child element.
        /// </summary>
        public static XmlElement AddElement(this XmlElement parent, string name)
        {
            return (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
        }

        /// <summary>
        /// The first child element with the name, appended when there is none.
        /// </summary>
        public static XmlElement AutoGetElement(this XmlElement parent, string name)
        {
            return parent[name] ?? parent.AddElement(name);
        }

        /// <summary>
        /// Sets the text of the named child element, which is made when missing.
        /// </summary>
        public static void WriteValue(this XmlElement parent, string name, string value)
        {
            parent.AutoGetElement(name).InnerText = value;
        }

        public static void WriteValue(this XmlElement parent, string name, int value)
        {
            parent.WriteValue(name, XmlConvert.ToString(value));
        }

        /// <summary>
        /// Removes the node from its parent; a null node is left alone.
        /// </summary>
        public static void Remove(this XmlNode node)
        {
            node?.ParentNode?.RemoveChild(node);
        }
    }
}
