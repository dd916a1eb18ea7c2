/*
 * Handles the main window's user interface events and the events raised by the project, its status
 * and the receiver manager, and turns them into calls on the project, the receiver manager, the
 * map and channel views and the saved application settings. Most dialog handlers follow one
 * pattern: load the current project into a form, show it modally, and on OK write the changed
 * values back and refresh the views that depend on them. A timer handler polls receiver
 * temperatures and the master receiver's battery level once every few ticks, and array status
 * changes can abort a running measurement. Keep-alive checks on the receiver manager are switched
 * off around configuration work. While a measurement runs, ribbon group clicks and the GPS status
 * form are blocked.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading;
using System.Windows.Forms;
using QuadaLor;
using QuadaLor.Core;
using QuadaLor.Ethernet;
using RaptorData;
using ReceiverManager;
using Microsoft.Win32;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid;
using CommonControls;
using DevExpress.Utils.Extensions;
using DevExpress.XtraEditors;
using Talon.DialogBoxes;
using Constants = QuadaLor.Core.Constants;
using Helper = RaptorData.Helper;
using Logger = QuadaLor.Core.Logger;
using BarItem = DevExpress.XtraBars.BarItem;
using System.Drawing;
using System.Management;
using DevExpress.Utils;
using DevExpress.XtraBars.Ribbon;
using QuadaLor.Core.NET;
using Talon.Controls;
using Talon.Properties;
using Talon.StatusControls;
using static Talon.Controls.MeasureControls;
using Timer = System.Timers.Timer;

namespace Talon
{
   public partial class MainFormRS : RibbonForm, ICommandController, IProcessSettings, ILevelAdjustmentOwner 
   {
      #region EventHandlers

      /// <summary>
      /// Copies the edited surface feature definitions into the core service and then persists the
      /// core service's collection, so disk and memory hold the same set; a write failure is only
      /// logged and does not cancel the close.
      /// </summary>
      private void SurfaceFeatureForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
      {
         // The cast expects the closing form's first control to be a SurfaceFeaturesControl; any
         // other layout makes the cast throw. A null result means there is nothing to apply, and
         // both the core service and the file keep their previous definitions.
         var surfaceFeatureObjectDefinitions = ((SurfaceFeaturesControl)((System.Windows.Forms.Form)sender).Controls[0]).GetMapObjectDefinitions(); //assuming only one control
         if (surfaceFeatureObjectDefinitions != null)
         {
            CoreService.SetMapObjectDefinitions(surfaceFeatureObjectDefinitions);
            if (!ProjectFileDataHandler.WriteMapObjectDefinitions(null, CoreService.DefinedMapObjects, out var errorString))
            {
               Logger.WriteLog(LogLevelEnum.Error, $"Could not write surface features to disk:{errorString}");
            }
         }
      }

      /// <summary>
      /// Shuts down in order: saves open preferences, stops any running measurement, closes the
      /// receiver manager and the Ethernet server, and then stores the window placement.
      /// </summary>
      private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
      {
         // The preferences page is only saved when the backstage view is still open, since
         // otherwise its values were already saved when the backstage view was hidden.
         if (backstageViewControl1.Visible)
         {
            var preferences = backstageViewClientControl1.Controls.Find("Preferences", false);
            if (preferences.Length > 0)
            {
               ((PreferencesControl)preferences[0]).SaveData();
            }
         }

         if (_project.ProjectStatus.MeasureOngoing)
         {
            // Both the stop and the close are started without being awaited, so the form keeps
            // closing while they run; stopping comes first so the measurement is ended before the
            // manager itself closes.
            _raptorManager.StopMeasureAsync(true).ForgetTaskResultButNotExceptions();
         }

         _raptorManager?.CloseAsync().ForgetTaskResultButNotExceptions();

         _eth?.StopServer();

         // A minimized window is not saved, so the next start never restores into a minimized
         // state.
         if (WindowState != FormWindowState.Minimized)
         {
            Settings.Default.WindowsState = (int)WindowState;
            // Location and size are saved only in the normal state, so closing while maximized
            // keeps the last normal bounds for the next restore.
            if (WindowState == FormWindowState.Normal)
            {
               Settings.Default.WindowLocation = Location;
               Settings.Default.WindowSize = Size;
            }

            Settings.Default.Save();
         }
      }

      /// <summary>
      /// Turns off keep-alive checks for the manager and for the period after a scan, then sends
      /// the same configuration command to every receiver without waiting for an answer.
      /// </summary>
      private void ButtonDisableKeepAliveAndAdditionalData_Click(object sender, EventArgs e)
      {
         _raptorManager.EnableKeepAliveChecks = false;
         ConnectControl.EnableKeepAliveAfterScan = false;
         ((DevExpress.XtraEditors.SimpleButton)sender).Tag = true;

         foreach (var item in _project.Receivers)
         {
            _raptorManager.PerformCommand(item, CommandGroupEnum.ConfigurationGroup, CommandWithGroupsEnum.AdditionalAndKeepAliveMessagesAndWaveformStaticColor, AnswerWaitModeEnum.None, new byte[] { 255, 255, 255, 255 }, false, 0);
         }
      }

      private void BarButtonItemProject_ItemClick(object sender, ItemClickEventArgs e)
      {
         ShowProjectDialog(false);
      }

      /// <summary>
      /// Showing passes no array status; hiding keeps the window object so that it can be shown
      /// again later.
      /// </summary>
      private void BarCheckItemReceiverList_CheckedChanged(object sender, ItemClickEventArgs e)
      {
         if (barCheckItemReceiverList.Checked)
         {
            ShowReceiverList(null);
         }
         else
         {
            _receiverListWindow?.Hide();
         }
      }

      /// <summary>
      /// Unsubscribes before dropping the reference so the closed form is not kept alive by this
      /// handler. Unchecking the bar item may run the CheckedChanged handler again, which then
      /// finds a null window and does nothing because of the null-conditional call.
      /// </summary>
      private void ReceiverListWindow_ClosingPanel(object sender, System.Windows.Forms.FormClosedEventArgs e)
      {
         ((ReceiverListForm)sender).FormClosed -= ReceiverListWindow_ClosingPanel;
         _receiverListWindow = null;
         barCheckItemReceiverList.Checked = false;
      }

      private void BarButtonItemConfigurations_ItemClick(object sender, ItemClickEventArgs e)
      {
         // Keep-alive checks are paused while the modal configuration dialog is open and resumed
         // once it closes.
         _raptorManager.EnableKeepAliveChecks = false;
         var propertyFormconfigurations = new PropertyFormConfigurations(_raptorManager);
         propertyFormconfigurations.LoadData(_project);
         propertyFormconfigurations.ShowDialog();
         // Assigning the property to itself runs its setter again with the value the dialog may
         // have changed.
         _project.WheelConfiguration = _project.WheelConfiguration;
         _raptorManager.EnableKeepAliveChecks = true;
      }

      private void BarButtonItemProjectProperties_ItemClick(object sender, ItemClickEventArgs e)
      {
         var propertyForm = new PropertyForm();
         // The old orientation and unit system are captured before the dialog so that changes made
         // in it can be detected afterwards.
         var oldCoordinateOrientation = _project.CoordinateOrientationForTotalStation;
         var oldUnitSystem = _project.UnitSystemForTotalStation;
         propertyForm.LoadData(_project, _raptorManager);
         if (propertyForm.ShowDialog() == DialogResult.OK)
         {
            var wheelId = _project.WheelConfiguration == null ? Guid.Empty : _project.WheelConfiguration.Id;
            // An empty wheel id, meaning no wheel is configured, never replaces the remembered
            // wheel; only a real, different id is stored and triggers a re-read of the default
            // project properties.
            if (wheelId != Guid.Empty && wheelId != Settings.Default.LastSelectedWheelId)
            {
               Settings.Default.LastSelectedWheelId = _project.WheelConfiguration == null ? Guid.Empty : _project.WheelConfiguration.Id;
               Settings.Default.Save();
               ReadAndAssignDefaultProjectProperties();
            }

            _project.CheckAndWriteProjectSettings();
            if (_project.PositioningSystem == PositioningSystemEnum.TotalStation)
            {
               // The project is reloaded only when orientation or units changed, because stored
               // total station data depends on both.
               if (_project.CoordinateOrientationForTotalStation != oldCoordinateOrientation || _project.UnitSystemForTotalStation != oldUnitSystem)
               {
                  _project.Reload();
               }

               if (_mapViewControl != null)
               {
                  // The same change test clears every map item and reloads the map in the
                  // background, so old coordinates are not drawn with the new orientation or
                  // units.
                  if (_project.CoordinateOrientationForTotalStation != oldCoordinateOrientation || _project.UnitSystemForTotalStation != oldUnitSystem)
                  {
                     _mapViewControl.Clear(MapViewControl.MapItemTypeEnum.All);
                     _mapViewControl.LoadDataAsync().ForgetTaskResultButNotExceptions();
                  }
               }


               TotalStationManager.SetCoordinateOrientation(_project.CoordinateOrientationForTotalStation);
            }
         }

         // These steps run whether the dialog returned OK or not: the first warning flag is reset
         // and the total station button is shown only outside combined-files-only mode and only
         // for total station positioning.
         _warningsShown[0] = false;
         barButtonItemTotalStation.Visibility = Helper.ApplicationMode != ApplicationModeEnum.OnlyForCombinedFiles && _project.PositioningSystem == PositioningSystemEnum.TotalStation
            ? BarItemVisibility.Always
            : BarItemVisibility.Never;
         SetMapModeFormCurrentPositioningSystem();
      }

      private void BarButtonItemSwitchView_ItemClick(object sender, ItemClickEventArgs e)
      {
         SwitchToNextView();
      }

      private void BarButtonItemTotalStation_ItemClick(object sender, ItemClickEventArgs e)
      {
         var totalStationSetupForm = new TotalStationSetupForm();
         // The setups property is cast to the concrete list type the setup form expects; any other
         // runtime type makes the cast throw.
         totalStationSetupForm.LoadData(_project, (TotalStationSetupList)_project.TotalStationSetups);
         if (totalStationSetupForm.ShowDialog() == DialogResult.OK)
         {
            _project.TotalStationSetups = totalStationSetupForm.TotalStationSetups;
            // The new setups are already assigned to the project before the write, so a failed
            // write is logged and shown but the in-memory change remains.
            if (!_project.WriteTotalStationSetups(out var error))
            {
               Logger.WriteLog(LogLevelEnum.Error, error);
               MessageBox.Show(error, "Total station setups", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
         }
      }

      private void BarButtonItemCreateCombinedFilesCurrentSwath_ItemClick(object sender, ItemClickEventArgs e)
      {
         CreateCombinedData(_project.ProjectStatus.Swath);
      }

      private void BarButtonItemCombineSwaths_ItemClick(object sender, ItemClickEventArgs e)
      {
         ((BarButtonItemLink)e.Link).ShowPopup();
      }

      private void BackstageViewButtonClose_ItemClick(object sender, BackstageViewItemEventArgs e)
      {
         Close();
      }

      private void BarButtonItemTimeZero_ItemClick(object sender, ItemClickEventArgs e)
      {
         ShowTraceDialog();
      }

      private void BarButtonItemUpgradeFirmware_ItemClick(object sender, ItemClickEventArgs e)
      {
         SetActiveView(MainViewEnum.UpgradeFirmware);
      }

      private void BarButtonItemUpdateFPGA_ItemClick(object sender, ItemClickEventArgs e)
      {
         SetActiveView(MainViewEnum.UpgradeFPGA);
      }

      /// <summary>
      /// After deletion, the open swath is closed only if its number is among the deleted swaths; a
      /// null deleted list means nothing needs closing.
      /// </summary>
      private void BarButtonItemDeleteSwath_ItemClick(object sender, ItemClickEventArgs e)
      {
         var deleteSwathForm = new DeleteSwathForm();
         deleteSwathForm.LoadData(_project);
         if (deleteSwathForm.ShowDialog() == DialogResult.OK)
         {
            if (deleteSwathForm.DeletedSwaths != null)
            {
               if (deleteSwathForm.DeletedSwaths.Any(o => o.SwathNumber == _project.ProjectStatus.Swath))
               {
                  CloseSwath();
               }
            }
         }
      }

      private void BarButtonItemOpenSwath_ItemClick(object sender, ItemClickEventArgs e)
      {
         try
         {
            ((BarButtonItemLink)e.Link).ShowPopup();
         }
         catch (Exception ex)
         {
            Logger.WriteLog(LogLevelEnum.Error, "Error when opening swath list:" + ex.Message, ex);
            MessageBox.Show("Error when opening swath list:" + ex.Message, "Swath list error", MessageBoxButtons.OK, MessageBoxIcon.Error);
         }
      }

      /// <summary>
      /// Sizes the swath list popup to reach from the centre panel's screen position down to 50
      /// pixels above the screen bottom, also subtracting the form's Top.
      /// </summary>
      private void PopupControlContainerSwathList_BeforePopup(object sender, CancelEventArgs e)
      {
         var screen = Screen.FromControl(this);
         var popup = (PopupControlContainer)sender;
         var point = popup.PointToScreen(panelCenter.Location);
         // Example: screen height 1080, panel point Y 200 and form Top 0 give 1080 - 250 = 830. A
         // result of 100 or less leaves the popup height unchanged.
         var height = screen.Bounds.Height - (point.Y + 50 + Top);
         if (popup.Height != height)
         {
            if (height > 100)
            {
               popup.Height = height;
            }
         }
      }

      private void PopupControlContainerSwathList_Popup(object sender, EventArgs e)
      {
         // A null swath result leaves the previous data source in place instead of emptying the
         // list.
         var swaths = _project.GetSwaths();
         if (swaths != null)
         {
            listBoxControlSwath.DataSource = swaths;
         }
      }

      private void BarButtonItemCombineAllSwaths_ItemClick(object sender, ItemClickEventArgs e)
      {
         CreateCombinedData();
      }

      private void BarButtonItemMarker_ItemClick(object sender, ItemClickEventArgs e)
      {
         AddMarkerAtCurrentSwathPosition();
      }

      /// <summary>
      /// Runs after the backstage view is hidden: saves preferences, applies them to the project,
      /// manager, views, GPS filter and velocity constant, and persists the channel and wheel
      /// configurations.
      /// </summary>
      private void RibbonControlMain_AfterApplicationButtonContentControlHidden(object sender, EventArgs e)
      {
         ((PreferencesControl)backstageViewClientControl1.Controls[0]).SaveData();
         ReadAndAssignDefaultProjectProperties();
         // Measurement settings and receiver mode are pushed to the manager only while no swath
         // exists, so a project that already holds recorded swaths keeps the settings it was
         // measured with.
         if (_raptorManager != null && !_project.DoesAnySwathExist)
         {
            _raptorManager.SetMeasureSettingsToUse(Settings.Default.MissedTracesInRowBeforeWarning, Settings.Default.MaxiumDistanceDiffBetweenWheelAndGps, Settings.Default.SoilVelocity);
            _raptorManager.ReceiverMode = (ReceiverConfigurationModeEnum)Settings.Default.ReceiverMode;
         }

         _positioningSystemStatus?.NewData();
         _overView?.RefreshContent();
         _measureControlsForSidePanel?.RefreshContent();
         // Turns the per-level boolean filter into the set of indices that are true; for example
         // [false, true, true, false] becomes {1, 2}.
         GpsManager.ApprovedFixQualityLevels = Settings.Default.DefaultGpsFixFilter.Select((o, index) => new { Val = o, Index = index }).Where(o => o.Val).Select(o => o.Index).ToHashSet();
         Constants.VelocityGroundInMeterPerSecond = Settings.Default.SoilVelocity;

         if (_mapViewControl != null)
         {
            // The map provider is changed only in GPS coordinate mode and only when it differs
            // from the saved preference.
            if ((int)_mapViewControl.MapProvider != Settings.Default.MapProvider && _mapViewControl.MapMode == CoordinateSystemEnum.GPSCoordinates)
            {
               _mapViewControl.MapProvider = (MapProviderEnum)Settings.Default.MapProvider;
            }
         }

         // Save errors for the channel and wheel configurations are discarded.
         Helper.SaveChannelConfigurations(null, CoreService.DefinedChannelConfigurations, out _);
         Helper.SaveWheelConfigurations(null, CoreService.DefinedWheels, out _);
      }

      private void ZoomTrackBarControlContrast_EditValueChanged(object sender, EventArgs e)
      {
         _channelViewControl?.ApplyContrast(Convert.ToInt32(zoomTrackBarControlContrast.EditValue));
      }

      private void ZoomTrackBarControlTimeGain_EditValueChanged(object sender, EventArgs e)
      {
         _channelViewControl?.ApplyTimeGainExponential(Convert.ToInt32(zoomTrackBarControlTimeGain.EditValue));
      }

      private void BarButtonItemViewProjectProperties_ItemClick(object sender, ItemClickEventArgs e)
      {
         SetActiveView(MainViewEnum.None);
      }

      private void MainForm_Layout(object sender, LayoutEventArgs e)
      {
         // The layout log line is written only when the debug logging flags include layout
         // changes.
         if (_debugLogLevel.HasFlag(DebugLoggingLevelsEnum.ShowLayoutChanges))
         {
            Logger.WriteLog(LogLevelEnum.Debug, "Layout event triggered");
         }

         PerformLayout();
         UpdateSidePanel();
      }

      /// <summary>
      /// When a project is loaded and developer mode is off, fills the ribbon panel to the right of
      /// its last group with red. Example: last group right edge 600, panel width 900 and height
      /// 100 give a rectangle at x 600 that is 300 wide and 97 high, the 3 pixel offset keeping the
      /// bottom edge clear.
      /// </summary>
      private void RibbonControlMain_Paint(object sender, PaintEventArgs e)
      {
         if (_project != null)
         {
            if (!_project.DeveloperMode)
            {
               var ribbon = sender as RibbonControl;
               var panelInfo = ribbon.ViewInfo.Panel;
               if (panelInfo.Groups.Count > 0)
               {
                  int x = panelInfo.Groups[ribbon.ViewInfo.Panel.Groups.Count - 1].Bounds.Right;
                  const int offset = 3;
                  var rect = new System.Drawing.Rectangle(x, panelInfo.Bounds.Y, panelInfo.Bounds.Width - x, panelInfo.Bounds.Height - offset);
                  using var br = new SolidBrush(Color.Red);
                  e.Graphics.FillRectangle(br, rect);
               }
            }
         }
      }

      /// <summary>
      /// The timer is disabled while a tick is processed so that a slow tick cannot overlap the
      /// next one, which would otherwise be raised on another thread pool thread.
      /// </summary>
      private void UpdateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
      {
         try
         {
            _updateTimer.Enabled = false;
            ++_timerTicksOccuredForStatusReading;
            // Status is read only on every Nth tick, where N is the constant; if it were 10, ticks
            // 10, 20 and so on do the work, and the counter is reset to 0 after each reading.
            if ((_timerTicksOccuredForStatusReading % Constants.TimerTicksBetweenStatusReadingRequests) == 0)
            {
               // Temperatures are checked and written only when a project directory is set.
               if (_project.ProjectDirectory != null)
               {
                  _project.CheckAndWriteTemperatureForReceiversAsync().ForgetTaskResultButNotExceptions();
                  if (_channelViewControl != null)
                  {
                     for (int i = 0; i < _project.Receivers.Count; i++)
                     {
                        // A temperature of zero or below is treated as not yet read and leaves
                        // that receiver's channel label unchanged; the text goes on the receiver's
                        // first channel.
                        if (_project.Receivers[i].Status.TemperatureCelsius > 0)
                        {
                           _channelViewControl.SetChannelInfoText(_project.Receivers[i].GetChannelIndex(0), $"{_project.Receivers[i].Status.TemperatureCelsius}°");
                        }
                     }

                     _channelViewControl.RefreshView(ChannelViewControl.RefreshEnum.RefreshSelector);
                  }
               }

               PrintBatteryLevelForMasterReceiver();
               _timerTicksOccuredForStatusReading = 0;
            }

            _updateTimer.Enabled = true;
         }
         catch (Exception exception)
         {
            Logger.WriteLog(LogLevelEnum.Error, "Error when keep alive signal was sent.", exception);
         }
      }
      private void ButtonTestMode_Click(object sender, EventArgs e)
      {
      }

      private void PanelCenter_Resize(object sender, EventArgs e)
      {
         PerformLayoutCalculations();
      }

      /// <summary>
      /// Gives the measure controls all vertical space below the lowest visible sibling control.
      /// Example: client height 500 and lowest sibling bottom 320 give a height of 180.
      /// </summary>
      private void ControlContainer1_Layout(object sender, LayoutEventArgs e)
      {
         if (_measureControlsForSidePanel != null)
         {
            int lastBottom = 0;
            foreach (Control control in controlContainer1.Controls)
            {
               if (control.Visible && control != _measureControlsForSidePanel && control.Bottom > lastBottom)
               {
                  lastBottom = control.Bottom;
               }
            }

            if (lastBottom > 0 && lastBottom != controlContainer1.ClientSize.Height)
            {
               _measureControlsForSidePanel.Height = controlContainer1.ClientSize.Height - lastBottom;
            }
            else if (lastBottom == 0 && controlContainer1.ClientSize.Height != _measureControlsForSidePanel.Height)
            {
               _measureControlsForSidePanel.Height = controlContainer1.ClientSize.Height;
            }
         }
      }

      private void RibbonControlMain_ApplicationButtonClick(object sender, EventArgs e)
      {
         // The channel list in the application menu is loaded only when the application is not
         // limited to combined files.
         if (Helper.ApplicationMode != ApplicationModeEnum.OnlyForCombinedFiles)
         {
            channelListControl1.LoadData(_project);
         }
      }

      private void BackstageViewButtonUpgradeFirmware_ItemClick(object sender, BackstageViewItemEventArgs e)
      {
         ribbonControlMain.HideApplicationButtonContentControl();
         SetActiveView(MainViewEnum.UpgradeFirmware);
      }

      private void BackstageViewButtonUpgradeFpga_ItemClick(object sender, BackstageViewItemEventArgs e)
      {
         ribbonControlMain.HideApplicationButtonContentControl();
         SetActiveView(MainViewEnum.UpgradeFPGA);
      }

      private void BackstageViewTabSwathList_SelectedChanged(object sender, BackstageViewItemEventArgs e)
      {
         var tabForSwathList = (BackstageViewTabItem)sender;
         InitializeAndLoadSwathListInFileMenu(tabForSwathList);
      }

      private void BackstageViewControl1_Showing(object sender, EventArgs e)
      {
         InitializeAndLoadSwathListInFileMenu(backstageViewControl1.SelectedTab);
      }

      /// <summary>
      /// While a measurement is ongoing, mouse-downs inside ribbon group areas are marked handled,
      /// so ribbon commands cannot be clicked during recording.
      /// </summary>
      private void RibbonControlMain_MouseDown(object sender, MouseEventArgs e)
      {
         var ribbon = sender as RibbonControl;
         var hitInfo = ribbon.CalcHitInfo(e.Location);
         if (hitInfo.HitTest == RibbonHitTest.GroupClientRectangle)
         {
            if (_project.ProjectStatus.MeasureOngoing)
            {
               var mouseArgs = DXMouseEventArgs.GetMouseArgs(e);
               mouseArgs.Handled = true;
            }
         }
      }

      private void GpsInternalStateControl_Click(object sender, EventArgs e)
      {
         // The GPS status form is not opened while a measurement is ongoing.
         if (!_project.ProjectStatus.MeasureOngoing)
         {
            ShowGpsStatusForm();
         }
      }

      private void GpsStatusDialog_FormClosed(object sender, FormClosedEventArgs e)
      {
         _gpsStatusDialog = null;
      }

      /// <summary>
      /// Refreshes the channel selector on every change. A non-OK status aborts any running
      /// measurement unless a stop is already pending, and for the first array it marks the master
      /// receiver's battery as lost.
      /// </summary>
      private void Project_ArrayStatusChanged(int arrayIndex, ArrayStatusEnum obj)
      {
         _channelViewControl?.RefreshView(ChannelViewControl.RefreshEnum.RefreshSelector);

         if (obj != ArrayStatusEnum.Ok && !_stopMeasurePending)
         {
            if (_project.ProjectStatus.MeasureOngoing)
            {
               Logger.WriteLog(LogLevelEnum.Warning, $"Array has errors and the measure is aborted. Array status:{obj}");
               _raptorManager.StopMeasureAsync(true).ForgetTaskResultButNotExceptions();
               XtraMessageBox.Show($"Connected array has errors! Measure aborted! Check array and restart measure! Reported error:{obj}", "Array error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (arrayIndex == 0)
            {
               // Bounds checks on the master index prevent an out-of-range access; the battery is
               // only zeroed when it still shows a value and the receiver is not preparing, so an
               // already-cleared level is not reported again.
               if (_project.Receivers.ArrayInformation[arrayIndex].MasterReceiverIndex >= 0
                   && _project.Receivers.Count > _project.Receivers.ArrayInformation[arrayIndex].MasterReceiverIndex
                   && _project.Receivers[_project.Receivers.ArrayInformation[arrayIndex].MasterReceiverIndex].Status.BatteryLevel > 0
                   && _project.Receivers[_project.Receivers.ArrayInformation[arrayIndex].MasterReceiverIndex].Status.ConnectionStatus != ChannelStatusEnum.Preparing)
               {
                  _project.Receivers[_project.Receivers.ArrayInformation[arrayIndex].MasterReceiverIndex].Status.BatteryLevel = 0;
                  PrintBatteryLevelForMasterReceiver();
               }
            }
         }
         else if (arrayIndex == 0)
         {
            PrintBatteryLevelForMasterReceiver();
         }
      }

      /// <summary>
      /// Only a positioning system change is handled here: the map is cleared and its mode set
      /// again, since existing items belong to the old system, and the side panel is rebuilt.
      /// </summary>
      private void Project_PropertyChangedEvent(string propertyName)
      {
         switch (propertyName)
         {
            case "PositioningSystem":
               if (_mapViewControl != null)
               {
                  _mapViewControl.Clear(MapViewControl.MapItemTypeEnum.All);
                  SetMapModeFormCurrentPositioningSystem();
               }

               UpdateSidePanel();
               break;
         }
      }

      private void ProjectStatus_ValueChangedEvent(StatusValueTypeEnum valueType, int value)
      {
         switch (valueType)
         {
            case StatusValueTypeEnum.Swath:
               // Swath number 0 means no swath is open and is shown as dashes.
               if (value == 0)
               {
                  barStaticItemSwathNumber.Caption = $"Swath:--";
               }
               else
               {
                  barStaticItemSwathNumber.Caption = $"Swath:{value}";
               }

               break;
         }
      }

      /// <summary>
      /// Updates captions and status for the new directory, opens the receiver list when a project
      /// with receivers has arrays that are not OK, and clears the position text when no project is
      /// open.
      /// </summary>
      private void Project_ProjectDirectoryChangedEvent()
      {
         barStaticItemProjectName.Caption = _project.ProjectDirectory;
         statusBarControl1.RefreshDataFromProject();

         if (_project.ProjectDirectory == null)
         {
            barButtonItemTotalStation.Visibility = BarItemVisibility.Never;
         }

         if (_project.Receivers.Count > 0 && !string.IsNullOrEmpty(_project.ProjectDirectory) && !_project.Receivers.ArrayInformation.AreAllArraysOk)
         {
            ShowReceiverList(_project.Receivers.ArrayInformation.GetStatusForAllArrays());
         }

         if (string.IsNullOrEmpty(_project.ProjectDirectory))
         {
            SetBarItemText(barStaticItemCurrentPosition, "");
         }
      }

      /// <summary>
      /// Records issues raised by the receiver manager: timeout counts go to a label, position
      /// differences to the log, and total station messages to the log list box; the other issue
      /// types are ignored.
      /// </summary>
      private void RaptorManager_IssueEvent(object sender, IssueInfo e)
      {
         switch (e.IssueType)
         {
            case IssueInfo.IssueTypeEnum.ArqTimeout:
               SetControlText(labelControlTimeoutsValue, e.IssueValue.ToString());
               break;
            case IssueInfo.IssueTypeEnum.PositionDiff:
               Logger.WriteLog(LogLevelEnum.Warning, "Position diff too much");
               break;
            case IssueInfo.IssueTypeEnum.MediaCoreIssue:
            case IssueInfo.IssueTypeEnum.RouteMissing:
            case IssueInfo.IssueTypeEnum.GpsIssue:
               break;
            case IssueInfo.IssueTypeEnum.TotalStationIssue:
               if (!string.IsNullOrEmpty(e.Message))
               {
                  if (listBoxControlLogMessages.InvokeRequired)
                  {
                     // The message is added on the list box's UI thread, scrolled into view, and
                     // the oldest entry is removed once more than 100 entries are held.
                     listBoxControlLogMessages.BeginInvoke(new System.Action(() =>
                    {
                       listBoxControlLogMessages.Items.Add(e.Message);
                       listBoxControlLogMessages.MakeItemVisible(listBoxControlLogMessages.Items.Count - 1);
                       if (listBoxControlLogMessages.Items.Count > 100)
                       {
                          listBoxControlLogMessages.Items.RemoveAt(0);
                       }
                    }));
                     return;
                  }
               }
               break;
         }
      }

      private void MapViewControl_MeasureStartEnableChanged(bool obj)
      {
         _project.CanMeasureStart = obj;
      }

      /// <summary>
      /// Carries out side panel requests; a close request depends on what the close button
      /// currently stands for: the view, the swath or the whole project.
      /// </summary>
      private void MeasureControlsForSidePanel_ActionRequestedEvent(object sender, ActionTypeEnum e)
      {
         switch (e)
         {
            case ActionTypeEnum.AddMarker:
               AddMarkerAtCurrentSwathPosition();
               break;
            case ActionTypeEnum.Close:
               switch (((MeasureControls)sender).CloseButtonFunction)
               {
                  case CloseButtonFunctionEnum.CloseCurrentView:
                     ShowSwathInfoControl(false, 0);
                     SetActiveView(MainViewEnum.None);

                     // Closing a view falls back to project selection tools when no project
                     // directory is set, otherwise to project overview tools.
                     if (string.IsNullOrEmpty(_project.ProjectDirectory))
                     {
                        SetTools(ToolTypeEnum.SelectProjectTools);
                     }
                     else
                     {
                        SetTools(ToolTypeEnum.ProjectOverviewTools);
                     }
                     break;
                  case CloseButtonFunctionEnum.CloseSwath:
                     ShowSwathInfoControl(false, 0);
                     SetActiveView(MainViewEnum.None);
                     SetTools(ToolTypeEnum.ProjectOverviewTools);
                     break;
                  case CloseButtonFunctionEnum.CloseProject:
                     if (_project.ProjectStatus.MeasureOngoing)
                     {
                        // An ongoing measurement is closed with the soil velocity converted to
                        // meters per microsecond before the project directory is cleared.
                        _project.CloseMeasure(CoreService.SoilVelicityAsMetersPerMicrosecond(Settings.Default.SoilVelocity), true);
                     }

                     _project.SetProjectDirectory(null);
                     SetActiveView(MainViewEnum.None);
                     SetTools(ToolTypeEnum.SelectProjectTools);
                     break;
               }

               break;
            case ActionTypeEnum.SurfaceFeatures:
               // Switches to the map view first if needed, because the new map object tool is
               // started on the map view control.
               if (_currentViewType != MainViewEnum.MapView)
               {
                  SetActiveView(MainViewEnum.MapView);
               }
               _mapViewControl.StartNewMapObjectTool();
               break;
            case ActionTypeEnum.SwitchView:
               SwitchToNextView();
               break;
         }
      }

      #endregion EventHandlers
   }
}
