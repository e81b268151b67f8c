using Ixtador.Wpf;

using ShelbyConfigData;
using System.Collections.Generic;

namespace AudioStarProConfigApp.ViewModel.Converters
{
    /// <summary>
    /// Converts PrinterProtocolType values to display text. All lookup behaviour comes from
    /// MappedConversion; this type only fixes the key and value types.
    /// </summary>
    class ProtocolToStringConverter : MappedConversion<PrinterProtocolType, string>
    {
    }

    // Makes support class for the adjoining converter.
    public class ProtocolToStringItem : MappedConversion<PrinterProtocolType, string>.ItemType<PrinterProtocolType, string>
    {
        /// <summary>
        /// Public setters let each entry be filled in after the parameterless constructor runs.
        /// </summary>
        public override PrinterProtocolType Key { get; set; }
        public override string Value { get; set; }

        // added a default constructor, because it's required for serialization purpose.
        public ProtocolToStringItem() { }
    }

    // Support class for the adjoining converter. This has to be here.  Can't
    // put it in the Generic MappedConversion<K,V>.cs file.
    public class ProtocolToStringMap : List<ProtocolToStringItem>
    {
        // Empty constructor that has to be here because how this class is
        // instantiated when it is set up as the information for the converter.
    }
}
