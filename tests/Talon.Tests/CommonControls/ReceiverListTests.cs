/*
 * Each test builds a ReceiverInfo on the loopback endpoint, wraps it in a ReceiverViewInfo and
 * checks what the receiver list would show: the name, the firmware text, the clock column, the
 * array letter and the channel setting. Two tests build a real ReceiversListVerticalControl and
 * reach its private grid view, toggle switch and mouse handler by reflection, so renaming those
 * members breaks the tests. Every test makes its own receiver and control, so no test depends on
 * another's state or order.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using CommonControls;
using QuadaLor.Core;
using RaptorData;
using Xunit;

namespace Talon.Tests.CommonControls
{
    /// <summary>
    /// How the receiver list shows a receiver: the rows of ReceiversListVerticalControl are
    /// ReceiverViewInfo objects around the project's ReceiverInfo.
    /// </summary>
    public class ReceiverListTests
    {
        /// <summary>
        /// Only Name is set here, so any difference in what is shown comes from the one property
        /// each test sets after this call.
        /// </summary>
        private static ReceiverInfo NewReceiver(string name) => new ReceiverInfo(new IPEndPoint(IPAddress.Loopback, 1365)) { Name = name };

        /// <summary>
        /// Only the Right and Left roles add a suffix; a Centre receiver keeps its bare name.
        /// </summary>
        [Theory]
        [InlineData(ReceiverRoleEnum.Right, "R1 (Rightmost)")]
        [InlineData(ReceiverRoleEnum.Left, "R1 (Leftmost)")]
        [InlineData(ReceiverRoleEnum.Centre, "R1")]
        public void Name_MarksTheOutermostReceivers(ReceiverRoleEnum role, string expected)
        {
            var receiver = NewReceiver("R1");
            receiver.ReceiverRole = role;

            Assert.Equal(expected, new ReceiverViewInfo(receiver).Name);
        }

        /// <summary>
        /// The upper six hex digits read as 501.023; a nonzero last byte, as 05 in 0x50102305, adds
        /// "(05β)". The third firmware value is expected to show only its low four hex digits.
        /// </summary>
        [Theory]
        [InlineData(0x50102300u, "501.023")]
        [InlineData(0x50102305u, "501.023(05β)")]
        [InlineData(0x0109F004u, "F004")]
        public void Firmware_IsShownInTheFormatOfItsGeneration(uint firmware, string expected)
        {
            var receiver = NewReceiver("R1");
            receiver.FirmwareVersion = firmware;

            Assert.Equal(expected, new ReceiverViewInfo(receiver).FirmwareVersionAsString);
        }

        /// <summary>
        /// The FPGA and ADC init errors are expected to give the same text, and NO_ERROR gives
        /// null, so the cell stays empty.
        /// </summary>
        [Theory]
        [InlineData(ReceiverFailureEnum.ERROR_FPGA_INIT, "FPGA fail")]
        [InlineData(ReceiverFailureEnum.ERROR_ADC_INIT, "FPGA fail")]
        [InlineData(ReceiverFailureEnum.NO_ERROR, null)]
        public void FpgaClockColumn_IsFilledOnlyForClockFailures(ReceiverFailureEnum failure, string expected)
        {
            var receiver = NewReceiver("R1");
            receiver.Failure = failure;

            Assert.Equal(expected, new ReceiverViewInfo(receiver).ClockFpgaStateOk);
        }

        /// <summary>
        /// Index 2 gives 'C', so the letter counts from 'A' at index 0.
        /// </summary>
        [Fact]
        public void ArrayLetter_FollowsTheArrayIndex()
        {
            var receiver = NewReceiver("R1");
            receiver.ArrayIndex = 2;

            Assert.Equal('C', new ReceiverViewInfo(receiver).ArrayIdentifier);
        }

        [Fact]
        public void AdvancedSwitch_ShowsTheAdvancedColumnsAfterStateInTheirOrderAndHidesThem()
        {
            using var control = new ReceiversListVerticalControl();
            control.SetReceiversToShow(new BindingList<ReceiverViewInfo> { new ReceiverViewInfo(NewReceiver("R1")), new ReceiverViewInfo(NewReceiver("R2")) }, null);
            // This reads a private instance field by its name, so it depends on the designer's
            // field names.
            T Field<T>(string name) => (T)typeof(ReceiversListVerticalControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(control);
            var grid = Field<DevExpress.XtraGrid.Views.Grid.GridView>("gridView1");
            var advanced = new[] { "ConnectionState", "IpAddress", "AntennaID", "AntennaModel", "FPGAversion", "ClockFpgaStateOk", "Info", "Runs", "Samples", "Stacks", "AutoStacks" };

            Field<DevExpress.XtraEditors.ToggleSwitch>("toggleSwitchAdvanced").IsOn = true;
            var shown = grid.VisibleColumns.Select(o => o.FieldName).ToList();
            // Where keeps the grid's order, so this checks both which advanced columns are shown
            // and that they appear in the listed order.
            Assert.Equal(advanced, shown.Where(advanced.Contains));
            Assert.All(advanced, o => Assert.True(shown.IndexOf(o) > shown.IndexOf("State")));

            Field<DevExpress.XtraEditors.ToggleSwitch>("toggleSwitchAdvanced").IsOn = false;
            shown = grid.VisibleColumns.Select(o => o.FieldName).ToList();
            Assert.DoesNotContain(shown, o => advanced.Contains(o));
            Assert.Contains("Name", shown);
        }

        [Fact]
        public void ClickOnTheHeaderCornerWithoutAColumn_IsIgnored()
        {
            using var control = new ReceiversListVerticalControl { Size = new System.Drawing.Size(600, 300) };
            control.SetReceiversToShow(new BindingList<ReceiverViewInfo> { new ReceiverViewInfo(NewReceiver("R1")) }, null);
            control.CreateControl();
            // The handler is private, so reflection is the only way to call it directly.
            var mouseUp = typeof(ReceiversListVerticalControl).GetMethod("GridView1_MouseUp", BindingFlags.NonPublic | BindingFlags.Instance);

            // The sender is null and the point (2, 2) lies in the header corner, where no column
            // is. The test passes as long as Invoke throws nothing.
            mouseUp.Invoke(control, new object[] { null, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.Left, 1, 2, 2, 0) });
        }

        [Fact]
        public void InternChannelSetting_WritesTheReceiverAndNotifiesOnlyOnAChange()
        {
            var receiver = NewReceiver("R1");
            var view = new ReceiverViewInfo(receiver);
            var changed = new List<string>();
            view.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // The second, equal assignment must not raise PropertyChanged again. Both must be
            // written to the receiver as 255.
            view.InternChannelSetting = ReceiverViewInfo.InternChannelEnum.Both;
            view.InternChannelSetting = ReceiverViewInfo.InternChannelEnum.Both;

            Assert.Equal(255, receiver.InternalChannelSetting);
            Assert.Single(changed);
        }
    }
}
