/*
 * Drives the main window as a user would, to create projects, open and close the application menu,
 * and create, edit and delete channel configurations, plus two editors and the Preferences control
 * shown on their own. Most tests use the shared container, close any project it still holds, show
 * MainForm, reach nested controls through Find and WindowPump's All and Pump, and click buttons by
 * name. Modal message boxes are answered by a WinForms timer that ticks while they block.
 * Settings, temporary folders, configuration files and entries in CoreService's static
 * configuration list are restored or removed in finally blocks, so other tests do not inherit
 * them.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Layout;
using Microsoft.Extensions.DependencyInjection;
using QuadaLor.Core;
using Talon.Controls;
using Talon.ViewModels;
using Xunit;
using static Talon.Tests.App.WindowPump;

namespace Talon.Tests.App
{
    /// <summary>
    /// Project jobs as the user starts them: a new project from the start screen, a channel
    /// configuration from the application menu's channel list.
    /// </summary>
    public class ProjectJobsTests
    {
        /// <summary>
        /// Depth first: a visible direct child of type T is taken first; otherwise each child is
        /// searched in turn and the first non-null result wins. Hidden children are still searched
        /// inside, but a hidden match is never returned, and null comes back when nothing matches.
        /// </summary>
        private static T Find<T>(Control parent) where T : Control
        {
            return parent.Controls.OfType<T>().FirstOrDefault(o => o.Visible)
                ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(o => o != null);
        }

        [Fact]
        public void NewProject_AcceptedOnTheStartScreen_CreatesAndOpensTheProjectFolder()
        {
            // A GUID in "N" format gives each run a root folder of its own under the temp path.
            var root = Path.Combine(Path.GetTempPath(), "ProjectJobsTests_" + Guid.NewGuid().ToString("N"));
            var settings = Properties.Settings.Default;
            // Both settings are saved together and written back in finally.
            var (oldRoot, oldAuto) = (settings.ProjectRootPath, settings.AutoProposeProjectName);
            try
            {
                // The projects' root folder must exist (the project folder is made inside it).
                Directory.CreateDirectory(root);
                // The project is the container's singleton: one left open by an earlier test is
                // closed, or the main window would skip the start screen.
                var provider = ProgramContainer.Shared();
                provider.GetRequiredService<IProject>().SetProjectDirectory(null, false);
                using (var form = provider.GetRequiredService<MainForm>())
                {
                    // Set after the window is made (on a first start it reloads the settings).
                    settings.ProjectRootPath = root;
                    // With auto-proposal on, the new project form starts from a proposed name,
                    // which the test then overrides.
                    settings.AutoProposeProjectName = true;
                    form.Show();
                    var startScreen = Pump(() => Find<NewOrContinueProjectControl>(form));
                    // The button is looked up by name through all nested controls and must be a
                    // single Button.
                    startScreen.Controls.Find("simpleButtonNewProject", true).OfType<Button>().Single().PerformClick();

                    var newProject = Pump(() => Find<ContainerControlWithConfirmCancel>(form));
                    var panel = Find<MeasurePanelControl>(form);
                    ((IProject)typeof(MeasurePanelControl).GetField("_project", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel)).Name = "Site A";
                    newProject.Controls.Find("simpleButtonAccept", true).OfType<Button>().Single().PerformClick();

                    // The project folder is expected to be the root plus the project name.
                    var directory = Path.Combine(root, "Site A");
                    Assert.True(Directory.Exists(directory));
                    Assert.Equal(directory, provider.GetRequiredService<IProject>().ProjectDirectory);
                    Assert.Equal(directory, settings.LastProjectDirectory);
                    // Once accepted, the new project control is expected to be taken off the
                    // window.
                    Assert.Null(newProject.Parent);
                    form.Close();
                    // Lets the window process its closing messages before the using block disposes
                    // it.
                    Application.DoEvents();
                }
            }
            finally
            {
                settings.ProjectRootPath = oldRoot;
                settings.AutoProposeProjectName = oldAuto;
                settings.Save();
                // The temporary root and the project folder made inside it are deleted
                // recursively.
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }

        [Fact]
        public void NewProject_AcceptedAgainAfterARefusedName_GoesUnderTheProjectsRoot()
        {
            var root = Path.Combine(Path.GetTempPath(), "ProjectJobsTests_" + Guid.NewGuid().ToString("N"));
            var settings = Properties.Settings.Default;
            var (oldRoot, oldAuto) = (settings.ProjectRootPath, settings.AutoProposeProjectName);
            try
            {
                // "Site A" holds a project already, so its creation is refused.
                Directory.CreateDirectory(Path.Combine(root, "Site A"));
                // An empty file makes "Site A" a non-empty folder, the case the refusal is about.
                File.WriteAllText(Path.Combine(root, "Site A", "x.txt"), "");
                var provider = ProgramContainer.Shared();
                provider.GetRequiredService<IProject>().SetProjectDirectory(null, false);
                using (var form = provider.GetRequiredService<MainForm>())
                using (var answer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    settings.ProjectRootPath = root;
                    // Auto-proposal is off here, so only the names the test sets are used.
                    settings.AutoProposeProjectName = false;
                    form.Show();
                    Pump(() => Find<NewOrContinueProjectControl>(form)).Controls.Find("simpleButtonNewProject", true).OfType<Button>().Single().PerformClick();
                    var newProject = Pump(() => Find<ContainerControlWithConfirmCancel>(form));
                    var project = (IProject)typeof(MeasurePanelControl).GetField("_project", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Find<MeasurePanelControl>(form));
                    // Each tick closes any visible window titled with the Project_Text resource,
                    // the refusal message, and does nothing when none is open; the timer keeps
                    // running until it is disposed.
                    answer.Tick += (s, e) => Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.Visible && o.Text == QuadaLor.Language.Resources.Project_Text)?.Close();
                    answer.Start();
                    project.Name = "Site A";
                    // The first accept is expected to be refused while the timer closes the
                    // message.
                    newProject.Controls.Find("simpleButtonAccept", true).OfType<Button>().Single().PerformClick();
                    project.Name = "Site B";
                    // The second accept with a free name should create the project.
                    newProject.Controls.Find("simpleButtonAccept", true).OfType<Button>().Single().PerformClick();

                    // The project must end up in the root folder, not inside the refused "Site A"
                    // folder.
                    Assert.Equal(Path.Combine(root, "Site B"), provider.GetRequiredService<IProject>().ProjectDirectory);
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                settings.ProjectRootPath = oldRoot;
                settings.AutoProposeProjectName = oldAuto;
                settings.Save();
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ApplicationMenu_OpenedAgain_ClosesAgain()
        {
            var provider = ProgramContainer.Shared();
            provider.GetRequiredService<IProject>().SetProjectDirectory(null, false);
            using (var form = provider.GetRequiredService<MainForm>())
            {
                form.Show();
                Pump(() => Find<NewOrContinueProjectControl>(form));
                var menuButton = form.Controls.Find("menuButtonControl1", true).OfType<Button>().Single();
                menuButton.PerformClick();
                var menu = Find<ApplicationMenuControl>(form);
                var accordion = Find<AccordionControl>(menu);
                // Clicks the accordion at the point whose hit item is the close element; the ?.
                // gives no match for points on no item.
                void CloseMenu() => Click(accordion, p => accordion.CalcHitInfo(p).ItemInfo?.Element.Name == "accordionControlCloseMenu");
                CloseMenu();
                Assert.False(menu.Visible);
                // A second open and close checks the menu still answers after being closed once.
                menuButton.PerformClick();
                CloseMenu();
                Assert.False(menu.Visible);
                form.Close();
                Application.DoEvents();
            }
        }

        [Fact]
        public void ChannelList_InTheApplicationMenu_NewConfigurationIsSavedItsGearOpensItsEditorANewSeparationIsANewConfigurationAndADeletionLasts()
        {
            var file = Path.Combine(Constants.FolderForChannelConfigurations, "Channel config.chc");
            // File.Delete does not throw when the file is absent, so a clean start needs no check.
            File.Delete(file);
            var provider = ProgramContainer.Shared();
            provider.GetRequiredService<IProject>().SetProjectDirectory(null, false);
            try
            {
                using (var form = provider.GetRequiredService<MainForm>())
                using (var answer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    form.Show();
                    Pump(() => Find<NewOrContinueProjectControl>(form));
                    form.Controls.Find("menuButtonControl1", true).OfType<Button>().Single().PerformClick();
                    var menu = Find<ApplicationMenuControl>(form);
                    var accordion = Find<AccordionControl>(menu);
                    void Choose(string element) => Click(accordion, p => accordion.CalcHitInfo(p).ItemInfo?.Element.Name == element);
                    Choose("accordionControlChannels");
                    var channels = Pump(() => Find<ChannelListControl>(menu));
                    channels.Controls.Find("simpleButtonNew", true).OfType<Button>().Single().PerformClick();
                    // OK on the new configuration's editor is what writes "Channel config.chc".
                    Pump(() => Find<ContainerControlWithBackOk>(form)).Controls.Find("simpleButtonOk", true).OfType<Button>().Single().PerformClick();
                    Assert.True(File.Exists(file));

                    // The card's gear and its red cross, as the user clicks them.
                    var view = (LayoutView)((GridControl)channels.Controls.Find("gridControlChannels", true).Single()).MainView;
                    // The card area is found by its type name among all nested controls.
                    var cards = All(channels).Single(o => o.GetType().Name == "LayoutViewPresenter");
                    var saved = CoreService.DefinedChannelConfigurations.Single(o => o.Name == "Channel config");
                    // Clicks a point where both the hit column and the row object are the saved
                    // configuration's, so only its card's icon matches.
                    void ClickCard(string column) => Click(cards, p => view.CalcHitInfo(p).Column?.Name == column && view.GetRow(view.CalcHitInfo(p).RowHandle) == saved);
                    ClickCard("layoutViewColumnSettingImage");
                    var editor = Pump(() => Find<ContainerControlWithBackOk>(form));
                    // The editor carries its view model in Tag; an equal Id shows it edits the
                    // saved configuration rather than a copy.
                    var model = (ChannelConfigListViewModel)editor.Tag;
                    Assert.Equal(saved.Id, model.InnerList.Id);

                    // A new separation kept under a new name is a new configuration, its channels
                    // that distance apart; the name is set as its text input form sets it.
                    All(editor).OfType<BaseSettingControl>().Single(o => o.Name == "ChannelSeparation").Controls.Find("upDownNumericEdit", true).OfType<global::CommonControls.UpDownNumericEdit>().Single().Value = 0.3m;
                    model.Name = "Wide config";
                    editor.Controls.Find("simpleButtonOk", true).OfType<Button>().Single().PerformClick();
                    // A different Id under the new name, while the original keeps its name, shows
                    // a second configuration was made.
                    Assert.NotEqual(saved.Id, CoreService.DefinedChannelConfigurations.Single(o => o.Name == "Wide config").Id);
                    Assert.Equal("Channel config", saved.Name);
                    // Reloaded from disk so the assertions check the written file, not the object
                    // in memory.
                    var wide = Helper.LoadChannelConfigurations(Constants.FolderForChannelConfigurations, out _).Single(o => o.Name == "Wide config");
                    Assert.Equal(0.3, wide.ChannelSeparation);
                    // Pairs each channel with the one before it: with channels at X 0, 0.3 and 0.6
                    // the rounded differences are 0.3 and 0.3.
                    Assert.All(wide.Skip(1).Zip(wide, (b, a) => Math.Round(b.XposRelative - a.XposRelative, 3)), d => Assert.Equal(0.3, d));

                    // The question is a modal message box: it is answered from its own loop.
                    answer.Tick += (s, e) =>
                    {
                        // The timer runs inside the message box's own loop; setting DialogResult
                        // on the modal box closes it with Yes.
                        var question = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.Visible && o.Text == QuadaLor.Language.Resources.DeleteItem_Text);
                        if (question != null)
                            question.DialogResult = DialogResult.Yes;
                    };
                    answer.Start();
                    // Clicking the red cross starts the deletion question answered by the timer.
                    ClickCard("layoutViewColumnDeleteImage");
                    Assert.DoesNotContain(saved, CoreService.DefinedChannelConfigurations);
                    Choose("accordionControlCloseMenu");
                    Assert.False(menu.Visible);
                    // The file is gone once the menu has closed, so the deletion is kept.
                    Assert.False(File.Exists(file));
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                File.Delete(file);
                File.Delete(Path.Combine(Constants.FolderForChannelConfigurations, "Wide config.chc"));
                // Removes both names from the static list too, so later tests do not see them.
                CoreService.DefinedChannelConfigurations.RemoveAll(o => o.Name == "Channel config" || o.Name == "Wide config");
            }
        }
        [Fact]
        public void NewChannelConfiguration_PlacementChosenAsFree_IsTaken()
        {
            // The editor of a new configuration (evenly spaced, a separation from its receiver
            // type), in a window; its placement tile offers Free in a choice list.
            ProgramContainer.Shared();
            // Clear asks for a new configuration rather than one loaded from disk.
            var data = new SettingsControlManager.SettingsData { SettingType = SettingsTypeEnum.ChannelConfiguration, Clear = true };
            using (var form = new Form { Size = new Size(400, 700) })
            {
                // The settings control is built 300 wide inside a plain window.
                form.Controls.Add(SettingsControlManager.CreateSettings(data, 300));
                form.Show();
                var model = (ChannelConfigListViewModel)data.SettingObject;
                Assert.True(model.ChannelSeparation > 0);
                var tile = All(form).OfType<BaseSettingControl>().Single(o => o.Identifier == "ChannelArrayPlacementType");
                // OnMouseClick is protected, so it is invoked by reflection on the tile's first
                // label, a left click at (2, 2).
                typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(All(tile).OfType<DevExpress.XtraEditors.LabelControl>().First(), new object[] { new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0) });
                // The choice list opens as its own window, found among the open forms by the
                // tile's identifier.
                var choices = Pump(() => Application.OpenForms.OfType<DialogBoxes.SelectionForm>().FirstOrDefault(o => o.Identifier == "ChannelArrayPlacementType"));
                // Free is picked by checking the button whose Tag holds that enum name.
                All(choices).OfType<CheckButtonControl>().Single(o => (string)o.Tag == nameof(ArrayPlacementTypeEnum.Free)).Checked = true;
                // Lets the check's events run before the model is read.
                Application.DoEvents();

                Assert.Equal(ArrayPlacementTypeEnum.Free, model.ArrayPlacementType);
                form.Close();
            }
        }

        /// <summary>
        /// The prism position editor loaded with a second configuration of as many channels, its
        /// prism 0.5 m ahead: an X typed in keeps that configuration's Y.
        /// </summary>
        [Fact]
        public void PrismPosition_SecondConfigurationOfAsManyChannels_KeepsItsYWhenXIsEdited()
        {
            ProgramContainer.Shared();
            // Builds a configuration of two receivers, evenly spaced, whose prism offset is (0,
            // y).
            ChannelConfigListViewModel Configuration(double y)
            {
                var model = new ChannelConfigListViewModel(new global::RaptorData.ChannelConfigurationForArray { ReceiverId = 45u, ArrayPlacementType = ArrayPlacementTypeEnum.EvenlySpaced });
                model.SetReceiverCount(2);
                model.SetPrismOffsetFromCenter(0, y);
                return model;
            }
            var second = Configuration(0.5);
            using (var form = new Form { Size = new Size(400, 700) })
            {
                var editor = new SettingWithPositionCenterControl();
                form.Controls.Add(editor);
                form.Show();
                // A first configuration of the same channel count is loaded before the one under
                // test.
                editor.LoadData(Configuration(0));
                editor.LoadData(second);
                // Typing an X of 0.1 must change only X, leaving the Y of 0.5 from the second
                // configuration.
                editor.Controls.Find("upDownNumericEditXpos", true).OfType<global::CommonControls.UpDownNumericEdit>().Single().Value = 0.1m;

                // Compared to three decimal places.
                Assert.Equal(0.1, second.PrismOffsetFromCentre.X, 3);
                Assert.Equal(0.5, second.PrismOffsetFromCentre.Y, 3);
                form.Close();
            }
        }

            [Fact]
        public void Preferences_ClosedMenu_SavesTheEditedValueToTheSettings()
        {
            ProgramContainer.Shared();
            var settings = Properties.Settings.Default;
            var old = settings.MissedTracesInRowBeforeWarning;
            try
            {
                // As ApplicationMenuControl shows it (Preferences) and saves it when the menu closes.
                using (var preferences = new PreferencesControl { ShowWindowSettings = false })
                {
                    preferences.LoadData();
                    // As in the GPS level step, the edited values come from the private field "p".
                    var values = typeof(PreferencesControl).GetField("p", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(preferences);
                    var missed = values.GetType().GetProperty("MissedTracesBeforeWarning");
                    // Convert.ChangeType turns the int sum into the property's own type; with an
                    // old value of 5 it sets 8.
                    missed.SetValue(values, Convert.ChangeType(old + 3, missed.PropertyType));
                    preferences.SaveData();
                }
                // The saved setting is cast to int to compare with old + 3.
                Assert.Equal(old + 3, (int)settings.MissedTracesInRowBeforeWarning);
            }
            finally
            {
                // Restored and saved so later tests see the earlier value.
                settings.MissedTracesInRowBeforeWarning = old;
                settings.Save();
            }
        }
    }
}
