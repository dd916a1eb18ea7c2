/*
 * Builds a dialog in code with one check box per GnssSystemEnum value. The boxes start from the
 * configuration saved in project settings. If a master receiver answers the poll made in OnLoad,
 * the boxes switch to the receiver's configuration. On OK the ticks are written into the
 * configuration object, which is serialized back to the setting and saved.
 */
using System;
using System.Drawing;
using System.Text.Json;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using QuadaLor.Core.NET;

namespace Talon.DialogBoxes
{
    /// <summary>
    /// Chooses which satellite systems the receiver's internal GNSS uses. The choice is kept as
    /// JSON in GnssSettingsForInternalGps, which the receiver manager sends to the internal GPS
    /// when it initializes it. When a master receiver is connected, its current configuration
    /// (CFG-GNSS, with the channel counts of the device) is asked for and shown.
    /// </summary>
    public class InternalGpsGnssSettingsForm : XtraForm
    {
        private readonly IReceiverManager _receiverManager;
        private readonly IProjectSettingsService _projectSettingsService;
        /// <summary>
        /// This is the object that OK edits and serializes. A receiver answer replaces it as a
        /// whole.
        /// </summary>
        private GnssConfigurations _configurations;
        private readonly CheckEdit[] _checkEdits;

        public InternalGpsGnssSettingsForm(IReceiverManager receiverManager, IProjectSettingsService projectSettingsService)
        {
            _receiverManager = receiverManager;
            _projectSettingsService = projectSettingsService;

            Text = "Internal GNSS settings";
            Icon = CommonControls.Helper.HostIcon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            _configurations = null;
            // A null or empty setting skips parsing. A JsonException leaves the field null, and
            // the ??= below turns any null into an empty configuration.
            if (!string.IsNullOrEmpty(projectSettingsService.GnssSettingsForInternalGps))
            {
                try
                {
                    _configurations = JsonSerializer.Deserialize<GnssConfigurations>(projectSettingsService.GnssSettingsForInternalGps);
                }
                catch (JsonException)
                {
                    // An unreadable setting starts from an empty configuration.
                }
            }
            _configurations ??= new GnssConfigurations();

            // The boxes follow the enum order, and each is tagged with its value, which later
            // serves as the key. Row i sits at y = 12 + 28i. For three systems that gives 12, 40
            // and 68, with the buttons at 20 + 84 = 104 and a client height of 144.
            var systems = (GnssSystemEnum[])Enum.GetValues(typeof(GnssSystemEnum));
            _checkEdits = new CheckEdit[systems.Length];
            for (int i = 0; i < systems.Length; i++)
            {
                _checkEdits[i] = new CheckEdit
                {
                    Text = systems[i].ToString(),
                    Tag = systems[i],
                    Checked = _configurations.GetGnssConfig(systems[i]).IsEnabled,
                    Location = new Point(12, 12 + i * 28),
                    Size = new Size(200, 24)
                };
                Controls.Add(_checkEdits[i]);
            }

            int y = 20 + systems.Length * 28;
            var simpleButtonOk = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(30, y), Size = new Size(88, 28) };
            var simpleButtonCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(124, y), Size = new Size(88, 28) };
            // The OK button carries DialogResult.OK, so the form closes after this handler has
            // saved.
            simpleButtonOk.Click += SimpleButtonOk_Click;
            Controls.Add(simpleButtonOk);
            Controls.Add(simpleButtonCancel);
            AcceptButton = simpleButtonOk;
            CancelButton = simpleButtonCancel;
            ClientSize = new Size(224, y + 40);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Without data the command polls the current setting; the answer comes back through
            // the callback.
            var project = _receiverManager?.Project;
            // Without a master receiver nothing is polled and the saved settings stay on screen.
            var master = project?.GetMasterReceiver(project.ExternalGpsArrayIndex);
            if (master != null)
            {
                // The returned task is not awaited, so the dialog opens without waiting for an
                // answer.
                _ = _receiverManager.PerformUbloxCommandAsync(master, UbloxCommandEnum.GNSSsystemConfiguration, ConfigurationReceived);
            }
        }

        private void ConfigurationReceived(object result)
        {
            // Results of any other type are ignored. The check skips BeginInvoke on a form already
            // disposed, and BeginInvoke moves the update onto the UI thread.
            if (result is GnssConfigurations configurations && !IsDisposed)
            {
                BeginInvoke(new Action(() =>
                {
                    // From here on, OK edits and saves the receiver's configuration rather than
                    // the stored one.
                    _configurations = configurations;
                    foreach (var checkEdit in _checkEdits)
                    {
                        checkEdit.Checked = _configurations.GetGnssConfig((GnssSystemEnum)checkEdit.Tag).IsEnabled;
                    }
                }));
            }
        }

        private void SimpleButtonOk_Click(object sender, EventArgs e)
        {
            // Every box is copied in before serializing, so the saved JSON matches what is on
            // screen.
            foreach (var checkEdit in _checkEdits)
            {
                _configurations.GetGnssConfig((GnssSystemEnum)checkEdit.Tag).IsEnabled = checkEdit.Checked;
            }
            _projectSettingsService.GnssSettingsForInternalGps = JsonSerializer.Serialize(_configurations);
            _projectSettingsService.SaveSettings();
        }
    }
}
