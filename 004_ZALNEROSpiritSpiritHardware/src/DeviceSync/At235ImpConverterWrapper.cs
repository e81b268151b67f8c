/*
 * Passes a session element on to ImpSessionConverter.Convert and returns its result, but returns
 * null at once when the element is null.
 */
using System;
using System.Xml;
using ZALNERO.Common.XmlTools;

namespace ZALNERO.Spirit.SpiritHardware.DeviceSync
{
    public static class At235ImpConverterWrapper
    {
        public static XmlElement Convert(XmlElement input)
        {
            if (input == null) return null;
            return ImpSessionConverter.Convert(input);
        }
    }
}
