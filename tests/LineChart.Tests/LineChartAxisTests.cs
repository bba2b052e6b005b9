/*
 * Checks how an axis turns a pixel offset into a value, which depends on the direction its
 * collection gives it. Also checks that the event lock holds back and merges PropertyChanged
 * notifications until the outermost lock ends.
 */
using System.Collections.Generic;
using PELBEZA.Controls.LineChart;
using Xunit;

namespace LineChart.Tests
{
  public class LineChartAxisTests
  {
    /// <summary>
    /// The throwaway collection only serves to set the axis direction.
    /// </summary>
    private static LineChartAxis AddTo(AxisDirection direction)
    {
      LineChartAxis jAxis = new LineChartAxis();
      jAxis.Minimum = 0;
      jAxis.Maximum = 10;
      new LineChartAxisCollection(direction).Add(jAxis);
      return jAxis;
    }

    [Fact]
    public void ConvertToValuePoint_FollowsTheDirectionTheCollectionGives()
    {
      LineChartAxis jHorizontal = AddTo(AxisDirection.Horizontal);
      LineChartAxis jVertical = AddTo(AxisDirection.Vertical);

      // 50 of 200 pixels is a quarter of the 0 to 10 range, giving 2.5 horizontally; vertically
      // pixel 0 maps to the maximum, so 50 gives 10 − 2.5 = 7.5. An axis in no collection gives
      // NaN.
      Assert.Equal(2.5, jHorizontal.ConvertToValuePoint(50, 200));
      Assert.Equal(7.5, jVertical.ConvertToValuePoint(50, 200));
      Assert.Equal(10, jVertical.ConvertToValuePoint(0, 200));
      Assert.True(double.IsNaN(new LineChartAxis().ConvertToValuePoint(50, 200)));
    }

    [Fact]
    public void EventLock_SendsEachPropertyOnceWhenTheLastLockEnds()
    {
      LineChartAxis jAxis = new LineChartAxis();
      List<string> jNames = new List<string>();
      jAxis.PropertyChanged += (sender, e) => jNames.Add(e.PropertyName);

      jAxis.BeginEventLock();
      jAxis.BeginEventLock();
      jAxis.Minimum = 1;
      jAxis.Maximum = 5;
      jAxis.Minimum = 2;
      jAxis.EndEventLock();
      Assert.Empty(jNames);

      // Only this outer End sends the events, with Minimum sent once despite two sets, in
      // first-change order.
      jAxis.EndEventLock();
      Assert.Equal(new[] { "Minimum", "Maximum" }, jNames);
    }

    [Fact]
    public void EventLock_AnExtraEndDoesNotBreakTheNextLock()
    {
      LineChartAxis jAxis = new LineChartAxis();
      List<string> jNames = new List<string>();
      jAxis.PropertyChanged += (sender, e) => jNames.Add(e.PropertyName);

      // This End has no matching Begin, yet the single Begin after it must still lock.
      jAxis.EndEventLock();
      jAxis.BeginEventLock();
      jAxis.Caption = "X";
      Assert.True(jAxis.IsEventLocked);
      Assert.Empty(jNames);

      jAxis.EndEventLock();
      Assert.Equal(new[] { "Caption" }, jNames);
    }
  }
}
