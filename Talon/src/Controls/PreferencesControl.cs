/*
 * Shows the application preferences in a single-record vertical grid bound to one TalonSettings
 * instance, p. LoadData runs once from the Load event: it reads Properties.Settings and
 * per-receiver defaults into p, fills the lookup editors and binds the grid. Edits reach p through
 * the binding and the lookup handlers, and SaveData writes p back and persists the settings. A
 * unit change flows from CellValueChanging into p.UnitSystem, then PropertyChangedEvent, then the
 * global Constants.UnitSystem and a velocity rescale, and finally caption updates. Most handlers
 * dereference p, so they rely on LoadData having run first.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using CommonControls;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraMap;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;
using QuadaLor.Core;
using QuadaLor.Language;
using RaptorData;

namespace Talon.Controls
{
    public partial class PreferencesControl : UserControl, IApplicationMenuControl
    {
        /// <summary>
        /// Unit in which p.GroundVelocity is currently expressed. UnitSystemToDisplay compares
        /// against it to detect a switch.
        /// </summary>
        private UnitSystemEnum unitSystemToDisplay = Constants.UnitSystem;
        private bool _showWindowSettings = true;
        private const bool EnableSingleChannelProperty = true;

        /// <summary>
        /// Raised by the surface feature manager button with no project and no arguments.
        /// </summary>
        public Action<ProjectInfo, ApplicationCommandEnum, CommandArgs> CommandRequested;

        /// <summary>
        /// The single record shown in the grid; it stays null until LoadData runs.
        /// </summary>
        private TalonSettings p;

        /// <summary>
        /// Makes LoadData run only once, so later Load events keep unsaved edits in p.
        /// </summary>
        private bool _dataLoaded;

        public bool ShowWindowSettings
        {
            get => _showWindowSettings;
            // Hides or shows the whole "User interface" category, not just single rows.
            set { _showWindowSettings = value; categoryUserInterface.Visible = value; }
        }

        /// <summary>
        /// Captions are localized here. Settings are not read until the control loads.
        /// </summary>
        public PreferencesControl()
        {
            InitializeComponent();
            InitLanguage();
        }

        /// <summary>
        /// Re-expresses the whole-number ground velocity in the new unit. An Imperial value is
        /// first turned into meters and rounded. Then the new unit is recorded, and the meters
        /// value is converted to it and rounded again. With a foot of 0.3048 m, switching 328 from
        /// Imperial to Metric gives 99.97, stored as 100. The caption is built from
        /// Constants.DistanceUnitStringMeterOrFeet, so the caller must update Constants.UnitSystem
        /// before calling this.
        /// </summary>
        private void UnitSystemToDisplay(UnitSystemEnum unitSystem)
        {
            if (unitSystemToDisplay != unitSystem)
            {
                double v1 = p.GroundVelocity;

                if (unitSystemToDisplay == UnitSystemEnum.Imperial)
                {
                    // Unit system changed. Adjust the ground velocity. Always round to integer!
                    v1 = Math.Round(CoreService.ConvertToMeterFromMeterOrFeet(unitSystemToDisplay, v1), 0);
                }

                unitSystemToDisplay = unitSystem;

                if (!DesignMode)
                {
                    rowGroundVelocity.Properties.Caption = Resources.GroundVelocity_Text + " (" + Constants.DistanceUnitStringMeterOrFeet + "/" + (char)0x00B5 + "s)";
                }

                p.GroundVelocity = (int)Math.Round(RaptorData.Utility.ConvertToMeterOrFeetFromMeters(unitSystemToDisplay, v1), 0);
            }            
        }

        /// <summary>
        /// Never blocks closing and returns no message.
        /// </summary>
        public bool CanClose(out string message)
        {
            message = null;
            return true;
        }

        public void LoadData()
        {
            if (!_dataLoaded)
            {
                _dataLoaded = true;

                // Check mode
                if (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles)
                {
                    // Hide specific properties and categories
                    rowProposeProjectNameAutomatically.Visible = false;
                    rowDepthFor17.Visible = false;
                    rowDepthFor45.Visible = false;
                    rowDepthFor80.Visible = false;
                    rowDepthFor160.Visible = false;

                }

                // Attached here rather than in the designer; the _dataLoaded guard keeps it from
                // being added twice.
                this.repositoryItemTextEdit1.Click += this.RepositoryItemTextEdit1_Click;

                // BitMode
                List<BitModeInfo> bitModeInfos = new List<BitModeInfo>()
                {
                    new BitModeInfo(16),
                    new BitModeInfo(32)
                };

                // The lookup value members match the types of the bound properties (byte,
                // WindowModeEnum, ReceiverConfigurationModeEnum). The EditValueChanged handlers
                // unbox EditValue straight to those types.
                repositoryItemLookUpEditBitMode.DisplayMember = "Name";
                repositoryItemLookUpEditBitMode.ValueMember = "BitMode";
                repositoryItemLookUpEditBitMode.DataSource = bitModeInfos;

                // Window mode
                List<WindowModeInfo> windowModeInfo = new List<WindowModeInfo>()
                {
                    new WindowModeInfo(WindowModeEnum.FullScreen),
                    new WindowModeInfo(WindowModeEnum.NormalWindow)

                };

                repositoryItemLookUpEditWindowMode.DisplayMember = "Name";
                repositoryItemLookUpEditWindowMode.ValueMember = "WindowMode";
                repositoryItemLookUpEditWindowMode.DataSource = windowModeInfo;

                // Measure mode
                List<MeasureModeInfo> measureModeInfo = new List<MeasureModeInfo>()
                {
                    new MeasureModeInfo(ReceiverConfigurationModeEnum.Normal, "Array mode (default)"),
                    new MeasureModeInfo(ReceiverConfigurationModeEnum.OneReceiver, "Single receiver mode")
                };

                repositoryItemLookUpEditMeasureMode.DisplayMember = "Name";
                repositoryItemLookUpEditMeasureMode.ValueMember = "MeasureMode";
                repositoryItemLookUpEditMeasureMode.DataSource = measureModeInfo;

                // Update check interval (Every... days)
                List<UpdateCheckIntervalInfo> updateCheckIntervalInfo = new List<UpdateCheckIntervalInfo>()
                {
                    new UpdateCheckIntervalInfo(0),
                    new UpdateCheckIntervalInfo(7),
                    new UpdateCheckIntervalInfo(30)
                };

                repositoryItemLookUpEditUpdateCheckInterval.DisplayMember = "IntervalName";
                repositoryItemLookUpEditUpdateCheckInterval.ValueMember = "Interval";
                repositoryItemLookUpEditUpdateCheckInterval.DataSource = updateCheckIntervalInfo;
                
                // The setting holds one flag per GpsFixLevelsEnum value. If it is missing or its
                // length differs from the enum count, every level except Estimated,
                // ManualInputMode and SimulationMode is enabled.
                bool[] gpsLevelArray = Properties.Settings.Default.DefaultGpsFixFilter;
                GpsFixLevelsEnum[] levels = (GpsFixLevelsEnum[])Enum.GetValues(typeof(GpsFixLevelsEnum));
                if (gpsLevelArray == null || gpsLevelArray.Length != levels.Length)
                {
                    gpsLevelArray = levels
                        .Select(o => o != GpsFixLevelsEnum.Estimated &&
                                     o != GpsFixLevelsEnum.ManualInputMode &&
                                     o != GpsFixLevelsEnum.SimulationMode).ToArray();
                }

                var us = Properties.Settings.Default.UnitSystemMetric ? UnitSystemEnum.Metric : UnitSystemEnum.Imperial;

                var v = Properties.Settings.Default.SoilVelocity;

                // Map Render Mode
                var mapRm = Properties.Settings.Default.MapRenderMode;
                var renderModes = (RenderMode[])Enum.GetValues(typeof(RenderMode));
                // A stored render mode that is not a defined RenderMode value falls back to 0.
                if (!renderModes.Contains((RenderMode)mapRm))
                {
                    mapRm = 0;
                }

                // Indices 1 through 8 of gpsLevelArray are read and index 0 is skipped, so the
                // array needs at least nine entries. SoilVelocity is divided by 1,000,000 because
                // SaveData stores the velocity multiplied by that factor. For example, 100,000,000
                // becomes 100, which is then converted to the display unit and rounded.
                p = new TalonSettings
                {
                    GpsLevels = new GpsLevelList
                    {
                        Level1 = gpsLevelArray[1],
                        Level2 = gpsLevelArray[2],
                        Level3 = gpsLevelArray[3],
                        Level4 = gpsLevelArray[4],
                        Level5 = gpsLevelArray[5],
                        Level6 = gpsLevelArray[6],
                        Level7 = gpsLevelArray[7],
                        Level8 = gpsLevelArray[8]
                    },
                    BitMode = Properties.Settings.Default.DefaultBitMode,
                    ProposeProjectNameAutomatically = Properties.Settings.Default.AutoProposeProjectName,
                    ProjectRootFolder = Properties.Settings.Default.ProjectRootPath,
                    UnitSystem = us,
                    DepthScale = (DepthScalePreferencesEnum)Properties.Settings.Default.ScaleUnitForDepthInRadarGram,
                    GroundVelocity = (int)Math.Round(RaptorData.Utility.ConvertToMeterOrFeetFromMeters(us, v / 1000000UL), 0),
                    MapRenderMode = (RenderMode)mapRm,
                    MeasureMode = (ReceiverConfigurationModeEnum)Properties.Settings.Default.ReceiverMode,
                    MissedTracesBeforeWarning = Properties.Settings.Default.MissedTracesInRowBeforeWarning,
                    WheelAndPositionDiff = Properties.Settings.Default.MaxiumDistanceDiffBetweenWheelAndGps,
                    Depth17InMetric = Helper.LoadDefaultDepthForReceiverId(DefaultsPerReceiverId.RaptorIdOneCh17),
                    Depth45InMetric = Helper.LoadDefaultDepthForReceiverId(DefaultsPerReceiverId.RaptorId45),
                    Depth80InMetric = Helper.LoadDefaultDepthForReceiverId(DefaultsPerReceiverId.RaptorId80),
                    Depth160InMetric = Helper.LoadDefaultDepthForReceiverId(DefaultsPerReceiverId.RaptorId160),
                    DefaultPointDistance17InMetric = Helper.LoadDefaultPointDistanceForReceiverId(DefaultsPerReceiverId.RaptorIdOneCh17),
                    DefaultPointDistance45InMetric = Helper.LoadDefaultPointDistanceForReceiverId(DefaultsPerReceiverId.RaptorId45),
                    DefaultPointDistance80InMetric = Helper.LoadDefaultPointDistanceForReceiverId(DefaultsPerReceiverId.RaptorId80),
                    DefaultPointDistance160InMetric = Helper.LoadDefaultPointDistanceForReceiverId(DefaultsPerReceiverId.RaptorId160),
                    EnableCloseButton = Properties.Settings.Default.EnableCloseButton,
                    MapProvider = (MapProviderEnum) Properties.Settings.Default.MapProvider,
                    MinimumDistanceBetweenPointsInMetric = Properties.Settings.Default.DefaultMinimumDistanceBetweenTwoPositions,
                    ShowControlsForContinuousMeasure = Properties.Settings.Default.ShowControlsForContinuousMeasure,
                    UpdateCheckInterval = Properties.Settings.Default.UpdateCheckInterval,
                    WindowMode = (WindowModeEnum) Properties.Settings.Default.WindowMode,
                    DeveloperMode = Properties.Settings.Default.DeveloperMode
                };

                // Subscribed after the initializer so loading UnitSystem does not trigger a
                // velocity rescale.
                p.PropertyChangedEvent += this.TalonSettings_PropertyChangedEvent;

                if (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles)
                {
                    categoryMeasureSettings.Visible = false;
                }

                // Captions need p, so they are built after p exists and before the grid is bound.
                UpdateCaptions(false);

                // Wrapped in a one-element list because the grid shows a single record.
                vGridControl1.DataSource = new List<TalonSettings> { p };
                vGridControl1.BestFit();
            }
        }

        /// <summary>
        /// Does nothing before LoadData has created p. Distances are saved from the metric fields,
        /// so they do not depend on the unit currently shown.
        /// </summary>
        public void SaveData()
        {
            if (p != null)
            {
                // Convert GpsFix list to bool array
                List<bool> gpsLevels = p.GpsLevels.GetSettings();
                // Restores the index-0 slot that LoadData skips, so the saved array matches the
                // layout LoadData reads.
                gpsLevels.Insert(0, false);
                Properties.Settings.Default.DefaultGpsFixFilter = gpsLevels.ToArray();

                Properties.Settings.Default.DefaultBitMode = p.BitMode;
                Properties.Settings.Default.AutoProposeProjectName = p.ProposeProjectNameAutomatically;
                Properties.Settings.Default.ProjectRootPath = p.ProjectRootFolder;
                Properties.Settings.Default.UnitSystemMetric = p.UnitSystem == UnitSystemEnum.Metric;
                Properties.Settings.Default.ScaleUnitForDepthInRadarGram = (byte)p.DepthScale;
                // Converts the display velocity back to meters, rounds it to a whole number and
                // multiplies by 1,000,000. For example, 100 in Metric is stored as 100,000,000.
                Properties.Settings.Default.SoilVelocity =
                    (ulong) ((long) Math.Round(CoreService.ConvertToMeterFromMeterOrFeet(p.UnitSystem, p.GroundVelocity)) * 1000000);
                Properties.Settings.Default.MissedTracesInRowBeforeWarning = p.MissedTracesBeforeWarning;
                Properties.Settings.Default.MaxiumDistanceDiffBetweenWheelAndGps = p.WheelAndPositionDiff;

                Properties.Settings.Default.ReceiverMode = (int)p.MeasureMode;

                Helper.SaveDefaultMeasureDepthForReceiver(DefaultsPerReceiverId.RaptorIdOneCh17, p.Depth17InMetric);
                Helper.SaveDefaultMeasureDepthForReceiver(DefaultsPerReceiverId.RaptorId45, p.Depth45InMetric);
                Helper.SaveDefaultMeasureDepthForReceiver(DefaultsPerReceiverId.RaptorId80, p.Depth80InMetric);
                Helper.SaveDefaultMeasureDepthForReceiver(DefaultsPerReceiverId.RaptorId160, p.Depth160InMetric);

                Helper.SaveDefaultPointDistanceForReceiver(DefaultsPerReceiverId.RaptorIdOneCh17, p.DefaultPointDistance17InMetric);
                Helper.SaveDefaultPointDistanceForReceiver(DefaultsPerReceiverId.RaptorId45, p.DefaultPointDistance45InMetric);
                Helper.SaveDefaultPointDistanceForReceiver(DefaultsPerReceiverId.RaptorId80, p.DefaultPointDistance80InMetric);
                Helper.SaveDefaultPointDistanceForReceiver(DefaultsPerReceiverId.RaptorId160, p.DefaultPointDistance160InMetric);

                Properties.Settings.Default.EnableCloseButton = p.EnableCloseButton;
                Properties.Settings.Default.MapProvider = (int) p.MapProvider;
                Properties.Settings.Default.DefaultMinimumDistanceBetweenTwoPositions = p.MinimumDistanceBetweenPointsInMetric;
                Properties.Settings.Default.ShowControlsForContinuousMeasure = p.ShowControlsForContinuousMeasure;
                Properties.Settings.Default.UpdateCheckInterval = p.UpdateCheckInterval;
                Properties.Settings.Default.DeveloperMode = p.DeveloperMode;
                Properties.Settings.Default.MapRenderMode = (int) p.MapRenderMode;
                Properties.Settings.Default.WindowMode = (int) p.WindowMode;

                // Persists all values written above in one call.
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Replaces the designer captions with localized resources. Level 8 and Units-row text not
        /// set here keep their designer values, and measure mode gets a fixed English caption.
        /// </summary>
        private void InitLanguage()
        {
            categoryGeneral.Properties.Caption = Resources.General_Text;
            categoryGpsLevels.Properties.Caption = Resources.GpsQualityLevels_Text;
            categoryMap.Properties.Caption = Resources.Map_Text;
            categoryMeasureSettings.Properties.Caption = Resources.DataAcquisition_Text;

            rowBitMode.Properties.Caption = Resources.BitMode_Text;
            rowEnableCloseButton.Properties.Caption = Resources.EnableCloseButton_Text;
            rowMapProvider.Properties.Caption = Resources.MapProvider_Text;
            rowMinimumDistanceBetweenPoints.Properties.Caption = Resources.MinimumDistanceBetweenPoints_Text + " (" + QuadaLor.Core.Constants.DistanceUnitStringMeterOrFeet + "):";
            rowProposeProjectNameAutomatically.Properties.Caption = Resources.ProposeProjectNameAutomatically_Text;
            rowShowControlsForContinuousMeasure.Properties.Caption = Resources.ShowControlsForContinuousMeasure_Text;
            rowUnitSystem.Properties.Caption = Resources.UnitSystem_Text;

            rowMeasureMode.Properties.Caption = "Measure mode";

            rowUpdateCheckInterval.Properties.Caption = Resources.UpdateCheckInterval_Text;
            simpleButtonSurfaceFeatureManager.Text = Resources.SurfaceFeatureManager_Text;

            rowGpsLevel1.Properties.Caption = Resources.GpsLevel1_Text;
            rowGpsLevel2.Properties.Caption = Resources.GpsLevel2_Text;
            rowGpsLevel3.Properties.Caption = Resources.GpsLevel3_Text;
            rowGpsLevel4.Properties.Caption = Resources.GpsLevel4_Text;
            rowGpsLevel5.Properties.Caption = Resources.GpsLevel5_Text;
            rowGpsLevel6.Properties.Caption = Resources.GpsLevel6_Text;
            rowGpsLevel7.Properties.Caption = Resources.GpsLevel7_Text;
        }

        /// <summary>
        /// Captions for one receiver type. The depth is turned into a whole sample count and back,
        /// using a 160,000,000 sample rate, the receiver's default run count and the current ground
        /// velocity. The depth actually reachable with that many samples is then shown with no
        /// decimals. The point-distance caption gets "cm" or "in" from unitSystemToDisplay. When no
        /// defaults exist for the type, or the type is not 17, 45, 80 or 160, no caption changes.
        /// </summary>
        private void SetStringsForUnitSystem(uint raptorSystem, double newDepth)
        {
            DefaultsPerReceiverId dfpr = CoreService.GetDefaultsForReceiverType(raptorSystem);
            long sampleRate = 160000000;
            UInt16 runs;
            if (dfpr != null)
            {
                runs = dfpr.Runs;

                EditorRow row = null;
                switch (raptorSystem)
                {
                    case 17:
                        row = rowDepthFor17;
                        break;
                    case 45:
                        row = rowDepthFor45;
                        break;
                    case 80:
                        row = rowDepthFor80;
                        break;
                    case 160:
                        row = rowDepthFor160;
                        break;
                }
                if (row != null)
                {
                    // v is in meters per microsecond; both calls take it scaled by 1,000,000 (m/s).
                    double v = CoreService.ConvertToMeterFromMeterOrFeet(p.UnitSystem, p.GroundVelocity);
                    int samples = RaptorData.Utility.GetSamplesFromDepth(DepthScaleEnum.Depth, sampleRate, runs, newDepth, v * 1000000.0);
                    double dist = RaptorData.Utility.GetDepthFromSamples(DepthScaleEnum.Depth, sampleRate, runs, samples, v * 1000000.0);

                    string s = string.Format("{0:N0}", dist);
                    row.Properties.Caption = string.Format(Resources.DefaultDepthForRaptor_String, Constants.DistanceUnitStringMeterOrFeet, raptorSystem, s);
                }

                switch (raptorSystem)
                {
                    case 17:
                        row = rowPointDistance17;
                        break;
                    case 45:
                        row = rowPointDistance45;
                        break;
                    case 80:
                        row = rowPointDistance80;
                        break;
                    case 160:
                        row = rowPointDistance160;
                        break;
                }

                if (row != null)
                {
                    row.Properties.Caption = string.Format(Resources.DefaultPointDistanceForRaptor_String,
                        raptorSystem,
                        unitSystemToDisplay == UnitSystemEnum.Metric ? "cm" : "in");
                }
            }
        }

        /// <summary>
        /// Recomputes the sample-based captions for all four receivers. Every caller passes false,
        /// which also refreshes the minimum-distance caption in case the unit string changed.
        /// BestFit then resizes the columns to the new caption widths.
        /// </summary>
        private void UpdateCaptions(bool updateOnlySampleStrings)
        {
            SetStringsForUnitSystem(17, p.Depth17InMetric);
            SetStringsForUnitSystem(45, p.Depth45InMetric);
            SetStringsForUnitSystem(80, p.Depth80InMetric);
            SetStringsForUnitSystem(160, p.Depth160InMetric);

            if (!updateOnlySampleStrings)
            {
                rowMinimumDistanceBetweenPoints.Properties.Caption = Resources.MinimumDistanceBetweenPoints_Text + " (" + Constants.DistanceUnitStringMeterOrFeet + "):";
            }
            vGridControl1.BestFit();
            this.Invalidate();
        }

        private void PreferencesControl_Load(object sender, EventArgs e)
        {
            // Loading starts here rather than in the constructor, so the grid exists and the
            // designer does not read settings.
            LoadData();
        }

        private void simpleButtonSurfaceFeatureManager_Click(object sender, EventArgs e)
        {
            // The null-conditional call does nothing when no handler is attached.
            CommandRequested?.Invoke(null, ApplicationCommandEnum.SurfaceFeatureManager, null);
        }

        void RepositoryItemLookUpEdit1_EditValueChanged(object sender, EventArgs e)
        {
            LookUpEdit edit = (LookUpEdit)sender;
            // Writes the chosen byte straight into p as well as through the grid binding. The
            // unbox fails unless EditValue is a byte from the lookup's value member.
            p.BitMode = (byte)edit.EditValue;
        }

        private void RepositoryItemLookUpEditWindowMode_EditValueChanged(object sender, EventArgs e)
        {
            LookUpEdit edit = (LookUpEdit)sender;
            p.WindowMode = (WindowModeEnum)edit.EditValue;
        }

        private void RepositoryItemLookUpEditMeasureMode_EditValueChanged(object sender, EventArgs e)
        {
            LookUpEdit edit = (LookUpEdit)sender;
            p.MeasureMode = (ReceiverConfigurationModeEnum)edit.EditValue;
        }

        /// <summary>
        /// Only "UnitSystem" is handled. Constants.UnitSystem is set first so the global unit
        /// strings used in the captions already reflect the new system.
        /// </summary>
        private void TalonSettings_PropertyChangedEvent(string obj)
        {
            if (obj == "UnitSystem")
            {
                Constants.UnitSystem = p.UnitSystem;
                UnitSystemToDisplay(Constants.UnitSystem);
            }
        }

        /// <summary>
        /// Supplies only Level1 for rowGpsLevel1 on read requests. All other rows and all write
        /// requests are left to the grid.
        /// </summary>
        private void VGridControl1_CustomUnboundData(object sender, CustomDataEventArgs e)
        {
            if (e.IsGetData && e.Row.Name == "rowGpsLevel1")
                e.Value = p.GpsLevels.Level1;

        }

        /// <summary>
        /// Opens a folder browser starting at the current root folder. Only an OK result changes p.
        /// </summary>
        private void RepositoryItemTextEdit1_Click(object sender, EventArgs e)
        {
            XtraFolderBrowserDialog dlg = new XtraFolderBrowserDialog { SelectedPath = p.ProjectRootFolder };
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                p.ProjectRootFolder = dlg.SelectedPath;
                if (vGridControl1.EditingValue != null)
                {
                    // Cancel editing. This is needed since the edited text box does not update correctly otherwise
                    vGridControl1.CloseEditor();
                }
            }
        }

        /// <summary>
        /// The click point comes from the screen mouse position converted to grid coordinates.
        /// Clicking a category's expand button toggles that category, and column widths are
        /// refitted after every click.
        /// </summary>
        private void VGridControl1_Click(object sender, EventArgs e)
        {
            VGridControl grid = sender as VGridControl;
            Point hitTestPoint = new Point(Control.MousePosition.X, Control.MousePosition.Y);
            hitTestPoint = grid.PointToClient(hitTestPoint);
            VGridHitInfo info = grid.CalcHitInfo(hitTestPoint);
            if (info.HitInfoType == HitInfoTypeEnum.ExpandButton)
            {
                if (info.Row is CategoryRow row)
                    row.Expanded = !row.Expanded;
            }
            vGridControl1.BestFit();
        }

        /// <summary>
        /// Same folder selection as the text editor's click, but without closing the active editor.
        /// </summary>
        private void RepositoryItemButtonEdit1_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            XtraFolderBrowserDialog dlg = new XtraFolderBrowserDialog { SelectedPath = p.ProjectRootFolder };
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                p.ProjectRootFolder = dlg.SelectedPath;
            }
        }

        /// <summary>
        /// Runs while the value is still being edited, so p and the captions follow the choice
        /// immediately. Setting p.UnitSystem fires the chain that rescales the velocity before
        /// UpdateCaptions reads it. The casts expect e.Value to already be the enum type.
        /// </summary>
        private void VGridControl1_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            switch (e.Row.Name)
            {
                case "rowUnitSystem":
                    p.UnitSystem = (UnitSystemEnum)e.Value;
                    UpdateCaptions(false);
                    break;
                case "rowDepthScale":
                    DepthScalePreferencesEnum ds = (DepthScalePreferencesEnum)e.Value;

                    p.DepthScale = (DepthScalePreferencesEnum)ds;

                    UpdateCaptions(false);

                    break;
            }
        }

        private void vGridControl1_Resize(object sender, EventArgs e)
        {
            vGridControl1.BestFit();
        }

        /// <summary>
        /// Depths and point distances show at most two decimals: 1.234 appears as "1.23" and 5.0 as
        /// "5".
        /// </summary>
        private void vGridControl1_CustomRecordDisplayText(object sender, CustomRecordDisplayTextEventArgs e)
        {
            switch (e.Properties.FieldName)
            {
                case "Depth17":
                case "Depth45":
                case "Depth80":
                case "Depth160":
                    e.DisplayText = ((double)e.Value).ToString("0.##");
                    break;
                case "DefaultPointDistance17":
                case "DefaultPointDistance45":
                case "DefaultPointDistance80":
                case "DefaultPointDistance160":
                    e.DisplayText = ((double)e.Value).ToString("0.##");
                    break;
            }
        }

        private void vGridControl1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // The binding has already written the new depth into p's metric field. Parsing e.Value
            // only gates the refresh, which then reads the metric value.
            if (e.Row.Name == "rowDepthFor17" || e.Row.Name == "rowDepthFor45" || e.Row.Name == "rowDepthFor80" || e.Row.Name == "rowDepthFor160")
            {
                double newDepth;
                if (double.TryParse(Convert.ToString(e.Value), out newDepth))
                {

                    switch (e.Row.Name)
                    {
                        case "rowDepthFor17":
                            SetStringsForUnitSystem(17, p.Depth17InMetric);
                            break;
                        case "rowDepthFor45":
                            SetStringsForUnitSystem(45, p.Depth45InMetric);
                            break;
                        case "rowDepthFor80":
                            SetStringsForUnitSystem(80, p.Depth80InMetric);
                            break;
                        case "rowDepthFor160":
                            SetStringsForUnitSystem(160, p.Depth160InMetric);
                            break;
                    }
                }
            }
            else if (e.Row.Name == "rowGroundVelocity")
            {
                UpdateCaptions(false);
            }
        }
    }
}
