/*
 * Tests that the axis collection writes its own direction onto axes it takes in, resets that
 * direction on removal, and raises CollectionChanged with the right indexes. xUnit builds a new
 * instance for each test, so each test starts with an empty vertical collection whose events are
 * recorded in order.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using PELBEZA.Controls.LineChart;
using Xunit;

namespace LineChart.Tests
{
  public class LineChartAxisCollectionTests
  {
    private readonly LineChartAxisCollection pCollection = new LineChartAxisCollection(AxisDirection.Vertical);
    private readonly List<NotifyCollectionChangedEventArgs> pEvents = new List<NotifyCollectionChangedEventArgs>();

    public LineChartAxisCollectionTests()
    {
      pCollection.CollectionChanged += (sender, e) => pEvents.Add(e);
    }

    [Fact]
    public void Add_GivesTheDirectionAndRaisesAddAtTheOldCount()
    {
      pCollection.Add(new LineChartAxis());
      LineChartAxis jAxis = new LineChartAxis();

      pCollection.Add(jAxis);

      Assert.Equal(AxisDirection.Vertical, jAxis.Direction);
      // The first Add raised pEvents[0], so the second Add's event is at index 1 and must report
      // index 1, the count before that add.
      Assert.Equal(NotifyCollectionChangedAction.Add, pEvents[1].Action);
      Assert.Equal(1, pEvents[1].NewStartingIndex);
      Assert.Same(jAxis, pEvents[1].NewItems[0]);
    }

    [Fact]
    public void Remove_OfAMemberResetsItsDirectionAndRaisesRemoveAtItsIndex()
    {
      LineChartAxis jAxis = new LineChartAxis();
      pCollection.Add(new LineChartAxis());
      pCollection.Add(jAxis);
      // Dropping the two Add events leaves index 0 for the Remove under test.
      pEvents.Clear();

      Assert.True(pCollection.Remove(jAxis));

      Assert.Equal(AxisDirection.None, jAxis.Direction);
      Assert.Equal(NotifyCollectionChangedAction.Remove, pEvents[0].Action);
      Assert.Equal(1, pEvents[0].OldStartingIndex);
      Assert.Single(pCollection);
    }

    [Fact]
    public void Remove_OfANonMemberReturnsFalseAndRaisesNothing()
    {
      pCollection.Add(new LineChartAxis());
      pEvents.Clear();

      Assert.False(pCollection.Remove(new LineChartAxis()));
      Assert.Empty(pEvents);
    }

    [Fact]
    public void Clear_RaisesReset()
    {
      pCollection.Add(new LineChartAxis());

      pCollection.Clear();

      // With one axis, pEvents[1] is what Clear raised, so a Remove raised for each item would
      // fail this check.
      Assert.Equal(NotifyCollectionChangedAction.Reset, pEvents[1].Action);
      Assert.Empty(pCollection);
    }
  }
}
