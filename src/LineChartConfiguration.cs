using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace PELBEZA.Controls.LineChart
{
  /// <summary>
  /// Stores all appereance related properties of a <see cref="LineChart"/>.
  /// </summary>
  public class LineChartConfiguration : INotifyPropertyChanged
  {
    #region Property Changed Event
    /// <summary>
    /// Occurs when a property value changes.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged = null;
    #endregion

    #region Private Values
    /// <summary>
    /// The default brushes are the shared frozen instances from Brushes, so they can be used across
    /// threads but not modified in place.
    /// </summary>
    private Brush pBackgroundBrush = Brushes.White;
    private Brush pAxisBrush = Brushes.Black;
    private Brush pAxisTextBrush = Brushes.DarkGray;
    private Brush pAxisCaptionBrush = Brushes.Black;

    /// <summary>
    /// Each default pen is a separate instance, so changing one pen's properties does not affect
    /// the other grid lines.
    /// </summary>
    private Pen pHorizontalMajorStepLinePen = new Pen(Brushes.Silver, 1);
    private Pen pVerticalMajorStepLinePen = new Pen(Brushes.Silver, 1);

    private Pen pHorizontalMinorStepLinePen = new Pen(Brushes.Silver, 1);
    private Pen pVerticalMinorStepLinePen = new Pen(Brushes.Silver, 1);

    /// <summary>
    /// The scalar lengths give the size of the tick marks at each step; major ticks default larger
    /// than minor ticks so they stand out.
    /// </summary>
    private double pHorizontalMajorScalarLength = 10;
    private double pHorizontalMinorScalarLength = 4;

    private double pVerticalMajorScalarLength = 10;
    private double pVerticalMinorScalarLength = 4;

    private bool pIsHorizontalCaptionVisible = true;
    private bool pIsVerticalCaptionVisible = true;

    private bool pIsHorizontalMajorStepVisible = true;
    private bool pIsHorizontalMajorStepLineVisible = true;
    private bool pIsHorizontalMajorStepTextVisible = true;

    private bool pIsVerticalMajorStepVisible = true;
    private bool pIsVerticalMajorStepLineVisible = true;
    private bool pIsVerticalMajorStepTextVisible = true;

    private bool pIsHorizontalMinorStepVisible = true;
    private bool pIsHorizontalMinorStepLineVisible = true;
    /// <summary>
    /// Minor step text is hidden by default while minor step lines are shown, so minor steps appear
    /// only as unlabelled ticks and grid lines.
    /// </summary>
    private bool pIsHorizontalMinorStepTextVisible = false;

    private bool pIsVerticalMinorStepVisible = true;
    private bool pIsVerticalMinorStepLineVisible = true;
    private bool pIsVerticalMinorStepTextVisible = false;

    /// <summary>
    /// Thickness takes left, top, right, bottom, so the default leaves 30 on the left and 20 at the
    /// bottom, more than the other sides.
    /// </summary>
    private Thickness pPadding = new Thickness(30, 10, 10, 20);

    private TextAlignment pCaptionAlignment = TextAlignment.Center;
    private TextAlignment pValueDescriptionAlignment = TextAlignment.Center;
    #endregion

    #region Constructors
    public LineChartConfiguration()
    {
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Specifies the background brush of the chart area. Defaults to <see cref="Brushes.White"/>.
    /// </summary>
    public Brush BackgroundBrush
    {
      get { return pBackgroundBrush; }
      set
      {
        pBackgroundBrush = value;
        OnPropertyChanged("BackgroundBrush");
      }
    }

    /// <summary>
    /// Specifies the brush of the axis lines. Defaults to <see cref="Brushes.Black"/>.
    /// </summary>
    public Brush AxisBrush
    {
      get { return pAxisBrush; }
      set
      {
        pAxisBrush = value;
        OnPropertyChanged("AxisBrush");
      }
    }

    /// <summary>
    /// Specifies the foreground brush of axis text. Defaults to <see cref="Brushes.DarkGray"/>.
    /// </summary>
    public Brush AxisTextBrush
    {
      get { return pAxisTextBrush; }
      set
      {
        pAxisTextBrush = value;
        OnPropertyChanged("AxisTextBrush");
      }
    }

    /// <summary>
    /// Specifies the foreground brush of axis captions. Defaults to <see cref="Brushes.Black"/>.
    /// </summary>
    public Brush AxisCaptionBrush
    {
      get { return pAxisCaptionBrush; }
      set
      {
        pAxisCaptionBrush = value;
        OnPropertyChanged("AxisCaptionBrush");
      }
    }

    /// <summary>
    /// Specifies the horizontal major step line pen. The default is a pen with <see cref="Brushes.Silver"/>.
    /// </summary>
    public Pen HorizontalMajorStepLinePen
    {
      get { return pHorizontalMajorStepLinePen; }
      set
      {
        // Only replacing a pen raises a notification; changing a property of the current pen in
        // place does not notify.
        pHorizontalMajorStepLinePen = value;
        OnPropertyChanged("HorizontalMajorStepLinePen");
      }
    }

    /// <summary>
    /// Specifies the vertical major step line pen. The default is a pen with <see cref="Brushes.Silver"/>.
    /// </summary>
    public Pen VerticalMajorStepLinePen
    {
      get { return pVerticalMajorStepLinePen; }
      set
      {
        pVerticalMajorStepLinePen = value;
        OnPropertyChanged("VerticalMajorStepLinePen");
      }
    }

    /// <summary>
    /// Specifies the horizontal minor step line pen. The default is a pen with <see cref="Brushes.Silver"/>.
    /// </summary>
    public Pen HorizontalMinorStepLinePen
    {
      get { return pHorizontalMinorStepLinePen; }
      set
      {
        pHorizontalMinorStepLinePen = value;
        OnPropertyChanged("HorizontalMinorStepLinePen");
      }
    }

    /// <summary>
    /// Specifies the vertical minor step line pen. The default is a pen with <see cref="Brushes.Silver"/>.
    /// </summary>
    public Pen VerticalMinorStepLinePen
    {
      get { return pVerticalMinorStepLinePen; }
      set
      {
        pVerticalMinorStepLinePen = value;
        OnPropertyChanged("VerticalMinorStepLinePen");
      }
    }

    /// <summary>
    /// Specifies the horizontal major scalar length in unit. Defaults to 10.
    /// </summary>
    public double HorizontalMajorScalarLength
    {
      get { return pHorizontalMajorScalarLength; }
      set
      {
        pHorizontalMajorScalarLength = value;
        OnPropertyChanged("HorizontalMajorScalarLength");
      }
    }

    /// <summary>
    /// Specifies the horizontal minor scalar length in unit. Defaults to 4.
    /// </summary>
    public double HorizontalMinorScalarLength
    {
      get { return pHorizontalMinorScalarLength; }
      set
      {
        pHorizontalMinorScalarLength = value;
        OnPropertyChanged("HorizontalMinorScalarLength");
      }
    }

    /// <summary>
    /// Specifies the vertical major scalar length in unit. Defaults to 10.
    /// </summary>
    public double VerticalMajorScalarLength
    {
      get { return pVerticalMajorScalarLength; }
      set
      {
        pVerticalMajorScalarLength = value;
        OnPropertyChanged("VerticalMajorScalarLength");
      }
    }

    /// <summary>
    /// Specifies the vertical minor scalar length in unit. Defaults to 4.
    /// </summary>
    public double VerticalMinorScalarLength
    {
      get { return pVerticalMinorScalarLength; }
      set
      {
        pVerticalMinorScalarLength = value;
        OnPropertyChanged("VerticalMinorScalarLength");
      }
    }

    /// <summary>
    /// Specifies the padding of the chart.
    /// </summary>
    public Thickness Padding
    {
      get { return pPadding; }
      set
      {
        // Thickness is a struct, so editing one side of the returned value does not change the
        // chart; a whole new value must be assigned.
        pPadding = value;
        OnPropertyChanged("Padding");
      }
    }

    /// <summary>
    /// Specifies alignment of all axis captions. Defaults to <see cref="TextAlignment.Center"/>
    /// </summary>
    public TextAlignment CaptionAlignment
    {
      get { return pCaptionAlignment; }
      set
      {
        pCaptionAlignment = value;
        OnPropertyChanged("CaptionAlignment");
      }
    }

    /// <summary>
    /// Specifies alignment of all axis value descriptions. Defaults to <see cref="TextAlignment.Center"/>
    /// </summary>
    public TextAlignment ValueDescriptionAlignment
    {
      get { return pValueDescriptionAlignment; }
      set
      {
        pValueDescriptionAlignment = value;
        OnPropertyChanged("ValueDescriptionAlignment");
      }
    }
    #endregion

    #region Axis Properties
    /// <summary>
    /// Gets or sets a value indicating whether to show the Horizontal axis' caption.
    /// </summary>
    public bool IsHorizontalCaptionVisible
    {
      get { return pIsHorizontalCaptionVisible; }
      set
      {
        pIsHorizontalCaptionVisible = value;
        OnPropertyChanged("IsHorizontalCaptionVisible");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show the Vertical axis' caption.
    /// </summary>
    public bool IsVerticalCaptionVisible
    {
      get { return pIsVerticalCaptionVisible; }
      set
      {
        pIsVerticalCaptionVisible = value;
        OnPropertyChanged("IsVerticalCaptionVisible");
      }
    }

    // Horizontal
    /// <summary>
    /// Gets or sets a value indicating if the steps on the horizontal axis are visible.
    /// </summary>
    public bool IsHorizontalMajorStepVisible
    {
      get { return pIsHorizontalMajorStepVisible; }
      set
      {
        pIsHorizontalMajorStepVisible = value;
        OnPropertyChanged("IsHorizontalMajorStepVisible");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating if the steps on the vertical axis are visible.
    /// </summary>
    public bool IsVerticalMajorStepVisible
    {
      get { return pIsVerticalMajorStepVisible; }
      set
      {
        pIsVerticalMajorStepVisible = value;
        OnPropertyChanged("IsVerticalMajorStepVisible");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show the step lines on the horizontal axis.
    /// </summary>
    public bool IsHorizontalMajorStepLineVisible
    {
      get { return pIsHorizontalMajorStepLineVisible; }
      set
      {
        pIsHorizontalMajorStepLineVisible = value;
        OnPropertyChanged("IsHorizontalMajorStepLineVisible");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether display text for the steps on the horizontal axis.
    /// </summary>
    public bool IsHorizontalMajorStepTextVisible
    {
      get { return pIsHorizontalMajorStepTextVisible; }
      set
      {
        pIsHorizontalMajorStepTextVisible = value;
        OnPropertyChanged("IsHorizontalMajorStepTextVisible");
      }
    }

    // Vertical
    /// <summary>
    /// Gets or sets a value indicating whether to show the step lines on the vertical axis.
    /// </summary>
    public bool IsVerticalMajorStepLineVisible
    {
      get { return pIsVerticalMajorStepLineVisible; }
      set
      {
        pIsVerticalMajorStepLineVisible = value;
        OnPropertyChanged("IsVerticalMajorStepLineVisible");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether display text for the steps on the vertical axis.
    /// </summary>
    public bool IsVerticalMajorStepTextVisible
    {
      get { return pIsVerticalMajorStepTextVisible; }
      set
      {
        pIsVerticalMajorStepTextVisible = value;
        OnPropertyChanged("IsVerticalMajorStepTextVisible");
      }
    }

    // Horizontal
    /// <summary>
    /// Gets or sets a value indicating if the minor steps on the horizontal axis are visible.
    /// </summary>
    public bool IsHorizontalMinorStepVisible
    {
      get { return pIsHorizontalMinorStepVisible; }
      set
      {
        pIsHorizontalMinorStepVisible = value;
        OnPropertyChanged("IsHorizontalMinorStepVisible");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether display text for the minor steps on the horizontal axis.
    /// </summary>
    public bool IsHorizontalMinorStepTextVisible
    {
      get { return pIsHorizontalMinorStepTextVisible; }
      set
      {
        pIsHorizontalMinorStepTextVisible = value;
        OnPropertyChanged("IsHorizontalMinorStepTextVisible");
      }
    }

    // Vertical
    /// <summary>
    /// Gets or sets a value indicating if the minor steps on the vertical axis are visible.
    /// </summary>
    public bool IsVerticalMinorStepVisible
    {
      get { return pIsVerticalMinorStepVisible; }
      set
      {
        pIsVerticalMinorStepVisible = value;
        OnPropertyChanged("IsVerticalMinorStepVisible");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show the minor step lines on the horizontal axis.
    /// </summary>
    public bool IsHorizontalMinorStepLineVisible
    {
      get { return pIsHorizontalMinorStepLineVisible; }
      set
      {
        pIsHorizontalMinorStepLineVisible = value;
        OnPropertyChanged("IsHorizontalMinorStepLineVisible");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show the minor step lines on the vertical axis.
    /// </summary>
    public bool IsVerticalMinorStepLineVisible
    {
      get { return pIsVerticalMinorStepLineVisible; }
      set
      {
        pIsVerticalMinorStepLineVisible = value;
        OnPropertyChanged("IsVerticalMinorStepLineVisible");
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether display text for the minor steps on the vertical axis.
    /// </summary>
    public bool IsVerticalMinorStepTextVisible
    {
      get { return pIsVerticalMinorStepTextVisible; }
      set
      {
        pIsVerticalMinorStepTextVisible = value;
        OnPropertyChanged("IsVerticalMinorStepTextVisible");
      }
    }
    #endregion

    #region Private Event Handler
    /// <summary>
    /// Unlike LineChartAxis there is no event lock here, so every setter notifies at once, even
    /// when the value did not change.
    /// </summary>
    private void OnPropertyChanged(string name)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(name));
    }
    #endregion
  }
}
