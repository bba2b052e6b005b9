/*
 * Draws line series in a WPF control. Axis ticks, labels and axis lines are built as children of a
 * templated canvas, while the series are rendered on a render thread and copied into a
 * WriteableBitmap shown by an Image element. Handlers for the item and axis collections, item
 * visibility, axis scale options, selected-axis properties and canvas size refit the axis ranges
 * or call Refresh, which rebuilds the canvas controls and queues Resize and UpdateRender commands.
 * When the render visual raises RenderUpdated, the handler moves to the dispatcher and copies the
 * rendered image into the bitmap under the visual's SyncRoot lock. RefreshChartControls computes
 * the plot offsets and sizes that ConvertToChartPoint reads, so it must run before any conversion.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Threading;
using PELBEZA.Controls.LineChart.Task;
using System.Runtime.CompilerServices;
using System.Collections.Specialized;

namespace PELBEZA.Controls.LineChart
{
    /// <summary>
    /// A WPF control whose template must supply a Canvas named PART_Canvas. That canvas receives
    /// the generated axis elements and the plot image, and its size drives Refresh. The series are
    /// drawn into a bitmap by a LineChartVisual registered with a LineChartRenderThread.
    /// </summary>
    [TemplatePart(Name = LineChart.Element_Canves, Type = typeof(System.Windows.Controls.Canvas))]
    public class LineChart : Control
    {
        #region Protected -and Internal members, methods
        // -------------------------------------------------------------------------------- //
        //                    Protected members and methods                                 //
        // -------------------------------------------------------------------------------- //

        protected enum MouseOperationState
        {
            /// <summary>
            /// No drag operation is armed, so the mouse button handlers do nothing.
            /// </summary>
            None,
            /// <summary>
            /// Armed by SelectHorizontalAxisRange; the next left press, drag and release set a new
            /// manual range on pToRangeChangeAxis.
            /// </summary>
            SelectHorizontalAxisRange
        }

        /// <summary>
        /// Name looked up in OnApplyTemplate. If the template has no such part, pOutputCanvas stays
        /// null, and the Loaded handler's exception is swallowed, so pIsLoaded never becomes true.
        /// </summary>
        public const string Element_Canves = "PART_Canvas";
        /// <summary>
        /// Upper bound for the scale-rounding loops. Any value they cannot round below this bound
        /// is returned as this constant.
        /// </summary>
        private const double ScaleMaximum = 1.152921504606847e+18;
        private const double ScaleMinimum = -1.152921504606847e+18;

        public static readonly DependencyProperty ConfigurationProperty;
        public static readonly DependencyProperty SelectedHorizontalAxisProperty;
        public static readonly DependencyProperty SelectedVerticalAxisProperty;
        public static readonly DependencyProperty ChartWidthProperty;
        public static readonly DependencyProperty ChartHeightProperty;
        public static readonly DependencyProperty LastRefreshRunTimeProperty;
        public static readonly DependencyProperty HorizontalAxisScalarItemTemplateProperty;
        public static readonly DependencyProperty VerticalAxisScalarItemTemplateProperty;

        /// <summary>
        /// In AutoEnlargementRound mode for horizontal axes, a value of 0 makes the axis bounds
        /// follow the data exactly; any other value only lets the bounds grow.
        /// </summary>
        protected internal int pCountBeforeAdd = 1;
        private Dictionary<LineChartItem, List<FrameworkElement>> pLineCtrlItems = new Dictionary<LineChartItem, List<FrameworkElement>>();
        private List<FrameworkElement> pChartCtrlItems = new List<FrameworkElement>();
        private DateTime pLastRendering = DateTime.Now;
        /// <summary>
        /// Draws the series off the UI thread. Commands are queued with Enqueue, and finished
        /// frames come back through the visual's RenderUpdated event.
        /// </summary>
        private readonly LineChartRenderThread pRenderThread = new LineChartRenderThread();
        private Point pActualMousePosition = new Point();
        private Point pLastMousePosition = new Point();
        /// <summary>
        /// Translucent rectangle shown on the canvas while a horizontal range is dragged. It is
        /// created once and styled in InitRangeSelection.
        /// </summary>
        private Rectangle pRect_AxisRangeSelection = new Rectangle();
        private Point pAxisRangeSelectionBegin = new Point();
        private Point pAxisRangeSelectionEnd = new Point();

        /// <summary>
        /// Plot area size and its top-left offset in canvas pixels. RefreshChartControls sets them
        /// from the padding and label sizes, and ConvertToChartPoint maps values with them.
        /// </summary>
        private double actualChartWidth;
        private double actualChartHeight;
        private double offsetLeft;
        private double offsetTop;
        private Canvas pOutputCanvas;
        private bool pIsLoaded;
        private LineChartVisual LinesBitmapRenderCore;
        private System.Windows.Media.ContainerVisual container;
        private System.Windows.Controls.Image impLines;
        private System.Windows.Media.Imaging.WriteableBitmap pImageSource;
        /// <summary>
        /// Current drag mode. SelectHorizontalAxisRange sets it, and the button-up handler and
        /// CancelSelectHorizontalAxisRange reset it.
        /// </summary>
        private MouseOperationState pActualMouseOperationState;
        private bool pIsMouseOverChart;
        /// <summary>
        /// Axis that receives the range chosen by the drag, as passed to SelectHorizontalAxisRange.
        /// </summary>
        private LineChartAxis pToRangeChangeAxis;

        /// <summary>
        /// Registers the dependency properties. Only the two selected-axis properties and
        /// Configuration have change callbacks, which rewire axis subscriptions or reapply canvas
        /// styling. Overriding DefaultStyleKey makes the theme style keyed to LineChart supply the
        /// template that contains PART_Canvas.
        /// </summary>
        static LineChart()
        {
            ConfigurationProperty = DependencyProperty.Register("Configuration", typeof(LineChartConfiguration), typeof(LineChart), new FrameworkPropertyMetadata(new LineChartConfiguration(), new PropertyChangedCallback(OnConfigurationChanged)));
            SelectedHorizontalAxisProperty = DependencyProperty.Register("SelectedHorizontalAxis", typeof(LineChartAxis), typeof(LineChart), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSelectedHorizontalAxisChanged)));
            SelectedVerticalAxisProperty = DependencyProperty.Register("SelectedVerticalAxis", typeof(LineChartAxis), typeof(LineChart), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(OnSelectedVerticalAxisChanged)));
            ChartWidthProperty = DependencyProperty.Register("ChartWidth", typeof(double), typeof(LineChart), new FrameworkPropertyMetadata(800d));
            ChartHeightProperty = DependencyProperty.Register("ChartHeight", typeof(double), typeof(LineChart), new FrameworkPropertyMetadata(600d));
            LastRefreshRunTimeProperty = DependencyProperty.Register("LastRefreshRunTime", typeof(TimeSpan), typeof(LineChart), new FrameworkPropertyMetadata(default(TimeSpan)));
            HorizontalAxisScalarItemTemplateProperty = DependencyProperty.Register("HorizontalAxisScalarItemTemplate", typeof(DataTemplate), typeof(LineChart), new FrameworkPropertyMetadata(null));
            VerticalAxisScalarItemTemplateProperty = DependencyProperty.Register("VerticalAxisScalarItemTemplate", typeof(DataTemplate), typeof(LineChart), new FrameworkPropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LineChart), new FrameworkPropertyMetadata(typeof(LineChart)));
        }

        /// <summary>
        /// Builds the axis and item collections, the render visual and the render thread wiring.
        /// Order matters: the axis CollectionChanged handlers are attached before the first axes
        /// are added, so those handlers select the new axes and the captions and vertical minimum
        /// can then be set through SelectedVerticalAxis and SelectedHorizontalAxis.
        /// </summary>
        public LineChart()
        {
            container = new System.Windows.Media.ContainerVisual();
            HorizontalAxis = new LineChartAxisCollection(AxisDirection.Horizontal);
            VerticalAxis = new LineChartAxisCollection(AxisDirection.Vertical);
            Items = new LineChartItemCollection(this);
            // Subscribing before the Add calls below is what fills SelectedHorizontalAxis and
            // SelectedVerticalAxis. Adding first would leave them null, and the next lines would
            // throw.
            HorizontalAxis.CollectionChanged += HorizontalAxis_CollectionChanged;
            VerticalAxis.CollectionChanged += VerticalAxis_CollectionChanged;
            HorizontalAxis.Add(new LineChartAxis());
            VerticalAxis.Add(new LineChartAxis());
            // The default vertical axis starts at -10, so RefreshChartControls draws a zero line
            // inside the plot as long as its maximum is above 0.
            SelectedVerticalAxis.Minimum = -10;
            SelectedVerticalAxis.Caption = "Y-Achse";
            SelectedHorizontalAxis.Caption = "X-Achse";
            Items.CollectionChanged += Items_CollectionChanged;
            // The visual is created after Items exists, because it takes this control and
            // Items_CollectionChanged forwards every collection change to it.
            LinesBitmapRenderCore = new LineChartVisual(this);
            LinesBitmapRenderCore.RenderUpdated += LinesBitmapRenderCore_RenderUpdated;
            Loaded += LineChart_Loaded;
            Unloaded += LineChart_Unloaded;
            // The visual is registered before any Enqueue, so commands queued later by Refresh and
            // the collection handlers name a visual the thread knows.
            pRenderThread.Register(LinesBitmapRenderCore);
            pRenderThread.Begin += pRenderThread_Begin;
            pRenderThread.End += pRenderThread_End;
            pRenderThread.Error += pRenderThread_Error;
            InitRangeSelection();

        }
        /// <summary>
        /// Exceptions are swallowed because an exception escaping a finalizer ends the process.
        /// </summary>
        ~LineChart()
        {
            try { pRenderThread.Unregister(LinesBitmapRenderCore); }
            catch (Exception) { }
        }

        // Eigenschaften
        /// <summary>
        /// Handles ChangedProperty event.
        /// </summary>
        /// <param name="d">Object on which property has been changed.</param>
        /// <param name="e">Event data.</param>
        private static void OnSelectedHorizontalAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Routes the static property callback to the instance method, which moves the
            // PropertyChanged subscription from the old axis to the new one.
            LineChart myControl = (LineChart)d;
            myControl.OnSelectedHorizontalAxisChanged(e);
        }

        private static void OnSelectedVerticalAxisChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineChart myControl = (LineChart)d;
            myControl.OnSelectedVerticalAxisChanged(e);
        }

        private static void OnConfigurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            LineChart myControl = (LineChart)d;
            myControl.OnConfigurationChanged();
        }

        // Public Set/Get properties

        /// <summary>
        /// Overall chart configuration
        /// </summary>
        public LineChartConfiguration Configuration
        {
            get { return (LineChartConfiguration)GetValue(ConfigurationProperty); }
            set { SetValue(ConfigurationProperty, value); }
        }

        /// <summary>
        /// the active X axis. this axis determines the smallest and greatest value
        /// of the horisontal axis shown in the chart
        /// </summary>
        public LineChartAxis SelectedHorizontalAxis
        {
            get { return (LineChartAxis)GetValue(SelectedHorizontalAxisProperty); }
            set { SetValue(SelectedHorizontalAxisProperty, value); }
        }

        /// <summary>
        /// the active Y axis. this axis determines the smallest and greatest value
        /// of the vertical axis shown in the chart
        /// </summary>
        public LineChartAxis SelectedVerticalAxis
        {
            get { return (LineChartAxis)GetValue(SelectedVerticalAxisProperty); }
            set { SetValue(SelectedVerticalAxisProperty, value); }
        }

        public double ChartWidth
        {
            get { return (double)GetValue(ChartWidthProperty); }
            set { SetValue(ChartWidthProperty, value); }
        }

        public double ChartHeight
        {
            get { return (double)GetValue(ChartHeightProperty); }
            set { SetValue(ChartHeightProperty, value); }
        }

        /// <summary>
        /// Wall-clock time of the last Refresh call on the UI thread. It covers rebuilding the
        /// controls and queuing commands, not the rendering done on the render thread.
        /// </summary>
        public TimeSpan LastRefreshRunTime
        {
            get { return (TimeSpan)GetValue(LastRefreshRunTimeProperty); }
            private set { SetValue(LastRefreshRunTimeProperty, value); }
        }

        /// <summary>
        /// ItemTemplate used to show scalar values for both axis. These values are shown on the page of the
        /// surrounding axis. e.g. a horizontal item template would put it's scalar values on the bottom
        /// of the chart.
        /// </summary>
        [Bindable(true)]
        public DataTemplate HorizontalAxisScalarItemTemplate
        {
            get { return (DataTemplate)GetValue(HorizontalAxisScalarItemTemplateProperty); }
            set { SetValue(HorizontalAxisScalarItemTemplateProperty, value); }
        }

        [Bindable(true)]
        public DataTemplate VerticalAxisScalarItemTemplate
        {
            get { return (DataTemplate)GetValue(VerticalAxisScalarItemTemplateProperty); }
            set { SetValue(VerticalAxisScalarItemTemplateProperty, value); }
        }

        // Public Collection-Lists

        public LineChartAxisCollection HorizontalAxis { get; private set; }
        public LineChartAxisCollection VerticalAxis { get; private set; }

        /// <summary>
        /// Line items, that are data sources for visual presentations on the chart
        /// </summary>
        public LineChartItemCollection Items { get; private set; }

        #endregion

        #region Events und EventHandling
        // -------------------------------------------------------------------------------- //
        //                               Events                                             //
        // -------------------------------------------------------------------------------- //

        private event EventHandler ehMousePositionChanged;
        private event EventHandler ehMouseChartEnter;
        private event EventHandler ehMouseChartLeave;


        /// <summary>
        /// the mouse position has changed on the chart
        /// </summary>
        public event EventHandler MousePositionChanged
        {
            add { ehMousePositionChanged += value; }
            remove { ehMousePositionChanged -= value; }
        }

        /// <summary>
        /// the mouse has moved into the chart area
        /// </summary>
        public event EventHandler MouseChartEnter
        {
            add { ehMouseChartEnter += value; }
            remove { ehMouseChartEnter -= value; }
        }

        /// <summary>
        /// the mouse has left the chart area
        /// </summary>
        public event EventHandler MouseChartLeave
        {
            add { ehMouseChartLeave += value; }
            remove { ehMouseChartLeave -= value; }
        }

        /// <summary>
        /// Raises MousePositionChanged after impLines_MouseMove stores the new position, so
        /// handlers can read it through GetActualValuePoint.
        /// </summary>
        protected virtual void OnMousePositionChanged()
        {

            if (ehMousePositionChanged != null)
                ehMousePositionChanged(this, EventArgs.Empty);
        }

        protected virtual void OnMouseChartEnter()
        {

            if (ehMouseChartEnter != null)
                ehMouseChartEnter(this, EventArgs.Empty);
        }

        protected virtual void OnMouseChartLeave()
        {

            if (ehMouseChartLeave != null)
                ehMouseChartLeave(this, EventArgs.Empty);
        }
        #endregion

        #region Public methods and functions
        // -------------------------------------------------------------------------------- //
        //                             Public methods                                       //
        // -------------------------------------------------------------------------------- //

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The cast passes null through when the part is missing. OnConfigurationChanged and
            // RefreshChartControls then have no canvas, and Refresh() would throw.
            pOutputCanvas = (Canvas)this.GetTemplateChild(Element_Canves);


            // Applies background and padding now, because the Configuration value may have been
            // set before the canvas existed.
            OnConfigurationChanged();
        }

        /// <summary>
        /// refreshs the LineChart
        /// </summary>
        public void Refresh(double chartWidth, double chartHeight)
        {
            // Stores the requested size first, because RefreshChartControls derives
            // actualChartWidth and actualChartHeight from ChartWidth and ChartHeight.
            DateTime jStart = System.DateTime.Now;
            ChartWidth = chartWidth;
            ChartHeight = chartHeight;

            // dont refresh lines if no usable horizontal axis or no usable vertical axis is selected
            if (SelectedHorizontalAxis == null || SelectedHorizontalAxis.Minimum == SelectedHorizontalAxis.Maximum)
                return;

            // An axis whose Minimum equals its Maximum would divide by zero in
            // ConvertToChartPoint, so nothing is drawn until both ranges are non-empty.
            if (SelectedVerticalAxis == null || SelectedVerticalAxis.Minimum == SelectedVerticalAxis.Maximum)
                return;

            // Rebuilds ticks and labels and sets offsetLeft, offsetTop and the plot size. The two
            // conversions below depend on those values.
            RefreshChartControls();
            // Screen Y grows downward, so the top-left corner is the horizontal minimum with the
            // vertical maximum. For example, with offsets 40 and 10, a plot of 500 by 300 and
            // ranges 0..100 and -10..10, the corners are (40,10) and (540,310).
            Point jTopLeft = ConvertToChartPoint(new Point(SelectedHorizontalAxis.Minimum, SelectedVerticalAxis.Maximum));
            Point jBottomRight = ConvertToChartPoint(new Point(SelectedHorizontalAxis.Maximum, SelectedVerticalAxis.Minimum));

            // Convert.ToInt32 rounds the fractional pixel extent to the nearest integer.
            // WriteableBitmap rejects a zero or negative size, so the plot area must be at least
            // one pixel in each direction.
            pImageSource = new System.Windows.Media.Imaging.WriteableBitmap(Convert.ToInt32(jBottomRight.X - jTopLeft.X), Convert.ToInt32(jBottomRight.Y - jTopLeft.Y), 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null);

            pRenderThread.Enqueue(new LineChartRenderThread.RenderCommand(LinesBitmapRenderCore, RenderCommandKind.Resize, jTopLeft, jBottomRight));
            pRenderThread.Enqueue(new LineChartRenderThread.RenderCommand(LinesBitmapRenderCore, RenderCommandKind.UpdateRender));
            // Measured only after the commands are queued, so render time on the other thread is
            // not included.
            LastRefreshRunTime = System.DateTime.Now - jStart;
        }
        public void Refresh()
        {
            // Uses the canvas's laid-out size, so it needs the template canvas; RefreshIfFast
            // calls it only while pIsLoaded is true.
            Refresh(pOutputCanvas.ActualWidth, pOutputCanvas.ActualHeight);
        }
        private void RefreshIfFast()
        {
            // Property changes before Loaded or after Unloaded are ignored here. The Loaded
            // handler runs a full Refresh anyway.
            if (pIsLoaded) Refresh();

        }
        protected virtual void OnSelectedHorizontalAxisChanged(DependencyPropertyChangedEventArgs e)
        {
            // Unhooks the previous axis so its later changes no longer trigger refreshes of this
            // chart.
            if (e.OldValue != null)
                ((LineChartAxis)e.OldValue).PropertyChanged -= SelectedHorizontalAxis_PropertyChanged;

            if (SelectedHorizontalAxis != null)
                SelectedHorizontalAxis.PropertyChanged += SelectedHorizontalAxis_PropertyChanged;
        }

        private void SelectedHorizontalAxis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on the selected horizontal axis, such as Minimum or Maximum,
            // redraws the chart once it is loaded.
            RefreshIfFast();
        }

        protected virtual void OnSelectedVerticalAxisChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
                ((LineChartAxis)e.OldValue).PropertyChanged -= SelectedVerticalAxis_PropertyChanged;

            if (SelectedVerticalAxis != null)
                SelectedVerticalAxis.PropertyChanged += SelectedVerticalAxis_PropertyChanged;
        }

        private void SelectedVerticalAxis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshIfFast();
        }

        protected virtual void OnConfigurationChanged()
        {
            // alles in den Elementen: 
            if (pOutputCanvas != null && Configuration != null)
            {
                // Only brush and margin are applied here. The padding is read again as drawing
                // offsets in RefreshChartControls, so tick placement follows a new padding only on
                // the next Refresh.
                pOutputCanvas.Background = Configuration.BackgroundBrush;
                pOutputCanvas.Margin = Configuration.Padding;
            }
        }

        private void LineChart_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Size changes drive later refreshes. If pOutputCanvas is null this throws, the
                // catch swallows it, and pIsLoaded stays false, so RefreshIfFast never refreshes.
                pOutputCanvas.SizeChanged += LineChart_SizeChanged;
                RefreshChartControls();
                // Set before Refresh so RefreshIfFast calls made from now on take effect.
                pIsLoaded = true;
                Refresh();
            }
            catch (Exception) { }

        }
        private void LineChart_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Detached so an unloaded chart stops rebuilding on resize, and RefreshIfFast
                // stops at the pIsLoaded check.
                pOutputCanvas.SizeChanged -= LineChart_SizeChanged;
                pIsLoaded = false;
            }
            catch (Exception) { }

        }
        private void LineChart_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // A zero size would make an empty bitmap that WriteableBitmap rejects, so the
                // rendered lines are cleared instead. Any other size refreshes at the new width
                // and height.
                if (e.NewSize.IsEmpty || e.NewSize.Width == 0 || e.NewSize.Height == 0)
                    pRenderThread.Enqueue(new LineChartRenderThread.RenderCommand(LinesBitmapRenderCore, RenderCommandKind.Clear));
                else
                    Refresh(e.NewSize.Width, e.NewSize.Height);
            }
            catch (Exception) { }
        }
        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The visual learns of the change before any command for it is queued, so the render
            // thread sees the new item list.
            LinesBitmapRenderCore.LineCollectionChanged(sender, e);
            // Add queues an UpdateRender for the new series, while Remove and Reset queue a
            // RefreshRender. Replace and Move queue nothing and change no IsVisible subscriptions.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    pRenderThread.Enqueue(new LineChartRenderThread.RenderCommand(LinesBitmapRenderCore, RenderCommandKind.UpdateRender));
                    foreach (LineChartItem jItem in e.NewItems)
                        jItem.PropertyChanged += item_PropertyChanged;
                    break;
                // Replaced items are neither subscribed nor unsubscribed, so IsVisible changes on
                // an item that arrives by Replace do not refit the axes.
                case NotifyCollectionChangedAction.Replace:
                    break;
                case NotifyCollectionChangedAction.Remove:
                    pRenderThread.Enqueue(new LineChartRenderThread.RenderCommand(LinesBitmapRenderCore, RenderCommandKind.RefreshRender));
                    foreach (LineChartItem jItem in e.OldItems)
                        jItem.PropertyChanged -= item_PropertyChanged;
                    break;
                case NotifyCollectionChangedAction.Move:
                    break;
                // A Reset event carries no OldItems, so there is nothing to detach here.
                case NotifyCollectionChangedAction.Reset:
                    pRenderThread.Enqueue(new LineChartRenderThread.RenderCommand(LinesBitmapRenderCore, RenderCommandKind.RefreshRender));
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Called by LineChartItem when the points of one of its series change.
        /// </summary>
        internal void EnqueueRender(RenderCommandKind kind)
        {
            pRenderThread.Enqueue(new LineChartRenderThread.RenderCommand(LinesBitmapRenderCore, kind));
        }
        /// <summary>
        /// Behandelt alle Werte/Bereiche die bei X- und Y-Achse Min/Max setzen hat.
        /// Diese Methode soll wiederverwendbar sein!
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property name is compared case-insensitively. A visibility change refits the
            // axes before the chart is redrawn, which waits for Loaded.
            if (String.Compare(e.PropertyName, "IsVisible", true) == 0)
            {
                // Runs before RefreshIfFast so the ticks are rebuilt with ranges that include or
                // leave out the toggled series.
                RefreshAxisScalar();
                RefreshIfFast();
            }
        }
        /// <summary>
        /// Behandelt alle Werte/Bereiche die bei X-Achse Min/Max setzen hat.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HorizontalAxis_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                // Every axis added gets Axis_PropertyChanged, so changing its SizeOptions refits
                // all axes. The first axis added while none is selected becomes the selected one.
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (SelectedHorizontalAxis == null)
                            SelectedHorizontalAxis = HorizontalAxis[0];
                        if (e.NewItems.Count > 0)
                        {
                            foreach (LineChartAxis jAxis in e.NewItems)
                                jAxis.PropertyChanged += Axis_PropertyChanged;
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // The selection is cleared only when the collection becomes empty.
                        // Removing the selected axis while others remain leaves it selected.
                        if (HorizontalAxis.Count == 0 && SelectedHorizontalAxis != null)
                            SelectedHorizontalAxis = null;
                        if (e.OldItems.Count > 0)
                        {
                            foreach (LineChartAxis jAxis in e.OldItems)
                                jAxis.PropertyChanged -= Axis_PropertyChanged;
                        }
                        break;
                    // Reset gives no OldItems, so the removed axes keep their Axis_PropertyChanged
                    // subscription. Only the selection is cleared, and only when the collection is
                    // now empty.
                    case NotifyCollectionChangedAction.Reset:
                        if (HorizontalAxis.Count == 0 && SelectedHorizontalAxis != null)
                            SelectedHorizontalAxis = null;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Behandelt alle Werte/Bereiche die bei Y-Achse Min/Max setzen hat.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void VerticalAxis_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            try
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        // Same rules as the horizontal handler: the first axis added fills an
                        // empty selection, and each new axis is watched for SizeOptions changes.
                        if (SelectedVerticalAxis == null)
                            SelectedVerticalAxis = VerticalAxis[0];
                        if (e.NewItems.Count > 0)
                        {
                            foreach (LineChartAxis jAxis in e.NewItems)
                                jAxis.PropertyChanged += Axis_PropertyChanged;
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        // As with the horizontal axes, only an empty collection clears
                        // SelectedVerticalAxis.
                        if (VerticalAxis.Count == 0 && SelectedVerticalAxis != null)
                            SelectedVerticalAxis = null;
                        if (e.OldItems.Count > 0)
                        {
                            foreach (LineChartAxis jAxis in e.OldItems)
                                jAxis.PropertyChanged -= Axis_PropertyChanged;
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        if (VerticalAxis.Count == 0 && SelectedVerticalAxis != null)
                            SelectedVerticalAxis = null;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception) { }
        }

        private void Axis_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only a changed SizeOptions refits the scales. Minimum and Maximum changes on the
                // selected axes reach Refresh through the selected-axis handlers instead.
                if (String.Compare(e.PropertyName, "SizeOptions", true) == 0)
                    RefreshAxisScalar();
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Rounds a value up to the next "nice" number of the form k·10^n (k = 1..10). The result
        /// is strictly greater than the input. For example, 37 gives 40, 100 gives 200 and 0.5
        /// gives 1. Negative input mirrors GetSmallestScaleValue: -37 gives -30. Input beyond the
        /// scale range falls through to ScaleMaximum.
        /// </summary>
        private static double GetGreatestScaleValue(double value)
        {
            // Exact 1 and 0 are handled first, because the loop below only treats values above 1.
            if (value == 1.0)
                return 2;
            if (value == 0.0)
                return 1;
            // Walks the nice numbers step by step: multiples 1..10 of 1, then 10..100 of 10, and
            // so on. It returns the first candidate strictly above the value. For 37: 1..10 fail,
            // 10 fails, 10..30 fail, and 40 is returned.
            if (value > 1.0)
            {
                double jStep;
                double jValue;
                // The step grows tenfold each pass, so the loop ends once jStep reaches
                // ScaleMaximum, after at most about 19 passes.
                for (jStep = 1; jStep < LineChart.ScaleMaximum; jStep *= 10)
                {
                    jValue = jStep;
                    for (int jIndex = 0; jIndex < 10; jIndex++)
                    {
                        if (jValue > value)
                            return jValue;
                        jValue += jStep;
                    }
                    // Kept as a second exit: jStep is at most the last candidate tried, which
                    // already failed, so this test never succeeds where the inner loop did not.
                    if (jStep > value)
                        return jStep;
                }
            }
            else if ((value >= 0) && (value < 1))
                return 1;
            else if (value < 0)
                return -GetSmallestScaleValue(-value);
            // Reached for values too large for the loop and for NaN, because every comparison with
            // NaN is false. UpdateHorizontalAxisSize and UpdateVerticalAxisSize check their NaN
            // inputs before using this result.
            return ScaleMaximum;
        }

        /// <summary>
        /// Rounds a value down to the "nice" number just below it. For 37 the result is 30; for 100
        /// it is 90, because a candidate that reaches the value ends the search. Negative values are
        /// pushed further from zero: -37 gives -40. Anything out of range gives ScaleMinimum.
        /// </summary>
        private static double GetSmallestScaleValue(double value)
        {
            // As in GetGreatestScaleValue, 1 and 0 are special cases ahead of the loop, which only
            // handles values above 1.
            if (value == 1.0)
                return 0;
            if (value == 0.0)
                return -1;
            if (value > 1.0)
            {
                double jStep;
                double jValue;
                // jPrevious holds the last candidate below the value. It starts at 0 so that a value
                // between 1 and 2 returns 1.
                double jPrevious = 0;
                // Candidates rise through 1..10, then 10..100, and so on. The first one that
                // reaches the value ends the search with the candidate before it, which is
                // strictly below the value.
                for (jStep = 1; jStep < ScaleMaximum; jStep *= 10)
                {
                    jValue = jStep;
                    for (int jIndex = 0; jIndex < 10; jIndex++)
                    {
                        // Using >= makes an exact nice number step down. For 40: 30 is stored,
                        // then 40 >= 40 returns 30.
                        if (jValue >= value)
                            return jPrevious;

                        jPrevious = jValue;
                        jValue += jStep;
                    }
                }
            }
            else
            {
                if (value >= 0 && value < 1)
                    return 0;
                if (value < 0)
                {
                    double jStep;
                    double jValue;
                    // For negatives the candidates run -1..-10, then -10..-100, and so on. The
                    // first one strictly below the value is returned. For -5: -1 to -5 fail, and
                    // -6 is returned.
                    for (jStep = -1; jStep > ScaleMinimum; jStep *= 10)
                    {
                        jValue = jStep;
                        for (int jIndex = 0; jIndex < 10; jIndex++)
                        {
                            // Strict comparison: -10 gives -20, because -10 itself is not below
                            // -10 and the next step of ten is -20.
                            if (jValue < value)
                                return jValue;

                            jValue += jStep;
                        }
                    }
                }
            }
            // Reached for values beyond the loops' reach and for NaN. Callers test their NaN input
            // separately, so this sentinel is not written to an axis for empty data.
            return ScaleMinimum;
        }

        /// <summary>
        /// Returns the first multiple of |step| strictly above the value. For value 23 and step 10
        /// the result is 30; for value 20 and step 10 it is also 30; -23 gives -20. The minimum is
        /// the negated result for the negated value, so it lies strictly below the data.
        /// </summary>
        private static double GetGreatestScaleValueFixedSteps(double value, double step)
        {
            double jStep;
            double jCount;
            double jValue;

            // Abstand, parallelisieren:
            jStep = Math.Abs(step);
            // Anzahl
            jCount = Math.Floor(Math.Abs(value) / jStep);

            // zur Kontrolle:
            jValue = jCount * step;
            // For non-negative values the count grows until the multiple passes the value. For 23
            // and step 10 the count starts at 2, becomes 3, and 30 is returned. The loop also
            // stops at ScaleMaximum.
            if (value >= 0)
            {
                do
                {
                    jCount += 1;
                    jValue = jCount * jStep;
                    if (!(jValue < LineChart.ScaleMaximum))
                        break;
                }
                while (jValue <= value);
            }
            else
                do
                {
                    // For negative values the multiple is negated and the count shrinks until the
                    // result is above the value. For -23 and step 10 the first try, -20, already
                    // exceeds -23. For -20 the tries are -20 and then -10.
                    jValue = -(jCount * jStep);
                    jCount -= 1;
                }
                while (jValue > LineChart.ScaleMinimum && jValue <= value);

            // NaN input gives NaN: the count is NaN, the negative branch runs once, and its loop
            // test fails. Callers check for NaN before writing axis bounds.
            return jValue;
        }
        /// <summary>
        /// ermittelt den Wertebereich aller Linienpunkte, anhand des
        /// ausgewählten Horizontalen Wertebereich (z.b 20 - 180).
        /// Gemessen wird nur der Vertikale Wert.
        /// </summary>
        /// <param name="YMin"></param>
        /// <param name="YMax"></param>
        private void GetVerticalLimitValues(out double YMin, out double YMax)
        {
            // NaN means nothing found yet. Both outputs stay NaN when no visible item has a point
            // inside its own horizontal range.
            YMin = double.NaN;
            YMax = double.NaN;
            foreach (LineChartItem jItem in Items)
            {
                if (jItem.IsVisible)
                {
                    foreach (System.Windows.Point point in jItem)
                    {
                        // nur den sichtbaren Wertebereich betrachten.
                        if (point.X >= jItem.HorizontalAxis.Minimum && point.X <= jItem.HorizontalAxis.Maximum)
                        {
                            // Each point is filtered by its own item's HorizontalAxis, not by the
                            // selected axis, so a zoomed X range also narrows the fitted Y range.
                            // For points (10,5), (50,80) and (200,-3) with X range 20..180, both
                            // results are 80.
                            if (double.IsNaN(YMin) || (YMin > point.Y))
                                YMin = point.Y;

                            if (double.IsNaN(YMax) || (YMax < point.Y))
                                YMax = point.Y;
                        }
                    }
                }
            }


        }
        protected internal void UpdateHorizontalAxisSize(LineChartAxis axis)
        {
            double jSmallest;
            double jGreatest;
            double jMinimum;
            double jMaximum;
            double jMajorStep;
            double jMinorStep;

            // NaN marks that no visible item has been seen. It also serves as the empty-data
            // result the scale cases check before changing the axis.
            jSmallest = double.NaN;
            jGreatest = double.NaN;

            foreach (LineChartItem jItem in Items)
            {
                if (jItem.IsVisible)
                {
                    // The X extent is taken over all visible items, whichever axis they use. Every
                    // horizontal axis refit by RefreshAxisScalar therefore gets the combined
                    // range.
                    if (double.IsNaN(jSmallest) || (jSmallest > jItem.SmallestXValue))
                        jSmallest = jItem.SmallestXValue;

                    if (double.IsNaN(jGreatest) || (jGreatest < jItem.GreatestXValue))
                        jGreatest = jItem.GreatestXValue;
                }
            }

            // Manually leaves the axis as set by the user or by the range drag. Each automatic
            // option writes a property only when the value differs, so unchanged values raise no
            // change notifications.
            if (axis != null)
                switch (axis.SizeOptions)
                {
                    case LineChartAxisScaleOption.Manually:
                        break;

                    case LineChartAxisScaleOption.AutoEnlargement:
                        // Both ends are rounded outward to nice numbers. For X data from 3 to 37
                        // the axis becomes 2..40, with a major step of 3.8 and a minor step of
                        // 1.9.
                        jMinimum = LineChart.GetSmallestScaleValue(jSmallest);
                        jMaximum = LineChart.GetGreatestScaleValue(jGreatest);
                        // The rounding functions return ScaleMinimum and ScaleMaximum for NaN, so
                        // the raw extremes are checked here to keep an empty chart from stretching
                        // to those bounds.
                        if (!double.IsNaN(jSmallest) && !double.IsNaN(jGreatest))
                        {
                            // Kept as a guard so a range that comes out empty still gets a width
                            // of 10 before the step lengths are derived.
                            if (jMinimum == jMaximum)
                                jMaximum += 10;

                            // Ten major and twenty minor intervals across the range.
                            // RefreshChartControls walks these lengths to place ticks.
                            jMajorStep = (jMaximum - jMinimum) / 10;
                            jMinorStep = (jMaximum - jMinimum) / 20;
                            if (axis.Minimum != jMinimum)
                                axis.Minimum = jMinimum;
                            if (axis.Maximum != jMaximum)
                                axis.Maximum = jMaximum;
                            if (axis.MajorStepLength != jMajorStep)
                                axis.MajorStepLength = jMajorStep;
                            if (axis.MinorStepLength != jMinorStep)
                                axis.MinorStepLength = jMinorStep;
                        }
                        break;

                    case LineChartAxisScaleOption.AutoEnlargementRound:
                        // Floor of the minimum and ceiling of the maximum keep fractional data
                        // inside. For data from 1.2 to 8.7 with offset 2, the range becomes 1..11.
                        jMinimum = Math.Floor(jSmallest);
                        jMaximum = Math.Ceiling(jGreatest) + axis.EnlargementOffset;
                        if (!double.IsNaN(jMinimum) && !double.IsNaN(jMaximum))
                        {
                            if (jMinimum == jMaximum)
                            {
                                if (axis.EnlargementOffset <= 0)
                                    jMaximum += 1;
                                else
                                    jMaximum += axis.EnlargementOffset;
                            }
                            // With pCountBeforeAdd at 0 the bounds follow the data exactly.
                            // Otherwise they only grow, and a grown maximum gets EnlargementOffset
                            // added again: for data 1.2..8.7, offset 2 and a current maximum of 5,
                            // the new maximum is 13.
                            if (pCountBeforeAdd == 0)
                            {
                                if (axis.Minimum != jMinimum)
                                    axis.Minimum = jMinimum;
                                if (axis.Maximum != jMaximum)
                                    axis.Maximum = jMaximum;
                            }
                            else
                            {
                                if (axis.Minimum > jMinimum)
                                {
                                    axis.Minimum = jMinimum;
                                }
                                if (axis.Maximum < jMaximum)
                                {
                                    axis.Maximum = jMaximum + axis.EnlargementOffset;
                                }
                            }
                            // The steps are taken from the axis after the update, because in the
                            // grow-only branch the bounds may differ from jMinimum and jMaximum.
                            jMajorStep = (axis.Maximum - axis.Minimum) / 10;
                            jMinorStep = (axis.Maximum - axis.Minimum) / 20;
                            if (axis.MajorStepLength != jMajorStep)
                                axis.MajorStepLength = jMajorStep;
                            if (axis.MinorStepLength != jMinorStep)
                                axis.MinorStepLength = jMinorStep;
                        }
                        break;

                    case LineChartAxisScaleOption.AutoEnlargementFixedStepLength:
                        // The minimum reuses the maximum routine on the negated data, so it lands
                        // on a multiple of the existing MajorStepLength strictly below the data.
                        // For data 23..47 with step 10 the range is 20..50, and the step lengths
                        // stay as they are.
                        jMinimum = -LineChart.GetGreatestScaleValueFixedSteps(-jSmallest, axis.MajorStepLength);
                        jMaximum = LineChart.GetGreatestScaleValueFixedSteps(jGreatest, axis.MajorStepLength);
                        if (!double.IsNaN(jMinimum) && !double.IsNaN(jMaximum))
                        {
                            // Adds one major step so the axis keeps a non-empty range.
                            if (jMinimum == jMaximum)
                                jMaximum += axis.MajorStepLength;
                            if (axis.Minimum != jMinimum)
                                axis.Minimum = jMinimum;
                            if (axis.Maximum != jMaximum)
                                axis.Maximum = jMaximum;
                        }
                        break;
                }
        }
        protected internal void UpdateVerticalAxisSize(LineChartAxis axis)
        {
            double jSmallest;
            double jGreatest;
            double jMinimum;
            double jMaximum;
            double jMajorStep;
            double jMinorStep;

            jSmallest = double.NaN;
            jGreatest = double.NaN;

            // Y extremes are taken only from points inside each item's current X range, so this
            // must run after the horizontal refit to fit what is visible.
            GetVerticalLimitValues(out jSmallest, out jGreatest);
            if (axis != null)
                switch (axis.SizeOptions)
                {
                    case LineChartAxisScaleOption.Manually:
                        break;

                    case LineChartAxisScaleOption.AutoEnlargement:
                        jMinimum = LineChart.GetSmallestScaleValue(jSmallest);
                        jMaximum = LineChart.GetGreatestScaleValue(jGreatest);
                        // Same outward rounding as the horizontal case. A single Y value of 80
                        // gives 70..90.
                        if (!double.IsNaN(jSmallest) && !double.IsNaN(jGreatest))
                        {
                            if (jMinimum == jMaximum)
                                jMaximum += 10;

                            jMajorStep = (jMaximum - jMinimum) / 10;
                            jMinorStep = (jMaximum - jMinimum) / 20;
                            if (axis.Minimum != jMinimum)
                                axis.Minimum = jMinimum;
                            if (axis.Maximum != jMaximum)
                                axis.Maximum = jMaximum;
                            if (axis.MajorStepLength != jMajorStep)
                                axis.MajorStepLength = jMajorStep;
                            if (axis.MinorStepLength != jMinorStep)
                                axis.MinorStepLength = jMinorStep;
                        }
                        break;

                    case LineChartAxisScaleOption.AutoEnlargementRound:
                        // Unlike the horizontal case, no EnlargementOffset is added and the range
                        // is always replaced. A single Y value of 80 gives 80..90 after the +10
                        // below.
                        jMinimum = Math.Floor(jSmallest);
                        jMaximum = Math.Ceiling(jGreatest);
                        if (!double.IsNaN(jMinimum) && !double.IsNaN(jMaximum))
                        {
                            // A flat series gets a fixed width of 10 so the major and minor steps
                            // are not zero.
                            if (jMinimum == jMaximum)
                                jMaximum += 10;

                            jMajorStep = (jMaximum - jMinimum) / 10;
                            jMinorStep = (jMaximum - jMinimum) / 20;
                            if (axis.Minimum != jMinimum)
                                axis.Minimum = jMinimum;
                            if (axis.Maximum != jMaximum)
                                axis.Maximum = jMaximum;
                            if (axis.MajorStepLength != jMajorStep)
                                axis.MajorStepLength = jMajorStep;
                            if (axis.MinorStepLength != jMinorStep)
                                axis.MinorStepLength = jMinorStep;
                        }
                        break;

                    case LineChartAxisScaleOption.AutoEnlargementFixedStepLength:
                        jMinimum = -LineChart.GetGreatestScaleValueFixedSteps(-jSmallest, axis.MajorStepLength);
                        jMaximum = LineChart.GetGreatestScaleValueFixedSteps(jGreatest, axis.MajorStepLength);
                        if (!double.IsNaN(jMinimum) && !double.IsNaN(jMaximum))
                        {
                            if (jMinimum == jMaximum)
                                jMaximum += axis.MajorStepLength;

                            // Resets the multiplier so the given MajorStepLength is used as it
                            // stands for the tick spacing. The horizontal fixed-step case does not
                            // touch it.
                            axis.MajorStepLengthMultiplier = 1;
                            if (axis.Minimum != jMinimum)
                                axis.Minimum = jMinimum;
                            if (axis.Maximum != jMaximum)
                                axis.Maximum = jMaximum;
                        }
                        break;
                }
        }

        /// <summary>
        /// berechnet die Größenwerte der Skalierung aller Diagramm-Achsen neu
        /// </summary>
        public void RefreshAxisScalar()
        {
            // if there is no data available, refresh axis with value from linechart as a fallback for no data is available
            if(Items.Count == 0)
            {
                // With no items both extremes stay NaN, so every automatic option skips its update
                // and the selected axes keep their current range.
                if (SelectedHorizontalAxis != null)
                    UpdateHorizontalAxisSize(SelectedHorizontalAxis);

                if (SelectedVerticalAxis != null)
                    UpdateVerticalAxisSize(SelectedVerticalAxis);
            } else
            {
                // calculate size for all available data
                foreach (LineChartItem jItem in Items)
                {
                    // Each item's axes are refit in turn. An axis shared by several items is
                    // computed several times, each time over all visible data, so the last pass
                    // gives the same result.
                    UpdateHorizontalAxisSize(jItem.HorizontalAxis);
                    UpdateVerticalAxisSize(jItem.VerticalAxis);
                }
            }
        }

        /// <summary>
        /// löscht alle Linien aus der Zeichnung
        /// </summary>
        public void ClearLines()
        {
            // Removes every canvas child, including the range rectangle and plot image.
            // RefreshChartControls then adds the axis elements and plot image again.
            pOutputCanvas.Children.Clear();
            foreach (LineChartItem item in Items)
            {
                item.Clear();
            }
            // Rebuilds ticks, labels and the plot image, because Children.Clear removed them while
            // pChartCtrlItems still listed them.
            RefreshChartControls();

            // Detaches and reattaches the container visual in that order, so it is never added
            // twice as a child of this control.
            this.RemoveVisualChild(container);
            this.AddVisualChild(container);
        }
        private void ClearLine(LineChartItem lineItem)
        {
            List<FrameworkElement> jItems = pLineCtrlItems[lineItem];
            foreach (FrameworkElement jItem in jItems)
            {
                pOutputCanvas.Children.Remove(jItem);
            }
            jItems.Clear();
            pRenderThread.Enqueue(new LineChartRenderThread.RenderCommand(LinesBitmapRenderCore, RenderCommandKind.Clear));
        }
        #endregion

        #region Private Methods
        // -------------------------------------------------------------------------------- //
        //                              Private methods                                     //
        // -------------------------------------------------------------------------------- //

        /// <summary>
        /// konvertiert den ValuePoint in einen sichtbaren(auf dem Bildschirm) relativen Point
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        private Point ConvertToChartPoint(Point p)
        {
            double jX;
            double jY;

            // Linear mapping into the plot rectangle: X runs from offsetLeft across
            // actualChartWidth. With offset 40, width 500 and range 0..100, a value of 25 maps to
            // 165. A null axis gives NaN, and an empty range divides by zero.
            if (SelectedHorizontalAxis != null)
                jX = offsetLeft + ((p.X - SelectedHorizontalAxis.Minimum) / (SelectedHorizontalAxis.Maximum - SelectedHorizontalAxis.Minimum)) * actualChartWidth;
            else
                jX = double.NaN;

            // Y is flipped so larger values sit higher. With offset 10, height 300 and range
            // -10..10, a value of 5 maps to 310 - 225 = 85.
            if (SelectedVerticalAxis != null)
                jY = offsetTop + actualChartHeight - (p.Y - SelectedVerticalAxis.Minimum) / (SelectedVerticalAxis.Maximum - SelectedVerticalAxis.Minimum) * actualChartHeight;
            else
                jY = double.NaN;

            return new Point(jX, jY);
        }

        private void ClearChartControls()
        {
            foreach (FrameworkElement jElement in pChartCtrlItems)
            {
                pOutputCanvas.Children.Remove(jElement);
            }
            pChartCtrlItems.Clear();
        }
        private void RefreshChartControls()
        {
            double jPaddingRight;
            double jPaddingBottom;
            double jValue;
            double jPosition;
            double jAxisPosition;
            Line line;
            TextBlock textBlock;
            ContentControl item;
            Point jFrom;
            Point jTo;
            Rectangle jBackground;
            List<double> jXCoordinates = new List<double>();
            List<double> jYCoordinates = new List<double>();

            // Removes the elements of the previous build first, so repeated refreshes do not stack
            // ticks and images on the canvas.
            ClearChartControls();
            if (Configuration == null)
                return;

            // Same empty-range guards as Refresh. Returning here leaves the offsets and the plot
            // image from the last successful build.
            if (SelectedHorizontalAxis == null || SelectedHorizontalAxis.Minimum == SelectedHorizontalAxis.Maximum)
                return;

            if (SelectedVerticalAxis == null || SelectedVerticalAxis.Minimum == SelectedVerticalAxis.Maximum)
                return;

            offsetLeft = Configuration.Padding.Left;
            jPaddingRight = Configuration.Padding.Right;
            offsetTop = Configuration.Padding.Top;
            jPaddingBottom = Configuration.Padding.Bottom;
            // The left offset is widened by the width of the vertical maximum drawn in 12-point
            // Arial, so the vertical labels have room. With padding 10 and a label 20 wide,
            // offsetLeft is 30.
            textBlock = new TextBlock();
            textBlock.FontFamily = new System.Windows.Media.FontFamily("Arial");
            textBlock.FontSize = 12;
            textBlock.Text = SelectedVerticalAxis.Maximum.ToString();
            textBlock.Measure(new System.Windows.Size(100000000, 100000000));
            // The label is measured with an effectively unlimited size, so DesiredSize is its
            // natural width.
            offsetLeft += textBlock.DesiredSize.Width;

            // The bottom padding grows by the height of one horizontal label rendered with
            // HorizontalAxisScalarItemTemplate, so the labels under the axis fit inside
            // ChartHeight.
            item = new ContentControl();
            item.ContentTemplate = HorizontalAxisScalarItemTemplate;
            item.Content = SelectedHorizontalAxis.Maximum;
            item.Measure(new System.Windows.Size(1000000000000, 1000000000000));
            jPaddingBottom += item.DesiredSize.Height;
            // Plot size is what remains after the padding and label space. ChartWidth 800,
            // offsetLeft 30 and right padding 10 give 760.
            actualChartWidth = ChartWidth - offsetLeft - jPaddingRight;
            actualChartHeight = ChartHeight - offsetTop - jPaddingBottom;

            // Bereich, der weiß sein soll
            jBackground = new Rectangle();
            // The white rectangle covers the whole area, padding included, and is added first so
            // every later element draws on top of it.
            jBackground.Width = offsetLeft + actualChartWidth + jPaddingRight;
            jBackground.Height = offsetTop + actualChartHeight + jPaddingBottom;
            jBackground.Fill = System.Windows.Media.Brushes.White;
            pOutputCanvas.Children.Add(jBackground);
            pChartCtrlItems.Add(jBackground);

            if (Configuration.IsHorizontalMajorStepVisible) // horizontale Skalierung anzeigen
            {
                // Steps from the minimum by MajorStepLength while the value does not pass the
                // maximum. MajorStepLength must be positive, or this loop never ends.
                jValue = SelectedHorizontalAxis.Minimum;
                jPosition = ConvertToChartPoint(new Point(jValue, 0)).X;
                // Ticks hang from the bottom edge of the plot, which is the Y of the vertical
                // minimum, and extend downward by HorizontalMajorScalarLength.
                jAxisPosition = ConvertToChartPoint(new Point(0, SelectedVerticalAxis.Minimum)).Y;
                // Each major tick's X pixel is recorded, so the minor pass can skip positions
                // already marked. For range 0..100 with majors every 10 and minors every 5, only
                // the minors at 5, 15, and so on are drawn.
                while (jValue <= SelectedHorizontalAxis.Maximum)
                {
                    jXCoordinates.Add(jPosition);
                    line = new Line();
                    line.Stroke = Configuration.AxisBrush;
                    line.StrokeThickness = 1;
                    line.X1 = jPosition;
                    line.Y1 = jAxisPosition;
                    line.X2 = jPosition;
                    line.Y2 = line.Y1 + Configuration.HorizontalMajorScalarLength;
                    pOutputCanvas.Children.Add(line);
                    pChartCtrlItems.Add(line);

                    if (Configuration.IsHorizontalMajorStepTextVisible) // Text-Skalierung anzeigen
                    {
                        item = new ContentControl();
                        item.ContentTemplate = HorizontalAxisScalarItemTemplate;
                        item.Content = jValue;

                        item.Measure(new System.Windows.Size(1000000000000, 1000000000000));

                        Canvas.SetLeft(item, line.X1 - item.DesiredSize.Width / 2);
                        // Labels sit 4 pixels below the longer of the two tick lengths, so major
                        // and minor labels line up, and are centered on the tick.
                        Canvas.SetTop(item, line.Y1 + Math.Max(Configuration.HorizontalMajorScalarLength, Configuration.HorizontalMinorScalarLength) + 4);

                        pOutputCanvas.Children.Add(item);
                        pChartCtrlItems.Add(item);
                    }
                    jValue += SelectedHorizontalAxis.MajorStepLength;
                    jPosition = ConvertToChartPoint(new Point(jValue, 0)).X;
                }
            }
            if (Configuration.IsHorizontalMinorStepLineVisible) // horizontale Skalierung anzeigen
            {
                jValue = SelectedHorizontalAxis.Minimum;
                jPosition = ConvertToChartPoint(new Point(jValue, 0)).X;
                jAxisPosition = ConvertToChartPoint(new Point(0, SelectedVerticalAxis.Minimum)).Y;
                while (jValue <= SelectedHorizontalAxis.Maximum)
                {
                    // The match is exact double equality of pixel positions, computed by the same
                    // mapping for values that land on the same number.
                    if (!jXCoordinates.Contains(jPosition))
                    {
                        line = new Line();
                        line.Stroke = Configuration.AxisBrush;
                        line.StrokeThickness = 1;
                        line.X1 = jPosition;
                        line.Y1 = jAxisPosition;
                        line.X2 = jPosition;
                        line.Y2 = line.Y1 + Configuration.HorizontalMinorScalarLength;
                        pOutputCanvas.Children.Add(line);
                        pChartCtrlItems.Add(line);

                        if (Configuration.IsHorizontalMinorStepTextVisible) // Text-Skalierung anzeigen
                        {
                            textBlock = new TextBlock();
                            textBlock.FontFamily = new System.Windows.Media.FontFamily("Arial");
                            textBlock.FontSize = 12;
                            textBlock.Text = jValue.ToString();
                            textBlock.Foreground = Configuration.AxisTextBrush;
                            textBlock.Measure(new System.Windows.Size(offsetLeft, actualChartHeight));
                            Canvas.SetLeft(textBlock, line.X1 - textBlock.DesiredSize.Width / 2);
                            Canvas.SetTop(textBlock, line.Y1 + Math.Max(Configuration.HorizontalMajorScalarLength, Configuration.HorizontalMinorScalarLength) + 4);
                            pOutputCanvas.Children.Add(textBlock);
                            pChartCtrlItems.Add(textBlock);
                        }

                    }
                    jValue += SelectedHorizontalAxis.MinorStepLength;
                    jPosition = ConvertToChartPoint(new Point(jValue, 0)).X;
                }
            }
            // The horizontal base line runs along the vertical minimum across the full X range.
            jFrom = ConvertToChartPoint(new Point(SelectedHorizontalAxis.Minimum, SelectedVerticalAxis.Minimum));
            jTo = ConvertToChartPoint(new Point(SelectedHorizontalAxis.Maximum, SelectedVerticalAxis.Minimum));
            // Linie zeichnen:
            line = new Line();
            line.Stroke = Configuration.AxisBrush;
            line.StrokeThickness = 1;
            line.X1 = jFrom.X;
            line.Y1 = jFrom.Y;
            line.X2 = jTo.X;
            line.Y2 = jFrom.Y;
            pOutputCanvas.Children.Add(line);
            pChartCtrlItems.Add(line);
            // A second horizontal line marks Y = 0 when zero lies strictly inside the vertical
            // range.
            if (SelectedVerticalAxis.Minimum < 0 && SelectedVerticalAxis.Maximum > 0)
            {
                jFrom = ConvertToChartPoint(new Point(SelectedHorizontalAxis.Minimum, 0));
                jTo = ConvertToChartPoint(new Point(SelectedHorizontalAxis.Maximum, 0));
                // Linie zeichnen:
                line = new Line();
                line.Stroke = Configuration.AxisBrush;
                line.StrokeThickness = 1;
                line.X1 = jFrom.X;
                line.Y1 = jFrom.Y;
                line.X2 = jTo.X;
                line.Y2 = jFrom.Y;
                pOutputCanvas.Children.Add(line);
                pChartCtrlItems.Add(line);
            }
            if (Configuration.IsVerticalMajorStepVisible) // vertikale Skalierung anzeigen
            {
                jValue = SelectedVerticalAxis.Minimum;
                jPosition = ConvertToChartPoint(new Point(0, jValue)).Y;
                while (jValue <= SelectedVerticalAxis.Maximum)
                {
                    jYCoordinates.Add(jPosition);
                    line = new Line();
                    line.Stroke = Configuration.AxisBrush;
                    line.StrokeThickness = 1;
                    // Vertical ticks extend left from the plot's left edge into the space reserved
                    // by offsetLeft.
                    line.X1 = offsetLeft - Configuration.VerticalMajorScalarLength;
                    line.Y1 = jPosition;
                    line.X2 = offsetLeft;
                    line.Y2 = jPosition;
                    pOutputCanvas.Children.Add(line);
                    pChartCtrlItems.Add(line);

                    if (Configuration.IsVerticalMajorStepTextVisible) // Text-Skalierung anzeigen
                    {
                        item = new ContentControl();
                        item.ContentTemplate = VerticalAxisScalarItemTemplate;
                        item.Content = jValue;

                        item.Measure(new System.Windows.Size(1000000000000, 1000000000000));

                        // The label's right edge sits 4 pixels left of the longer tick length, and
                        // the label is centered vertically on its tick.
                        Canvas.SetLeft(item, line.X2 - Math.Max(Configuration.VerticalMajorScalarLength, Configuration.VerticalMinorScalarLength) - item.DesiredSize.Width - 4);
                        Canvas.SetTop(item, line.Y1 - item.DesiredSize.Height / 2);

                        pOutputCanvas.Children.Add(item);
                        pChartCtrlItems.Add(item);
                    }
                    jValue += SelectedVerticalAxis.MajorStepLength;
                    jPosition = ConvertToChartPoint(new Point(0, jValue)).Y;
                }
            }
            if (Configuration.IsVerticalMinorStepVisible) // vertikale Skalierung anzeigen
            {
                jValue = SelectedVerticalAxis.Minimum;
                jPosition = ConvertToChartPoint(new Point(0, jValue)).Y;
                while (jValue <= SelectedVerticalAxis.Maximum)
                {
                    // As with the horizontal minors, a minor tick is skipped where a major tick
                    // already sits at exactly the same Y pixel.
                    if (!jYCoordinates.Contains(jPosition))
                    {
                        line = new Line();
                        line.Stroke = Configuration.AxisBrush;
                        line.StrokeThickness = 1;
                        line.X1 = offsetLeft - Configuration.VerticalMinorScalarLength;
                        line.Y1 = jPosition;
                        line.X2 = offsetLeft;
                        line.Y2 = jPosition;
                        pOutputCanvas.Children.Add(line);
                        pChartCtrlItems.Add(line);

                        if (Configuration.IsVerticalMinorStepTextVisible) // Text-Skalierung anzeigen
                        {
                            textBlock = new TextBlock();
                            textBlock.FontFamily = new System.Windows.Media.FontFamily("Arial");
                            textBlock.FontSize = 12;
                            textBlock.Text = jValue.ToString();
                            textBlock.Foreground = Configuration.AxisTextBrush;
                            textBlock.Measure(new System.Windows.Size(offsetLeft, actualChartHeight));

                            Canvas.SetLeft(textBlock, line.X2 - Math.Max(Configuration.VerticalMajorScalarLength, Configuration.VerticalMinorScalarLength) - textBlock.DesiredSize.Width - 4);
                            Canvas.SetTop(textBlock, line.Y1 - textBlock.DesiredSize.Height / 2);
                            pOutputCanvas.Children.Add(textBlock);
                            pChartCtrlItems.Add(textBlock);
                        }
                    }
                    jValue += SelectedVerticalAxis.MinorStepLength;
                    jPosition = ConvertToChartPoint(new Point(0, jValue)).Y;
                }
            }
            // The vertical axis line is drawn at X = 0 when zero lies strictly inside the
            // horizontal range, and at the left edge otherwise.
            if (SelectedHorizontalAxis.Minimum < 0 && SelectedHorizontalAxis.Maximum > 0)
            {
                jFrom = ConvertToChartPoint(new Point(0, SelectedVerticalAxis.Minimum));
                jTo = ConvertToChartPoint(new Point(0, SelectedVerticalAxis.Maximum));
            }
            else
            {
                jFrom = ConvertToChartPoint(new Point(SelectedHorizontalAxis.Minimum, SelectedVerticalAxis.Minimum));
                jTo = ConvertToChartPoint(new Point(SelectedHorizontalAxis.Minimum, SelectedVerticalAxis.Maximum));
            }
            // Linie zeichnen:
            line = new Line();
            line.Stroke = Configuration.AxisBrush;
            line.StrokeThickness = 1;
            line.X1 = jFrom.X;
            line.Y1 = jFrom.Y;
            line.X2 = jFrom.X;
            line.Y2 = jTo.Y;
            pOutputCanvas.Children.Add(line);
            pChartCtrlItems.Add(line);


            // The plot rectangle again runs from the horizontal minimum at the vertical maximum to
            // the horizontal maximum at the vertical minimum, giving the bitmap size and image
            // placement.
            jFrom = ConvertToChartPoint(new Point(SelectedHorizontalAxis.Minimum, SelectedVerticalAxis.Maximum));
            jTo = ConvertToChartPoint(new Point(SelectedHorizontalAxis.Maximum, SelectedVerticalAxis.Minimum));

            // Made here so a bitmap of the current plot size exists before the render thread
            // reports a frame. The RenderUpdated handler writes into whichever bitmap this field
            // holds.
            pImageSource = new System.Windows.Media.Imaging.WriteableBitmap(Convert.ToInt32(jTo.X - jFrom.X), Convert.ToInt32(jTo.Y - jFrom.Y), 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null);

            // Tells the visual the plot bounds in canvas pixels before it next renders.
            pRenderThread.Enqueue(new LineChartRenderThread.RenderCommand(LinesBitmapRenderCore, RenderCommandKind.Resize, jFrom, jTo));

            // A new Image is created on every rebuild. It is recorded with the other chart
            // controls, so ClearChartControls removes the old one.
            impLines = new System.Windows.Controls.Image();
            // The size is set here so the image fills the plot before the first frame arrives.
            // RenderUpdated then resets it to the bitmap's pixel size.
            impLines.Width = jTo.X - jFrom.X;
            impLines.Height = jTo.Y - jFrom.Y;
            impLines.HorizontalAlignment = HorizontalAlignment.Left;
            impLines.VerticalAlignment = VerticalAlignment.Top;

            // Enter and leave are tracked on the image, so IsMouseOverChart covers only the plot
            // area and not the labels or padding.
            impLines.MouseEnter += impLines_MouseEnter;
            impLines.MouseLeave += impLines_MouseLeave;

            Canvas.SetLeft(impLines, jFrom.X);
            Canvas.SetTop(impLines, jFrom.Y);
            pOutputCanvas.Children.Add(impLines);
            pChartCtrlItems.Add(impLines);

            // Removing first and then adding keeps exactly one subscription per handler, however
            // often the controls are rebuilt. Removing a handler that is not attached does
            // nothing.
            pOutputCanvas.MouseMove -= impLines_MouseMove;
            pOutputCanvas.MouseLeftButtonDown -= impLines_MouseLeftButtonDown;
            pOutputCanvas.MouseLeftButtonUp -= impLines_MouseLeftButtonUp;
            pOutputCanvas.MouseMove += impLines_MouseMove;
            pOutputCanvas.MouseLeftButtonDown += impLines_MouseLeftButtonDown;
            pOutputCanvas.MouseLeftButtonUp += impLines_MouseLeftButtonUp;
        }

        /// <summary>
        /// berechnet die für den Benutzer frei skalierbaren Werte nach der
        /// Anzahl der angezeigten horizontalen- oder vertikalen- skalierung 
        /// 
        /// kombinationen die verboten sind, ergeben true
        /// </summary>
        internal bool IsVerticalAxisStepCountValid(int count)
        {
            double jMaxElementHeight;
            ContentControl jControlElement;

            // Measures a sample label of 99.0 with the vertical template. The result is true when
            // count labels, each one pixel taller than measured, fit in the plot image: with label
            // height 15 and count 10, 160 < 300 gives true. impLines must already exist.
            jControlElement = new ContentControl();
            jControlElement.ContentTemplate = VerticalAxisScalarItemTemplate;
            jControlElement.Content = 99.0;

            jControlElement.Measure(new System.Windows.Size(1000000000000, 1000000000000));

            // maximale gewünschte Höhe
            jMaxElementHeight = count * (jControlElement.DesiredSize.Height + 1);
            jControlElement = null;

            // Uses the image height from the last build, so a resize is taken into account only
            // after the next RefreshChartControls.
            return (jMaxElementHeight < impLines.Height);
        }

        private void LinesBitmapRenderCore_RenderUpdated(object sender, EventArgs e)
        {
            try
            {
                // RenderUpdated is raised on the render thread. The call is repeated on the
                // dispatcher with Invoke, which blocks the render thread until the copy is done.
                if (!this.Dispatcher.CheckAccess())
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new EventHandler(LinesBitmapRenderCore_RenderUpdated), sender, e);
                    return;
                }
                System.Drawing.Bitmap jImage = null;
                System.Drawing.Graphics jg = null;
                try
                {
                    // Lock makes the back buffer writable and keeps it in place until Unlock, so
                    // the GDI+ bitmap below can point at it.
                    pImageSource.Lock();

                    // Wraps the WPF back buffer as a GDI+ bitmap over the same memory, so drawing
                    // into it fills the WriteableBitmap directly. Format32bppPArgb matches the
                    // Pbgra32 format chosen when the bitmap was made.
                    jImage = new System.Drawing.Bitmap(this.pImageSource.PixelWidth, this.pImageSource.PixelHeight, this.pImageSource.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, this.pImageSource.BackBuffer);
                    jg = System.Drawing.Graphics.FromImage(jImage);
                    jg.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    jg.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
                    jg.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                    jg.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                    // Cleared to transparent so the white background rectangle shows through
                    // wherever no line was drawn.
                    jg.Clear(System.Drawing.Color.Transparent);

                    // Bild muß im Locker sein, da es in ein anderen Lock ausgegeben wird.
                    lock (LinesBitmapRenderCore.SyncRoot)
                        jg.DrawImage(LinesBitmapRenderCore.ActualImageSource, 0, 0, this.pImageSource.PixelWidth, this.pImageSource.PixelHeight);
                }
                finally
                {
                    // The Graphics and the wrapping bitmap are disposed before Unlock, while the
                    // back buffer they point at is still locked. If pImageSource is null, this
                    // block also throws and the outer catch drops the frame.
                    if (jg != null)
                    {
                        jg.Dispose();
                        jg = null;
                    }

                    if (jImage != null)
                    {
                        jImage.Dispose();
                        jImage = null;
                    }
                    // The whole bitmap is marked dirty. At the 96 dpi used to create it, Width and
                    // Height in device-independent units equal the pixel size.
                    pImageSource.AddDirtyRect(new System.Windows.Int32Rect(0, 0, (int)(pImageSource.Width), (int)(pImageSource.Height)));
                    pImageSource.Unlock();
                }


                // Sizes the image to the bitmap's pixels, which can differ from the fractional
                // plot size by the rounding in Convert.ToInt32.
                impLines.Source = pImageSource;
                impLines.Width = pImageSource.PixelWidth;
                impLines.Height = pImageSource.PixelHeight;
                pLastRendering = LinesBitmapRenderCore.LastRenderTime;

            }
            catch (Exception) { }
        }
        private void pRenderThread_Begin(object sender, EventArgs e)
        {
        }
        private void pRenderThread_End(object sender, EventArgs e)
        {
        }

        private void pRenderThread_Error(object sender, EventArgs e)
        {
        }
        #endregion

        #region Mouse Event Handling

        /// <summary>
        /// Gibt an, ob sich der Mauszeiger über dem Chart befindet.
        /// Mauspositionen außerhalb des Chart-Elementes werden als LastMousePosition
        /// festgehalten. Diese Werte werden auf 0,0 zurückgesetzt.
        /// </summary>
        public bool IsMouseOverChart
        {
            get { return pIsMouseOverChart; }
        }
        /// <summary>
        /// gibt die aktuelle Mausposition im Bereich des Linechart-Elementes wieder
        /// 
        /// Verhält sich wie LastMousePosition aber wird beim verlassen der Maus nicht
        /// auf 0,0 zurückgesetzt.
        /// </summary>
        protected Point ActualMousePosition
        {
            get { return pActualMousePosition; }
        }
        /// <summary>
        /// gibt die letzt bekannte aktuelle Mausposition im Bereich des Linechart-Contorls
        /// </summary>
        protected Point LastMousePosition
        {
            get { return pLastMousePosition; }
        }

        /// <summary>
        /// returns the actual point under the mouse curser in value points
        /// </summary>
        /// <param name="haxis">the horizontal axis with which to calculate the value points</param>
        /// <param name="vaxis">the vertical axis with which to calculate the value points</param>
        /// <returns></returns>
        public Point GetActualValuePoint(LineChartAxis haxis, LineChartAxis vaxis)
        {
            // The mouse position is relative to impLines and paired with the bitmap's pixel width
            // and height. Both need a bitmap to exist, so calling this before the first Refresh
            // throws.
            return new Point(haxis.ConvertToValuePoint(pActualMousePosition.X, pImageSource.PixelWidth),
                             vaxis.ConvertToValuePoint(pActualMousePosition.Y, pImageSource.PixelHeight));
        }
        /// <summary>
        /// returns the actual point under the mouse curser in value points
        /// </summary>
        /// <returns></returns>
        public Point GetActualValuePoint()
        {
            return GetActualValuePoint(this.SelectedHorizontalAxis, this.SelectedVerticalAxis);
        }

        private void impLines_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Fires only for the plot image, not for the padding or label areas around it.
            pIsMouseOverChart = true;
            OnMouseChartEnter();
        }

        private void impLines_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The last position is saved before the current one is reset to (0,0), so handlers of
            // MouseChartLeave can still read where the pointer left.
            pIsMouseOverChart = false;
            pLastMousePosition = pActualMousePosition;
            pActualMousePosition = new Point();
            OnMouseChartLeave();
        }

        /// <summary>
        /// Verarbeitet das Mausbewegung-Event des Linechart-Controls the control.
        /// Die Werte werden in pActualMousePosition festgehalten.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void impLines_MouseMove(object sender, MouseEventArgs e)
        {

            try
            {
                // The handler is on the canvas but measures relative to the image. Over the
                // padding or labels, the position can be negative or larger than the image size.
                pActualMousePosition = e.MouseDevice.GetPosition(impLines);
                OnMousePositionChanged();

                switch (pActualMouseOperationState)
                {
                    case MouseOperationState.None:
                        break;
                    case MouseOperationState.SelectHorizontalAxisRange:
                        // The rectangle stays anchored at the press point and its width follows
                        // the pointer, so it grows as the drag moves right.
                        pRect_AxisRangeSelection.Width = pActualMousePosition.X - pAxisRangeSelectionBegin.X;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception) { }
        }
        void impLines_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                switch (pActualMouseOperationState)
                {
                    case MouseOperationState.None:
                        break;
                    case MouseOperationState.SelectHorizontalAxisRange:
                        // The end is reset to the start, so a release without movement selects a
                        // zero-width range.
                        pAxisRangeSelectionBegin = pActualMousePosition;
                        pAxisRangeSelectionEnd = pAxisRangeSelectionBegin;
                        pRect_AxisRangeSelection.Width = 1;
                        pRect_AxisRangeSelection.Height = impLines.Height;
                        // The press point is relative to the image, so the image's canvas offset
                        // is added to place the rectangle in canvas coordinates over the plot.
                        Canvas.SetLeft(pRect_AxisRangeSelection, Canvas.GetLeft(impLines) + pAxisRangeSelectionBegin.X);
                        Canvas.SetTop(pRect_AxisRangeSelection, Canvas.GetTop(impLines));

                        // The rectangle is added only if it is not already on the canvas, so a
                        // second press while it is shown does not add it twice.
                        if (!pOutputCanvas.Children.Contains(pRect_AxisRangeSelection))
                            pOutputCanvas.Children.Add(pRect_AxisRangeSelection);

                        break;
                    default:
                        break;
                }
            }
            catch (Exception) { }
        }
        void impLines_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                switch (pActualMouseOperationState)
                {
                    case MouseOperationState.None:
                        break;
                    case MouseOperationState.SelectHorizontalAxisRange:
                        // The mode ends on every release, even if the range is not applied, so a
                        // new selection needs another call to SelectHorizontalAxisRange.
                        pAxisRangeSelectionEnd = pActualMousePosition;
                        pOutputCanvas.Children.Remove(pRect_AxisRangeSelection);
                        pOutputCanvas.Cursor = Cursors.Arrow;
                        pActualMouseOperationState = MouseOperationState.None;

                        // Both ends are converted from image pixels to axis values, using the
                        // bitmap's pixel width as the full extent.
                        double x1 = pToRangeChangeAxis.ConvertToValuePoint(pAxisRangeSelectionBegin.X, pImageSource.PixelWidth);
                        double x2 = pToRangeChangeAxis.ConvertToValuePoint(pAxisRangeSelectionEnd.X, pImageSource.PixelWidth);

                        // The range is applied only when the start value is below the end value.
                        // Any other drag only ends the mode.
                        if (x1 < x2)
                        {
                            try
                            {
                                // BeginEventLock and EndEventLock bracket the changes, and finally
                                // makes sure EndEventLock runs even if setting a value throws.
                                pToRangeChangeAxis.BeginEventLock();
                                // Switching to Manually comes first, so the RefreshAxisScalar call
                                // below leaves the chosen bounds on this axis alone.
                                pToRangeChangeAxis.SizeOptions = LineChartAxisScaleOption.Manually;
                                pToRangeChangeAxis.Minimum = x1;
                                pToRangeChangeAxis.Maximum = x2;
                                // Refits the other axes. Vertical axes in automatic modes narrow
                                // to the points inside the newly chosen X range.
                                RefreshAxisScalar();
                            }
                            finally
                            {
                                pToRangeChangeAxis.EndEventLock();
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            catch (Exception) { }
        }

        #region Range Selection Methods

        void InitRangeSelection()
        {
            // Styles the reusable selection rectangle once: a blue outline and a fill parsed from
            // the ARGB string.
            BrushConverter jconvert = new BrushConverter();
            pRect_AxisRangeSelection.Stroke = Brushes.Blue;
            pRect_AxisRangeSelection.StrokeThickness = 1;
            pRect_AxisRangeSelection.Fill = jconvert.ConvertFromString("#65004BF2") as SolidColorBrush;
        }


        /// <summary>
        /// Wenn eine Achse auf den ausgewählten Bereich des Graphen wechseln soll, dann
        /// führt dies folgende Methode aus.
        /// Ein Mausklick im Diagramm ist nötig, um den Bereich zu bestimmen.
        /// </summary>
        /// <param name="axis">Achse; welcher die neuen Werte gegeben werden (vertikal wie horizontal)
        /// </param>
        public void SelectHorizontalAxisRange(LineChartAxis axis)
        {
            // Only arms the mode. Nothing is shown until the next left press on the canvas.
            pToRangeChangeAxis = axis;
            pActualMouseOperationState = MouseOperationState.SelectHorizontalAxisRange;
        }
        public void CancelSelectHorizontalAxisRange()
        {
            // Resets the mode and removes the rectangle if it is on screen. pOutputCanvas must
            // exist, so this throws before the template is applied.
            pActualMouseOperationState = MouseOperationState.None;
            pOutputCanvas.Children.Remove(pRect_AxisRangeSelection);
            pOutputCanvas.Cursor = Cursors.Arrow;
        }
        #endregion

        #endregion
    }
}
