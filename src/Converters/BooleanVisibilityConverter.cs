/*
 * Converts between bool and Visibility for WPF bindings: only a boxed true yields Visible, and
 * anything else, including null or a non-bool value, yields Collapsed.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace PELBEZA.Controls.LineChart.Converters
{
  [ValueConversion(typeof(bool), typeof(Visibility))]
  public class BooleanVisibilityConverter : IValueConverter
  {
    #region IValueConverter Member

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is bool)
      {
        bool val = (bool)value;
        
        if(val)
          return Visibility.Visible;
      }

      return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is Visibility)
      {
        Visibility val = (Visibility)value;

        if (val == Visibility.Visible)
          return true;
      }

      // Both Hidden and Collapsed map back to false, as does any value that is not a Visibility.
      return false;
    }

    #endregion
  }
}
