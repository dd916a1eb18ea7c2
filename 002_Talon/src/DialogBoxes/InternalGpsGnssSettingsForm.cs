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
    /// when it initializes it.
    /// </summary>
    public class InternalGpsGnssSettingsForm : XtraForm
    {
        private readonly IProjectSettingsService _projectSettingsService;
        private readonly GnssConfigurations _configurations;
        private readonly CheckEdit[] _checkEdits;

        public InternalGpsGnssSettingsForm(IReceiverManager receiverManager, IProjectSettingsService projectSettingsService)
        {
            _projectSettingsService = projectSettingsService;

            Text = "Internal GNSS settings";
            Icon = CommonControls.Helper.HostIcon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            _configurations = null;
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
            simpleButtonOk.Click += SimpleButtonOk_Click;
            Controls.Add(simpleButtonOk);
            Controls.Add(simpleButtonCancel);
            AcceptButton = simpleButtonOk;
            CancelButton = simpleButtonCancel;
            ClientSize = new Size(224, y + 40);
        }

        private void SimpleButtonOk_Click(object sender, EventArgs e)
        {
            foreach (var checkEdit in _checkEdits)
            {
                _configurations.GetGnssConfig((GnssSystemEnum)checkEdit.Tag).IsEnabled = checkEdit.Checked;
            }
            _projectSettingsService.GnssSettingsForInternalGps = JsonSerializer.Serialize(_configurations);
            _projectSettingsService.SaveSettings();
        }
    }
}
