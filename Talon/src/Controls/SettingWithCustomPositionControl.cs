using System;

using DevExpress.XtraEditors;

using QuadaLor.Core;
using QuadaLor.Language;

using Talon.ViewModels;

namespace Talon.Controls
{
    /// <summary>
    /// Setting for a custom channel placement: lists every channel of the configuration with its
    /// active state and its X position across the array, both editable.
    /// </summary>
    public partial class SettingWithCustomPositionControl : XtraUserControl, ISettingComponent
    {
        private ChannelConfigListViewModel ChannelConfig;
        private IProject Project;

        public SettingWithCustomPositionControl(IProject project = null)
        {
            InitializeComponent();
            Project = project;
            labelControlTitle.Text = Resources.ManualChannelPositioning_Text;
        }

        public void CleanUp()
        {
            dataGridViewChannels.DataSource = null;
        }

        public void InvalidateControl()
        {
        }

        public void LoadData(IProject project)
        {
            Project = project;
            RefreshData();
        }

        /// <summary>
        /// The grid edits the view models of the configuration directly.
        /// </summary>
        public void LoadData(ChannelConfigListViewModel channelConfig)
        {
            ChannelConfig = channelConfig;
            RefreshData();
        }

        public void RefreshData()
        {
            if (dataGridViewChannels.InvokeRequired)
            {
                dataGridViewChannels.BeginInvoke(new Action(RefreshData));
                return;
            }

            if (!ReferenceEquals(dataGridViewChannels.DataSource, ChannelConfig))
            {
                dataGridViewChannels.DataSource = ChannelConfig;
            }
            else
            {
                dataGridViewChannels.Refresh();
            }
        }
    }
}
