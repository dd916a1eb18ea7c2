/*
 * Lets the user pick swaths and position filters for a project, then writes combined swath data to
 * a chosen directory. The constructor clones the project and loads its swath list, and the Load
 * handler restores saved window bounds and hands that list to the embedded filter control. Filter
 * control events update the shared swath list, the filter distance and the Dirty flag. The Combine
 * button builds a CombineDataInfo from these settings and awaits
 * ProjectInfo.CreateCombinedDataAsync. During that run, CombinedSwathDone is called back to
 * advance the progress bar and collect per-swath errors, which are shown once the task finishes.
 */
namespace Talon.DialogBoxes
{
	using CommonControls;
	using DevExpress.Data;
	using DevExpress.Utils;
	using DevExpress.Utils.Behaviors;
	using DevExpress.Utils.Behaviors.Common;
	using DevExpress.Utils.CommonDialogs;
	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Behaviors;
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraEditors.Repository;
	using QuadaLor.Core;
	using RaptorData;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Threading.Tasks;
	using System.Windows.Forms;
	using Talon.Controls;
	using Talon.Properties;

	public class CombineSwath : XtraForm
	{
		/// <summary>
		/// Errors reported through CombinedSwathDone during one combine run, joined with newlines
		/// into the warning shown after the run.
		/// </summary>
		private readonly List<string> ErrorMessages = new List<string>();
		/// <summary>
		/// Starts from the saved default and is replaced whenever the filter control reports a new
		/// minimum distance; it is passed on as MinimumDistanceBetweenPositions.
		/// </summary>
		private double FilterDistance = Settings.Default.DefaultMinimumDistanceBetweenTwoPositions;

		/// <summary>
		/// Set by any change made in the filter control and cleared after a combine run; it decides
		/// whether Close asks for confirmation.
		/// </summary>
		private bool Dirty;
		private bool ErrorsOccurred;
		/// <summary>
		/// Filled only for GPS projects, so it stays null for other positioning systems when passed
		/// to the filter control.
		/// </summary>
		public bool[] GpsFixFilter;
		private readonly ProjectInfo ProjectData;
		private double PositionPoleHeight;
		private readonly int SwathNumber;
		private int SwathNumberReferenceForZeroLevelCalibration;
		/// <summary>
		/// The same list is passed to the filter control and edited through its Use flags, so
		/// counts and the combine run see the user's selection.
		/// </summary>
		private readonly List<ISwath> SwathList;

		private IContainer components;
		private ProgressBarControl progressBarControlSwath;
		private SimpleButton simpleButtonCombine;
		private LabelControl labelControlSwaths;
		private LabelControl labelControlSwathsValue;
		private LabelControl labelControlFilterDistance;
		private LabelControl labelControlFilterDistanceValue;
		private LabelControl labelControlPositioningSystemValue;
		private LabelControl labelControlPositioningSystem;
		private PanelControl panelControlBottom;
		private SwathPositionFilterControl swathPositionFilterControl1;
		private LabelControl labelControlDestinationDirectory;
		private ButtonEdit buttonEditCombinedPath;
		private BehaviorManager behaviorManager1;
		private PanelControl panelControlInfoRight;
		private PanelControl panelControlInfoLeft;
		private SimpleButton simpleButtonCancel;
		private CheckEdit checkEditIncludeZeroLevelHandling;
		private LabelControl labelControlCombinedPositioningSystem;
		private LookUpEdit lookUpEditCoordinateSystem;
		private PanelControl panelControlTimeZero;
		private PanelControl panelControlxyOrder;
		private LookUpEdit lookUpEditCoordinateOrder;
		private LabelControl labelControlCoordinateOrder;

		/// <summary>
		/// Default constructor for the Combine swath dialog. The dialog will read back parameter files and find all relevant 
		/// files on its own (from upload directory of the assigned project)
		/// </summary>
		public CombineSwath()
		{
			// With this constructor ProjectData and SwathList stay null; the Combine click checks
			// ProjectData and throws if it is missing.
			InitializeComponent();
			Icon = Helper.HostIcon;
		}

