/*
 * Holds one chart series as a list of points and keeps its smallest and greatest X and Y values
 * current as points are added, removed or cleared. Each change also asks the owning LineChart to
 * resize the series' axes, marks the series as invalidated and enqueues a render command.
 * LineChartVisual.Render reads the points by index, draws them and then calls Processed to clear
 * the mark. Style properties raise PropertyChanged through a handler field updated without locks.
 * HorizontalAxis, VerticalAxis and LineChart are set through their internal setters and must be in
 * place before Add or Remove runs, since both use them without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using PELBEZA.Controls.LineChart.Task;

namespace PELBEZA.Controls.LineChart
{
    /// <summary>
    /// Stellt eine Liste mit Punkten dar.
    /// </summary>
    public class LineChartItem : ICollection<Point>, INotifyPropertyChanged
    {
        #region DataField, StaticField
        private const double ScaleMaximum = 1.152921504606847e+18;
        private const double ScaleMinimum = -1.152921504606847e+18;
        /// <summary>
        /// Guards pItems and the four extremes. Count, GetLast, Add, AddRange, Clear, CopyTo and
        /// Remove take it. Monitor is reentrant, so GetLast and Add can read Count while already
        /// holding it.
        /// </summary>
        private readonly object syncRoot = new object();
        #endregion
        #region Properties

        /// <summary>
        /// Holds the combined subscriber delegate. It is volatile so that OnPropertyChanged reads
        /// the latest delegate written by the compare-and-swap loops in the event accessors.
        /// </summary>
        private volatile PropertyChangedEventHandler ehPropertyChanged;
        /// <summary>
        /// Every mutating method sets this to true, and Processed resets it. Render draws a series
        /// whose flag is true even when no new points have arrived.
        /// </summary>
        private volatile bool isInvalidate = false;
        /// <summary>
        /// Holds Count as it was before the last Add or AddRange. AddRange uses it to find where
        /// its appended points start and passes it to LineChart.pCountBeforeAdd.
        /// </summary>
        private int pCountBeforeAdd = 0;
        readonly List<Point> pItems = new List<Point>();
        Color pLineColor = Colors.Red;
        double pLineThickness = 1;
        /// <summary>
        /// Verweis auf die X-Achse der Daten
        /// </summary>
        public LineChartAxis HorizontalAxis { get; internal set; }
        /// <summary>
        /// Verweis auf die Y-Achse der Daten
        /// </summary>
        public LineChartAxis VerticalAxis { get; internal set; }
        public LineChart LineChart { get; internal set; }
        /// <summary>
        /// Name der Serie.
        /// </summary>
        public string Name
        {
            // Unlike the style properties, Name raises no PropertyChanged.
            get { return pName; }
            set { pName = value;}
        }
        string pName = string.Empty;
        LineDrawingKind pDrawingKind = LineDrawingKind.Line;
        bool pIsVisible = true;
        /// <summary>
        /// Kleinster X-Wert der Daten; NaN, solange keine Daten vorhanden sind.
        /// </summary>
        public double SmallestXValue { get;private set; }
        /// <summary>
        /// Like SmallestXValue, these stay NaN until the first point is added. They return to NaN
        /// after Clear, or after Remove leaves the list empty.
        /// </summary>
        public double GreatestXValue { get; private set; }
        public double SmallestYValue { get; private set; }
        public double GreatestYValue { get; private set; }

        /// <summary>
        /// Farbe der Graphen
        /// </summary>
        public Color LineColor
        {
            get { return pLineColor; }
            set
            {
                pLineColor = value;
                this.OnPropertyChanged("LineColor");
            }
        }
        /// <summary>
        /// Strichstärke des Graphen
        /// </summary>
        public double LineThickness
        {
            get { return pLineThickness; }
            set
            {
                pLineThickness = value;
                this.OnPropertyChanged("LineThickness");
            }
        }
                
        /// <summary>
        /// Muster der Darstellung
        /// </summary>
        public LineDrawingKind DrawingKind
        {
            get { return pDrawingKind; }
            set
            {
                pDrawingKind = value;
                this.OnPropertyChanged("DrawingKind");
            }
        }
        /// <summary>
        /// Gibt an, ob das Item dargestellt werden soll.
        /// </summary>
        public bool IsVisible
        {
            get { return pIsVisible; }
            set
            {
                pIsVisible = value;
                this.OnPropertyChanged("IsVisible");
            }
        }
        /// <summary>
        /// Read by LineChartVisual.Render to decide whether to draw this series; see Processed.
        /// </summary>
        public bool IsInvalidate
        {
            get
            {
                return isInvalidate;
            }
        }

        #region ICollection<Point> Member

        public Point this[int index]
        {
            // Reads pItems directly. An index outside 0 to Count - 1 throws
            // ArgumentOutOfRangeException from List.
            get { return this.pItems[index]; }
        }
        /// <summary>
        /// Anzahl der im Array befindlichen Punkten
        /// </summary>
        public int Count
        {
            get
            {
                try
                {
                    Monitor.Enter(this.syncRoot);                    
                    return this.pItems.Count;
                }
                finally
                {
                    Monitor.Exit(this.syncRoot);
                }
            }
        }
        public bool IsReadOnly
        {
            get { return false; }
        }
        #endregion
             
        #endregion

        /// <summary>
        /// Standard LineChartItem:
        /// </summary>
        public LineChartItem()
        {
            this.HorizontalAxis = null;
            this.VerticalAxis = null;
            
            // NaN marks that there is no data yet. The min/max checks in Add, AddRange and Remove
            // let the first point replace a NaN.
            SmallestXValue = double.NaN;
            GreatestXValue = double.NaN;
            SmallestYValue = double.NaN;
            GreatestYValue = double.NaN;
        }

        #region ICollection<Point> Member implemented

        public IEnumerator<Point> GetEnumerator()
        {
            return this.pItems.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.pItems.GetEnumerator();
        }
        #endregion

        #region Events
        /// <summary>
        /// Tritt ein, wenn sich eine Eigenschaft geändert hat.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                // Each pass combines the handler read last with value and stores the result only
                // if the field still holds that handler. If another thread changed the field in
                // between, CompareExchange returns the newer delegate and the loop retries with
                // it.
                PropertyChangedEventHandler pHandler = this.ehPropertyChanged;
                PropertyChangedEventHandler pComparedHandler;
                do
                {
                    pComparedHandler = pHandler;
                    pHandler = System.Threading.Interlocked.CompareExchange(ref this.ehPropertyChanged, pComparedHandler + value, pComparedHandler);
                }
                while (pHandler != pComparedHandler);

            }
            remove
            {
                // Uses the same retry loop as add, taking value out of the latest delegate.
                // Removing a handler that is not subscribed leaves the delegate unchanged.
                PropertyChangedEventHandler pHandler = this.ehPropertyChanged;
                PropertyChangedEventHandler pComparedHandler;
                do
                {
                    pComparedHandler = pHandler;
                    pHandler = System.Threading.Interlocked.CompareExchange(ref this.ehPropertyChanged, pComparedHandler - value, pComparedHandler);
                }
                while (pHandler != pComparedHandler);

            }
        }
        private void OnPropertyChanged(string name)
        {
            // Copying the field to a local means a concurrent unsubscribe that sets it to null
            // cannot cause a null call between the check and the invocation.
            PropertyChangedEventHandler temp = this.ehPropertyChanged;
            if (temp != null)
            {
                temp(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
        /// <summary>
        /// Called by LineChartVisual.Render after it draws this series. Later passes then draw the
        /// series only when new points go past the visual's stored start index.
        /// </summary>
        public void Processed()
        {
            this.isInvalidate = false;
        }

        /// <summary>
        /// Holt die letzten "count" Einträge in ein array an dessen Ende rein.
        /// </summary>
        /// <param name="count">Gibt die Anzahl aus, während des Ausführens zxusätzlich hinzugekommene Werte werden nicht berücksichtigt.
        /// Das Array muss also vorher die Anzahl nach geprüft werden.</param>
        /// <param name="array"></param>
        public void GetLast(int count, Point[] array)
        {
            try
            {
                Monitor.Enter(this.syncRoot);
                // A count larger than the stored number throws. A negative count passes this
                // check, and the loop below then copies nothing.
                if (count > this.Count)
                    throw new ArgumentOutOfRangeException("count", count, string.Format("Die übergebene Anzahl {0} ist größer als die gespeicherte Anzaghl {1} an Daten.", count, this.Count));
                // Copies newest first. With points a, b, c, d, e and count 3, array[2] gets c,
                // array[1] gets d and array[0] gets e. The array must hold at least count
                // elements.
                for (int i = count - 1; i >= 0; i--)
                {
                    array[i] = this.pItems[this.Count - 1 - i];
                }
            }
            finally
            {
                Monitor.Exit(this.syncRoot);
            }
        }
        /// <summary>
        /// Fügt einen Datensatz in das PointArray ein und läßt den Graphen neu zeichnen.
        /// </summary>
        /// <param name="item"></param>
        public void Add(Point item)
        {
            try
            {
                Monitor.Enter(this.syncRoot);
                // Recorded here as in AddRange, although only AddRange passes it on to the chart.
                this.pCountBeforeAdd = this.Count;
                this.pItems.Add(item);
                // Werte neu berechnen;
                if ((double.IsNaN(SmallestXValue)) || (item.X < SmallestXValue))
                    SmallestXValue = item.X;
                if ((double.IsNaN(GreatestXValue)) || (item.X > GreatestXValue))
                    GreatestXValue = item.X;
                if ((double.IsNaN(SmallestYValue)) || (item.Y < SmallestYValue))
                    SmallestYValue = item.Y;
                if ((double.IsNaN(GreatestYValue)) || (item.Y > GreatestYValue))
                    GreatestYValue = item.Y;

                // The axes are resized after the extremes are updated, so the chart sees the new
                // range.
                this.LineChart.UpdateHorizontalAxisSize(this.HorizontalAxis);
                this.LineChart.UpdateVerticalAxisSize(this.VerticalAxis);

                // The flag is set before the command is enqueued, so the render pass that handles
                // the command finds the series marked.
                this.isInvalidate = true;
                this.LineChart.EnqueueRender(RenderCommandKind.UpdateRender);
            }
            finally
            {
                Monitor.Exit(this.syncRoot);
            }
        }

        #region Added by user
        public void AddRange(IEnumerable<Point> items)
        {
            try
            {
                Monitor.Enter(this.syncRoot);
                this.pCountBeforeAdd = this.Count;
                this.pItems.AddRange(items);
                // Werte neu berechnen;
                // The added points are read back from pItems, so items is enumerated only once.
                foreach (Point item in this.pItems.Skip(this.pCountBeforeAdd))
                {
                    // Applies the same incremental update as Add, but only to the appended points.
                    // An empty items leaves the extremes as they were and still requests a render.
                    if ((double.IsNaN(SmallestXValue)) || (item.X < SmallestXValue))
                        SmallestXValue = item.X;
                    if ((double.IsNaN(GreatestXValue)) || (item.X > GreatestXValue))
                        GreatestXValue = item.X;
                    if ((double.IsNaN(SmallestYValue)) || (item.Y < SmallestYValue))
                        SmallestYValue = item.Y;
                    if ((double.IsNaN(GreatestYValue)) || (item.Y > GreatestYValue))
                        GreatestYValue = item.Y;
                }
                // If either axis is missing, no axis is resized. Otherwise both axes take their
                // event lock for the size updates and release it in finally, even when an update
                // throws.
                if ((this.HorizontalAxis != null) && (this.VerticalAxis != null))
                {
                    try
                    {
                        HorizontalAxis.BeginEventLock();
                        VerticalAxis.BeginEventLock();
                        // Hands the chart the count from before the append, ahead of the size
                        // updates that follow.
                        this.LineChart.pCountBeforeAdd = this.pCountBeforeAdd;
                        this.LineChart.UpdateHorizontalAxisSize(this.HorizontalAxis);
                        this.LineChart.UpdateVerticalAxisSize(this.VerticalAxis);
                    }
                    finally
                    {
                        HorizontalAxis.EndEventLock();
                        VerticalAxis.EndEventLock();
                    }
                }

                this.isInvalidate = true;
                if (this.LineChart != null)
                    this.LineChart.EnqueueRender(RenderCommandKind.UpdateRender);
            }
            finally
            {
                Monitor.Exit(this.syncRoot);
            }
        }
        #endregion
        /// <summary>
        /// Löscht alle Werte in der PointListe.
        /// </summary>
        public void Clear()
        {
            try
            {
                Monitor.Enter(this.syncRoot);
                // Clear resets the extremes to NaN without resizing the axes. The removal paths,
                // Clear and Remove, enqueue RefreshRender, while the append paths enqueue
                // UpdateRender.
                this.pItems.Clear();
                SmallestXValue = double.NaN;
                GreatestXValue = double.NaN;
                SmallestYValue = double.NaN;
                GreatestYValue = double.NaN;

                this.isInvalidate = true;
                if (this.LineChart != null)
                    this.LineChart.EnqueueRender(RenderCommandKind.RefreshRender);
            }
            finally
            {
                Monitor.Exit(this.syncRoot);
            }
                                    
        }
        /// <summary>
        /// Gibt an, ob der Punkt in der PointArray vorhanden ist.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(Point item)
        {
            // Linear search over pItems by Point equality.
            return this.pItems.Contains(item);
        }

        /// <summary>
        /// Kopiert alle Werte ab dem arrayIndex in den array rein.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(Point[] array, int arrayIndex)
        {
            try
            {
                Monitor.Enter(this.syncRoot);
                // List.CopyTo throws when the array has too little room from arrayIndex onward.
                this.pItems.CopyTo(array, arrayIndex);
            }
            finally
            {
                Monitor.Exit(this.syncRoot);
            }
        }
        /// <summary>
        /// Entfernt den angegebenen Wert, wenn dieser existiert und fordert die Graphiken zur neugraphik auf.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Remove(Point item)
        {
            bool retBool = false;
            try
            {
                Monitor.Enter(this.syncRoot);
                retBool = this.pItems.Remove(item);
                // Werte neu berechnen;
                SmallestXValue = double.NaN;
                GreatestXValue = double.NaN;
                SmallestYValue = double.NaN;
                GreatestYValue = double.NaN;
                try
                {
                    // Both axes must be set. Their event locks stay held through the pass and the
                    // size updates and are released in finally.
                    HorizontalAxis.BeginEventLock();
                    VerticalAxis.BeginEventLock();

                    foreach (Point v in this.pItems)
                    {
                        if ((double.IsNaN(SmallestXValue)) || (v.X < SmallestXValue))
                            SmallestXValue = v.X;
                        if ((double.IsNaN(GreatestXValue)) || (v.X > GreatestXValue))
                            GreatestXValue = v.X;
                        if ((double.IsNaN(SmallestYValue)) || (v.Y < SmallestYValue))
                            SmallestYValue = v.Y;
                        if ((double.IsNaN(GreatestYValue)) || (v.Y > GreatestYValue))
                            GreatestYValue = v.Y;
                }

                    this.LineChart.UpdateHorizontalAxisSize(this.HorizontalAxis);
                    this.LineChart.UpdateVerticalAxisSize(this.VerticalAxis);
                }
                finally
                {
                    HorizontalAxis.EndEventLock();
                    VerticalAxis.EndEventLock();
                }

                this.isInvalidate = true;
                this.LineChart.EnqueueRender(RenderCommandKind.RefreshRender);
            }
            finally
            {
                Monitor.Exit(this.syncRoot);
            }
            // True only when a matching point was found. List.Remove takes out just the first
            // occurrence.
            return retBool;
        }
    }
    
}
