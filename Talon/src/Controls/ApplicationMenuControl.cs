/*
 * Hosts a side accordion menu and a right-hand panel that shows one page at a time. Each menu
 * click sets ControlType. Its setter first lets the current page refuse to close, then removes it
 * and calls ShowProperty, which builds or reuses a cached page, reloads its data and docks it into
 * the panel. Items with no page (Close, CloseMenu and the firmware and FPGA upgrades) raise
 * MenuClickEvent for the owner instead and leave no page shown. LoadData and CommandRequested
 * should be set before the pages that use them are first shown.
 */
using System;
using System.Windows.Forms;
using QuadaLor.Language;
using DevExpress.XtraBars.Navigation;

namespace Talon.Controls
{
    public partial class ApplicationMenuControl : UserControl
    {
        /// <summary>
        /// Raised with the chosen item for Close, CloseMenu, UpgradeFirmware and UpgradeFpga, which
        /// the owner must act on.
        /// </summary>
        public event EventHandler<ControlTypeEnum> MenuClickEvent;

        /// <summary>
        /// Pages are created on first use and kept, so state inside a page survives switching away
        /// and back.
        /// </summary>
        private AboutBox _aboutControl;
        private ChannelListControl _channelListControl;
        /// <summary>
        /// Null when no page is shown, and in that case _controlType is None.
        /// </summary>
        private IApplicationMenuControl _currentPropertyControl;
        private ControlTypeEnum _controlType;
        /// <summary>
        /// Set by LoadData and handed to the channel list every time that page is shown.
        /// </summary>
        private QuadaLor.Core.IProject Project;
        private PreferencesControl _preferencesControl;
        private WheelListControl _wheelListControl;

        /// <summary>
        /// Copied into the preferences page only when that page is first created, so assigning it
        /// later does not reach an existing page.
        /// </summary>
        public Action<QuadaLor.Core.IProject, ApplicationCommandEnum, CommandArgs> CommandRequested;

        public ApplicationMenuControl()
        {
            InitializeComponent();

            InitLanguage();

            // In combined-files-only mode both upgrade items are hidden, so their events cannot be
            // raised from this menu.
            if (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles)
            {
                accordionControlFirmware.Visible = false;
                this.accordionControlFPGA.Visible = false;
            }
        }

