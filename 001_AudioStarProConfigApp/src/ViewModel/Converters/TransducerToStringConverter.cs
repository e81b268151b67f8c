using Ixtador.Wpf;

using ShelbyConfigData;
using System.Collections.Generic;

namespace AudioStarProConfigApp.ViewModel.Converters
{
    /// <summary>
    /// Converts OutputType values to display text. All lookup behaviour comes from
    /// MappedConversion; this type only fixes the key and value types.
    /// </summary>
    class TransducerToStringConverter : MappedConversion<OutputType, string>
    {
    }

    // Makes support class for the adjoining converter.
    public class TransducerToStringItem : MappedConversion<OutputType, string>.ItemType<OutputType, string>
    {
        /// <summary>
        /// Public setters let each entry be filled in after the parameterless constructor runs.
        /// </summary>
        public override OutputType Key { get; set; }
        public override string Value { get; set; }

        // added a default constructor, because it's required for serialization purpose.
        public TransducerToStringItem() { }
    }

    // Support class for the adjoining converter. This has to be here.  Can't
    // put it in the Generic MappedConversion<K,V>.cs file.
    public class TransducerToStringMap : List<TransducerToStringItem>
    {
        // Empty constructor that has to be here because how this class is
        // instantiated when it is set up as the information for the converter.
    }
}
