using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using QuadaLor.Core;
using RaptorData;
using Talon.DialogBoxes;
using Xunit;
using static Talon.Tests.App.WindowPump;

namespace Talon.Tests.App
{
    /// <summary>
    /// Jobs on the radar array from the main window: the contrast and gain form, the receiver list.
    /// </summary>
    public class RadarJobsTests
    {
        private class LevelOwner : ILevelAdjustmentOwner
        {
            public readonly List<(LevelAdjustmentTypeEnum, int)> Changes = new List<(LevelAdjustmentTypeEnum, int)>();
            public event Action<bool> LevelAdjustmentNeededEvent;
            public int GetCurrentLevel(LevelAdjustmentTypeEnum type) => 0;
            public void LevelsChanged(LevelAdjustmentTypeEnum type, int newValue) => Changes.Add((type, newValue));
            public void SendKeyUp(KeyEventArgs e) { }
        }

        /// <summary>
        /// The status bar's level control opens the form for an owner whose levels were never set
        /// (0, below the linear gain's minimum of 1); the sliders then report their moves.
        /// </summary>
        [Fact]
        public void LevelsForm_LevelsNeverSet_OpensAndReportsSliderMoves()
        {
            var owner = new LevelOwner();
            using (var form = new RadargramFilterForm(owner))
            {
                // As LevelAdjustmentControl joins them.
                form.LevelChanged += owner.LevelsChanged;
                form.Show();
                for (int i = 0; i < 20; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                var contrast = All(form).OfType<Talon.Controls.Slider>().Single(o => o.Name == "sliderContrast");
                var linear = All(form).OfType<Talon.Controls.Slider>().Single(o => o.Name == "sliderTimeGainLinear");
                Assert.Equal(1, linear.Value);
                contrast.EditValue = 60;
                Assert.Equal((LevelAdjustmentTypeEnum.Contrast, 60), owner.Changes.Single());
            }
        }

        /// <summary>
        /// The receiver list (measure panel's Receivers button) shows one row per receiver of the project.
        /// </summary>
        [Fact]
        public void ReceiverList_FromMainWindow_ShowsTheProjectsReceivers()
        {
            // A container of its own: the project singleton of the other tests' windows keeps their
            // controls' subscriptions after they closed.
            var container = new ProgramContainer();
            var services = container.Services;
            var project = (ProjectInfo)services.GetRequiredService<IProject>();

            try
            {
                using (var form = services.GetRequiredService<MainForm>())
                {
                    // Shown and pumped until its start-up has run and the start screen is up.
                    form.Show();
                    var deadline = DateTime.Now.AddSeconds(60);
                    while (!All(form).OfType<Talon.Controls.NewOrContinueProjectControl>().Any(o => o.Visible) && DateTime.Now < deadline)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    foreach (var address in new[] { "127.10.1.44", "127.10.1.45" })
                        project.Receivers.Add(ProjectInfo.CreateReceiver(new IPEndPoint(IPAddress.Parse(address), 1365)));
                    project.Receivers.ArrayInformation.Count = 1;
                    var commandRequested = typeof(MainForm).GetMethod("MainForm_MeasurePanelCommandRequested", BindingFlags.NonPublic | BindingFlags.Instance);
                    commandRequested.Invoke(form, new object[] { project, ApplicationCommandEnum.ReceiverList, null });
                    Application.DoEvents();
                    var listForm = Application.OpenForms.OfType<ReceiverListForm>().Single();
                    var rows = (BindingList<global::CommonControls.ReceiverViewInfo>)typeof(MainForm).GetField("_receiverViewList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    Assert.Equal(new[] { "127.10.1.44", "127.10.1.45" }, rows.Select(o => o.Receiver.IpEndPoint.Address.ToString()));
                    listForm.Close();
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                container.Dispose();
            }
        }
    }
}