		/// <summary>
		/// The dialog will try to create combined files from the files in the upload directory of the project.
		/// Processing files from other places that the highway project is not supported!
		/// </summary>
		/// <param name="projectInfo">Project data for the current project</param>
		/// <param name="swath">The swath to use for combine (use 0 for all swaths in project)</param>
		public CombineSwath(ProjectInfo projectInfo, int swath)
		{
			InitializeComponent();
			Icon = Helper.HostIcon;

			// The dialog works on a clone from Clone() rather than on the caller's ProjectInfo
			// instance.
			ProjectData = projectInfo.Clone();
			SwathNumber = swath;

			if (SwathNumber == 0)
			{
				// From here on, 0 is never stored: -1 is the value passed to GetSwaths and to
				// CombineDataInfo.
				SwathNumber = -1;
			}

			// This is needed when combining the highway data (0) - swaths are needed for time zero calibration to work.
			SwathList = ProjectData.GetSwaths(SwathNumber);

			PrintSwathInfo();

			if (projectInfo.PositioningSystem == PositioningSystemEnum.GPS)
			{
				// Array.Copy gives the dialog its own array, so the defaults held in Settings are
				// not the array handed to the filter control.
				GpsFixFilter = new bool[Settings.Default.DefaultGpsFixFilter.Length];
				Array.Copy(Settings.Default.DefaultGpsFixFilter, GpsFixFilter, GpsFixFilter.Length);
			}
			else
			{
				// One coordinate system for projects that doesn't use GPS (i.e. all local coordinates for now)
				lookUpEditCoordinateSystem.Visible = labelControlCombinedPositioningSystem.Visible = false;
			}

			// The coordinate order choices are loaded only when bit 2 of MainForm._visibleControls
			// is set; the Combine click reads the lookup under the same test, so it never casts an
			// unset EditValue.
			if (MainForm._visibleControls != 0 && (MainForm._visibleControls & 2u) != 0)
			{
				var source = new List<CoordinateOrderInfo>();
				var order = new CoordinateOrderInfo(CoordinateOrderInfo.CoordinateOrderEnum.xyz, "x, y and z (easting,northing,alt)");
				source.Add(order);
				order = new CoordinateOrderInfo(CoordinateOrderInfo.CoordinateOrderEnum.yxz, "y, x and z (northing, easting, alt)");
				source.Add(order);
				lookUpEditCoordinateOrder.Properties.DataSource = source;
				lookUpEditCoordinateOrder.EditValue = CoordinateOrderInfo.CoordinateOrderEnum.xyz;
			}
		}

		/// <summary>
		/// Progress callback given to CreateCombinedDataAsync; each call advances the bar by one
		/// and records an error if the status carries one.
		/// </summary>
		private void CombinedSwathDone(ResultStatus status)
		{
			if (progressBarControlSwath.InvokeRequired)
			{
				// Calls can arrive off the UI thread, so the call is re-posted to the control's
				// thread and this pass returns without touching the UI.
				progressBarControlSwath.BeginInvoke((Action)(() => CombinedSwathDone(status)));
				return;
			}

			progressBarControlSwath.Increment(1);
			if (status.IsError)
			{
				if (!this.ErrorsOccurred)
				{
					// ErrorsOccurred is reset before each run, so the first error of a run clears
					// the list and later errors append to it.
					this.ErrorMessages.Clear();
				}
				this.ErrorsOccurred = true;
				ErrorMessages.Add(status.Error);
			}
		}

		/// <summary>
		/// Returns true as soon as the rectangle overlaps the bounds of any attached screen; Load
		/// uses it to pull a window saved off-screen back to the origin.
		/// </summary>
		private bool IsWindowVisible(Rectangle rect)
		{
			foreach (var screen in Screen.AllScreens)
			{
				if (screen.Bounds.IntersectsWith(rect))
				{
					return true;
				}
			}

			return false;
		}

		private void PrintSwathInfo()
		{
			// A null or empty list counts as 0; otherwise only swaths with Use set are counted.
			int numberOfSwaths = this.SwathList == null || SwathList.Count == 0 ? 0 : SwathList.Count(o => o.Use);
			labelControlSwathsValue.Text = $"{numberOfSwaths}";
			// Shown with one decimal, so a distance of 2.46 reads as 2.5.
			labelControlFilterDistanceValue.Text = $"{this.FilterDistance:F1}";
			labelControlPositioningSystemValue.Text = this.ProjectData.PositioningSystem.ToString();
		}

