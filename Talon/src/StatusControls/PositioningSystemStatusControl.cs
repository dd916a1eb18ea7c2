/*
 * Shows the positioning state as a coloured rounded bubble holding the active system's icon, with
 * a "Fix"/"E:" level label beside it for GPS. The colour comes from the status pushed by the
 * optional IPositioningSystemService and from whether the project has a directory; the fix level
 * comes from the same service. Initialize subscribes to project events and runs
 * CalculateInitialData, which sets visibility, picks the icon and label, and sizes the control.
 * Bubble and icon placement are computed in OnResize, only after Load sets _enableEvents. A click
 * toggles a PositioningStatusForm for GPS or total station.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DevExpress.Images;
using DevExpress.Utils;
using QuadaLor.Core;
using Talon.DialogBoxes;

namespace Talon.StatusControls
{
  public class PositioningSystemStatusControl : DevExpress.XtraEditors.XtraUserControl, IStatusControl
  {
    #region Private Fields

    /// <summary>
    /// False until Load, and briefly while OnResize widens the control, so that OnResize skips its
    /// layout at those times.
    /// </summary>
    private bool _enableEvents;
    /// <summary>
    /// Font for the fix label, rebuilt by CalculateFixInfo from the current height.
    /// </summary>
    private Font _fontFix;
    private PositioningStatusForm _positioningStatusDialog;
    private readonly IPositioningSystemService _posStatusManager;
    private IProject _project;
    private IReceiverManager _receiverManager;
    /// <summary>
    /// Bubble outline built in OnResize; OnPaint fills nothing while it is null.
    /// </summary>
    private GraphicsPath _roundedRectangle;
    private PositioningSystemStatusEnum _status;
    private Image _symbol;
    private Point _fixPosition;
    /// <summary>
    /// Set by InitializePositioningSystemInControl and true only for GPS; it adds the label area to
    /// the width and makes OnPaint draw the label.
    /// </summary>
    public bool ShowFix;

    #endregion

    #region Enum

    private enum PositionSystemStateEnum
    {
      NotInitialized = -1,
      ResetState = -2,
      OK = 0,
      UsableWithIssues = 1,
      Unusable = 2,
    }

    #endregion

    /// <summary>
    ///   Required designer variable.
    /// </summary>
    private IContainer components = null;
    /// <summary>
    /// Latest external fix level from the service. It is -1 until one is reported, and any value of
    /// 0 or less is painted as "E:-".
    /// </summary>
    private int _gpsFixLevel = -1;
    private Point _symbolPosition = Point.Empty;

    /// <summary>
    /// The service is optional; without it _status keeps its default and no fix level arrives.
    /// </summary>
    public PositioningSystemStatusControl(IPositioningSystemService posStatusManager = null)
    {
      InitializeComponent();

      _posStatusManager = posStatusManager;
      if (_posStatusManager != null)
      {
        _posStatusManager.PositioningSystemStatusChanged += PosStatusManager_PositioningSystemStatusChanged;
        _posStatusManager.ExternalGpsFixLevelChanged += PosStatusManager_ExternalGpsFixLevelChanged;
      }
    }

    public string TooltipText => "Current positioning state";

    public void CloseOpenedControls()
    {
    }

    public void Initialize(IProject project, IReceiverManager receiverManager)
    {
      _project = project;
      _receiverManager = receiverManager;
      _project.PropertyChangedEvent += Project_PropertyChanged;
      _project.ArrayStatusChanged += Project_ArrayStatusChanged;
      _project.ProjectDirectoryChangedEvent += Project_ProjectDirectoryChangedEvent;

      CalculateInitialData();
    }

    public void NewData()
    {
      CalculateInitialData();
    }

    public void RefreshData()
    {
    }
    private void CalculateFixInfo()
    {
      if (ShowFix)
      {
        // The width grows by the measured width of "Fix:1". Example: Height 32 with no vertical
        // padding gives availHeight 26, a font size of 26 / 3 = 8 (integer division), and the
        // label at x 33.
        var sizeF = CreateGraphics().MeasureString("Fix:1", Font);

        var availHeight = Height - Padding.Vertical - 6;
        var fontFixSize = availHeight / 3;
        _fontFix = new Font(Font.FontFamily, fontFixSize);
        Size = new Size((int)(Height + sizeF.Width), Height);

        _fixPosition = new Point(Height + 1, 1);
      }
      else
      {
        // Without the label the control becomes a square of its own height.
        Size = new Size(Height, Height);
      }
    }

    private void CalculateInitialData()
    {
      ClearStatus();

      // Visible only when a project with at least one receiver exists; later project events use
      // GetVisibleState, which checks only that a project exists.
      Visible = _project != null && _project.ReceiverList.Count > 0;

      CalculateFixInfo();
      InitializePositioningSystemInControl(_project.PositioningSystem);
    }

    private void ClearStatus()
    {
    }

    private void CloseStatusForm()
    {
      _positioningStatusDialog?.Close();
    }

    private GraphicsPath CreateRoundedRect(Rectangle bounds,
      int radius)
    {
      // Each corner is an arc in a square of side 2 × radius, added clockwise from the top left.
      // The figure is closed to join the last arc to the first, and a radius of 0 gives a plain
      // rectangle.
      var diameter = radius * 2;
      var size = new Size(diameter, diameter);
      var arc = new Rectangle(bounds.Location, size);
      var path = new GraphicsPath();

      if (radius == 0)
      {
        path.AddRectangle(bounds);
        return path;
      }

      // top left arc 
      path.AddArc(arc, 180, 90);

      // top right arc 
      arc.X = bounds.Right - diameter;
      path.AddArc(arc, 270, 90);

      // bottom right arc 
      arc.Y = bounds.Bottom - diameter;
      path.AddArc(arc, 0, 90);

      // bottom left arc
      arc.X = bounds.Left;
      path.AddArc(arc, 90, 90);

      path.CloseFigure();
      return path;
    }

    private void InitializePositioningSystemInControl(PositioningSystemEnum positionSystem)
    {
      // System values not listed here keep the previous icon and label setting.
      switch (positionSystem)
      {
        case PositioningSystemEnum.GPS:
          ShowFix = true;
          _symbol = ImageResourceCache.Default.GetImage(Constants.IconPositioningGps);
          break;
        case PositioningSystemEnum.TotalStation:
          ShowFix = false;
          _symbol = ImageResourceCache.Default.GetImage(Constants.IconPositioningTotalStation);
          break;
        case PositioningSystemEnum.None:
          ShowFix = false;
          _symbol = ImageResourceCache.Default.GetImage(Constants.IconPositioningNone);
          break;
      }

      CalculateFixInfo();

      // Takes the service's current status so the colour is right before the next change event.
      if (_posStatusManager != null)
      {
        _status = _posStatusManager.Status;
      }
    }

    private bool GetVisibleState()
    {
      return _project != null;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      if (ShowFix)
      {
        using (var brush = new SolidBrush(ForeColor))
        {
          e.Graphics.DrawString("Fix", _fontFix, brush, _fixPosition);
          // The second line is drawn 19 pixels below the first.
          if (_gpsFixLevel <= 0)
          {
            e.Graphics.DrawString("E:-", _fontFix, brush, _fixPosition.X, _fixPosition.Y + 19);
          }
          else
          {
            e.Graphics.DrawString($"E:{_gpsFixLevel}", _fontFix, brush, _fixPosition.X,
              _fixPosition.Y + 19);
          }
        }
      }

      // Any status not listed below keeps the OK colour.
      var bgColor = Constants.ColorOk;

      // A project with no directory is shown grey, whatever the status.
      if (_project != null &&
          string.IsNullOrEmpty(_project.ProjectDirectory))
      {
        bgColor = Color.Gray;
      }
      else
      {
        switch (_status)
        {
          case PositioningSystemStatusEnum.None:
            bgColor = Color.Gray;
            break;
          case PositioningSystemStatusEnum.Failed:
          case PositioningSystemStatusEnum.NoData:
          case PositioningSystemStatusEnum.InternalLostSignal:
          case PositioningSystemStatusEnum.NoSatellites:
            bgColor = Constants.ColorError;
            break;
          case PositioningSystemStatusEnum.OldData:
          case PositioningSystemStatusEnum.WrongFixLevel:
          case PositioningSystemStatusEnum.Warning:
            bgColor = Constants.ColorWarning;
            break;
        }
      }

      // The brush is disposed in finally, so it is released even if drawing throws.
      var brush1 = new SolidBrush(bgColor);

      try
      {
        if (_roundedRectangle != null)
        {
          e.Graphics.FillPath(brush1, _roundedRectangle);
        }

        if (_symbol != null)
        {
          e.Graphics.DrawImage(_symbol, _symbolPosition);
        }
      }
      finally
      {
        brush1?.Dispose();
      }
    }

    #region Event Handling

    private void SetControlVisible(Control ctrl, bool visible)
    {
      // Calls from other threads are queued onto the UI thread through BeginInvoke, which
      // re-enters this method there.
      if (ctrl.InvokeRequired)
      {
        ctrl.BeginInvoke((Action) (() => SetControlVisible(ctrl, visible)));
      }
      else
      {
        // The parent is invalidated only on an actual change, so it redraws around the shown or
        // hidden control.
        if (ctrl.Visible != visible)
        {
          ctrl.Visible = visible;
          Parent?.Invalidate();
        }
      }
    }

    private void ShowGpsStatusForm()
    {
      // At most one dialog exists at a time; GpsStatusDialog_FormClosed clears the field so that a
      // new one can be made.
      if (_positioningStatusDialog == null)
      {
        _positioningStatusDialog = new PositioningStatusForm(_receiverManager);

        _positioningStatusDialog.LoadData(_project, _posStatusManager);
        _positioningStatusDialog.FormClosed += GpsStatusDialog_FormClosed;
        _positioningStatusDialog.Show();
      }
    }

    private void InvalidateParent()
    {
      if (InvokeRequired)
      {
        // Marshalled to the UI thread like SetControlVisible; the parent is then laid out again.
        BeginInvoke((Action) InvalidateParent);
      }
      else
      {
        Parent?.PerformLayout();
      }
    }

    private void PosStatusManager_PositioningSystemStatusChanged(PositioningSystemStatusEnum obj)
    {
      _status = obj;
      Invalidate();
    }

    private void Project_PropertyChanged(string obj)
    {
      // A change of system closes any open dialog, then picks the new icon and label.
      if (obj == nameof(IProject.PositioningSystem)) //Project
      {
        CloseStatusForm();
        InitializePositioningSystemInControl(_project.PositioningSystem);
      }
      else if (obj == "GpsConnectionMethod") //Project
      {
        ClearStatus();
      }

      Invalidate();
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      if (_enableEvents)
      {
        var stringSize = SizeF.Empty;

        CalculateFixInfo();

        // stringSize stays empty, so the minimum width is the height plus 2 plus horizontal
        // padding. Example: Height 32 with no padding gives a 28x28 bubble at (3, 2) with 4-pixel
        // corners and a minimum width of 34.
        var bubbleWidthMinimum =
          (int)(stringSize.Width + Height + 2 + Padding.Horizontal); //Height is the witdh of te bubble

        var bubbleLeft = new Point((int)stringSize.Width + 3 + Padding.Left, 2);
        var bubbleRectangle = new Rectangle(bubbleLeft, new Size(Height - 4, Height - 4));
        _roundedRectangle = CreateRoundedRect(bubbleRectangle, 4);

        // The icon is centred using its width for both axes; with no icon the position falls on
        // the bubble's top-left corner.
        var symbolSize = _symbol == null
          ? bubbleRectangle.Width
          : _symbol.Width;
        _symbolPosition = new Point(bubbleRectangle.Left + bubbleRectangle.Width / 2 - symbolSize / 2,
          bubbleRectangle.Top + bubbleRectangle.Height / 2 - symbolSize / 2);
        // Widening with _enableEvents off keeps the Resize this triggers from running the layout
        // again.
        if (Width < bubbleWidthMinimum)
        {
          _enableEvents = false;
          Width = bubbleWidthMinimum;
          _enableEvents = true;
        }
      }
    }

    private void Project_ArrayStatusChanged(int arrayIndex, ArrayStatusEnum obj)
    {
      SetControlVisible(this, GetVisibleState());
      InvalidateParent();
    }

    private void Project_ProjectDirectoryChangedEvent()
    {
      SetControlVisible(this, GetVisibleState());
      CloseStatusForm();
    }

    private void PositioningSystemStatusControl_Load(object sender, EventArgs e)
    {
      _enableEvents = true;
      // The resizes so far came before Load; the bubble and the fix label are laid out now.
      OnResize(EventArgs.Empty);
    }

    private void PositioningSystemStatusControl_MouseClick(object sender, MouseEventArgs e)
    {
      // With no positioning system only a hint is shown; otherwise each click opens the dialog or
      // closes the open one.
      switch (_project.PositioningSystem)
      {
        case PositioningSystemEnum.None:
          ToolTipController.DefaultController.ShowHint("Position status: No positioning system used.");
          break;
        case PositioningSystemEnum.GPS:
        case PositioningSystemEnum.TotalStation:
          if (_positioningStatusDialog == null)
          {
            ShowGpsStatusForm();
          }
          else
          {
            // The field is cleared here as well as in GpsStatusDialog_FormClosed, so it is null
            // after the close.
            _positioningStatusDialog.Close();
            _positioningStatusDialog = null;
          }

          break;
      }
    }

    private void GpsStatusDialog_FormClosed(object sender, FormClosedEventArgs e)
    {
      _positioningStatusDialog = null;
    }

    private void PosStatusManager_ExternalGpsFixLevelChanged(int obj)
    {
      _gpsFixLevel = obj;
      Invalidate();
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
      this.SuspendLayout();
      // 
      // PositioningSystemStatusControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.DoubleBuffered = true;
      this.Name = "PositioningSystemStatusControl";
      this.Size = new System.Drawing.Size(32, 32);
      this.Load += new System.EventHandler(this.PositioningSystemStatusControl_Load);
      this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.PositioningSystemStatusControl_MouseClick);
      this.ResumeLayout(false);

    }

    #endregion
  }
}
