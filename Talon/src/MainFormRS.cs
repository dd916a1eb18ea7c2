/*
 * Holds the main window's helpers for the center panel and the ribbon: they fit and center the
 * active tool control, apply saved user settings to window geometry and global defaults, switch
 * among channel, map, firmware/FPGA upgrade and overview views, and update ribbon buttons,
 * status-bar captions and the side panel. Most setters check InvokeRequired and re-post themselves
 * with BeginInvoke, so background threads can call them; the update then runs later on the UI
 * thread. SetActiveView and SetTools share the fields _currentViewType, _toolControl,
 * _toolControls and _measureControlsForSidePanel. Both pass through ShowOrHideMeasureControls,
 * which builds the side-panel measure controls the first time they are shown. ShowProjectDialog
 * passes the chosen project on to OpenOrCreateProject.
 */
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using ExceptionHandling;
using QuadaLor.Core;
using Microsoft.WindowsAPICodePack.Dialogs;
using RaptorData;
using RaptorData.Locking;
using RaptorData.Settings;
using ReceiverManager;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Talon.Controls;
using Talon.DialogBoxes;
using TalonAssistant.DialogBoxes;
using TalonAssistant.Logic;
using TalonResources = Talon.Properties.Resources;

namespace Talon
{
    public partial class MainFormRS : RibbonForm, ICommandController, IProcessSettings, ILevelAdjustmentOwner
    {
        #region CommandInterface

