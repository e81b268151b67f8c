/*
 * Turns a login policy value into a localized description for display in WPF bindings, with the
 * no-login text as the fallback.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using GsiConfigurationResources.Properties;
using ShelbyConfigData;

namespace AudioStarProConfigApp.ViewModel.Converters
{
  [ValueConversion(typeof(LoginPolicyEnum), typeof(string))]
  public class LoginTypeToStringConverter : IValueConverter
  {
    public object Convert(
      object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
    {
      // Parsing the value's text, ignoring case, accepts both enum values and names such as
      // "examinerproctor"; text that doesn't parse shows the no-login text.
      if (!Enum.TryParse(
            value.ToString(),
            true,
            out LoginPolicyEnum enumValue))
        return Resources.Text_NoLoginRequired;

      switch (enumValue)
      {
        case LoginPolicyEnum.None:
          return Resources.Text_NoLoginRequired;
        case LoginPolicyEnum.ExaminerProctor:
          return Resources.Text_ExaminerNameRequired;
        case LoginPolicyEnum.ExaminerProctorPassword:
          return Resources.Text_ExaminerNamePasswordReq;
      }
      // Reached when parsing succeeds on a value outside these cases, such as the numeric string
      // "7".
      return Resources.Text_NoLoginRequired;
    }

    public object ConvertBack(
      object value,
      Type targetType,
      object parameter,
      CultureInfo culture)
      => !(bool)value;
  }
}
