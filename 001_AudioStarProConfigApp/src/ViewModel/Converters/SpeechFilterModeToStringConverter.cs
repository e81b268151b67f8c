using Ixtador.Wpf;

using ShelbyConfigData;
using System.Collections.Generic;

namespace AudioStarProConfigApp.ViewModel.Converters
{
    /// <summary>
    /// Converts SpeechFilterModeType values to display text. All lookup behaviour comes from
    /// MappedConversion; this type only fixes the key and value types.
    /// </summary>
    class SpeechFilterModeToStringConverter : MappedConversion<SpeechFilterModeType, string>
    {
    }

    // Makes support class for the adjoining converter.
    public class SpeechFilterModeToStringItem : MappedConversion<SpeechFilterModeType, string>.ItemType<SpeechFilterModeType, string>
    {
        /// <summary>
        /// Public setters let each entry be filled in after the parameterless constructor runs.
        /// </summary>
        public override SpeechFilterModeType Key { get; set; }
        public override string Value { get; set; }

        // added a default constructor, because it's required for serialization purpose.
        public SpeechFilterModeToStringItem() { }
    }

    // Support class for the adjoining converter. This has to be here.  Can't
    // put it in the Generic MappedConversion<K,V>.cs file.
    public class SpeechFilterModeToStringMap : List<SpeechFilterModeToStringItem>
    {
        // Empty constructor that has to be here because how this class is
        // instantiated when it is set up as the information for the converter.
    }
}
