/*
 * Reads back the element form written by XmlObjectSerializer. A simple value comes from the
 * attribute of its name and is parsed by its target type. A List<> value comes from the child
 * element of its name, with one object per grandchild. Each such object is built by loading the
 * type named in its ObjectType attribute and calling that type's constructor with a new
 * XmlObjectSource over the object's own element, so nested objects read themselves the same way.
 * When the name has neither an attribute nor a child element, Choose returns false and leaves the
 * default value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ValbeLia.ObdeVo.Framework;
using ValbeLia.ObdeVo.Util;

namespace ValbeLia.ObdeVo.Xml
{
    /// <summary>
    /// Reads an object from an XML element written by <see cref="XmlObjectSerializer"/>.
    /// </summary>
    public class XmlObjectSource : IObjectSource
    {
        private readonly XElement element;

        public XmlObjectSource(XElement element)
        {
            this.element = ArgumentUtil.VerifyMandatoryArgument(element, nameof(element));
        }

        public bool Choose<T>(string name, out T value)
        {
            value = default(T);
            var type = typeof(T);
            // Only a closed List<T> goes this way; any other type, such as an array, takes the
            // attribute path.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var listElement = this.element.Element(name);
                if (listElement == null)
                {
                    return false;
                }

                // The list is created as the requested List<T>, so an item of another type makes
                // IList.Add throw.
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in listElement.Elements())
                {
                    list.Add(CreateObject(item));
                }

                value = (T)list;
                return true;
            }

            var attribute = this.element.Attribute(name);
            if (attribute == null)
            {
                return false;
            }

            value = (T)FromText(attribute.Value, type);
            return true;
        }

        public List<T> ChooseAll<T>()
        {
            // Only direct children are scanned, and the type test runs first, so objects of other
            // types are never constructed.
            return this.element.Elements()
                .Where(x => x.Attribute(XmlObjectSerializer.ObjectTypeAttributeName) != null && typeof(T).IsAssignableFrom(ObjectType(x)))
                .Select(x => (T)CreateObject(x))
                .ToList();
        }

        private static Type ObjectType(XElement objectElement)
        {
            // Passing true makes an unloadable type name throw instead of giving null.
            return Type.GetType(objectElement.Attribute(XmlObjectSerializer.ObjectTypeAttributeName).Value, true);
        }

        private static object CreateObject(XElement objectElement)
        {
            return Activator.CreateInstance(ObjectType(objectElement), new XmlObjectSource(objectElement));
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(string))
            {
                return text;
            }

            // DateTime and enums must be handled before the IConvertible branch, which also
            // matches them. DateTime keeps its round-trip form, and Convert.ChangeType cannot turn
            // a string into an enum.
            if (type == typeof(DateTime))
            {
                return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            }

            if (type == typeof(Guid))
            {
                return new Guid(text);
            }

            if (type.IsEnum)
            {
                return Enum.Parse(type, text);
            }

            if (typeof(IConvertible).IsAssignableFrom(type))
            {
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }

            // A text type such as ShortText is made from its text.
            return Activator.CreateInstance(type, text);
        }
    }
}
