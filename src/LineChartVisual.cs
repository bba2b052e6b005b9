/*
 * Draws every visible series of its parent LineChart into a System.Drawing bitmap that persists
 * between passes. Each Render call therefore draws only the points that arrived since the previous
 * call. A list of per-series start indices, kept in step with the chart's Items by
 * LineCollectionChanged, records how far each series has been drawn. RefreshChartSize and
 * ClearImage reset these indices to 1 and clear the bitmap, so the next Render redraws every
 * series. Values are clamped to the axis ranges and mapped linearly onto bitmap pixels. Replacing,
 * clearing and drawing the bitmap all lock the same SyncRoot object.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Collections.Specialized;
using System.Runtime.CompilerServices;
using PELBEZA.Controls.LineChart.Task;
using System.Windows.Interop;
using Drawing = System.Drawing;
using System.Windows.Threading;

namespace PELBEZA.Controls.LineChart
{
    /// <summary>
    /// Stellt in einer performanten Weise Linienverläufe dar.
    /// </summary>
    public class LineChartVisual : DrawingVisual, IRenderItem
    {
        // Klassen, Umleitungen und statische Felder
        #region StaticFields

        static volatile EventHandler StaticRenderUpdated;
        
        /// <summary>
        /// The lock shared by RefreshChartSize, Render and ClearBitmap, exposed as SyncRoot.
        /// </summary>
        private readonly object pSyncRoot = new object();
       
        #endregion
        // Properties und private Felder
        #region Properties

        Drawing.Bitmap pImageSource = null;
        
        // Verwaltung von Bitmap-Informationen
        int bitmap_X = 0;
        /// <summary>
        /// Position and size of the bitmap in the container, set only by RefreshChartSize.
        /// bitmap_Width and bitmap_Height are also the pixel extent that ConvertToChartPoint maps
        /// onto.
        /// </summary>
        int bitmap_Y = 0;
        int bitmap_Width = 0;
        int bitmap_Height = 0;

        /// <summary>
        /// Zeigt auf ParentLineChart
        /// </summary>
        public LineChart ParentLineChart{get;private set;}
        /// <summary>
        /// Zugriff auf die ursprüngliche Image_Source.
        /// </summary>
        public Drawing.Bitmap ActualImageSource
        {
            get
            {
                return this.pImageSource;
            }
        }
        /// <summary>
        /// Die linke obere X-Position im Container.
        /// </summary>
        public int Image_X
        {
            get
            {
                return this.bitmap_X;
            }
        }
        /// <summary>
        /// Die linke obere Y-Position im Container.
        /// </summary>
        public int Image_Y
        {
            get
            {
                return this.bitmap_Y;
            }
        }
        /// <summary>
        /// Die Breite
        /// </summary>
        public int Image_Width
        {
            get
            {
                return this.bitmap_Width;
            }
        }
        /// <summary>
        /// Die Höhe
        /// </summary>
        public int Image_Height
        {
            get
            {
                return this.bitmap_Height;
            }
        }
       

        #region IRenderItem Properties

        Rect pImageRect = new Rect();
        /// <summary>
        /// Pen and Brush are shared by all series. Render sets their color, and the pen's width,
        /// from each series before drawing it.
        /// </summary>
        System.Drawing.Pen Pen = new Drawing.Pen(System.Drawing.Color.Red, 1);
        System.Drawing.SolidBrush Brush = new Drawing.SolidBrush(System.Drawing.Color.Red);
        /// <summary>
        /// Holds one entry per series in ParentLineChart.Items, in the same order: the index of the
        /// next point to draw. A start of 1 lets Line mode join each point to the one before it.
        /// </summary>
        List<int> pCurrentPointIndex = new List<int>();

        /// <summary>
        /// BoundaryRectangle:
        /// </summary>
        public Rect ImageRect
        {
            get { return pImageRect; }
        }

        /// <summary>
        /// Starts true and is set again by Invalidate.
        /// </summary>
        volatile bool pIsInvalidate = true;
        public bool IsInvalidate
        {
            get
            {
                return pIsInvalidate;
            }
        }

        /// <summary>
        /// Updated only when a Render pass finishes without an exception.
        /// </summary>
        DateTime pLastRenderTime = DateTime.Now;
        public DateTime LastRenderTime
        {
            get { return pLastRenderTime; }
        }

        /// <summary>
        /// Timer that OnRenderUpdated polls and resets around the RenderUpdated handlers.
        /// </summary>
        StopWatch swRenderUpdateEventFire = new StopWatch();

        /// <summary>
        /// SyncRoot:
        /// </summary>
        public object SyncRoot
        {
            get { return pSyncRoot; }
        }
        #endregion
        #endregion
        #region Events

        /// <summary>
        /// Static, so one handler list serves every instance. The accessors use the same
        /// compare-and-swap retry loop as LineChartItem.PropertyChanged.
        /// </summary>
        static event EventHandler ehRenderUpdated
        {
            add
            {
                EventHandler pHandler = StaticRenderUpdated;
                EventHandler pComparedHandler;
                do
                {
                    pComparedHandler = pHandler;
                    pHandler = System.Threading.Interlocked.CompareExchange(ref StaticRenderUpdated, pComparedHandler + value, pComparedHandler);
                }
                while (pHandler != pComparedHandler);
            }
            remove
            {
                EventHandler pHandler = StaticRenderUpdated;
                EventHandler pComparedHandler;
                do
                {
                    pComparedHandler = pHandler;
                    pHandler = System.Threading.Interlocked.CompareExchange(ref StaticRenderUpdated, pComparedHandler - value, pComparedHandler);
                }
                while (pHandler != pComparedHandler);
            }
        }

        /// <summary>
        /// Subscribing through any instance adds the handler to the shared static list. The handler
        /// then runs whenever any visual calls OnRenderUpdated, with that visual as sender.
        /// </summary>
        public event EventHandler RenderUpdated
        {
            add { ehRenderUpdated += value; }
            remove { ehRenderUpdated -= value; }
        }
        #endregion
        public LineChartVisual(LineChart ParentLineChart)
        {
            this.ParentLineChart = ParentLineChart;            
         
            // Starts with a 100 by 100 bitmap at the container origin until RefreshChartSize is
            // called again with real bounds.
            this.RefreshChartSize(new Point(0,0), new Point(100,100));       
        }
        /// <summary>
        /// Löscht das gerenderte Bild und setzt die verbrauchte Datenanzahl auf 1 zurück.
        /// </summary>
        public void ClearImage()
        {
            // Resetting the indices before the bitmap is cleared makes the next Render draw every
            // series again onto the empty bitmap.
            for (int i = 0; i < pCurrentPointIndex.Count; i++)
            {
                pCurrentPointIndex[i] = 1;
            }
            ClearBitmap();
        }
        /// <summary>
        /// Aktualisiert die Visual-Werte, passt die Darstellung an neue Fenstergrößen an.
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public void RefreshChartSize(Point p1, Point p2)
        {
            // Verbrauchsanzahl zurücksetzen;
            for (int i = 0; i < pCurrentPointIndex.Count; i++)
            {
                pCurrentPointIndex[i] = 1;
            }
            
            // Example: p1 (10, 5) and p2 (210, 105) give a 200 by 100 bitmap placed at (10, 5).
            // Convert.ToInt32 rounds to the nearest integer, sending halves to the even neighbour.
            // p2 must lie right of and below p1, because a bitmap of zero or negative size cannot
            // be created.
            this.bitmap_Width = Convert.ToInt32(p2.X - p1.X);
            this.bitmap_Height = Convert.ToInt32(p2.Y - p1.Y);

            this.bitmap_X = Convert.ToInt32(p1.X);
            this.bitmap_Y = Convert.ToInt32(p1.Y);

            this.pImageRect = new Rect(bitmap_X,bitmap_Y,bitmap_Width,bitmap_Height);
     
            // The field is replaced under the same lock that Render holds while it draws. The old
            // bitmap is released, since nothing reads it any more.
            lock (this.SyncRoot)
            {
                if (this.pImageSource != null)
                    this.pImageSource.Dispose();
                this.pImageSource = new System.Drawing.Bitmap(bitmap_Width, bitmap_Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
            }
            // The new bitmap is cleared to transparent and the visual is marked invalid.
            // ClearBitmap takes the lock again after the block above has released it.
            this.ClearBitmap();

            this.Invalidate();
        }
        /// <summary>
        /// Rendert die neuen Datensätze    
        /// </summary>
        public void Render()
        {
            Drawing.Graphics g = null;
            Drawing.Bitmap pSourceImage = null;

            if (this.pImageSource == null)
                return;

            pSourceImage = this.pImageSource;

            try
            {
                System.Threading.Monitor.Enter(this.SyncRoot);
                g = System.Drawing.Graphics.FromImage(pSourceImage);
                
                int chartItemIndex = 0;
                // chartItemIndex walks Items in step with pCurrentPointIndex and also advances for
                // hidden series, so the two lists stay aligned. A hidden series keeps its index
                // and catches up once it is visible again.
                foreach (LineChartItem v in this.ParentLineChart.Items)
                {
                    if (v.IsVisible)    // nur bei sichtbare Items die Verwendeten Daten anpassen und dann die Daten zeichnen
                    {
                        // A series is drawn when its flag is set or when its last index has
                        // reached the stored start. Example: with start 5 and Count 8, points 5, 6
                        // and 7 are drawn and the start becomes 8. In both cases the loops begin
                        // at the stored start, not at 0.
                        if (v.IsInvalidate || v.Count - 1 >= this.pCurrentPointIndex[chartItemIndex])
                        {
                            // Rendern
                            switch (v.DrawingKind)
                            {
                                case LineDrawingKind.Pixel:
                                    // The WPF color channels are copied one by one into a
                                    // System.Drawing color.
                                    this.Brush.Color = System.Drawing.Color.FromArgb(v.LineColor.A, v.LineColor.R, v.LineColor.G, v.LineColor.B);
                                    // Each point is clamped into the axis range, mapped onto the
                                    // bitmap and filled as a 1 by 1 rectangle.
                                    for (int pntIndex = this.pCurrentPointIndex[chartItemIndex]; pntIndex < v.Count; pntIndex++)
                                    {                                        
                                        //parameters für rectangle: p1 = x obere linke ecke des Rechtecks, p2 = y obere linke ecke des Rechtecks, width = Breite des Rechteck, height = Höhe des Rechtecks
                                        Point point = v[pntIndex];
                                        point = this.CheckPoint(v.HorizontalAxis, v.VerticalAxis, point);                                        
                                        Point pointChart = this.ConvertToChartPoint(v.HorizontalAxis, v.VerticalAxis, point);
                                        g.FillRectangle(this.Brush, (float)(pointChart.X), (float)(pointChart.Y), 1, 1);

                                        this.pCurrentPointIndex[chartItemIndex]++;
                                    }
                                    break;
                                case LineDrawingKind.Line:
                                    this.Pen.Color = System.Drawing.Color.FromArgb(v.LineColor.A, v.LineColor.R, v.LineColor.G, v.LineColor.B);
                                    this.Pen.Width = (float)v.LineThickness;
                                    // Each pass draws the segment from the previous point to the
                                    // current one, which is why the start index never drops below
                                    // 1. Both ends are clamped before mapping, so values outside
                                    // the range are drawn at the nearest axis limit.
                                    for (int pntIndex = this.pCurrentPointIndex[chartItemIndex]; pntIndex < v.Count; pntIndex++)                                    
                                    {                                        
                                        Point point1 = v[pntIndex - 1];
                                        Point point2 = v[pntIndex];
                                        point1 = this.CheckPoint(v.HorizontalAxis, v.VerticalAxis, point1);
                                        point2 = this.CheckPoint(v.HorizontalAxis, v.VerticalAxis, point2);
                                        Point pointChart1 = this.ConvertToChartPoint(v.HorizontalAxis, v.VerticalAxis, point1);
                                        Point pointChart2 = this.ConvertToChartPoint(v.HorizontalAxis, v.VerticalAxis, point2);
                                        g.DrawLine(this.Pen, (float)pointChart1.X, (float)pointChart1.Y, (float)pointChart2.X, (float)pointChart2.Y);

                                        this.pCurrentPointIndex[chartItemIndex]++;
                                    }
                                    break;
                                case LineDrawingKind.Dots:
                                    this.Brush.Color = System.Drawing.Color.FromArgb(v.LineColor.A, v.LineColor.R, v.LineColor.G, v.LineColor.B);

                                    float x_corr;
                                    float x_ellipse;
                                    float y_ellipse;
                                    // A thickness of 0 gives a 1 pixel dot with no offset.
                                    // Otherwise the dot is a circle with diameter LineThickness,
                                    // shifted up and left by half of it so it is centred on the
                                    // point. Example: thickness 4 and a mapped point (50, 20) fill
                                    // from (48, 18) at size 4 by 4.
                                    if (v.LineThickness == 0)
                                    {
                                        x_corr = 0f;
                                        x_ellipse = 1;
                                        y_ellipse = 1;
                                    }
                                    else
                                    {
                                        x_corr = (float)(v.LineThickness / 2f);
                                        x_ellipse = (float)v.LineThickness;
                                        y_ellipse = (float)v.LineThickness;
                                    }                             
                                    for (int pntIndex = this.pCurrentPointIndex[chartItemIndex]; pntIndex < v.Count; pntIndex++)
                                    {                                        
                                        Point point = v[pntIndex];                                        
                                        point = this.CheckPoint(v.HorizontalAxis, v.VerticalAxis, point);
                                        Point pointChart = this.ConvertToChartPoint(v.HorizontalAxis, v.VerticalAxis, point);
                                        g.FillEllipse(this.Brush, (float)(pointChart.X - x_corr), (float)(pointChart.Y -x_corr), x_ellipse, y_ellipse);

                                        this.pCurrentPointIndex[chartItemIndex]++;
                                    }
                                    break;
                            }
                            // Clears the series flag after drawing, so a later pass skips the
                            // series unless new points arrive.
                            v.Processed();
                        }
                    }
                    chartItemIndex++;
                }

                                
                pLastRenderTime = System.DateTime.Now;
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // g is disposed and the lock released in every case. An exception ends the pass
                // silently; indices for points already drawn stay advanced.
                if (g != null)
                {
                    g.Dispose();
                    g = null;
                }
                System.Threading.Monitor.Exit(this.SyncRoot);
            }           
        }
        /// <summary>
        /// Löst das Ereignis RenderUpdated aus.
        /// </summary>
        public void OnRenderUpdated()
        {
            // Sleeps in 2 ms steps while the timer's RunTimeMillisecond is below 10, which blocks
            // the calling thread. Reset is called both before and after the handlers; with no
            // handlers the timer is not reset.
            while (swRenderUpdateEventFire.RunTimeMillisecond < 10)
            {
                System.Threading.Thread.Sleep(2);
            }
            EventHandler handler = StaticRenderUpdated;
            if (handler != null)
            {
                this.swRenderUpdateEventFire.Reset();
                handler(this, EventArgs.Empty);
                this.swRenderUpdateEventFire.Reset();
            }                                       
        }
        /// <summary>
        /// Zeichnet die Daten neu.
        /// </summary>        
        public void Invalidate()
        {
            // Only sets the flag; no drawing happens here.
            this.pIsInvalidate = true;
        }

        #region Convert, Check, IVP Operations
        public Point ConvertToChartPoint(LineChartAxis HorizontalAxis, LineChartAxis VerticalAxis, double width, double height, Point p)
        {
            // Linear mapping onto the pixels 0 to size - 1, so both axis ends stay inside the
            // bitmap. On an axis from 0 to 10 with width 201, x = 2.5 maps to 50. Y is flipped
            // because bitmap rows run downward, and the flip uses height. With height 101 and a 0
            // to 10 axis, y = 0 maps to 100, y = 5 maps to 50 and y = 10 maps to 0. When Maximum
            // equals Minimum the double division gives infinity or NaN.
            double x_Chart = ((p.X - HorizontalAxis.Minimum) / (HorizontalAxis.Maximum - HorizontalAxis.Minimum)) * (width - 1);
            double y_Chart = height - ((p.Y - VerticalAxis.Minimum) / (VerticalAxis.Maximum - VerticalAxis.Minimum)) * (height - 1) - 1;
            return new Point(x_Chart, y_Chart);
        }
        /// <summary>
        /// Wandelt die übergebene Wertpunkte in Chartspunkte
        /// </summary>
        /// <param name="HorizontalAxis"></param>
        /// <param name="VerticalAxis"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public Point ConvertToChartPoint(LineChartAxis HorizontalAxis, LineChartAxis VerticalAxis, Point p)
        {
            // Uses the current bitmap size, so the same value maps differently after
            // RefreshChartSize.
            return ConvertToChartPoint(HorizontalAxis, VerticalAxis, bitmap_Width, bitmap_Height, p);
        }
        /// <summary>
        /// Prüft, ob der übergebene Wert im Bereich liegt
        /// </summary>
        /// <param name="HorizontalAxis"></param>
        /// <param name="VerticalAxis"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public Point CheckPoint(LineChartAxis HorizontalAxis, LineChartAxis VerticalAxis, Point p)
        {
            // Clamps each coordinate into its axis range. Example on a 0 to 10 axis: 12 becomes
            // 10, -3 becomes 0 and 4 stays. NaN passes through unchanged, because comparisons with
            // NaN are false. Point is a struct, so only the local copy changes.
            if (p.X < HorizontalAxis.Minimum)
                p.X = HorizontalAxis.Minimum;
            if (p.X > HorizontalAxis.Maximum)
                p.X = HorizontalAxis.Maximum;

            if (p.Y < VerticalAxis.Minimum)
                p.Y = VerticalAxis.Minimum;
            if (p.Y > VerticalAxis.Maximum)
                p.Y = VerticalAxis.Maximum;

            return p;
        }
        /// <summary>
        /// Prüft ob der übergebene wert im Definierten Bereich liegt und ungleich NaN ist.
        /// </summary>
        /// <param name="HorizontalAxis"></param>
        /// <param name="VerticalAxis"></param>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool IsValidValuePoint(LineChartAxis HorizontalAxis, LineChartAxis VerticalAxis, Point p)
        {
            // Unlike CheckPoint, this rejects out-of-range points instead of clamping them. The
            // bounds are inclusive, so a point exactly on an axis limit counts as valid.
            if (double.IsNaN(p.X) || double.IsNaN(p.Y))
                return false;
            return ((p.X >= HorizontalAxis.Minimum) && (p.X <= HorizontalAxis.Maximum) && (p.Y >= VerticalAxis.Minimum) && (p.Y <= VerticalAxis.Maximum));
        }
        #endregion

        private void ClearBitmap()
        {
            Drawing.Graphics g = null;
            Drawing.Bitmap pSourceImage = null;
            if (this.pImageSource == null)
                return;
            pSourceImage = this.pImageSource;
            try
            {
                // Clears the whole bitmap to transparent under the same lock that Render draws
                // under. The Graphics object is disposed in finally.
                lock (this.pSyncRoot)
                {
                    g = System.Drawing.Graphics.FromImage(pSourceImage);
                    g.Clear(System.Drawing.Color.Transparent);
                }
            }
            finally
            {
                if (g != null)
                {
                    g.Dispose();
                    g = null;
                }
            }
        }      

        #region Eventhandling

        /// <summary>
        /// Keeps pCurrentPointIndex the same length and order as the chart's series collection,
        /// which Render relies on when it indexes the list by series position.
        /// </summary>
        internal void LineCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        // Adds one entry per new series at NewStartingIndex, keeping the list
                        // aligned with Items. Remove and Reset take entries out the same way.
                        this.pCurrentPointIndex.Insert(e.NewStartingIndex, 1);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removes one entry for each removed series, each time at OldStartingIndex,
                    // because every RemoveAt shifts the following entries down.
                    for (int i = 0; i < e.OldItems.Count; i++)
                        this.pCurrentPointIndex.RemoveAt(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // After a reset the list is empty, and entries return only through later Add
                    // notifications.
                    this.pCurrentPointIndex.Clear();
                    break;
            }
        }
        #endregion
    }
}