		/// <summary>
		/// Runs the whole combine: locks the inputs, validates, confirms overwriting, builds the
		/// request, awaits the task and reports its result.
		/// </summary>
		private async void SimpleButtonCombine_Click(object sender, EventArgs e)
		{
			if (ProjectData == null)
			{
				throw new Exception("Project data not set in combine swath dialog!");
			}

			simpleButtonCombine.Enabled = false;
			simpleButtonCancel.Enabled = false;
			buttonEditCombinedPath.Enabled = false;
			checkEditIncludeZeroLevelHandling.Enabled = false;
			progressBarControlSwath.EditValue = 0;
			ErrorMessages.Clear();

			if (SwathList != null)
			{
				int count = SwathList == null || SwathList.Count == 0 ? 0 : SwathList.Count(o => o.Use);
				bool continueCombine = true;
				if (count == 0)
				{
					// With nothing selected no combine starts, but the overwrite check below still
					// runs before the method falls through to re-enabling the controls.
					System.Windows.Forms.MessageBox.Show("No swaths selected! No combine will be done!", "No swaths", MessageBoxButtons.OK, MessageBoxIcon.Information);
					continueCombine = false;
				}

				if (this.ProjectData.DoesCombinedDataAlreadyExist(buttonEditCombinedPath.Text))
				{
					if (System.Windows.Forms.MessageBox.Show("There is already files in the combined directory! Do you want to continue and overwrite them?", "Overwrite combined files", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
					{
						continueCombine = false;
					}
				}

				if (continueCombine)
				{
					CoordinateSystemEnum outputPositioningSystem = CoordinateSystemEnum.CartesianCoordinates;
					if (ProjectData.PositioningSystem == PositioningSystemEnum.GPS)
					{
						// The lookup sets no ValueMember, so EditValue holds the selected list
						// item itself; Load selects the first item, UTM.
						outputPositioningSystem = ((ConversionCoordinateSystemConversion)lookUpEditCoordinateSystem.EditValue).CoordinateSystem;
					}

					ErrorsOccurred = false;
					// A single requested swath that exists gives a maximum of 1; otherwise the
					// maximum is the full list count, for example 5 when the list holds five
					// swaths, whether or not each is in use.
					if (SwathNumber > 0 && SwathList.Any(o => o.SwathNumber == SwathNumber))
					{
						progressBarControlSwath.Properties.Maximum = 1;
					}
					else
					{
						progressBarControlSwath.Properties.Maximum = SwathList.Count();
					}

					progressBarControlSwath.Reset();
					var combineDataInfo = new ProjectInfo.CombineDataInfo(SwathNumber, outputPositioningSystem)
					{
						MinimumDistanceBetweenPositions = this.FilterDistance,
						positionsToUseForGps = swathPositionFilterControl1.FilteredPositionsPerSwath,
						OutputPositionSystem = outputPositioningSystem
					};
					// An empty point means no adjustment was entered, so AdjustPositionAmount is
					// left as the CombineDataInfo default.
					if (swathPositionFilterControl1.GpsAdjustmentValue != PointF.Empty)
					{
						combineDataInfo.AdjustPositionAmount = swathPositionFilterControl1.GpsAdjustmentValue;
					}

					combineDataInfo.OrderOfCoordinatesyxz = false;
					if (MainForm._visibleControls != 0 && (MainForm._visibleControls & 2u) != 0)
					{
						// The lookup's ValueMember is ID, so EditValue is the enum value rather
						// than the list item.
						var order = (CoordinateOrderInfo.CoordinateOrderEnum)lookUpEditCoordinateOrder.EditValue;
						combineDataInfo.OrderOfCoordinatesyxz = order == CoordinateOrderInfo.CoordinateOrderEnum.yxz;
					}

					System.Threading.Tasks.Task<ResultStatus> result = ProjectData.CreateCombinedDataAsync(combineDataInfo, CombinedSwathDone, buttonEditCombinedPath.Text);
					await result;
					Dirty = false;
					// When per-swath errors were collected they are shown instead of the task's
					// own error message.
					if (result.Result.IsError)
					{
						if (ErrorsOccurred)
						{
							System.Windows.Forms.MessageBox.Show($"Errors have occurred during processing:{string.Join("\n", ErrorMessages)}", "Combined data error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						else
						{
							System.Windows.Forms.MessageBox.Show(result.Result.Error, "Combined data creation error", MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
					else
					{
						if (result.Result.IsWarning)
						{
							System.Windows.Forms.MessageBox.Show(result.Result.Error, "Warning during Combined data creation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}

						if (ErrorsOccurred)
						{
							System.Windows.Forms.MessageBox.Show($"Errors have occurred during processing:{string.Join("\n", ErrorMessages)}", "Combined data error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						else
						{
							// The size is taken over every swath number in the list, while the
							// message counts only swaths with Use set; 1,572,864 bytes divided by
							// 1,048,576 prints as 1.5MB.
							long bytes = this.ProjectData.GetCombinedBinaryDataSize(buttonEditCombinedPath.Text, SwathList.Select(o => o.SwathNumber).ToList());
							string message = $"Successfully created {SwathList.Where(o => o.Use).Count()} swaths!\nSize of created binary files: {bytes / 1048576.0:#.##}MB";
							Form form = new MessageBoxCombinedFilesResult("Creation successful", message);
							form.StartPosition = FormStartPosition.CenterParent;
							// Answering Yes in the result box closes this dialog as well.
							if (form.ShowDialog() == DialogResult.Yes)
							{
								this.Close();
							}
						}
					}
				}
			}
			else
			{
				System.Windows.Forms.MessageBox.Show("There are no swaths to process. Nothing is done!", "Combined files", MessageBoxButtons.OK, MessageBoxIcon.Information);
			}

			// Reached after every path that does not throw, so the inputs are unlocked again after
			// a cancelled, failed or finished run.
			simpleButtonCombine.Enabled = true;
			buttonEditCombinedPath.Enabled = true;
			simpleButtonCancel.Enabled = true;
			checkEditIncludeZeroLevelHandling.Enabled = true;
		}

		private void CombineSwath_Load(object sender, System.EventArgs e)
		{
			this.buttonEditCombinedPath.Text = this.ProjectData.CombinedDirectory;
			var size = Settings.Default.AnalyzeSwathFormSize;
			// Saved sizes of 100 pixels or less in either direction are ignored and the designer
			// size is kept.
			if (size.Width > 100 && size.Height > 100)
			{
				Size = size;
			}

			var location = Settings.Default.AnalyzeSwathFormLocation;
			if (location.X >= 0 && location.Y >= 0)
			{
				Location = location;
			}

			var windowState = (FormWindowState)Settings.Default.AnalyzeSwathFormState;
			this.WindowState = windowState;
			// The filter control receives the same list instance as SwathList, which the
			// active-changed handler edits later.
			this.swathPositionFilterControl1.LoadData(this.ProjectData, this.SwathList, this.FilterDistance, this.GpsFixFilter);

			List<ISwath> swaths = this.ProjectData.GetSwaths(SwathNumber);
			// We need the pole height because the position data in the .dt3 files are relative to the GPS (and not the antenna)
			if (swaths != null && swaths.Count == 1)
			{
				// For time zero normalization to be correct we need a reference swath number
				// This swath number is used for calculating the standoff as well (only needed to know the rod length)
				this.SwathNumberReferenceForZeroLevelCalibration = swaths[0].SwathNumber;
				// Only when exactly one swath is returned is that swath opened to read its pole
				// height; a failed open is logged and then thrown out of Load.
				ResultStatus result = this.ProjectData.OpenSwath(swaths[0].SwathNumber, false);
				if (result.IsSuccess)
				{
					ResultStatus<double> height = this.ProjectData.GetPositionPoleHeightForSwath(swaths[0].SwathNumber);
					this.PositionPoleHeight = height.ReturnValue;
				}
				else
				{
					string message = $"Zero level calibration for swath {SwathNumber} could not initialize! Swath cannot be opened:{result.Error}";
					Logger.WriteLog(LogLevelEnum.Error, message);
					throw new Exception(message);
				}
			}

			List<ConversionCoordinateSystemConversion> coordinateSystemConversions = new List<ConversionCoordinateSystemConversion>
			{
				new ConversionCoordinateSystemConversion(CoordinateSystemEnum.UTM, "UTM"),
				new ConversionCoordinateSystemConversion(CoordinateSystemEnum.CartesianCoordinates, "Local coordinates")
			};

			this.lookUpEditCoordinateSystem.Properties.DataSource = coordinateSystemConversions;
			// Index 0 selects UTM as the default output system.
			this.lookUpEditCoordinateSystem.ItemIndex = 0;

			if (!this.IsWindowVisible(this.Bounds))
			{
				// window is off the screen at last save - move to upper left corner
				this.Location = new Point(0, 0);
			}
		}

		private void CombineSwath_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Uses the same 100-pixel threshold as Load. Size and location are saved only in
			// Normal state, so a maximized window keeps its earlier normal bounds.
			if (this.Width > 100 && this.Height > 100)
			{
				Settings.Default.AnalyzeSwathFormState = (int)WindowState;
				if (WindowState == FormWindowState.Normal)
				{
					Settings.Default.AnalyzeSwathFormSize = Size;
					Settings.Default.AnalyzeSwathFormLocation = Location;
				}

				Settings.Default.Save();
			}
		}

		private void CombineSwath_ResizeEnd(object sender, EventArgs e)
		{
			// Layout of the filter control is suspended while the user drags the border and is
			// applied once, with a repaint, when the drag ends.
			this.swathPositionFilterControl1.ResumeLayout();
			this.swathPositionFilterControl1.Refresh();
		}

		private void CombineSwath_ResizeBegin(object sender, EventArgs e)
		{
			this.swathPositionFilterControl1.SuspendLayout();
		}

		private void SwathPositionFilterControl1_SwathActiveChanged(int e, bool active)
		{
			// Single throws unless exactly one swath in the list has the reported number.
			this.SwathList.Single(o => o.SwathNumber == e).Use = active;
			this.Dirty = true;
			PrintSwathInfo();
		}

		private void SwathPositionFilterControl1_MinimumDistanceChangedEvent(object sender, double e)
		{
			this.FilterDistance = e;
			this.Dirty = true;
			PrintSwathInfo();
		}

		private void SimpleButtonCancel_Click(object sender, EventArgs e)
		{
			// The Close button carries DialogResult.Cancel; setting None when the user answers No
			// keeps a modal dialog open. No is the default button.
			if (this.Dirty && System.Windows.Forms.MessageBox.Show("Data has changed! Are you sure you want to cancel and loose any changes made?", "Loose changes", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.No)
			{
				this.DialogResult = DialogResult.None;
			}
		}

		private void SwathPositionFilterControl1_GpsFilterLevelChangedEvent(object sender, int e)
		{
			this.Dirty = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls and layout and wires every event handler in this form, including
		/// Combine, Close, Load, FormClosing, resize and the filter control events.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.progressBarControlSwath = new ProgressBarControl();
			this.simpleButtonCombine = new SimpleButton();
			this.labelControlSwaths = new LabelControl();
			this.labelControlSwathsValue = new LabelControl();
			this.labelControlFilterDistance = new LabelControl();
			this.labelControlFilterDistanceValue = new LabelControl();
			this.labelControlPositioningSystemValue = new LabelControl();
			this.labelControlPositioningSystem = new LabelControl();
			this.panelControlBottom = new PanelControl();
			this.panelControlInfoRight = new PanelControl();
			this.lookUpEditCoordinateSystem = new LookUpEdit();
			this.labelControlCombinedPositioningSystem = new LabelControl();
			this.simpleButtonCancel = new SimpleButton();
			this.labelControlDestinationDirectory = new LabelControl();
			this.buttonEditCombinedPath = new ButtonEdit();
			this.panelControlxyOrder = new PanelControl();
			this.lookUpEditCoordinateOrder = new LookUpEdit();
			this.labelControlCoordinateOrder = new LabelControl();
			this.panelControlTimeZero = new PanelControl();
			this.checkEditIncludeZeroLevelHandling = new CheckEdit();
			this.panelControlInfoLeft = new PanelControl();
			this.behaviorManager1 = new BehaviorManager(this.components);
			this.swathPositionFilterControl1 = new SwathPositionFilterControl();
			((ISupportInitialize)(this.progressBarControlSwath.Properties)).BeginInit();
			((ISupportInitialize)(this.panelControlBottom)).BeginInit();
			this.panelControlBottom.SuspendLayout();
			((ISupportInitialize)(this.panelControlInfoRight)).BeginInit();
			this.panelControlInfoRight.SuspendLayout();
			((ISupportInitialize)(this.lookUpEditCoordinateSystem.Properties)).BeginInit();
			((ISupportInitialize)(this.buttonEditCombinedPath.Properties)).BeginInit();
			((ISupportInitialize)(this.panelControlxyOrder)).BeginInit();
			this.panelControlxyOrder.SuspendLayout();
			((ISupportInitialize)(this.lookUpEditCoordinateOrder.Properties)).BeginInit();
			((ISupportInitialize)(this.panelControlTimeZero)).BeginInit();
			this.panelControlTimeZero.SuspendLayout();
			((ISupportInitialize)(this.checkEditIncludeZeroLevelHandling.Properties)).BeginInit();
			((ISupportInitialize)(this.panelControlInfoLeft)).BeginInit();
			this.panelControlInfoLeft.SuspendLayout();
			((ISupportInitialize)(this.behaviorManager1)).BeginInit();
			this.SuspendLayout();
			// 
			// progressBarControlSwath
			// 
			this.progressBarControlSwath.Dock = DockStyle.Bottom;
			this.progressBarControlSwath.Location = new Point(0, 559);
			this.progressBarControlSwath.Name = "progressBarControlSwath";
			this.progressBarControlSwath.Size = new Size(897, 36);
			this.progressBarControlSwath.TabIndex = 1;
			// 
			// simpleButtonCombine
			// 
			this.simpleButtonCombine.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.simpleButtonCombine.Appearance.BackColor = Color.FromArgb(192, 255, 192);
			this.simpleButtonCombine.Appearance.FontSizeDelta = 2;
			this.simpleButtonCombine.Appearance.Options.UseBackColor = true;
			this.simpleButtonCombine.Appearance.Options.UseFont = true;
			this.simpleButtonCombine.Location = new Point(403, 9);
			this.simpleButtonCombine.Name = "simpleButtonCombine";
			this.simpleButtonCombine.Size = new Size(97, 39);
			this.simpleButtonCombine.TabIndex = 2;
			this.simpleButtonCombine.Text = "Combine";
			this.simpleButtonCombine.Click += new EventHandler(this.SimpleButtonCombine_Click);
			// 
			// labelControlSwaths
			// 
			this.labelControlSwaths.Location = new Point(5, 23);
			this.labelControlSwaths.Name = "labelControlSwaths";
			this.labelControlSwaths.Size = new Size(39, 13);
			this.labelControlSwaths.TabIndex = 9;
			this.labelControlSwaths.Text = "Swaths:";
			// 
			// labelControlSwathsValue
			// 
			this.labelControlSwathsValue.Location = new Point(174, 23);
			this.labelControlSwathsValue.Name = "labelControlSwathsValue";
			this.labelControlSwathsValue.Size = new Size(6, 13);
			this.labelControlSwathsValue.TabIndex = 9;
			this.labelControlSwathsValue.Text = "0";
			// 
			// labelControlFilterDistance
			// 
			this.labelControlFilterDistance.Location = new Point(3, 42);
			this.labelControlFilterDistance.Name = "labelControlFilterDistance";
			this.labelControlFilterDistance.Size = new Size(164, 13);
			this.labelControlFilterDistance.TabIndex = 10;
			this.labelControlFilterDistance.Text = "Minimum distance between points:";
			// 
			// labelControlFilterDistanceValue
			// 
			this.labelControlFilterDistanceValue.Location = new Point(173, 42);
			this.labelControlFilterDistanceValue.Name = "labelControlFilterDistanceValue";
			this.labelControlFilterDistanceValue.Size = new Size(6, 13);
			this.labelControlFilterDistanceValue.TabIndex = 9;
			this.labelControlFilterDistanceValue.Text = "0";
			// 
			// labelControlPositioningSystemValue
			// 
			this.labelControlPositioningSystemValue.Location = new Point(174, 4);
			this.labelControlPositioningSystemValue.Name = "labelControlPositioningSystemValue";
			this.labelControlPositioningSystemValue.Size = new Size(6, 13);
			this.labelControlPositioningSystemValue.TabIndex = 11;
			this.labelControlPositioningSystemValue.Text = "0";
			// 
			// labelControlPositioningSystem
			// 
			this.labelControlPositioningSystem.Location = new Point(5, 4);
			this.labelControlPositioningSystem.Name = "labelControlPositioningSystem";
			this.labelControlPositioningSystem.Size = new Size(118, 13);
			this.labelControlPositioningSystem.TabIndex = 12;
			this.labelControlPositioningSystem.Text = "Positioning system used:";
			// 
			// panelControlBottom
			// 
			this.panelControlBottom.Controls.Add(this.panelControlInfoRight);
			this.panelControlBottom.Controls.Add(this.panelControlxyOrder);
			this.panelControlBottom.Controls.Add(this.panelControlTimeZero);
			this.panelControlBottom.Dock = DockStyle.Bottom;
			this.panelControlBottom.Location = new Point(0, 490);
			this.panelControlBottom.Name = "panelControlBottom";
			this.panelControlBottom.Size = new Size(897, 69);
			this.panelControlBottom.TabIndex = 13;
			// 
			// panelControlInfoRight
			// 
			this.panelControlInfoRight.BorderStyle = BorderStyles.NoBorder;
			this.panelControlInfoRight.Controls.Add(this.lookUpEditCoordinateSystem);
			this.panelControlInfoRight.Controls.Add(this.labelControlCombinedPositioningSystem);
			this.panelControlInfoRight.Controls.Add(this.simpleButtonCancel);
			this.panelControlInfoRight.Controls.Add(this.labelControlDestinationDirectory);
			this.panelControlInfoRight.Controls.Add(this.buttonEditCombinedPath);
			this.panelControlInfoRight.Controls.Add(this.simpleButtonCombine);
			this.panelControlInfoRight.Dock = DockStyle.Fill;
			this.panelControlInfoRight.Location = new Point(390, 2);
			this.panelControlInfoRight.Name = "panelControlInfoRight";
			this.panelControlInfoRight.Size = new Size(505, 65);
			this.panelControlInfoRight.TabIndex = 15;
			// 
			// lookUpEditCoordinateSystem
			// 
			this.lookUpEditCoordinateSystem.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.lookUpEditCoordinateSystem.Location = new Point(153, 31);
			this.lookUpEditCoordinateSystem.Name = "lookUpEditCoordinateSystem";
			this.lookUpEditCoordinateSystem.Properties.Buttons.AddRange(new EditorButton[] {
				new EditorButton(ButtonPredefines.Combo)});
			this.lookUpEditCoordinateSystem.Properties.Columns.AddRange(new LookUpColumnInfo[] {
				new LookUpColumnInfo("Name", "Name"),
				new LookUpColumnInfo("CoordinateSystem", "ID", 20, FormatType.None, "", false, HorzAlignment.Default, ColumnSortOrder.None, DefaultBoolean.Default)});
			this.lookUpEditCoordinateSystem.Properties.DisplayMember = "Name";
			this.lookUpEditCoordinateSystem.Properties.ShowHeader = false;
			this.lookUpEditCoordinateSystem.Size = new Size(141, 20);
			this.lookUpEditCoordinateSystem.TabIndex = 19;
			// 
			// labelControlCombinedPositioningSystem
			// 
			this.labelControlCombinedPositioningSystem.Location = new Point(5, 34);
			this.labelControlCombinedPositioningSystem.Name = "labelControlCombinedPositioningSystem";
			this.labelControlCombinedPositioningSystem.Size = new Size(142, 13);
			this.labelControlCombinedPositioningSystem.TabIndex = 18;
			this.labelControlCombinedPositioningSystem.Text = "Combined positioning system:";
			// 
			// simpleButtonCancel
			// 
			this.simpleButtonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.simpleButtonCancel.Appearance.FontSizeDelta = 2;
			this.simpleButtonCancel.Appearance.Options.UseFont = true;
			this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
			this.simpleButtonCancel.Location = new Point(312, 9);
			this.simpleButtonCancel.Name = "simpleButtonCancel";
			this.simpleButtonCancel.Size = new Size(85, 39);
			this.simpleButtonCancel.TabIndex = 14;
			this.simpleButtonCancel.Text = "Close";
			this.simpleButtonCancel.Click += new EventHandler(this.SimpleButtonCancel_Click);
			// 
			// labelControlDestinationDirectory
			// 
			this.labelControlDestinationDirectory.Location = new Point(5, 5);
			this.labelControlDestinationDirectory.Name = "labelControlDestinationDirectory";
			this.labelControlDestinationDirectory.Size = new Size(97, 13);
			this.labelControlDestinationDirectory.TabIndex = 9;
			this.labelControlDestinationDirectory.Text = "Combined directory:";
			// 
			// buttonEditCombinedPath
			// 
			this.buttonEditCombinedPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.behaviorManager1.SetBehaviors(this.buttonEditCombinedPath, new Behavior[] {
				OpenFolderBehavior.Create(typeof(OpenFolderBehaviorSourceForButtonEdit), true, FileIconSize.Small, null, null, CompletionMode.Directory, null, FolderBrowserStyle.Default)});
			this.buttonEditCombinedPath.Location = new Point(108, 2);
			this.buttonEditCombinedPath.Name = "buttonEditCombinedPath";
			this.buttonEditCombinedPath.Properties.Buttons.AddRange(new EditorButton[] {
				new EditorButton()});
			this.buttonEditCombinedPath.Size = new Size(185, 20);
			this.buttonEditCombinedPath.TabIndex = 13;
			// 
			// panelControlxyOrder
			// 
			this.panelControlxyOrder.Controls.Add(this.lookUpEditCoordinateOrder);
			this.panelControlxyOrder.Controls.Add(this.labelControlCoordinateOrder);
			this.panelControlxyOrder.Dock = DockStyle.Left;
			this.panelControlxyOrder.Location = new Point(196, 2);
			this.panelControlxyOrder.Name = "panelControlxyOrder";
			this.panelControlxyOrder.Size = new Size(194, 65);
			this.panelControlxyOrder.TabIndex = 16;
			this.panelControlxyOrder.Visible = false;
			// 
			// lookUpEditCoordinateOrder
			// 
			this.lookUpEditCoordinateOrder.Location = new Point(5, 32);
			this.lookUpEditCoordinateOrder.Name = "lookUpEditCoordinateOrder";
			this.lookUpEditCoordinateOrder.Properties.Buttons.AddRange(new EditorButton[] {
				new EditorButton(ButtonPredefines.Combo)});
			this.lookUpEditCoordinateOrder.Properties.Columns.AddRange(new LookUpColumnInfo[] {
				new LookUpColumnInfo("Name", "Name"),
				new LookUpColumnInfo("ID", "ID", 20, FormatType.None, "", false, HorzAlignment.Default, ColumnSortOrder.None, DefaultBoolean.Default)});
			this.lookUpEditCoordinateOrder.Properties.DisplayMember = "Name";
			this.lookUpEditCoordinateOrder.Properties.ShowHeader = false;
			this.lookUpEditCoordinateOrder.Properties.ValueMember = "ID";
			this.lookUpEditCoordinateOrder.Size = new Size(178, 20);
			this.lookUpEditCoordinateOrder.TabIndex = 0;
			// 
			// labelControlCoordinateOrder
			// 
			this.labelControlCoordinateOrder.Location = new Point(5, 5);
			this.labelControlCoordinateOrder.Name = "labelControlCoordinateOrder";
			this.labelControlCoordinateOrder.Size = new Size(86, 13);
			this.labelControlCoordinateOrder.TabIndex = 9;
			this.labelControlCoordinateOrder.Text = "Coordinate order:";
			// 
			// panelControlTimeZero
			// 
			this.panelControlTimeZero.Controls.Add(this.checkEditIncludeZeroLevelHandling);
			this.panelControlTimeZero.Dock = DockStyle.Left;
			this.panelControlTimeZero.Location = new Point(2, 2);
			this.panelControlTimeZero.Name = "panelControlTimeZero";
			this.panelControlTimeZero.Size = new Size(194, 65);
			this.panelControlTimeZero.TabIndex = 15;
			this.panelControlTimeZero.Visible = false;
			// 
			// checkEditIncludeZeroLevelHandling
			// 
			this.checkEditIncludeZeroLevelHandling.Location = new Point(3, 34);
			this.checkEditIncludeZeroLevelHandling.Name = "checkEditIncludeZeroLevelHandling";
			this.checkEditIncludeZeroLevelHandling.Properties.Caption = "Include time zero normalization";
			this.checkEditIncludeZeroLevelHandling.Size = new Size(187, 18);
			this.checkEditIncludeZeroLevelHandling.TabIndex = 16;
			// 
			// panelControlInfoLeft
			// 
			this.panelControlInfoLeft.AutoSize = true;
			this.panelControlInfoLeft.BorderStyle = BorderStyles.NoBorder;
			this.panelControlInfoLeft.Controls.Add(this.labelControlPositioningSystem);
			this.panelControlInfoLeft.Controls.Add(this.labelControlFilterDistanceValue);
			this.panelControlInfoLeft.Controls.Add(this.labelControlFilterDistance);
			this.panelControlInfoLeft.Controls.Add(this.labelControlPositioningSystemValue);
			this.panelControlInfoLeft.Controls.Add(this.labelControlSwathsValue);
			this.panelControlInfoLeft.Controls.Add(this.labelControlSwaths);
			this.panelControlInfoLeft.Location = new Point(370, 12);
			this.panelControlInfoLeft.Name = "panelControlInfoLeft";
			this.panelControlInfoLeft.Size = new Size(183, 58);
			this.panelControlInfoLeft.TabIndex = 14;
			this.panelControlInfoLeft.Visible = false;
			// 
			// swathPositionFilterControl1
			// 
			this.swathPositionFilterControl1.Dock = DockStyle.Fill;
			this.swathPositionFilterControl1.Location = new Point(0, 0);
			this.swathPositionFilterControl1.Margin = new System.Windows.Forms.Padding(2);
			this.swathPositionFilterControl1.Name = "swathPositionFilterControl1";
			this.swathPositionFilterControl1.Size = new Size(897, 490);
			this.swathPositionFilterControl1.TabIndex = 14;
			this.swathPositionFilterControl1.SwathActiveChanged += new Action<int, bool>(this.SwathPositionFilterControl1_SwathActiveChanged);
			this.swathPositionFilterControl1.MinimumDistanceChangedEvent += new EventHandler<double>(this.SwathPositionFilterControl1_MinimumDistanceChangedEvent);
			this.swathPositionFilterControl1.GpsFilterLevelChangedEvent += new EventHandler<int>(this.SwathPositionFilterControl1_GpsFilterLevelChangedEvent);
			// 
			// CombineSwath
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(897, 595);
			this.Controls.Add(this.panelControlInfoLeft);
			this.Controls.Add(this.swathPositionFilterControl1);
			this.Controls.Add(this.panelControlBottom);
			this.Controls.Add(this.progressBarControlSwath);
			this.Name = "CombineSwath";
			this.Text = "Combine Swath";
			this.FormClosing += new FormClosingEventHandler(this.CombineSwath_FormClosing);
			this.Load += new EventHandler(this.CombineSwath_Load);
			this.ResizeBegin += new EventHandler(this.CombineSwath_ResizeBegin);
			this.ResizeEnd += new EventHandler(this.CombineSwath_ResizeEnd);
			((ISupportInitialize)(this.progressBarControlSwath.Properties)).EndInit();
			((ISupportInitialize)(this.panelControlBottom)).EndInit();
			this.panelControlBottom.ResumeLayout(false);
			((ISupportInitialize)(this.panelControlInfoRight)).EndInit();
			this.panelControlInfoRight.ResumeLayout(false);
			this.panelControlInfoRight.PerformLayout();
			((ISupportInitialize)(this.lookUpEditCoordinateSystem.Properties)).EndInit();
			((ISupportInitialize)(this.buttonEditCombinedPath.Properties)).EndInit();
			((ISupportInitialize)(this.panelControlxyOrder)).EndInit();
			this.panelControlxyOrder.ResumeLayout(false);
			this.panelControlxyOrder.PerformLayout();
			((ISupportInitialize)(this.lookUpEditCoordinateOrder.Properties)).EndInit();
			((ISupportInitialize)(this.panelControlTimeZero)).EndInit();
			this.panelControlTimeZero.ResumeLayout(false);
			((ISupportInitialize)(this.checkEditIncludeZeroLevelHandling.Properties)).EndInit();
			((ISupportInitialize)(this.panelControlInfoLeft)).EndInit();
			this.panelControlInfoLeft.ResumeLayout(false);
			this.panelControlInfoLeft.PerformLayout();
			((ISupportInitialize)(this.behaviorManager1)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Lookup item for the output coordinate system; Name is displayed and CoordinateSystem is
		/// read by the Combine click.
		/// </summary>
		private class ConversionCoordinateSystemConversion
		{
			public ConversionCoordinateSystemConversion(CoordinateSystemEnum coordinateSystem, string name)
			{
				this.CoordinateSystem = coordinateSystem;
				this.Name = name;
			}

			public CoordinateSystemEnum CoordinateSystem { get; private set; }

			public string Name { get; private set; }
		}

		/// <summary>
		/// Lookup item for coordinate order; ID is the lookup's ValueMember, so the selected enum
		/// is what the Combine click reads.
		/// </summary>
		private class CoordinateOrderInfo
		{
			public enum CoordinateOrderEnum
			{
				xyz = 0,
				/// <summary>
				/// Choosing yxz sets OrderOfCoordinatesyxz to true in the combine request; xyz
				/// leaves it false.
				/// </summary>
				yxz = 1
			};

			public CoordinateOrderInfo(CoordinateOrderEnum order, string name)
			{
				this.Name = name;
				this.ID = order;
			}

			public string Name { get; private set; }

			public CoordinateOrderEnum ID { get; private set; }
		}
	}
}