        private ControlTypeEnum ControlType
        {
            get { return _controlType; }
            set
            {
                // Setting the same value again does nothing. Close, CloseMenu and the upgrade
                // items are not kept as the current type, so choosing one again raises the event
                // again.
                if (_controlType != value)
                {
                    // The current page may veto the switch. Its own message is shown if it gives
                    // one, otherwise a generic one, and the setter returns with type and page
                    // unchanged.
                    if (_currentPropertyControl != null)
                    {
                        string message;
                        if (!_currentPropertyControl.CanClose(out message))
                        {
                            if (string.IsNullOrEmpty(message))
                                MessageBox.Show(Resources.M_CurrentOptionCannotClose_Text, Resources.MenuMessage_Text,
                                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                            else
                                MessageBox.Show(message, Resources.MenuMessage_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            return;
                        }
                    }

                    // The old page is removed before the new one is added, so the panel holds at
                    // most one page.
                    RemoveCurrentPropertyControl();
                    _controlType = value;
                    _currentPropertyControl = this.ShowProperty(_controlType);
                    // A null result means an action item was chosen. Since the old page is already
                    // gone, resetting to None leaves the menu with an empty panel.
                    if (_currentPropertyControl == null)
                        _controlType = ControlTypeEnum.None;
                }
            }
        }

        /// <summary>
        /// Null until the Preferences page has been opened at least once.
        /// </summary>
        public PreferencesControl GetPreferences()
        {
            return _preferencesControl;
        }

        /// <summary>
        /// Only stores the project. A channel list already on screen keeps its old data until
        /// Channels is chosen again after another item.
        /// </summary>
        public void LoadData(QuadaLor.Core.IProject project)
        {
            Project = project;
        }

        private void InitLanguage()
        {
            accordionControlAbout.Text = Resources.About_Text;
            accordionControlChannels.Text = Resources.Channels_Text;
            accordionControlClose.Text = Resources.Close_text;
            accordionControlCloseMenu.Text = Resources.CloseMenu_Text;
            accordionControlFirmware.Text = Resources.Firmware_Text;
            accordionControlFPGA.Text = Resources.FPGA_Text;
            accordionControlPreferences.Text = Resources.Preferences_Text;
            accordionControlWheels.Text = Resources.Wheels_Text;
        }

        /// <summary>
        /// Takes the page out of the panel without disposing it, because the cached field still
        /// refers to it for reuse.
        /// </summary>
        private void RemoveCurrentPropertyControl()
        {
            if (_currentPropertyControl != null)
            {
                panelControl1.Controls.Remove(_currentPropertyControl as Control);
                _currentPropertyControl = null;
            }
        }

        /// <summary>
        /// Returns the page to show for ctrlType, or null for None and for items that only raise
        /// MenuClickEvent.
        /// </summary>
        private IApplicationMenuControl ShowProperty(ControlTypeEnum ctrlType)
        {
            IApplicationMenuControl propertyControl = null;

            switch (ctrlType)
            {
                case ControlTypeEnum.Prefeerences:
                    if (_preferencesControl == null)
                    {
                        _preferencesControl = new PreferencesControl();
                        _preferencesControl.CommandRequested = CommandRequested;
                        _preferencesControl.ShowWindowSettings = false;
                    }
                    // Reloaded on every showing, not only on creation.
                    _preferencesControl.LoadData();
                    propertyControl = _preferencesControl;
                    break;
                case ControlTypeEnum.Channels:
                    if (_channelListControl == null)
                    {
                        _channelListControl = new ChannelListControl();
                    }
                    _channelListControl.LoadData(this.Project);
                    propertyControl = _channelListControl;
                    break;
                case ControlTypeEnum.Wheels:
                    if (_wheelListControl == null)
                    {
                        _wheelListControl = new WheelListControl();
                    }
                    _wheelListControl.LoadData();
                    propertyControl = _wheelListControl;
                    break;
                // About needs no reload, since its version text is set once in its constructor.
                case ControlTypeEnum.About:
                    if (_aboutControl == null)
                    {
                        _aboutControl = new AboutBox();
                    }
                    propertyControl = _aboutControl;
                    break;
                // Action items raise the event and leave propertyControl null, which makes the
                // setter reset the type to None.
                case ControlTypeEnum.Close:
                    MenuClickEvent?.Invoke(this, ctrlType);
                    break;
                case ControlTypeEnum.UpgradeFirmware:
                    MenuClickEvent?.Invoke(this, ctrlType);
                    break;
                case ControlTypeEnum.UpgradeFpga:
                    MenuClickEvent?.Invoke(this, ctrlType);
                    break;
                case ControlTypeEnum.CloseMenu:
                    MenuClickEvent?.Invoke(this, ctrlType);
                    break;
                case ControlTypeEnum.None:
                    break;
            }

            if (propertyControl != null)
            {
                (propertyControl as Control).Dock = DockStyle.Fill;
                panelControl1.Controls.Add(propertyControl as Control);
            }

            return propertyControl;
        }

        private void accordionControlPreferences_Click(object sender, EventArgs e)
        {
            ControlType = ControlTypeEnum.Prefeerences;
        }

        /// <summary>
        /// Other items are handled by their own Click handlers. Here the hit under the mouse is
        /// recomputed, so that only a click on the CloseMenu header is marked handled and turned
        /// into CloseMenu.
        /// </summary>
        private void accordionControl1_ElementClick(object sender, ElementClickEventArgs e)
        {
            var accordionControl = sender as AccordionControl;
            // Get the hit element using the AccordionControl.CalcHitInfo method.
            AccordionControlHitInfo info = accordionControl1.CalcHitInfo(accordionControl.PointToClient(Control.MousePosition));
            if (info.HitTest == AccordionControlHitTest.Item && info.ItemInfo is AccordionGroupViewInfo group)
            {
                if (group?.Element == accordionControlCloseMenu)
                {
                    e.Handled = true;
                    ControlType = ControlTypeEnum.CloseMenu;
                }
            }
        }

        private void accordionControlChannels_Click(object sender, EventArgs e)
        {
            ControlType = ControlTypeEnum.Channels;
        }

        private void accordionControlWheels_Click(object sender, EventArgs e)
        {
            ControlType = ControlTypeEnum.Wheels;
        }

        private void accordionControlAbout_Click(object sender, EventArgs e)
        {
            ControlType = ControlTypeEnum.About;
        }

        private void accordionControlClose_Click(object sender, EventArgs e)
        {
            ControlType = ControlTypeEnum.Close;
        }

        private void accordionControlFirmware_Click(object sender, EventArgs e)
        {
            ControlType = ControlTypeEnum.UpgradeFirmware;
        }

        private void accordionControlFPGA_Click(object sender, EventArgs e)
        {
            ControlType = ControlTypeEnum.UpgradeFpga;
        }

        #region Event Handlers

        /// <summary>
        /// Requests CloseMenu through the setter, so the current page can still veto it.
        /// </summary>
        private void pictureEditBack_Click(object sender, EventArgs e)
        {
            ControlType = ControlTypeEnum.CloseMenu;
        }

        #endregion

        #region Public defintions

        /// <summary>
        /// None means no page. Prefeerences, Channels, Wheels and About have pages; the rest are
        /// actions reported through MenuClickEvent.
        /// </summary>
        public enum ControlTypeEnum
        {
            None,
            Prefeerences,
            Channels,
            Wheels,
            UpgradeFirmware,
            UpgradeFpga,
            About,
            Close,
            CloseMenu
        }

        #endregion
    }
}
