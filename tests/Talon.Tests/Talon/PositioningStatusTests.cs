/*
 * Checks the positioning status through a container of its own, the shared Settings.Default and
 * the static GPS and total-station managers, reading what the start check, the status service and
 * a status label report. The GPS test builds a project whose GPS arrives through a connected
 * master receiver, feeds it one GGA sentence, then narrows the accepted fix levels through the
 * Preferences control and feeds the same sentence again. The fix filter it changes is restored and
 * saved in finally, and the container disposed there, so later tests start from the earlier
 * filter. The total-station test feeds position lines and then switches the coordinate
 * orientation, checking the label text after each switch.
 */
using System;
using System.Linq;
using System.Net;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using QuadaLor.Core;
using RaptorData;
using Talon.Controls;
using Talon.Properties;
using Xunit;
using GpsManager = ReceiverManager.GpsManager;
using TotalStationManager = ReceiverManager.TotalStationManager;

namespace Talon.Tests.App
{
    /// <summary>
    /// The positioning status that the main window's start check and status bar read, for GPS
    /// through the master receiver.
    /// </summary>
    public class PositioningStatusTests
    {
        // Fix 4 (RTK), 12 satellites.
        private const string Gga = "$GNGGA,123519.00,4807.038,S,01131.000,W,4,12,0.9,545.4,M,46.9,M,,*76";

        [Fact]
        public void GpsThroughConnectedMaster_FreshFix_IsOkUntilItsLevelIsUntickedInPreferences()
        {
            // A new container rather than the shared one, because this test disposes it in
            // finally.
            var container = new ProgramContainer();
            var services = container.Services;
            var settings = Settings.Default;
            // Kept so the finally block can put the filter back after both this test and the
            // Preferences step have changed it.
            var oldFilter = settings.DefaultGpsFixFilter;
            try
            {
                // Slot 0 unused, levels 1 to 5 accepted.
                settings.DefaultGpsFixFilter = Enumerable.Range(0, 9).Select(o => o >= 1 && o <= 5).ToArray();
                // Cast to the concrete ProjectInfo for the receiver list and status members set
                // below.
                var project = (ProjectInfo)services.GetRequiredService<IProject>();
                var positioning = services.GetRequiredService<IPositioningSystemService>();

                // A connected master receiver whose internal GPS is OK relays the GGA sentences.
                var master = ProjectInfo.CreateReceiver(new IPEndPoint(IPAddress.Parse("127.10.1.44"), 1365));
                master.Status.ConnectionStatus = ChannelStatusEnum.Connected;
                project.Receivers.Add(master);
                // One array whose master index 0 points at the receiver just added.
                project.Receivers.ArrayInformation.Count = 1;
                project.Receivers.ArrayInformation[0].MasterReceiverIndex = 0;
                project.GpsConnectionMethod = GpsConnectionMethodEnum.MasterReceiver;
                project.ProjectStatus.InternalGpsState = InternalGpsStateEnum.Ok;
                // A total station project before it: the GPS project is applied with the master's GPS already OK.
                project.PositioningSystem = PositioningSystemEnum.TotalStation;
                project.PositioningSystem = PositioningSystemEnum.GPS;
                // The sentence is sent with CR LF after it, ending it as a received line.
                GpsManager.AddReceivedStringAndInterpret(Gga + "\r\n");

                Assert.Equal(PositioningSystemStatusEnum.Ok, positioning.Status);
                // The start check's error text is passed as the assertion message, so a failure
                // shows why the check refused.
                var startCheck = MainForm.IsPositioningSystemOk();
                Assert.False(startCheck.IsError, startCheck.Error);

                // Level 4 unticked in Preferences and saved, as closing the menu saves it.
                using (var preferences = new PreferencesControl { ShowWindowSettings = false })
                {
                    preferences.LoadData();
                    // The edited values sit in the control's private field "p" and are reached by
                    // reflection, so the field and property names must match the control's own.
                    var values = typeof(PreferencesControl).GetField("p", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(preferences);
                    var levels = values.GetType().GetProperty("GpsLevels").GetValue(values);
                    // Level 4 is the fix level of the sentence, so unticking it is what makes the
                    // next sentence fail the filter.
                    levels.GetType().GetProperty("Level4").SetValue(levels, false);
                    preferences.SaveData();
                }
                // The same sentence is sent again so the status is worked out against the filter
                // that SaveData stored.
                GpsManager.AddReceivedStringAndInterpret(Gga + "\r\n");

                // Passing false asks for the detailed status, which names the rejected fix level,
                // while Status below gives the coarser Warning.
                Assert.Equal(PositioningSystemStatusEnum.WrongFixLevel, positioning.GetCurrentStatus(false));
                Assert.Equal(PositioningSystemStatusEnum.Warning, positioning.Status);
            }
            finally
            {
                settings.DefaultGpsFixFilter = oldFilter;
                settings.Save();
                container.Dispose();
            }
        }

        [Fact]
        public void TotalStationStatus_PositionsReceived_ShowOkOrLeftHandSystem()
        {
            // The control is built before any position arrives, and it is its label that is read
            // after each orientation change.
            using (var control = new TotalStationStatusControl(null))
            {
                // A full position (lines 37 to 39), then a left-handed setup and a right-handed one.
                foreach (var line in new[] { "37 6543210.123", "38 1234567.890", "39 12.345" })
                    TotalStationManager.InterpretPositionString(TotalStationOutputFormatEnum.LeicaPseudoNmea, line, out _);
                // Find with true searches nested controls too, and Single fails the test unless
                // exactly one control has that name.
                var status = control.Controls.Find("labelControlStatus", true).Single();
                TotalStationManager.SetCoordinateOrientation(CoordinateOrientationForTotalStationEnum.LeftHanded);
                Assert.Equal("Left hand system", status.Text);
                TotalStationManager.SetCoordinateOrientation(CoordinateOrientationForTotalStationEnum.RightHanded);
                Assert.Equal("OK", status.Text);
                control.Close();
            }
        }
    }
}
