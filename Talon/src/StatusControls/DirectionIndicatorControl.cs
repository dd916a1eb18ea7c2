/*
 * Shows which way a wheel-triggered measurement is moving by drawing a 32-pixel symbol from
 * imageCollection1 for forward, backward or standstill, with an optional title to its left.
 * Initialize subscribes to the project status and runs CalculateInitialData, which reads the
 * configured wheel direction and sizes the control. Each wheel-tick event turns the tick change
 * into a signed step and passes it to SetStatusSymbol. That method swaps the image only when the
 * step changes, and it stamps lastRefreshTime on every call. RefreshData, called from outside,
 * falls back to the standstill symbol once no movement has been stamped for 600 ms.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using QuadaLor.Core;

namespace Talon.StatusControls
{
  public class DirectionIndicatorControl : DevExpress.XtraEditors.XtraUserControl, IStatusControl
  {
    #region Private Fields

    #region Constants

    /// <summary>
    /// Milliseconds without a stamped movement after which RefreshData switches to the standstill
    /// symbol.
    /// </summary>
    private const int TimeUntilStandStillSymbolIsUsed = 600;

    #endregion

    /// <summary>
    /// Holds +1, -1 or 0 from the project's wheel direction; -1 flips the sign of each tick delta
    /// before its direction is taken.
    /// </summary>
    private int _directionOfWheel = 1;
    /// <summary>
    /// Last symbol shown, as -1, 0 or 1. It starts at 0, so a standstill request before any
    /// movement changes nothing, and StatusSymbol stays null, which leaves OnPaint blank.
    /// </summary>
    private sbyte lastDirection;
    /// <summary>
    /// Tick count at the last accepted movement; it starts at 0, so the first event is measured
    /// against 0.
    /// </summary>
    private long lastHandledWheelTicks;
    private DateTime lastRefreshTime;

    private IProject Project;
    private Image StatusSymbol;
    private readonly string Title;
    private Point SymbolPosition = Point.Empty;
    private Point TitlePosition;
    #endregion

    /// <summary>
    ///   Required designer variable.
    /// </summary>
    private IContainer components = null;
    private ImageCollection imageCollection1;

    public DirectionIndicatorControl()
    {
      InitializeComponent();
    }

    public bool Enable { get; set; } = true;

    public string TooltipText => "Current moving direction";

    public void CloseOpenedControls()
    {
    }

    public void Initialize(IProject project, IReceiverManager receiverManager)
    {
      Project = project;
      Project.ProjectStatus.WheelTicksChangedEvent += ProjectStatus_WheelTicksChangedEvent;
      Project.ProjectStatus.ValueChangedEvent += ProjectStatus_ValueChangedEvent;
      CalculateInitialData();
    }

    public void NewData()
    {
      CalculateInitialData();
    }

    public void RefreshData()
    {
      if ((DateTime.Now - lastRefreshTime).TotalMilliseconds > TimeUntilStandStillSymbolIsUsed)
      {
        SetStatusSymbol(0);
      }
    }

    private void CalculateInitialData()
    {
      _directionOfWheel = Project.ProjectStatus.WheelTicksDirection switch
      {
        DirectionEnum.Backward => -1,
        DirectionEnum.Forward => 1,
        _ => 0,
      };

      lastRefreshTime = DateTime.Now;

      if (!string.IsNullOrEmpty(Title))
      {
        var textWidth = CreateGraphics().MeasureString(Title, Font);
        // Width fits the title, the symbol and 2 pixels of margin. The symbol top is Height / 2 -
        // 16, which centres a 32-pixel image vertically.
        var calcWidth = (int) (textWidth.Width + imageCollection1.ImageSize.Width + 2);
        if (Width != calcWidth)
        {
          Width = calcWidth;
        }

        TitlePosition = new Point(1, (int) (Height / 2 - textWidth.Height / 2));

        SymbolPosition = new Point((int) (TitlePosition.X + textWidth.Width + 1), Height / 2 - 16);
      }
      else
      {
        TitlePosition = Point.Empty;
        // Without a title the control is the image width + 2, i.e. 34 pixels for the 32x32 images,
        // with the symbol 1 pixel in.
        var calcWidth = imageCollection1.ImageSize.Width + 2;
        if (Width != calcWidth)
        {
          Width = calcWidth;
        }

        SymbolPosition = new Point(1, Height / 2 - 16);
      }
    }

    private void SetStatusSymbol(sbyte direction)
    {
      // Only a change of direction swaps the image and repaints. Index 2 is used for standstill, 0
      // for positive steps and 1 for negative ones.
      if (lastDirection != direction)
      {
        if (direction == 0)
        {
          StatusSymbol = imageCollection1.Images[2];
        }
        else
        {
          StatusSymbol = imageCollection1.Images[direction <= 0 ? 1 : 0];
        }

        lastDirection = direction;
        Invalidate();
      }

      // Stamped on every call, changed or not, so steady movement keeps RefreshData from switching
      // to standstill.
      lastRefreshTime = DateTime.Now;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      // Drawn only when enabled, wheel-triggered, a project directory is set and a symbol has been
      // chosen.
      if (StatusSymbol != null &&
          Enable &&
          Project.TriggerSourceType == TriggerSourceEnum.Wheel &&
          !string.IsNullOrEmpty(Project.ProjectDirectory))
      {
        using (var brush = new SolidBrush(ForeColor))
        {
          if (!string.IsNullOrEmpty(Title))
          {
            e.Graphics.DrawString(Title, Font, brush, TitlePosition);
          }

          e.Graphics.DrawImage(StatusSymbol, SymbolPosition);
        }
      }
    }

    #region Event Handling

    private void ProjectStatus_WheelTicksChangedEvent(long obj)
    {
      if (Enable)
      {
        var currentDelta = obj - lastHandledWheelTicks;

        if (_directionOfWheel < 0)
        {
          currentDelta = -currentDelta;
        }

        // Changes of 0 or ±1 tick are ignored and lastHandledWheelTicks is not advanced, so small
        // steps add up until they exceed 1. Example: last 100, new 103, backward wheel: the delta
        // of 3 becomes -3, |-3| > 1, so the direction is -1 and the last value becomes 103.
        if (Math.Abs(currentDelta) > 1)
        {
          var direction = (sbyte) (currentDelta == 0 ? 0 : currentDelta > 0 ? 1 : -1);
          SetStatusSymbol(direction);
          lastHandledWheelTicks = obj;
        }
      }
    }

    private void DirectionIndicatorControl_Click(object sender, EventArgs e)
    {
      ToolTipController.DefaultController.ShowHint("Wheel direction");
    }

    private void ProjectStatus_ValueChangedEvent(StatusValueTypeEnum valueType, int e)
    {
      if (valueType == StatusValueTypeEnum.WheelTicksDirection)
      {
        // Keeps _directionOfWheel in step when the direction setting changes, using the same
        // mapping as CalculateInitialData.
        _directionOfWheel = Project.ProjectStatus.WheelTicksDirection switch
        {
          DirectionEnum.Backward => -1,
          DirectionEnum.Forward => 1,
          _ => 0,
        };
      }
    }

    #endregion

    #region Dispose

    /// <summary>
    ///   Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    #endregion

    #region Component Designer generated code

    /// <summary>
    ///   Required method for Designer support - do not modify
    ///   the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      var resources = new ComponentResourceManager(typeof(DirectionIndicatorControl));
      imageCollection1 = new ImageCollection(components);
      ((ISupportInitialize)imageCollection1).BeginInit();
      SuspendLayout();
      // 
      // imageCollection1
      // 
      imageCollection1.ImageSize = new Size(32, 32);
      imageCollection1.ImageStream = (ImageCollectionStreamer)resources.GetObject("imageCollection1.ImageStream");
      imageCollection1.Images.SetKeyName(0, "up green arraow 32x32.png");
      imageCollection1.Images.SetKeyName(1, "down green arraow 32x32.png");
      imageCollection1.Images.SetKeyName(2, "BlueCircle_32x32.png");
      // 
      // DirectionIndicatorControl
      // 
      AutoScaleDimensions = new SizeF(6F, 13F);
      AutoScaleMode = AutoScaleMode.Font;
      DoubleBuffered = true;
      Margin = new Padding(2);
      Name = "DirectionIndicatorControl";
      Size = new Size(19, 18);
      Click += DirectionIndicatorControl_Click;
      ((ISupportInitialize)imageCollection1).EndInit();
      ResumeLayout(false);
    }

    #endregion
  }
}
