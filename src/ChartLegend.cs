/*
 * Provides a templated control that holds a LineChart in its ChartSource dependency property and
 * reports each change of that property through a virtual hook.
 */
using System.Windows;
using System.Windows.Controls;

namespace PELBEZA.Controls.LineChart
{
  /// <summary>
  /// Shows created axes for the assigned line chart.
  /// </summary>
  public class ChartLegend : Control
  {
    #region Public Fields
    /// <summary>
    /// Gets the assigned <see cref="LineChart"/> instance.
    /// </summary>
    public static readonly DependencyProperty ChartSourceProperty;
    #endregion

    #region Constructors
    static ChartLegend()
    {
      ChartSourceProperty = DependencyProperty.Register("ChartSource", typeof(LineChart), typeof(ChartLegend), new FrameworkPropertyMetadata(null, OnLineChartChanged));

      // Keying the default style on this type, instead of the Control base, lets a theme supply
      // the template for this control.
      DefaultStyleKeyProperty.OverrideMetadata(typeof(ChartLegend), new FrameworkPropertyMetadata(typeof(ChartLegend)));
    }

    private static void OnLineChartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ChartLegend sender = (ChartLegend)d;

      sender.OnLineChartChanged();
    }
    #endregion

    #region Public Properties
    public LineChart ChartSource
    {
      get { return (LineChart)GetValue(ChartSourceProperty); }
      set { SetValue(ChartSourceProperty, value); }
    } 
    #endregion

    /// <summary>
    /// Empty here; the static callback calls it after each change of ChartSource, so a derived
    /// class overrides it to react.
    /// </summary>
    protected virtual void OnLineChartChanged()
    { }
  }
}
