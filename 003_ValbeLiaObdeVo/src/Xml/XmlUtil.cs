using System;
using System.Xml;
using System.Xml.Linq;
using ValbeLia.ObdeVo.Domain.ModelProperties;

namespace ValbeLia.ObdeVo.Xml
{
    /// <summary>
    /// Reads values from XML attributes; a missing attribute gives no value.
    /// </summary>
    public static class XmlUtil
    {
        /// <summary>
        /// The attribute's text, or null when the attribute is missing.
        /// </summary>
        public static string ToString(XAttribute attribute)
        {
            return attribute?.Value;
        }

        /// <summary>
        /// The gender whose moniker is the attribute's text, or the default gender when the
        /// attribute is missing or names none.
        /// </summary>
        public static Gender ToGender(XAttribute attribute)
        {
            return Gender.FromMoniker(ToString(attribute)) ?? Gender.DefaultValue;
        }

        /// <summary>
        /// The date written in the attribute, or null when the attribute is missing.
        /// </summary>
        public static DateTime? ToDateTime(XAttribute attribute)
        {
            var value = ToString(attribute);
            return value == null
                ? (DateTime?)null
                : XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind);
        }
    }
}
