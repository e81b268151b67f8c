using System;
using System.Linq;
using System.Windows.Data;

namespace AudioStarProConfigApp.ViewModel.Converters
{
    [ValueConversion(typeof(string), typeof(bool))]
    public class TextLengthValidateConverter : IMultiValueConverter
    {
        // This converter takes as input the text value of the textbox, the minimum length and the max accepted length and returns whether the field of the textbox validates or not (true or false)
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If there are no values, it's not valid
            if (!values.Any())
            {
                return false;
            }

            // Only a string in the first slot counts. Any other type becomes null and fails, and
            // empty text fails even when the minimum is 0.
            var parameterText = values[0] as string;
            // If the text is there, but is empty, return false as it's not valid
            if (string.IsNullOrEmpty(parameterText))
            {
                return false;
            }

            // If there is no first parameter, or it's not convertible to an integer from a string, it's not valid
            int minLength;
            // The minimum is parsed from its ToString text, so it may be bound as either a number
            // or a numeric string.
            if (values.Length <= 1 || !Int32.TryParse(values[1].ToString(), out minLength))
            {
                return false;
            }

            // If there is no other parameters the control is valid only if the length is greater than the minimum required length, otherwise
            // there is a max length as well...
            string passedText = parameterText.Trim();

            // Lengths are measured after Trim, so whitespace-only text passes the empty check
            // above but trims to length 0.
            int maxLength;
            // A maximum that is absent or doesn't parse is ignored rather than failing validation.
            // With min 2 and max 5, " ab " passes and "abcdef" fails.
            if (values.Length > 2 && Int32.TryParse(values[2].ToString(), out maxLength))
            {
                if (passedText.Length >= minLength && passedText.Length <= maxLength)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return (passedText.Length >= minLength);
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // We don't convert back - thows an exception.
            throw new NotImplementedException();
        }
    }
}
