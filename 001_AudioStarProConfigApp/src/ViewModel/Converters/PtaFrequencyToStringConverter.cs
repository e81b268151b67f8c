/*
 * Shows a tone frequency in hertz as short text. The seven listed frequencies get a kilohertz
 * form, any other int shows its plain number, and null shows "ERR".
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace AudioStarProConfigApp.ViewModel.Converters
{
    [ValueConversion(typeof(int), typeof(string))]
    public class PtaFrequencyToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The starting value only matters for null. For any non-null input, the switch below
            // always overwrites it.
            string result = value?.ToString() ?? "ERR";

            if (value != null)
            {
                // The unboxing cast needs a boxed int. Any other type, including a long or a
                // numeric string, throws InvalidCastException here.
                switch ((int)value)
                {
                    case 1000:
                        result = "1k";
                        break;
                    // Example: 1500 becomes "1.5k", while 1250 is not listed and falls to the
                    // default, giving "1250".
                    case 1500:
                        result = "1.5k";
                        break;
                    case 2000:
                        result = "2k";
                        break;
                    case 3000:
                        result = "3k";
                        break;
                    case 4000:
                        result = "4k";
                        break;
                    case 6000:
                        result = "6k";
                        break;
                    case 8000:
                        result = "8k";
                        break;
                    default:
                        result = value.ToString();
                        break;
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // We don't convert from strings to numbers.
            return null;
        }
    }
}
