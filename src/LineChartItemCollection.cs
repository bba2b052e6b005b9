using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;


namespace PELBEZA.Controls.LineChart
{
  /// <summary>
  /// Consists of LineChartItems. Used by the LineChart to draw all added items.
  /// </summary>
  public class LineChartItemCollection : ICollection<LineChartItem>, INotifyCollectionChanged, INotifyPropertyChanged
  {
    #region Events
    /// <summary>
    /// Occurs when the collection changes.
    /// </summary>
    public event NotifyCollectionChangedEventHandler CollectionChanged = null;

    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged = null;
    #endregion

    #region Constructors
    /// <summary>
    /// Only the chart itself creates the collection, so every item added here can be bound to a
    /// parent chart and its axes.
    /// </summary>
    internal LineChartItemCollection(LineChart parent)
    {
      Parent = parent;
    }
    #endregion


    #region Properties
    /// <summary>
    /// Returns the LineChartItem at the specified index in the LineChartItemCollection.
    /// </summary>
    /// <param name="Index">The zero-based index of the item to return</param>
    /// <returns>the LineChartItem at the specified index in the LineChartItemCollection</returns>
    public LineChartItem this[int Index]
    {
      get { return pItems[Index]; }
    }

    /// <summary>
    /// Gets count of LineChartItems in the collection.
    /// </summary>
    public int Count
    {
      get { return pItems.Count; }
    }

    /// <summary>
    /// Returns a boolean value whether the collection is readonly or not.
    /// </summary>
    /// <returns>true if the collection is read-only, false if the collection is not read-only</returns>
    public bool IsReadOnly
    {
      get { return false; }
    }

    /// <summary>
    /// Returns the parent LineChart of the collection.
    /// </summary>
    public LineChart Parent { get; private set; }
    #endregion


    #region Public methods
    /// <summary>
    /// Adds a LineChartItem to the collection.
    /// </summary>
    /// <param name="item">The LineChartItem to add to the end of the LineChartItemCollection</param>
    public void Add(LineChartItem item)
    {
      // The count is read before adding, so it is the zero-based index the new item ends up at, as
      // the Add notification needs.
      int newStartingIndex = pItems.Count;

      // Items added without explicit axes take whichever axes the chart has selected at this
      // moment; changing the selection later does not move items already added.
      item.HorizontalAxis = Parent.SelectedHorizontalAxis;
      item.VerticalAxis = Parent.SelectedVerticalAxis;
      item.LineChart = Parent;

      pItems.Add(item);
      OnCollectionChanged(NotifyCollectionChangedAction.Add, item, newStartingIndex);
    }

    /// <summary>
    /// Adds a LineChartItem to the collection and sets its axes.
    /// </summary>
    /// <param name="item">The LineChartItem to add to the end of the LineChartItemCollection</param>
    /// <param name="horizontalAxis">The LineChartAxis that is used on the X-axis</param>
    /// <param name="verticalAxis">The LineChartAxis that is used on the Y-axis</param>
    public void Add(LineChartItem item, LineChartAxis horizontalAxis, LineChartAxis verticalAxis)
    {
      // The count is read before adding, so it is the zero-based index the new item ends up at, as
      // the Add notification needs.
      int newStartingIndex = pItems.Count;

      item.HorizontalAxis = horizontalAxis;
      item.VerticalAxis = verticalAxis;
      // The item is linked to the chart before it is stored and before listeners hear of it, so
      // handlers already see a fully set-up item.
      item.LineChart = Parent;

      pItems.Add(item);
      OnCollectionChanged(NotifyCollectionChangedAction.Add, item, newStartingIndex);
    }

    /// <summary>
    /// Removes all LineChartItem from the collection.
    /// </summary>
    public void Clear()
    {
      pItems.Clear();
      // Clear raises Reset without the removed items, and unlike Remove it leaves each item's
      // LineChart reference in place.
      OnCollectionChanged(NotifyCollectionChangedAction.Reset);
    }