        /// <summary>
        /// Sends a key release from an outside command source through the form's own OnKeyUp
        /// handling, so it behaves like a key released in this form.
        /// </summary>
        public void SendKeyUp(KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        #endregion CommandInterface

        #region Private Methods

        /// <summary>
        /// Fits the current tool control to panelCenter's width and centers it. A control wider
        /// than the panel shrinks to the panel width. A narrower one grows to DefaultWidth if the
        /// panel is wider than that, otherwise to the panel width. Example: panel 800, DefaultWidth
        /// 600, control 400 gives width 600 and x = 400 - 300 = 100. Height is never changed.
        /// </summary>
        private void PerformLayoutCalculations()
        {
            if (_toolControl != null)
            {
                // Suspending layout keeps the width and location assignments from each causing a
                // separate relayout pass.
                panelCenter.SuspendLayout();
                Control control = ((Control)_toolControl);

                if (control.Width > panelCenter.Width)
                {
                    control.Width = panelCenter.Width;
                }
                else if (control.Width < panelCenter.Width)
                {
                    if(panelCenter.Width > _toolControl.DefaultWidth)
                    {
                        control.Width = _toolControl.DefaultWidth;
                    }
                    else
                    {
                        control.Width = panelCenter.Width;
                    }
                }
                // Integer division is used here, and the offset goes negative when the control is
                // taller than the panel.
                control.Location = new Point(panelCenter.Width / 2 - control.Width / 2, panelCenter.Height / 2 - control.Height / 2);

                panelCenter.ResumeLayout();
            }

        }

        /// <summary>
        /// Writes the master receiver's battery voltage into the status bar. Off the UI thread it
        /// re-posts itself with BeginInvoke, which returns before the caption changes.
        /// </summary>
        private void PrintBatteryLevelForMasterReceiver()
        {
            if (StatusBar.InvokeRequired)
            {
                StatusBar.BeginInvoke((Action)(() =>
                { this.PrintBatteryLevelForMasterReceiver(); }));
            }
            else
            {
                // The condition checks, before indexing, that an array entry exists and that the
                // master index is non-negative and below the receiver count. A battery level of 0
                // counts as no reading and shows "Battery: -". Any exception is swallowed, so the
                // caption keeps its previous text.
                try
                {
                    //print master receivers battery level if possible
                    if (_project.Receivers.ArrayInformation.Count > 0 && _project.Receivers.ArrayInformation[0].MasterReceiverIndex >= 0
                        && (_project.Receivers.Count > _project.Receivers.ArrayInformation[0].MasterReceiverIndex)
                        && _project.Receivers[_project.Receivers.ArrayInformation[0].MasterReceiverIndex].Status.BatteryLevel != 0)
                    {
                        var masterReceiver = _project.Receivers[_project.Receivers.ArrayInformation[0].MasterReceiverIndex];
                        // The voltage comes from the raw level and the antenna id. N1 formats it
                        // with one decimal, for example 12.34 becomes "Battery:12.3V" (the decimal
                        // separator follows the current culture).
                        var batteryVoltage = RaptorData.Utility.GetBatteryVoltageFromBatteryLevel(masterReceiver.AntennaID, masterReceiver.Status.BatteryLevel);
                        SetBarItemText(barStaticItemBattery, String.Format($"Battery:{batteryVoltage:N1}V"));
                    }
                    else
                    {
                        SetBarItemText(barStaticItemBattery, String.Format($"Battery: -"));
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Applies persisted settings in order. Soil velocity goes into the global constant, font
        /// and fluent animation become the editor defaults, and window state, location and size are
        /// restored when WindowMode asks for the last window settings. Default measure settings are
        /// loaded last.
        /// </summary>
        private void ReadAndAssignSettings()
        {
            {
                var soilVelocity = Talon.Properties.Settings.Default.SoilVelocity;

                // A stored 0 or a value above 1e10 is replaced by 100000000 and saved back, so the
                // global constant never receives 0. Example: a stored 0 writes 100000000 and uses
                // it.
                if (soilVelocity == 0 || soilVelocity > 10000000000)
                {
                    Talon.Properties.Settings.Default.SoilVelocity = 100000000;
                    Talon.Properties.Settings.Default.Save();
                }
                Constants.VelocityGroundInMeterPerSecond = Talon.Properties.Settings.Default.SoilVelocity;
            }

            DevExpress.XtraEditors.WindowsFormsSettings.DefaultFont = Talon.Properties.Settings.Default.DefaultFont;
            DevExpress.XtraEditors.WindowsFormsSettings.AnimationMode = DevExpress.XtraEditors.AnimationMode.EnableFluentAnimation;

            // Read setting for the size and location of the window.
            {
                if (Talon.Properties.Settings.Default.WindowMode == (int)RaptorData.Settings.WindowModeEnum.LastWindowSettings)
                {
                    var state = Talon.Properties.Settings.Default.WindowsState;
                    // Enum.IsDefined rejects stored integers that are not FormWindowState members,
                    // so a bad setting leaves the designer's window state in place.
                    if (Enum.IsDefined(typeof(FormWindowState), state))
                    {
                        WindowState = (FormWindowState)state;
                    }


                    // Location and size are restored only for the Normal state. Coordinates must
                    // both be non-negative, and each side must exceed 100 pixels; otherwise that
                    // part is skipped.
                    if (WindowState == FormWindowState.Normal)
                    {
                        var point = Talon.Properties.Settings.Default.WindowLocation;
                        if (point.X >= 0 && point.Y >= 0)
                        {
                            Location = point;
                        }

                        var size = Talon.Properties.Settings.Default.WindowSize;

                        if (size.Width > 100 && size.Height > 100)
                        {
                            Size = size;
                        }
                    }
                }
            }

            LoadDefaultMeasureSettings();
        }

        /// <summary>
        /// When the project has no directory or no swath yet, it takes the last-used trigger
        /// interval, trigger type, positioning system and GPS connection method from settings.
        /// Existing swaths keep their own values. Afterwards it builds default sample counts for
        /// every receiver type and hands them to the core service.
        /// </summary>
        private void ReadAndAssignDefaultProjectProperties()
        {
            if (string.IsNullOrEmpty(_project.ProjectDirectory) || _project.DoesAnySwathExist == false)
            {
                _project.TriggerIntervalTime = Talon.Properties.Settings.Default.LastSetTriggerTimeInterval;
                _project.TriggerSourceType = (TriggerSourceEnum)Talon.Properties.Settings.Default.LastSetTriggerType;
                _project.PositioningSystem = (PositioningSystemEnum)Talon.Properties.Settings.Default.LastSetPositioningSystem;
                _project.GpsConnectionMethod = (GpsConnectionMethodEnum)Talon.Properties.Settings.Default.GpsConnectionMethod;
            }

            Dictionary<UInt32, QuadaLor.Core.CoreService.SampleAndDistanceInfo> defaultSamples = new Dictionary<uint, QuadaLor.Core.CoreService.SampleAndDistanceInfo>();

            foreach (var data in QuadaLor.Core.CoreService.GetDefaultsForAllReceiverTypes())
            {
                // The sample count is computed from the depth scale, the ADC frequency, the number
                // of runs, the saved default depth for this receiver id and the soil velocity. It
                // is then converted to a ushort.
                var samples = (ushort)RaptorData.Utility.GetSamplesFromDepth((DepthScaleEnum)(int)Talon.Properties.Settings.Default.DepthScale,
                    data.Value.AdcFrequency, (uint)data.Value.Runs, Helper.LoadDefaultDepthForReceiverId(data.Key), (double)Talon.Properties.Settings.Default.SoilVelocity);

                // Dictionary.Add throws ArgumentException if the same receiver key appears twice.
                defaultSamples.Add(data.Key, new QuadaLor.Core.CoreService.SampleAndDistanceInfo() { Samples = samples, PointDistance = data.Value.MeasurePointDistanceInMeter });
            }

            QuadaLor.Core.CoreService.SetDefaultSamplePerRatorSystemType(defaultSamples);
        }

        #endregion Private Methods

        #region Show and Hide Methods

        /// <summary>
        /// Switches the center panel to newView and does nothing while commands are disallowed. It
        /// first shows or creates the target view, raises the level-adjustment event when entering
        /// or leaving the channel view, and then hides the previous view. After that it sets the
        /// side panel's close-button role, dismisses the overview and tools for any real view, and
        /// records the new view. _currentViewType must only be overwritten after the cleanup switch
        /// has read the previous value.
        /// </summary>
        private void SetActiveView(MainViewEnum newView)
        {
            if(_commandMode == CommandModeEnum.NoCommandsAllowed)
            {
                return;
            }

            panelCenter.SuspendLayout();

            bool showProjectSettings = false;
            switch (newView)
            {
                case MainViewEnum.ChannelView:
                    // On first use the channel view is created by CreateOrUpdateRadarViews. Later
                    // calls only refresh the channel count, and refresh the selector as well when
                    // the view was hidden.
                    if (_channelViewControl == null)
                    {
                        CreateOrUpdateRadarViews();
                    }
                    else
                    {
                        _channelViewControl.RefreshView(ChannelViewControl.RefreshEnum.NumberOfChannels);

                        if (!_channelViewControl.Visible)
                        {
                            _channelViewControl.Visible = true;
                            _channelViewControl.RefreshView(ChannelViewControl.RefreshEnum.RefreshSelector);
                        }

                        if (!panelControlContrast.Visible)
                        {
                            panelControlContrast.Visible = true;
                        }
                    }
                    dockPanel2.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Visible;

                    showProjectSettings = true;
                    break;

                case MainViewEnum.MapView:
                    // The map control is built lazily. Its data load is handed to a helper rather
                    // than awaited, so this method returns before loading finishes.
                    if (_mapViewControl == null || _mapViewInitialized == false)
                    {
                        InitializeMapControl();
                    }

                    _mapViewControl.Visible = true;

                    Helper.ForgetTaskResultButNotExceptions(_mapViewControl.LoadDataAsync());

                    // In combined-files mode the whole dock panel is hidden for the map; in other
                    // modes only the contrast panel is.
                    if (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles)
                    {
                        dockPanel2.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
                    }
                    else
                    {
                        panelControlContrast.Visible = false;
                    }

                    if (splashScreenManagerLoadComponent.IsSplashFormVisible)
                    {
                        splashScreenManagerLoadComponent.CloseWaitForm();
                    }

                    showProjectSettings = true;

                    break;

                // Firmware and FPGA upgrade share one BinaryUpgradeControl. Switching between them
                // only changes UpgradeType, and the control is added back to panelCenter when
                // hidden because the cleanup below removed it.
                case MainViewEnum.UpgradeFirmware:
                    if (_upgradeControl == null)
                    {
                        _upgradeControl = new BinaryUpgradeControl(BinaryUpgradeControl.UpgradeTypeEnum.Firmware);
                        _upgradeControl.InitializeControl(_project, _raptorManager);
                        _upgradeControl.Visible = true;
                        _upgradeControl.Dock = DockStyle.Fill;
                        panelCenter.Controls.Add(_upgradeControl);
                    }
                    else
                    {
                        _upgradeControl.UpgradeType = BinaryUpgradeControl.UpgradeTypeEnum.Firmware;

                        if (!_upgradeControl.Visible)
                        {
                            panelCenter.Controls.Add(_upgradeControl);
                            _upgradeControl.Visible = true;
                        }
                    }
                    break;

                case MainViewEnum.UpgradeFPGA:
                    if (_upgradeControl == null)
                    {
                        _upgradeControl = new BinaryUpgradeControl(BinaryUpgradeControl.UpgradeTypeEnum.FPGA);
                        _upgradeControl.InitializeControl(_project, _raptorManager);
                        _upgradeControl.Visible = true;
                        _upgradeControl.Dock = DockStyle.Fill;
                        panelCenter.Controls.Add(_upgradeControl);
                    }
                    else
                    {
                        _upgradeControl.UpgradeType = BinaryUpgradeControl.UpgradeTypeEnum.FPGA;

                        if (!_upgradeControl.Visible)
                        {
                            panelCenter.Controls.Add(_upgradeControl);
                            _upgradeControl.Visible = true;
                        }
                    }
                    break;

                // Selecting None only re-shows the overview if it has already been created.
                case MainViewEnum.None:

                    if(_overView != null)
                    {
                        _overView.Visible = true;
                    }
                        
                    break;
            }

            if(showProjectSettings)
            {
                ShowOrHideMeasureControls(true);
            }

            // The event fires only on a transition into or out of ChannelView, with true when
            // entering. Example: Map to Channel passes true, while Channel to Channel raises
            // nothing.
            if((_currentViewType != MainViewEnum.ChannelView && newView == MainViewEnum.ChannelView) ||
                (_currentViewType == MainViewEnum.ChannelView && newView != MainViewEnum.ChannelView))
            {
                LevelAdjustmentNeededEvent?.Invoke(newView == MainViewEnum.ChannelView);
            }


            //Clean up last Views
            switch (newView != _currentViewType ? _currentViewType : MainViewEnum.None)
            {
                // The cleanup switch targets the previous view only when it differs from newView.
                // Re-selecting the same view maps to None, so nothing is hidden. Example: Map to
                // Channel hides the map and calls ControlDeactivated.
                case MainViewEnum.ChannelView:
                    _channelViewControl.Visible = false;
                    break;

                case MainViewEnum.MapView:
                    _mapViewControl.Visible = false;
                    _mapViewControl.ControlDeactivated();
                    break;

                case MainViewEnum.UpgradeFirmware:

                    // Moving between firmware and FPGA upgrade keeps the shared control in the
                    // panel, since the case above only changed its type.
                    if(newView != MainViewEnum.UpgradeFirmware && newView != MainViewEnum.UpgradeFPGA)
                    {
                        _upgradeControl.Visible = false;
                        panelCenter.Controls.Remove(_upgradeControl);
                    }
                    
                    break;

                case MainViewEnum.UpgradeFPGA:
                    if (newView != MainViewEnum.UpgradeFirmware && newView != MainViewEnum.UpgradeFPGA)
                    {
                        _upgradeControl.Visible = false;
                        panelCenter.Controls.Remove(_upgradeControl);
                    }
                    
                    break;
            }


            // The close-button role follows the view: upgrade views close the current view,
            // channel and map views close the swath, and None closes the project.
            if(_measureControlsForSidePanel != null)
            {
                if(newView == MainViewEnum.UpgradeFirmware || newView == MainViewEnum.UpgradeFPGA)
                {
                    _measureControlsForSidePanel.CloseButtonFunction = MeasureControls.CloseButtonFunctionEnum.CloseCurrentView;
                }
                else if (newView != MainViewEnum.None)
                {
                    _measureControlsForSidePanel.CloseButtonFunction = MeasureControls.CloseButtonFunctionEnum.CloseSwath;
                }
                else
                {
                    _measureControlsForSidePanel.CloseButtonFunction = MeasureControls.CloseButtonFunctionEnum.CloseProject;
                }
            }

            _measureControlsForSidePanel?.ViewChanged(newView);

            if (newView != MainViewEnum.None)
            {
                if (_overView != null)
                {
                    _overView.Visible = false;
                }

                // Any real view dismisses an open tool control through SetTools(None).
                if (_toolControlMode != ToolTypeEnum.None)
                {
                    SetTools(ToolTypeEnum.None);
                }
            }

            // Project properties can only be opened while a view other than None is active.
            barButtonItemViewProjectProperties.Enabled = (MainViewEnum.None != newView);

            _currentViewType = newView;

            UpdateSidePanel();

            panelCenter.ResumeLayout();
        }

        /// <summary>
        /// Sets the ribbon's enabled states and status caption for a phase of work, marshalling to
        /// the UI thread when needed. The enable flag is read only by StartMeasure,
        /// UpdateBinaryEnum and NothingAllowed. Each call ends by refreshing the ribbon and the
        /// side panel.
        /// </summary>
        private void SetButtonState(ButtonStateEnum buttonState, bool enable)
        {
            if (ribbonControlMain.InvokeRequired)
            {
                ribbonControlMain.BeginInvoke((Action)(() =>
                { this.SetButtonState(buttonState, enable); }));
            }
            else
            {
                switch (buttonState)
                {
                    case ButtonStateEnum.ScanningReceivers:
                        {
                            barButtonItemTimeZero.Enabled = false;
                            barButtonItemDeleteSwath.Enabled = true;
                            barButtonItemTimeZero.Enabled = false;
                        }
                        break;

                    case ButtonStateEnum.NoScanning:
                        {
                            // Time zero is available after scanning only when at least one
                            // receiver exists.
                            barButtonItemTimeZero.Enabled = _project.Receivers.Count > 0;
                            barButtonItemDeleteSwath.Enabled = true;
                        }
                        break;

                    case ButtonStateEnum.StartMeasure:
                        {
                            barStaticItemStatus.Caption = "";
                            barButtonItemTimeZero.Enabled = enable;
                            barButtonItemDeleteSwath.Enabled = true;
                            barButtonItemTimeZero.Enabled = true;
                            ribbonPageGroupProjectSettings.Enabled = true;
                            ribbonPageGroupConfigurations.Enabled = true;
                            ribbonPageGroupProject.Enabled = true;
                        }
                        break;

                    case ButtonStateEnum.StopMeasure:
                        {
                            // While measuring, the project, configuration and project-settings
                            // groups are locked along with delete and time zero, and the
                            // current-position item becomes visible.
                            barStaticItemStatus.Caption = "Measuring";
                            barButtonItemDeleteSwath.Enabled = false;
                            barButtonItemTimeZero.Enabled = false;
                            ribbonPageGroupProjectSettings.Enabled = false;
                            ribbonPageGroupConfigurations.Enabled = false;
                            ribbonPageGroupProject.Enabled = false;
                            barStaticItemCurrentPosition.Visibility = BarItemVisibility.Always;
                        }
                        break;

                    case ButtonStateEnum.WritingData:
                        {
                            barStaticItemStatus.Caption = "Writing data...";
                        }
                        break;

                    case ButtonStateEnum.UpdateBinaryEnum:
                        {
                            barButtonItemUpgradeFirmware.Enabled = enable;
                            barButtonItemUpdateFPGA.Enabled = enable;
                        }
                        break;

                    case ButtonStateEnum.NothingAllowed:
                        {
                            // NothingAllowed sets every group on every ribbon page to the enable
                            // value, so it both locks and unlocks the whole ribbon.
                            foreach (var page in ribbonControlMain.Pages.Cast<RibbonPage>())
                            {
                                foreach (var group in page.Groups.Cast<RibbonPageGroup>())
                                {
                                    group.Enabled = enable;
                                }
                            }
                        }
                        break;
                }

                //force updating from var Status to ButtonState
                ribbonControlMain.Refresh();
                UpdateSidePanel();
            }
        }

        /// <summary>
        /// Marshals a ribbon page's visibility change to the UI thread before applying it.
        /// </summary>
        private void SetVisibleState(RibbonPage ctrl, bool visible)
        {
            if (ribbonControlMain.InvokeRequired)
            {
                ribbonControlMain.BeginInvoke((Action)(() =>
                { this.SetVisibleState(ctrl, visible); }));
            }
            else
            {
                ctrl.Visible = visible;
            }
        }

        private void SetBarItemText(BarStaticItem item, string text)
        {
            if (ribbonControlMain.InvokeRequired)
            {
                ribbonControlMain.BeginInvoke((Action)(() =>
                { this.SetBarItemText(item, text); }));
            }
            else
            {
                // The caption is assigned, and the whole form repainted, only when the text
                // actually changes, so repeated identical updates cause no redraw.
                if (item.Caption != text)
                {
                    item.Caption = text;
                    this.Refresh();
                }
            }
        }

        private void SetControlText(Control ctrl, string text)
        {
            // Unlike the ribbon setters, this one checks InvokeRequired on the target control
            // itself.
            if (ctrl.InvokeRequired)
            {
                ctrl.BeginInvoke((Action)(() =>
                { this.SetControlText(ctrl, text); }));
            }
            else
            {
                ctrl.Text = text;
            }
        }

        /// <summary>
        /// Maps the project's positioning system to the map's coordinate mode. Odometer and
        /// time-based positioning use the internal system and GPS uses geodetic. Other values leave
        /// MapMode unchanged, and nothing happens until a map control exists.
        /// </summary>
        private void SetMapModeFormCurrentPositioningSystem()
        {
            if (_mapViewControl != null)
            {
                switch (_project.PositioningSystem)
                {
                    case PositioningSystemEnum.Odometer:
                    case PositioningSystemEnum.TimeBasedPositioning:
                        _mapViewControl.MapMode = CoordinateSystemEnum.InternalCoordinateSystem;
                        break;

                    case PositioningSystemEnum.Gps:
                        _mapViewControl.MapMode = CoordinateSystemEnum.Geodetic;
                        break;
                }
            }
        }

        /// <summary>
        /// Replaces the tool control shown in panelCenter and returns at once in combined-files
        /// mode. The old tool is removed, and painting is suspended during the swap. An instance
        /// cached in _toolControls with a matching ToolType is reused; otherwise one is created for
        /// the three known types, loaded with the project and cached. Mode-specific setup follows,
        /// then the control is clamped to the panel, centered and brought to the front.
        /// </summary>
        private void SetTools(ToolTypeEnum toolType)
        {
            if (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles)
            {
                return;
            }

            Win32.SuspendPainting(this.Handle);
            
            SuspendLayout();

            if (_toolControl != null)
            {
                // Removing the previous tool first means only one tool control sits in panelCenter
                // at a time. A NewProject tool also drops its command handler here, which keeps
                // the plain += further down from adding a second subscription.
                panelCenter.Controls.Remove((Control)_toolControl);

                if( _toolControl.ToolType == (int)ToolTypeEnum.NewProject)
                {
                    ((MeasurePanelControl)_toolControl).CommandRequested -= MainForm_MeasurePanelCommandRequested;
                }

                _toolControl = null;
            }

            CommonControls.IToolForTouchControl control;

            if( toolType == ToolTypeEnum.NewProject )
            {
                // SingleOrDefault throws if two cached controls share a ToolType. The cache stays
                // at one per type because new controls are added only when the lookup found none.
                control = _toolControls.SingleOrDefault(o => o.ToolType == (int)ToolTypeEnum.NewProject);
            }
            else
            {
                control = _toolControls.SingleOrDefault(o => o.ToolType == (int)toolType);
            }

            if(control != null)
            {
                _toolControl = control;
            }
            else
            {
                // Tool types without a case here, such as None, leave _toolControl null, so the
                // call only removes the old tool and shows the side panel.
                _toolControl = null;
                switch (toolType)
                {
                    case ToolTypeEnum.SelectProjectTools:
                        _toolControl = new NewOrContinueProjectControl();
                        ((NewOrContinueProjectControl)_toolControl).ProjectTypeSelection += ProjectControl_ProjectTypeSelection;
                        break;

                    case ToolTypeEnum.NewProject:
                        _toolControl = new MeasurePanelControl();
                        ((MeasurePanelControl)_toolControl).ToolMode = MeasurePanelControl.ModeEnum.NewProject;
                        ((Control)_toolControl).Height = panelCenter.Height - 2;
                        ((Control)_toolControl).Anchor |= AnchorStyles.Bottom;
                        break;

                    case ToolTypeEnum.ProjectOverviewTools:
                        _toolControl = new MeasurePanelControl();
                        ((Control)_toolControl).Height = panelCenter.Height - 2;
                        ((Control)_toolControl).Anchor |= AnchorStyles.Bottom;
                        break;
                }

                if (_toolControl != null)
                {
                    _toolControl.LoadData(_project, _raptorManager);

                    if(control == null)
                    {
                        // New controls are cached so that later SetTools calls for the same type
                        // reuse them instead of building another one.
                        _toolControls.Add(_toolControl);
                    }
                }
            }
                
            if(_toolControl != null)
            {
                //Setting State for ToolControl
                switch (toolType)
                {
                    case ToolTypeEnum.ProjectOverviewTools:
                        ((MeasurePanelControl)_toolControl).ToolMode = MeasurePanelControl.ModeEnum.CurrentProjectSettings;
                        ((MeasurePanelControl)_toolControl).CommandRequested -= MainForm_MeasurePanelCommandRequested;
                        ((MeasurePanelControl)_toolControl).CommandRequested += MainForm_MeasurePanelCommandRequested;

                        // A reused control reloads the project data because the project may have
                        // changed since it was cached. A new control was already loaded above.
                        if (control != null)
                        {
                            
                            ((MeasurePanelControl)_toolControl).LoadData(_project, _raptorManager);
                            ((MeasurePanelControl)_toolControl).RefreshData();
                        }
                        
                        ((MeasurePanelControl)_toolControl).ResetToFirstLevel();
                        break;

                    case ToolTypeEnum.NewProject:
                        ((MeasurePanelControl)_toolControl).ToolMode = MeasurePanelControl.ModeEnum.NewProject;
                        ((MeasurePanelControl)_toolControl).CommandRequested += MainForm_MeasurePanelCommandRequested;

                        if (control != null)
                        {
                            ((MeasurePanelControl)_toolControl).LoadData(_project, _raptorManager);
                            ((MeasurePanelControl)_toolControl).RefreshData();
                        }

                        ((MeasurePanelControl)_toolControl).ResetToFirstLevel();
                        break;

                    case ToolTypeEnum.SelectProjectTools:
                        _toolControl.RefreshData();
                        break;

                }

                // The size is clamped to the panel and then centered. Example: a 700x800 control
                // in a 1000x600 panel becomes 700x600 at (150, 0).
                var controlToShow = (Control)_toolControl;

                var size = controlToShow.Size;

                if (size.Width > panelCenter.Width)
                {
                    size.Width = panelCenter.Width;
                }

                if (size.Height > panelCenter.Height)
                {
                    size.Height = panelCenter.Height;
                }

                controlToShow.Bounds = new Rectangle(panelCenter.Width / 2 - size.Width / 2,
                    panelCenter.Height / 2 - size.Height / 2,
                    size.Width, size.Height);

                panelCenter.Controls.Add(controlToShow);
                controlToShow.BringToFront();
            }
            

            // The side-panel measure controls appear with the overview tools or when no tool is
            // shown, and are hidden for every other tool.
            ShowOrHideMeasureControls((toolType == ToolTypeEnum.ProjectOverviewTools) || (_toolControl == null));

            ResumeLayout();

            if (splashScreenManagerLoadComponent.IsSplashFormVisible)
            {
                splashScreenManagerLoadComponent.CloseWaitForm();
            }

            // Painting was suspended at the start, so Refresh forces one full redraw once all
            // changes are in place.
            Win32.ResumePainting(this.Handle);
            Refresh();
        }

        private void ShowGpsStatusForm()
        {
            // Only one modeless status form exists at a time. A call while it exists does nothing,
            // and does not bring the form forward.
            if (_gpsStatusDialog == null)
            {
                _gpsStatusDialog = new PositioningStatusForm(_raptorManager);
                _gpsStatusDialog.LoadData(_project, null);
                _gpsStatusDialog.FormClosed += GpsStatusDialog_FormClosed;
                _gpsStatusDialog.Show();
            }
        }

        private void ShowOrHideControl(DevExpress.XtraBars.Docking.DockPanel ctrl, DevExpress.XtraBars.Docking.DockVisibility show)
        {
            // Re-posts itself on the dock panel's own thread before changing its visibility.
            if (ctrl.InvokeRequired)
            {
                ctrl.BeginInvoke((Action)(() => { this.ShowOrHideControl(ctrl, show); }));
            }
            else
            {
                ctrl.Visibility = show;
            }
        }

        /// <summary>
        /// Acts only in FullVersion or MeasureOnly mode and marshals to the UI thread. It shows the
        /// dock panel, or switches it to auto-hide, moves focus to the tool control and hides it.
        /// On the first show it then creates the measure controls; later calls toggle the existing
        /// instance's visibility.
        /// </summary>
        private void ShowOrHideMeasureControls(bool show)
        {
            if(Helper.ApplicationMode == ApplicationModeEnum.FullVersion || Helper.ApplicationMode == ApplicationModeEnum.MeasureOnly)
            {
                if (InvokeRequired)
                {
                    BeginInvoke((Action)(() => { this.ShowOrHideMeasureControls(show); }));
                }
                else
                {
                    if (show && dockPanel2.Visibility != DevExpress.XtraBars.Docking.DockVisibility.Visible)
                    {
                        ShowOrHideControl(dockPanel2, DevExpress.XtraBars.Docking.DockVisibility.Visible);
                    }
                    else if (!show && dockPanel2.Visibility == DevExpress.XtraBars.Docking.DockVisibility.Visible)
                    {
                        ShowOrHideControl(dockPanel2, DevExpress.XtraBars.Docking.DockVisibility.AutoHide);

                        if (_toolControl != null)
                        {
                            ((Control)_toolControl).Focus();
                        }

                        dockPanel2.Hide();
                    }

                    var controls = dockPanel2.Controls.Find("MeasureControls", true);
                    // The lookup is by the name "MeasureControls", so the Name assigned below is
                    // what prevents a second instance from being created on later shows.
                    if (controls.Length == 0 & show)
                    {
                        _measureControlsForSidePanel = new MeasureControls(null)
                        {
                            Name = "MeasureControls"
                        };

                        dockPanel2.SuspendLayout();
                        _measureControlsForSidePanel.SuspendLayout();
                        _measureControlsForSidePanel.LoadData(_project, _raptorManager);
                        _measureControlsForSidePanel.Dock = DockStyle.Top;
                        // The initial close-button role is CloseProject for an active project and
                        // CloseCurrentView otherwise. SetActiveView overwrites it on each view
                        // change.
                        _measureControlsForSidePanel.CloseButtonFunction = _project.IsProjectActive ?
                            MeasureControls.CloseButtonFunctionEnum.CloseProject :
                            MeasureControls.CloseButtonFunctionEnum.CloseCurrentView;
                        _measureControlsForSidePanel.ActionRequestedEvent += MeasureControlsForSidePanel_ActionRequestedEvent;
                        dockPanel2.Controls.Add(_measureControlsForSidePanel);

                        //Ensure that the control is shown in 'focused mode'
                        _measureControlsForSidePanel.BringToFront();
                        _measureControlsForSidePanel.ResumeLayout();
                        dockPanel2.ResumeLayout();
                        // The side panel is updated right after the new controls are added so that
                        // they reflect the current state immediately.
                        UpdateSidePanel();
                    }
                    else if (controls.Length > 0)
                    {
                        controls[0].Visible = show;
                    }
                }
            }
        }

        #endregion Show and Hide Methods

        #region Project Methods

        /// <summary>
        /// Shows and processes the dialog to select and create the project.
        /// </summary>
        /// <param name="startInNewMode">Show the project Dialog to create a new project instead of loading from a file.</param>
        /// <returns>True if project was selected otherwise false.</returns>
        private bool ShowProjectDialog(bool startInNewMode)
        {
            // Shows the project dialog modally, centered on this form. Only an OK result opens or
            // creates the chosen project and returns true; any other result leaves the project
            // untouched.
            ProjectForm form = new ProjectForm(_project, _mostRecentUsedList, startInNewMode);
            form.StartPosition = FormStartPosition.CenterParent;

            DialogResult result = form.ShowDialog();

            if (result == DialogResult.OK)
            {
                OpenOrCreateProject(form.SelectedProject);
                return true;
            }

            return false;
        }

        #endregion Project Methods
    }
}
