using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Collections.Generic;

namespace PELBEZA.Controls.LineChart
{
  /// <summary>
  /// Represents an axis of the LineChart.
  /// </summary>
  public class LineChartAxis : INotifyPropertyChanged
  {
    #region Constructors
    public LineChartAxis()
    {
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Maps a screen distance x along an axis of ScreenLength pixels into axis values; ScreenLength
    /// of zero gives infinity or NaN.
    /// </summary>
    public double ConvertToValuePoint(double x, double ScreenLength)
    {
      switch (Direction)
      {
        case AxisDirection.Horizontal:
          // Horizontal runs left to right: with Minimum 0, Maximum 10, ScreenLength 200, x = 50
          // gives 2.5.
          return (x * (Maximum - Minimum) / ScreenLength) + Minimum;
          
        case AxisDirection.Vertical:
          // Vertical screen coordinates grow downward, so the value is flipped: same numbers with
          // x = 50 give 7.5, and x = 0 gives Maximum.
          return Maximum - Minimum - (x * (Maximum - Minimum) / ScreenLength) + Minimum;

        default:
          return double.NaN;
      }
    }
    #endregion

    #region Public Properties
    /// <summary>
    /// Gets the direction of the axis, set by the LineChart when creating a new axes.
    /// </summary>
    public AxisDirection Direction 
    {
      get { return pDirection; }
      protected internal set
      {
        pDirection = value;

        OnPropertyChanged("Direction");
      }
    }

    /// <summary>
    /// Gets or sets the axis caption.
    /// </summary>
    public string Caption
    {
      get { return pCaption; }
      set
      {
        pCaption = value;

        OnPropertyChanged("Caption");
      }
    }

    public string ValueDescription
    {
      get { return pValueDescription; }
      set
      {
        pValueDescription = value;

        OnPropertyChanged("ValueDescription");
      }
    }

    /// <summary>
    /// Gets or sets the minimum value of the axis.
    /// </summary>
    public double Minimum 
    {
      get { return pMinimum; }
      set
      {
        pMinimum = value;
        
        OnPropertyChanged("Minimum");
      }
    }

    /// <summary>
    /// Gets or sets the maximum value of the axis.
    /// </summary>
    public double Maximum 
    {
      get { return pMaximum; }
      set
      {
        pMaximum = value;
        
        OnPropertyChanged("Maximum");
      }
    }

    /// <summary>
    /// Gets or sets the value length of an major step.
    /// </summary>
    public double MajorStepLength
    {
      // The getter returns the effective step, the stored step times the multiplier: a step of 1
      // with multiplier 5 reads as 5.
      get { return pMajorStepLength * pMajorStepLengthMultiplier; }
      set
      {
        pMajorStepLength = value;

        OnPropertyChanged("MajorStepLength");
      }
    }

    /// <summary>
    /// Gets or sets the major step length multiplier.
    /// </summary>
    public double MajorStepLengthMultiplier
    {
      get { return pMajorStepLengthMultiplier; }
      set
      {
        pMajorStepLengthMultiplier = value;

        OnPropertyChanged("MajorStepLengthMultiplier");
        // The effective MajorStepLength depends on the multiplier, so listeners of that property
        // must be told as well.
        OnPropertyChanged("MajorStepLength");
      }
    }

    /// <summary>
    /// Gets or sets the value length of an minor step.
    /// </summary>
    public double MinorStepLength
    {
      get { return pMinorStepLength; }
      set
      {
        pMinorStepLength = value;

        OnPropertyChanged("MinorStepLength");
      }
    }

    /// <summary>
    /// Gets or sets the axis scales option.
    /// </summary>
    public LineChartAxisScaleOption SizeOptions
    {
      get { return pSizeOptions; }
      set
      {
        pSizeOptions = value;

        OnPropertyChanged("SizeOptions");
      }
    }

    /// <summary>
    /// Gets or sets the enlargement offset, only used when <see cref="SizeOptions"/> = <see cref="LineChartAxisScaleOption.AutoEnlargementRound"/>
    /// </summary>
    public double EnlargementOffset
    {
      get { return pEnlargementOffset; }
      set
      {
        pEnlargementOffset = value;

        OnPropertyChanged("EnlargementOffset");
      }
    }
    #endregion

    #region Public Events
    public event PropertyChangedEventHandler PropertyChanged = null;
    #endregion

    #region Private Properties
    private AxisDirection pDirection;
    private string pCaption = string.Empty;
    private string pValueDescription = string.Empty;

    private double pMinimum;
    private double pMaximum = 10;

    private double pMajorStepLength = 1;
    private double pMinorStepLength = 0.5;
    private double pMajorStepLengthMultiplier = 1;

    private LineChartAxisScaleOption pSizeOptions;
    /// <summary>
    /// This backing field is public, so writing it directly skips the change notification.
    /// </summary>
    public double pEnlargementOffset;
    #endregion

    #region Event Handling
    /// <summary>
    /// Gets an inicator, whether the events are locked, for example, while many properties were changed without refreshing in the interim
    /// </summary>
    public bool IsEventLocked
    {
      get
      {
        return pEventLockCounter > 0;
      }
    }

    /// <summary>
    /// Locks events for this class. Unregulated locks can result in crashes of the application, because of false event handling.
    /// </summary>
    public void BeginEventLock()
    {
      // Locks nest: each BeginEventLock needs a matching EndEventLock before notifications flow
      // again.
      pEventLockCounter++;
    }

    /// <summary>
    /// Unlocks events for this class, after all events have been unlocked, the last property changes are fired.
    /// </summary>
    public void EndEventLock()
    {
      bool wasLocked = IsEventLocked;
      pEventLockCounter--;

      if (pEventLockCounter < 0)
      {
        // Unbalanced End calls are clamped to zero so a later Begin still locks instead of leaving
        // the counter negative.
        pEventLockCounter = 0; // should never happen, but there have to be a security measure against deadlocks because of double ended locks.
      }

      // Queued notifications are sent only on the transition from locked to unlocked, not on every
      // inner End.
      if (wasLocked && !IsEventLocked)
      {
        foreach (var item in pUpdatePropertyList)
        {
          OnPropertyChanged(item);
        }

        pUpdatePropertyList.Clear();
      }
    }
    #endregion

    #region Private Event Handler
    private int pEventLockCounter = 0;
    private List<string> pUpdatePropertyList = new List<string>();

    private void OnPropertyChanged(string name)
    {
      if (IsEventLocked)
      {
        // Each property name is queued once, so many changes during a lock produce a single
        // notification per property.
        if (!pUpdatePropertyList.Contains(name))
        {
          pUpdatePropertyList.Add(name);
        }
      }
      else
      {
        if (PropertyChanged != null)
          PropertyChanged(this, new PropertyChangedEventArgs(name));
      }
    }
    #endregion
  }
}