    /// <summary>
    /// Returns a boolean value whether a certain LineChartItem is in the collection or not.
    /// </summary>
    /// <param name="item">The LineChartItem to locate in the LineChartItemCollection</param>
    /// <returns>true if item is found in the LineChartItemCollection; otherwise, false.</returns>
    public bool Contains(LineChartItem item)
    {
      return pItems.Contains(item);
    }

    /// <summary>
    /// Copies all LineChartItem in the collection to a compatible one dimensional <see cref="System.Array"/>, starting
    /// at the specified index of the array.
    /// </summary>
    /// <param name="array">The one-dimensional Array that is the destination of the elements copied from the collection</param>
    /// <param name="arrayIndex">The zero-based index in array at which copying begins</param>
    public void CopyTo(LineChartItem[] array, int arrayIndex)
    {
      pItems.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// Removes the specified LineChartItem from the collection.
    /// </summary>
    /// <param name="item">The LineChartItem to remove from the LineChartItemCollection</param>
    /// <returns>true if item is successfully removed from the collection; otherwise, false</returns>
    public bool Remove(LineChartItem item)
    {
      int oldStartingIndex;
      bool isRemoved = false;
      
      // The index must be taken before removal, because the Remove notification reports where the
      // item used to be.
      oldStartingIndex = pItems.IndexOf(item);

      // A missing or duplicate-free lookup failure returns false without raising any event.
      if(oldStartingIndex >= 0)
      {
        isRemoved = pItems.Remove(item);

        if (isRemoved)
        {
          // Listeners are told of the removal while the item still points to the chart; the link
          // is cut only afterwards.
          OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, oldStartingIndex);
          item.LineChart = null;
        }
      }

      return isRemoved;
    }
    #endregion

    #region Region IEnumrable<LineChartItem> Members
    /// <summary>
    /// Returns an enumerator that can iterate through the LineChartItemCollection.
    /// </summary>
    /// <returns>
    /// A <see cref="IEnumerator&lt;LineChartItem&gt;"/> for LineChartItemCollection.
    /// </returns>
    public IEnumerator<LineChartItem> GetEnumerator()
    {
      return pItems.GetEnumerator();
    }
    #endregion

    #region Region IEnumerable Members
    /// <summary>
    /// Returns an enumerator that can iterate through the LineChartItemCollection.
    /// </summary>
    /// <returns>
    /// A <see cref="System.Collections.IEnumerator"/> for LineChartItemCollection.
    /// </returns>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return pItems.GetEnumerator();
    }
    #endregion

    #region Private variables
    private readonly List<LineChartItem> pItems = new List<LineChartItem>();
    #endregion

    #region Private Event Handler
    /// <summary>
    /// These overloads mirror the NotifyCollectionChangedEventArgs constructors; each only raises
    /// when a handler is attached.
    /// </summary>
    private void OnCollectionChanged(NotifyCollectionChangedAction action, System.Collections.IList newItems, System.Collections.IList oldItems)
    {
      if(CollectionChanged != null)
        CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, newItems, oldItems));
    }

    private void OnCollectionChanged(NotifyCollectionChangedAction action, object changedItem, int index)
    {
      if(CollectionChanged != null)
        CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, changedItem, index));
    }

    private void OnCollectionChanged(NotifyCollectionChangedAction action, System.Collections.IList changedItems, int startIndex)
    {
      if(CollectionChanged != null)
        CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, changedItems, startIndex));
    }

    private void OnCollectionChanged(NotifyCollectionChangedAction action, object changedItem)
    {
      if(CollectionChanged != null)
        CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, changedItem));
    }
    
    private void OnCollectionChanged(NotifyCollectionChangedAction action)
    {
      if(CollectionChanged != null)
        CollectionChanged(this, new NotifyCollectionChangedEventArgs(action));
    }

    /// <summary>
    /// PropertyChanged is declared for binding, but no member of this class raises it, so Count
    /// changes are seen only through CollectionChanged.
    /// </summary>
    private void OnPropertyChanged(string name)
    {
      if(PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(name));
    }
    #endregion
  }
}
