/*
 * Builds a WPF window in code: a line chart with one sine series, a legend bound to that chart and
 * a button that starts a horizontal range selection, all stacked in a dock panel. The window then
 * runs under a new Application.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PELBEZA.Controls.LineChart;

namespace LineChartExample
{
  /// <summary>
  /// Shows a sine wave in a LineChart beside its legend; the button starts a horizontal zoom.
  /// </summary>
  public static class Program
  {
    /// <summary>
    /// WPF windows and the Application must be created on a single-threaded apartment thread.
    /// </summary>
    [STAThread]
    public static void Main()
    {
      LineChart chart = new LineChart();
      chart.SelectedHorizontalAxis.SizeOptions = LineChartAxisScaleOption.AutoEnlargement;
      chart.SelectedVerticalAxis.SizeOptions = LineChartAxisScaleOption.AutoEnlargement;

      LineChartItem jSine = new LineChartItem();
      jSine.Name = "Sine";
      jSine.LineColor = Colors.Blue;
      chart.Items.Add(jSine);

      Point[] jPoints = new Point[400];
      // x runs from 0 to 19.95 in steps of 0.05, about three periods of the sine; i = 20 gives the
      // point (1.0, sin 1 ≈ 0.841).
      for (int i = 0; i < jPoints.Length; i++)
        jPoints[i] = new Point(i / 20.0, Math.Sin(i / 20.0));
      jSine.AddRange(jPoints);

      ChartLegend jLegend = new ChartLegend();
      jLegend.ChartSource = chart;
      DockPanel.SetDock(jLegend, Dock.Top);

      // After the click, a left-to-right drag over the plot zooms the horizontal axis.
      Button jZoom = new Button();
      jZoom.Content = "Zoom: drag over the plot from left to right";
      jZoom.Click += (sender, e) => chart.SelectHorizontalAxisRange(chart.SelectedHorizontalAxis);
      DockPanel.SetDock(jZoom, Dock.Top);

      DockPanel jPanel = new DockPanel();
      jPanel.Children.Add(jLegend);
      jPanel.Children.Add(jZoom);
      // Because it is added last, the chart fills the space left below the two top-docked
      // children, since a DockPanel fills its last child by default.
      jPanel.Children.Add(chart);

      Window jWindow = new Window();
      jWindow.Title = "LineChart example";
      jWindow.Width = 800;
      jWindow.Height = 600;
      jWindow.Content = jPanel;

      new Application().Run(jWindow);
    }
  }
}
