using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.ObdeVo.Xml
{
    /// <summary>
    /// Writes an object to an XML element: simple values as attributes, in the invariant culture,
    /// and each list as a child element holding one element per object, marked with its type.
    /// </summary>
    public class XmlObjectSerializer : ISerializer
    {
        /// <summary>
        /// The attribute naming the type of an object in a list, which is read back through the
        /// type's constructor taking an <see cref="IObjectSource"/>.
        /// </summary>
        public const string ObjectTypeAttributeName = "ObjectType";

        public XmlObjectSerializer()
        {
            Element = new XElement("Object");
        }

        /// <summary>
        /// The element written so far.
        /// </summary>
        public XElement Element { get; }

        public string Name
        {
            set { Element.Name = value; }
        }

        public void Write(string name, object value)
        {
            if (value == null)
            {
                return;
            }

            var list = value as IEnumerable;
            if (list != null && !(value is string))
            {
                Element.Add(new XElement(name, list.Cast<ISerializable>().Select(ToElement)));
                return;
            }

            Element.SetAttributeValue(name, ToText(value));
        }

        private static XElement ToElement(ISerializable value)
        {
            var serializer = new XmlObjectSerializer();
            value.Serialize(serializer);
            var type = value.GetType();
            serializer.Element.SetAttributeValue(ObjectTypeAttributeName, type.FullName + ", " + type.Assembly.GetName().Name);
            return serializer.Element;
        }

        private static string ToText(object value)
        {
            if (value is DateTime)
            {
                return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            }

            var formattable = value as IFormattable;
            return formattable == null
                ? value.ToString()
                : formattable.ToString(value is double ? "R" : null, CultureInfo.InvariantCulture);
        }
    }
}
