/*
 * Holds the line chart axes that share one direction and keeps each axis's Direction in step with
 * membership: Add stamps the axis with the collection's direction, and Remove sets it back to
 * None. Add, Remove and Clear each raise CollectionChanged, so listeners can follow changes to the
 * backing list. Items can be added only at the end and read by position, with no insert or
 * replace.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace PELBEZA.Controls.LineChart
{
    public class LineChartAxisCollection :
        ICollection<LineChartAxis>,
        INotifyCollectionChanged,
        INotifyPropertyChanged
    {
        /// <summary>
        /// Backing list whose order is the index order reported in change events.
        /// </summary>
        readonly List<LineChartAxis> pItems = new List<LineChartAxis>();

        /// <summary>
        /// The direction is fixed here and never changed afterwards, because the setter is private.
        /// </summary>
        public LineChartAxisCollection( AxisDirection Direction)
        {
            this.Direction = Direction;
        }

        public AxisDirection Direction { get; private set; }


        public int Count
        {
            get { return pItems.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Get-only indexer; after a Remove, later items shift down, so stored indices go stale.
        /// </summary>
        public LineChartAxis this[int index]
        {
            get { return pItems[index]; }
        }

        public IEnumerator<LineChartAxis> GetEnumerator()
        {
            return pItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return pItems.GetEnumerator();
        }

        #region INotifyCollectionChanged Members

        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

        void OnCollectionChanged(NotifyCollectionChangedAction action, IList newItems, IList oldItems)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, newItems, oldItems));
            }
        }
        void OnCollectionChanged(NotifyCollectionChangedAction action, Object changedItem, int index)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, changedItem, index));
            }
        }
        void OnCollectionChanged(NotifyCollectionChangedAction action, Object changedItem)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action, changedItem));
            }
        }
        void OnCollectionChanged(NotifyCollectionChangedAction action)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, new NotifyCollectionChangedEventArgs(action));
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion


        public void Add(LineChartAxis item)
        {
            // Taken before the add, this equals the new item's position; with 3 axes present, the
            // new one gets index 3, and the Add event reports that index.
            int index = pItems.Count;
            // Set before the item joins the list and before listeners are notified, so handlers
            // already see the axis with this direction.
            item.Direction = Direction;
            pItems.Add(item);
            OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
        }

        public void Clear()
        {
            pItems.Clear();
            // A Reset event carries no old items, so handlers must re-read the collection; cleared
            // axes keep their direction, unlike removed ones.
            OnCollectionChanged(NotifyCollectionChangedAction.Reset);
        }

        public bool Contains(LineChartAxis item)
        {
            return pItems.Contains(item);
        }

        public void CopyTo(LineChartAxis[] array, int arrayIndex)
        {
            pItems.CopyTo(array, arrayIndex);
        }

        public bool Remove(LineChartAxis item)
        {
            int index;
            bool result = false;


            // The position is looked up first because the Remove event needs it; if the same axis
            // was added twice, this finds the first copy, which is also the one List.Remove takes
            // out.
            index = pItems.IndexOf(item);
            if (index >= 0)
            {
                // An axis not in the collection skips this block, keeps its direction and makes
                // the method return false.
                item.Direction = AxisDirection.None;
                result = pItems.Remove(item);
                if (result)
                {
                    OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);
                }
            }
            return result;
        }
    }
}
