using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using Microsoft.Extensions.DependencyInjection;
using QuadaLor.Core;
using RaptorData;
using Talon.Controls;
using Talon.DialogBoxes;
using Talon.Tests.RaptorData;
using Xunit;
using static Talon.Tests.App.WindowPump;

namespace Talon.Tests.App
{
    /// <summary>
    /// The total station setup form, opened as the side panel's 'Set total station' button opens it
    /// (a modal dialog): reference points set in its grid and saved with its own Save button.
    /// </summary>
    public class TotalStationSetupTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "TotalStationSetupTests_" + Guid.NewGuid().ToString("N"));

        public TotalStationSetupTests() => Directory.CreateDirectory(_root);

        public void Dispose() => Directory.Delete(_root, true);

        private static T Find<T>(Control parent) where T : Control
        {
            return parent.Controls.OfType<T>().FirstOrDefault(o => o.Visible)
                ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(o => o != null);
        }

        /// <summary>
        /// Runs the steps in turn on the UI thread while a modal dialog is shown, each once its
        /// condition holds. A step runs after the timer's tick (posted to the message queue): a tick
        /// does not come again while one is running, and a step may open a modal message box. A step
        /// that throws, or steps not done within a minute, close the dialogs, so none waits for a
        /// user; the error is rethrown by Dispose.
        /// </summary>
        private sealed class DialogSteps : IDisposable
        {
            private readonly System.Windows.Forms.Timer _timer = new System.Windows.Forms.Timer { Interval = 50 };
            private readonly Control _poster = new Control();
            private readonly DateTime _deadline = DateTime.Now.AddSeconds(60);
            private Exception _error;
            private int _next;

            public DialogSteps(params (Func<bool> Ready, Action Act)[] steps)
            {
                _poster.CreateControl();
                _timer.Tick += (s, e) =>
                {
                    if (_next < steps.Length && steps[_next].Ready())
                    {
                        var act = steps[_next++].Act;
                        _poster.BeginInvoke((Action)(() => Run(act)));
                    }
                    else if (_next < steps.Length && DateTime.Now > _deadline)
                        Run(() => throw new TimeoutException($"Step {_next + 1} of {steps.Length} not reached."));
                };
                _timer.Start();
            }

            private void Run(Action act)
            {
                try
                {
                    act();
                }
                catch (Exception exception)
                {
                    _error = _error ?? exception;
                    _next = int.MaxValue;
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(o => o.Modal).Reverse().ToList())
                        form.Close();
                }
            }

            public void Dispose()
            {
                _timer.Dispose();
                _poster.Dispose();
                if (_error != null)
                    throw new Exception("A dialog step failed.", _error);
            }
        }

        private static TotalStationSetupForm SetupForm() => Application.OpenForms.OfType<TotalStationSetupForm>().SingleOrDefault(o => o.Visible);

        /// <summary>A point added to the grid as its new-item row adds one, its cells set through the grid's view.</summary>
        private static void AddPoint(TotalStationSetupForm form, int id, double x, double y, double z)
        {
            var grid = (GridControl)form.Controls.Find("gridControlTieInPoints", true).Single();
            var view = (ColumnView)grid.MainView;
            var rows = (IList)grid.DataSource;
            rows.Add(new TotalStationReferencePoint());
            int row = view.GetRowHandle(rows.Count - 1);
            view.SetRowCellValue(row, "ID", id);
            view.SetRowCellValue(row, "X", x);
            view.SetRowCellValue(row, "Y", y);
            view.SetRowCellValue(row, "Z", z);
        }

        private static void Save(TotalStationSetupForm form) => form.Controls.Find("simpleButtonOK", true).OfType<Button>().Single().PerformClick();

        [Fact]
        public void SetupFromTheSidePanel_SavedWithItsSaveButton_IsWrittenToRefG01AndReadBackWithTheProject()
        {
            var container = new ProgramContainer();
            var settings = Properties.Settings.Default;
            var (oldRoot, oldAuto) = (settings.ProjectRootPath, settings.AutoProposeProjectName);
            try
            {
                var provider = container.Services;
                using (var form = provider.GetRequiredService<MainForm>())
                {
                    // Set after the main window is made (on a first start it upgrades the settings).
                    settings.ProjectRootPath = _root;
                    settings.AutoProposeProjectName = true;
                    // A new total station project accepted on the start screen.
                    form.Show();
                    Pump(() => Find<NewOrContinueProjectControl>(form)).Controls.Find("simpleButtonNewProject", true).OfType<Button>().Single().PerformClick();
                    var newProject = Pump(() => Find<ContainerControlWithConfirmCancel>(form));
                    var entered = (IProject)typeof(MeasurePanelControl).GetField("_project", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Find<MeasurePanelControl>(form));
                    entered.Name = "Site TS";
                    entered.PositioningSystem = PositioningSystemEnum.TotalStation;
                    newProject.Controls.Find("simpleButtonAccept", true).OfType<Button>().Single().PerformClick();
                    var directory = Path.Combine(_root, "Site TS");
                    Assert.Equal(directory, provider.GetRequiredService<IProject>().ProjectDirectory);

                    // The side panel's button opens the setup form; two points, then Save.
                    var setupButton = Pump(() => Find<TotalStationSetupButtonControl>(form));
                    using (new DialogSteps((() => SetupForm() != null, () =>
                    {
                        AddPoint(SetupForm(), 2, 110.25, 205.5, 1.5);
                        AddPoint(SetupForm(), 1, 100, 200, 1);
                        Save(SetupForm());
                    })))
                    {
                        setupButton.Controls.Find("simpleButtonSetupTotalStation", true).OfType<Button>().Single().PerformClick();
                    }

                    Assert.Equal(new[] { "1 100.000000 200.000000 1.000000", "2 110.250000 205.500000 1.500000" },
                        File.ReadAllLines(Path.Combine(directory, "Ref_G01.pos")).Skip(3));
                    Assert.Equal(QuadaLor.Language.Resources.MoveTotalStation_Text, setupButton.Text);

                    // The project opened again from its folder has the setup with its points.
                    var reopened = ProjectTests.NewProject();
                    Assert.True(reopened.SetProjectDirectory(directory, false).IsSuccess);
                    Assert.Equal(new[] { "1 100 200 1", "2 110.25 205.5 1.5" },
                        reopened.TotalStationSetups.Single().Select(o => FormattableString.Invariant($"{o.ID} {o.X} {o.Y} {o.Z}")));
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                container.Dispose();
                settings.ProjectRootPath = oldRoot;
                settings.AutoProposeProjectName = oldAuto;
                settings.Save();
            }
        }

        [Fact]
        public void RefusedSetup_TellsTheUserAndKeepsTheFormOpenWithItsPoints()
        {
            var project = ProjectTests.NewProject();
            Assert.True(project.SetProjectDirectory(Path.Combine(_root, "Site"), true).IsSuccess);
            int pointsAfterRefusal = -1;
            DialogResult result;
            using (var form = new TotalStationSetupForm())
            {
                // As the side panel's button shows it: one point, Save refused with a message (the
                // steps wait for it); the form stays open with the point, a second is added and Save
                // accepts the setup.
                form.LoadData(project, project.TotalStationSetups);
                Form message() => Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.Visible && o != form && o.Text == QuadaLor.Language.Resources.TotalStationSetup_Text);
                using (new DialogSteps(
                    (() => SetupForm() != null, () => { AddPoint(form, 1, 100, 200, 1); Save(form); }),
                    (() => message() != null, () => message().Close()),
                    (() => message() == null && SetupForm() != null, () =>
                    {
                        pointsAfterRefusal = ((IList)((GridControl)form.Controls.Find("gridControlTieInPoints", true).Single()).DataSource).Count;
                        AddPoint(form, 2, 110, 205, 1);
                        Save(form);
                    })))
                {
                    result = form.ShowDialog();
                }
                Assert.Equal(1, pointsAfterRefusal);
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal(new[] { 1, 2 }, form.TotalStationSetups.Single().Select(o => o.ID));
            }
        }
    }
}
