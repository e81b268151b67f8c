/*
 * Turns a list's item count into whether a button is enabled. The result is true only when the
 * bound value is an int greater than zero, and false for null, zero or negative counts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace AudioStarProConfigApp.ViewModel.Converters
{
    [ValueConversion(typeof(int), typeof(bool))]
    public class ClearListButtonEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;
            if (value != null)
            {
                // A value that is not an int, such as a string or a long, becomes 0 through
                // GetValueOrDefault. It gives false instead of throwing.
                int count = (value as int?).GetValueOrDefault();
                result = count > 0;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // We don't convert back - thows an exception.
            throw new NotImplementedException();
        }
    }
}
