using Ixtador.Wpf;

using ShelbyConfigData;
using System.Collections.Generic;

namespace AudioStarProConfigApp.ViewModel.Converters
{
    /// <summary>
    /// Converts InputType values to display text. All lookup behaviour comes from MappedConversion;
    /// this type only fixes the key and value types.
    /// </summary>
    class InputTypeToStringConverter : MappedConversion<InputType, string>
    {
    }

    // Makes support class for the adjoining converter.
    public class InputTypeToStringItem : MappedConversion<InputType, string>.ItemType<InputType, string>
    {
        /// <summary>
        /// Public setters let each entry be filled in after the parameterless constructor runs.
        /// </summary>
        public override InputType Key { get; set; }
        public override string Value { get; set; }

        // added a default constructor, because it's required for serialization purpose.
        public InputTypeToStringItem() { }
    }

    // Support class for the adjoining converter. This has to be here.  Can't
    // put it in the Generic MappedConversion<K,V>.cs file.
    public class InputTypeToStringMap : List<InputTypeToStringItem>
    {
        // Empty constructor that has to be here because how this class is
        // instantiated when it is set up as the information for the converter.
    }
}
