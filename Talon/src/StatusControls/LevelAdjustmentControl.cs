/*
 * Shows a round filter button that opens and closes a RadargramFilterForm for adjusting radargram
 * levels. The button's visibility follows the assigned LevelAdjustmentOwner: it starts hidden on
 * Load and is then shown or hidden by the owner's LevelAdjustmentNeededEvent. Level changes and
 * key releases from the form are forwarded to that owner. CalculateInitialData keeps the control
 * square around the symbol and takes its height from the parent when re-parented. EnableEvents
 * stops the control's own size changes from re-entering that calculation through Resize.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using QuadaLor.Core;
using Talon.DialogBoxes;
using Talon.Properties;

namespace Talon.StatusControls
{
  public class LevelAdjustmentControl : DevExpress.XtraEditors.XtraUserControl, IStatusControl
  {
    #region Private Fields

    #region Constants

    private const int TimeUntilStandStillSymbolIsUsed = 600;

    #endregion

    private readonly Image StatusSymbol = Resources.filter_two;
    /// <summary>
    /// False while CalculateInitialData changes the size, so the Resize handler does not recurse;
    /// it is also false until Load.
    /// </summary>
    private bool EnableEvents;
    /// <summary>
    /// Created on the first click and set back to null when the form closes, so each opening after
    /// a close builds a new form.
    /// </summary>
    private RadargramFilterForm filterForm;
    private ILevelAdjustmentOwner levelAdjustmentOwner;
    private IProject Project;

    #endregion

    /// <summary>
    ///   Required designer variable.
    /// </summary>
    private IContainer components = null;
    private ImageCollection imageCollection1;

    public LevelAdjustmentControl()
    {
      InitializeComponent();
    }

    public ILevelAdjustmentOwner LevelAdjustmentOwner
    {
      get => levelAdjustmentOwner;
      set
      {
        // Unsubscribes from the previous owner first so only the current owner drives visibility;
        // assigning null detaches without subscribing.
        if (levelAdjustmentOwner != null)
        {
          levelAdjustmentOwner.LevelAdjustmentNeededEvent -= LevelAdjustmentOwner_LevelAdjustmentNeededEvent;
        }

        levelAdjustmentOwner = value;
        if (levelAdjustmentOwner != null)
        {
          levelAdjustmentOwner.LevelAdjustmentNeededEvent += LevelAdjustmentOwner_LevelAdjustmentNeededEvent;
        }
      }
    }

    public string TooltipText => "Radargram adjustments";

    public void CloseOpenedControls()
    {
      if (filterForm != null && filterForm.Visible)
      {
        filterForm.Close();
      }
    }

    public void Initialize(IProject project, IReceiverManager receiverManager)
    {
      Project = project;

      CalculateInitialData();
    }

    public void NewData()
    {
      CalculateInitialData();
    }

    public void RefreshData()
    {
    }

    private void CalculateInitialData(int preferredHeight = 0)
    {
      var calcHeight = preferredHeight > 0
        ? preferredHeight
        : Height;
      // Width is the smaller of the height and the symbol's height, plus horizontal padding. For
      // example, a height of 18 with a taller symbol and Padding 3,2,3,2 gives 18 + 6 = 24.
      var calcWidth = Math.Min(calcHeight, StatusSymbol.Height) + Padding.Horizontal;
      EnableEvents = false;
      if (calcHeight != Height)
      {
        Height = calcHeight;
      }

      if (Width != calcWidth)
      {
        Width = calcWidth;
      }
      EnableEvents = true;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      if (StatusSymbol != null)
      {
        using (var brush = new SolidBrush(ForeColor))
        {
          var imageCanvasLocation = PointToScreen(Point.Empty);
          imageCanvasLocation.X += Padding.Left;

          // The circle is the largest square inside the padding; for a 24x18 control that is
          // min(18, 14) = 14, placed at (3, 2). The symbol is scaled into the same rectangle over
          // the black circle.
          var circleSide = Math.Min(Width - Padding.Horizontal, Height - Padding.Vertical);
          var circleSize = new Size(circleSide, circleSide);
          var circleRect = new Rectangle(new Point(Padding.Left, Padding.Top), circleSize);

          e.Graphics.FillEllipse(Brushes.Black, circleRect);
          e.Graphics.DrawImage(StatusSymbol, circleRect);
        }
      }
    }

    #region Event Handling

    private void FilterControl_MouseClick(object sender, MouseEventArgs e)
    {
      // The form is bound to the owner that is current when it is created. Its closing is hooked
      // so that the position is saved and the field cleared.
      if (this.filterForm == null)
      {
        this.filterForm =
          new RadargramFilterForm(this.levelAdjustmentOwner) { StartPosition = FormStartPosition.Manual };
        this.filterForm.KeyUp += this.FilterForm_KeyUp;
        this.filterForm.LevelChanged += this.FilterForm_LevelChanged;
        this.filterForm.FormClosing += this.FilterForm_FormClosing;
      }

      // A click while the form is shown closes it, and FormClosing then clears filterForm.
      if (this.filterForm.Visible)
      {
        this.filterForm.Close();
        return;
      }

      var location = Settings.Default.FilterFormPosition;
      // A saved position of (-1, -1) stands for none; the form then opens directly below this
      // control.
      if (location.X == -1 &&
          location.Y == -1)
      {
        location = this.PointToCurrentScreen(Point.Empty);
        location.Y += Height; //Makes it apear just below the control
      }

      this.filterForm.Location = location;
      // A non-modal form is shown with this control as its owner.
      if (!this.filterForm.Modal)
      {
        this.filterForm.Show(this);
      }
      else
      {
        if (!this.filterForm.Visible)
        {
          this.filterForm.Show();
        }
      }
    }

    private void FilterForm_KeyUp(object sender, KeyEventArgs e)
    {
      if (levelAdjustmentOwner != null)
      {
        levelAdjustmentOwner.SendKeyUp(e);
      }
    }

    private void FilterForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      // The position is saved before the field is cleared, so the next form opens in the same
      // place.
      Settings.Default.FilterFormPosition = this.filterForm.Location;
      Settings.Default.Save();
      this.filterForm.LevelChanged -= this.FilterForm_LevelChanged;
      this.filterForm = null;
    }

    private void FilterForm_LevelChanged(LevelAdjustmentTypeEnum arg1, int arg2)
    {
      levelAdjustmentOwner?.LevelsChanged(arg1, arg2);
    }

    private void LevelAdjustmentOwner_LevelAdjustmentNeededEvent(bool obj)
    {
      Visible = obj;
      // When the owner no longer needs adjustments, the open form is closed along with hiding the
      // button.
      if (!obj &&
          filterForm != null &&
          filterForm.Visible)
      {
        filterForm.Close();
      }
    }

    private void LevelAdjustmentControl_Load(object sender, EventArgs e)
    {
      // Hidden until the owner asks for level adjustment; enabling events here lets later resizes
      // recalculate the size.
      Visible = false;
      EnableEvents = true;
    }

    private void LevelAdjustmentControl_Resize(object sender, EventArgs e)
    {
      if (EnableEvents)
      {
        CalculateInitialData();
      }
    }

    private void LevelAdjustmentControl_ParentChanged(object sender, EventArgs e)
    {
      if (Parent != null)
      {
        // The parent's client height becomes the control's height, so the button fills the height
        // of its parent.
        CalculateInitialData(Parent.ClientSize.Height);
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
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LevelAdjustmentControl));
      this.imageCollection1 = new DevExpress.Utils.ImageCollection(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
      this.SuspendLayout();
      // 
      // imageCollection1
      // 
      this.imageCollection1.ImageSize = new System.Drawing.Size(32, 32);
      this.imageCollection1.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection1.ImageStream")));
      this.imageCollection1.Images.SetKeyName(0, "up green arraow 32x32.png");
      this.imageCollection1.Images.SetKeyName(1, "down green arraow 32x32.png");
      this.imageCollection1.Images.SetKeyName(2, "BlueCircle_32x32.png");
      // 
      // LevelAdjustmentControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.DoubleBuffered = true;
      this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
      this.Name = "LevelAdjustmentControl";
      this.Padding = new System.Windows.Forms.Padding(3, 2, 3, 2);
      this.Size = new System.Drawing.Size(19, 18);
      this.Load += new System.EventHandler(this.LevelAdjustmentControl_Load);
      this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.FilterControl_MouseClick);
      this.Resize += new System.EventHandler(this.LevelAdjustmentControl_Resize);
      this.ParentChanged += new System.EventHandler(this.LevelAdjustmentControl_ParentChanged);
      ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion
  }
}
