/*
 * Converts a Color to a SolidColorBrush for WPF bindings and back, falling back to transparent
 * when the value has another type.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace PELBEZA.Controls.LineChart.Converters
{
  [ValueConversion(typeof(System.Windows.Media.Color), typeof(System.Windows.Media.Brush))]
  public class ColorToBrushConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Each call creates a new brush, so two conversions of the same color give distinct
      // instances.
      if(value is System.Windows.Media.Color)
        return new System.Windows.Media.SolidColorBrush((Color)value);
      else
        return System.Windows.Media.Brushes.Transparent;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Only a SolidColorBrush has a single color to return; null and every other brush type map
      // back to Colors.Transparent.
      if(value is System.Windows.Media.SolidColorBrush)
        return ((System.Windows.Media.SolidColorBrush)value).Color;
      else
        return Colors.Transparent;
    }

    #endregion
  }
}
