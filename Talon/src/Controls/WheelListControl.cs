/*
 * Lists the defined wheels from CoreService as cards in a layout grid and lets the user open a
 * settings editor for a wheel or delete it, depending on Mode. LoadData filters the wheels and
 * wraps each in a WheelViewInfo row in _wheelConfigurations. The Load handler binds that list to
 * the grid, and later LoadData calls rebind only once _loadComplete is set. Clicks on a card's
 * image fields go to CreateSettingsForWheelConfig or DeleteItem, and the settings container
 * reports back through WheelConfigConfirmed, which adds new wheels and saves them. Mouse movement
 * tracks a hot card that the custom background painter tints.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.Utils.Serializing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
using DevExpress.XtraLayout.Customization.Controls;

using QuadaLor.Core;
using QuadaLor.Language;

namespace Talon.Controls
{
    /// <summary>
    /// Manage wheel configuration
    /// </summary>
    public partial class WheelListControl : XtraUserControl, IApplicationMenuControl
    {
        #region Constructors

        public WheelListControl()
        {
            InitializeComponent();
        }
        #endregion Constructors

        #region Private Fields
        /// <summary>
        /// Set to true just before the settings container is shown, and cleared in
        /// WheelConfigConfirmed unless the close was cancelled; CanClose refuses to close while it
        /// is true.
        /// </summary>
        private bool _configOpen = false;
        /// <summary>
        /// Starts at NewAndSettingsFunction, the enum's first (zero) value.
        /// </summary>
        private ModeEnum _mode;
        private bool _showSelected;
        /// <summary>
        /// Grid data source. LoadData replaces the instance rather than changing it, so the grid
        /// must be given the new list again before it shows new data.
        /// </summary>
        private BindingList<WheelViewInfo> _wheelConfigurations = new BindingList<WheelViewInfo>();
        /// <summary>
        /// Compared by reference with the next wheel opened, to decide whether the settings view is
        /// cleared.
        /// </summary>
        private WheelViewInfo _lastWheelConfigUsed;
        /// <summary>
        /// Stays false until the Load handler has bound the grid; while false, LoadData only fills
        /// the list.
        /// </summary>
        private bool _loadComplete = false;
        /// <summary>
        /// int.MinValue means no card is under the mouse; the card painter compares RowHandle
        /// against it.
        /// </summary>
        private int hotTrackRow = int.MinValue;
        #endregion Private Fields
        #region Public Properties

        /// <summary>
        /// Wraps a WheelInfo for the grid. The bound columns read DisplayName and Info from it, and
        /// Name writes straight through to the wrapped wheel.
        /// </summary>
        public class WheelViewInfo
        {
            public WheelViewInfo(WheelInfo wheel)
            {
                Wheel = wheel;

            }
            public readonly WheelInfo Wheel;

            public Guid Id => Wheel.Id;


            public QuadaLor.Core.ConfigurationTypeEnum ConfigurationType => Wheel.ConfigurationType;

            /// <summary>
            /// With a Calibration of 0, the text is the not-calibrated string followed by the
            /// direction in parentheses. Otherwise the calibration is converted to the current unit
            /// system and formatted with two decimals, so 12.5 becomes "12.50", followed by the
            /// ticks text, a slash and the distance unit.
            /// </summary>
            public string Info => (Wheel.Calibration == 0 ? Resources.NotCalibrated_Text : $"{CoreService.ConvertToMeterOrFeetFromMeter(Constants.UnitSystem, Wheel.Calibration):N2} {Resources.ticks_Text}/{Constants.DistanceUnitStringMeterOrFeet}") + " (" + (Wheel.OneDirectionalWheel ? Resources.OneDirectional_Text : Resources.TwowayDirectional_Text) + ")";

            public string Name
            {
                get => Wheel.Name;
                set => Wheel.Name = value;
            }
            public string DisplayName => Wheel.DisplayName;

            public override string ToString()
            {
                return $"Wheel: {Name}";
            }


        }


        /// <summary>
        /// DeleteOnly hides the button panel and places a delete icon in the settings-image field,
        /// so a click there deletes. The other two modes show the buttons and offer settings only
        /// for FromDefinition wheels.
        /// </summary>
        public enum ModeEnum
        {
            NewAndSettingsFunction,
            DeleteOnly,
            DeleteWithNewAndSettings
        }
        /// <summary>
        /// Name when shown in flyout menu
        /// </summary>
        public static string DisplayName => Resources.WheelConfiguration_Text;

        public ModeEnum Mode
        {
            get => _mode;
            set
            {
                // Acts only on a change. Assigning NewAndSettingsFunction to a fresh control
                // therefore does nothing, and the button panel keeps its designer visibility,
                // which is visible.
                if (_mode != value)
                {
                    _mode = value;

                    switch (_mode)
                    {
                        case ModeEnum.NewAndSettingsFunction:
                        {
                            panelControlButtons.Visible = true;
                            break;
                        }

                        case ModeEnum.DeleteOnly:
                        {
                            panelControlButtons.Visible = false;
                            break;
                        }

                        case ModeEnum.DeleteWithNewAndSettings:
                        {
                            panelControlButtons.Visible = true;
                            break;
                        }

                    }
                }
            }
        }

        private WheelViewInfo SelectedWheelConfig { get; set; }

        public bool ShowSelected
        {
            get => _showSelected;
            set
            {
                _showSelected = value;
                // Requests a repaint so the focused card's red tint, drawn only while this is
                // true, appears or disappears.
                base.Invalidate();
            }
        }
        /// <summary>
        /// Title of control box
        /// </summary>
        public string Title
        {
            get => labelControlTitle.Text;
            set
            {
                labelControlTitle.Text = value;
                // A null or empty title hides the whole header strip.
                panelControlTop.Visible = !string.IsNullOrEmpty(value);
            }
        }

        private int HotTrackRow
        {
            get { return hotTrackRow; }
            set
            {
                // Both the previous and the new row are refreshed, so the old card loses its tint
                // and the new one gains it; moving from 2 to 5 refreshes row 2, then row 5.
                if (hotTrackRow != value)
                {
                    int row = hotTrackRow;
                    hotTrackRow = value;
                    layoutView1.RefreshRow(row);
                    layoutView1.RefreshRow(hotTrackRow);
                }
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Question the control if it is allowed to close (not closed in any way)
        /// </summary>
        /// <param name="message">Message if not allowed</param>
        /// <returns>True if control enables close</returns>
        public bool CanClose(out string message)
        {


            // The message is null whenever closing is allowed.
            message = _configOpen ? Resources.M_AcceptOrCancelConfig_Text : null;

            return !_configOpen;
        }
        /// <summary>
        /// Loads the data of this list.
        /// </summary>
        public void LoadData()
        {
            //Fetch wheel configurations
            List<WheelViewInfo> wheelConfigs = null;
            // Wheels with an empty Id or a Reconstructed type are left out. If DefinedWheels is
            // null, the current list is kept unchanged.
            if (CoreService.DefinedWheels != null)
            {
                wheelConfigs = (CoreService.DefinedWheels.Where(o => o.Id != Guid.Empty && o.ConfigurationType != ConfigurationTypeEnum.Reconstructed).Select(o => new WheelViewInfo(o))).ToList();
            }

            if (wheelConfigs != null)
            {
                _wheelConfigurations = new BindingList<WheelViewInfo>(wheelConfigs);

            }

            // Before Load the grid is not bound yet; the Load handler binds whatever list this
            // call produced.
            if (_loadComplete)
            {
                this.gridControlChannels.DataSource = _wheelConfigurations;
            }
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Creates the settings for wheel configuration, but with pre selected wheel config.
        /// </summary>
        /// <param name="wheelConfig">The wheel configuration.</param>
        private void CreateSettingsForWheelConfig(WheelViewInfo wheelConfig)
        {
            bool clear = false;

            // The view is cleared when opening a different wheel than last time, or the first
            // time. A null wheel (create new) following a null always clears, because the null
            // check comes first.
            if (_lastWheelConfigUsed == null || _lastWheelConfigUsed != wheelConfig)
            {
                clear = true;
            }
            _lastWheelConfigUsed = wheelConfig;

            SettingsControlManager.SettingsData sd = new SettingsControlManager.SettingsData()
            {
                SettingType = SettingsTypeEnum.WheelConfiguration,
                Project = null,
                Clear = clear,
                SettingObject = wheelConfig?.Wheel,
                ShowErrors = false

            };

            //Creates the input controls for this settingobject
            var control = SettingsControlManager.CreateSettings(sd, Width);

            // Each call builds a new container and subscribes WheelConfigConfirmed to that
            // container only.
            var container = new ContainerControlWithBackOk()
            {
                BackOption = ContainerControlWithBackOk .BackOptionEnum.OkCancel

            };
            container.OnClosing += WheelConfigConfirmed;

            // The object passed is the wrapped wheel, or null for a new one; WheelConfigConfirmed
            // later casts the handled object back to WheelInfo.
            container.AddControl(control, sd.SettingObject);

            // Set before showing, so that CanClose already refuses while the editor is open.
            _configOpen = true;

            container.ShowInParent(this, Resources.Wheel_Text, true, 3);

        }

        /// <summary>
        /// Asks a Yes/No question. On Yes, removes the item from both the grid list and
        /// CoreService.DefinedWheels and returns true; otherwise it changes nothing and returns
        /// false.
        /// </summary>
        private bool DeleteItem(WheelViewInfo item)
        {
            if (XtraMessageBox.Show(String.Format(Resources.M_DoYouWantToDeleteItem_String, item.Name), Resources.DeleteItem_Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {

                _wheelConfigurations.Remove(item);

                CoreService.DefinedWheels.Remove(item.Wheel);
                return true;
            }

            return false;
        }


        private void WheelConfigurationControl_Load(object sender, EventArgs e)
        {
            // Loads only when nothing has been loaded yet and wheels exist, so data already
            // prepared by an earlier LoadData call is kept.
            if (_wheelConfigurations.Count == 0 && CoreService.DefinedWheels != null && CoreService.DefinedWheels.Count > 0)
            {
                LoadData();
            }
            // Set before binding, so any later LoadData call rebinds the grid itself.
            _loadComplete = true;
            gridControlChannels.DataSource = _wheelConfigurations;
            if (SelectedWheelConfig != null)
            {
                // The list index is used as a row handle, which relies on the view showing rows in
                // list order.
                int index = _wheelConfigurations.IndexOf(SelectedWheelConfig);
                layoutView1.FocusedRowHandle = index;
                layoutView1.VisibleRecordIndex = 0;
            }
            gridControlChannels.Invalidate();

        }

        /// <summary>
        /// Handles the CustomUnboundColumnData event of the layoutView1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CustomColumnDataEventArgs"/> instance containing the event data.</param>
        private void LayoutView1_CustomUnboundColumnData(object sender, DevExpress.XtraGrid.Views.Base.CustomColumnDataEventArgs e)
        {
               
            // Only reads are handled; the unbound fields show fixed icons and are never edited.
            if (e.IsGetData)
            {
                switch (e.Column.Name)
                {
                    case "layoutViewColumnImage":
                        {
                            e.Value = Properties.Resources.wheel_second_icon;
                            break;
                        }

                    case "layoutViewColumnSettingImage":
                        {
                            // In DeleteOnly every card gets the delete icon here. In the other
                            // modes only FromDefinition wheels get the settings icon, and the
                            // other cards leave the value null and show no image.
                            switch (_mode)
                            {
                                case ModeEnum.NewAndSettingsFunction:
                                    {
                                        if ((layoutView1.GetRow(e.ListSourceRowIndex) as WheelViewInfo).ConfigurationType == ConfigurationTypeEnum.FromDefinition)
                                        {
                                            e.Value = Properties.Resources.technology_32x32;
                                        }
                                        break;
                                    }
                                case ModeEnum.DeleteOnly:
                                    {
                                        e.Value = Properties.Resources.delete_32x32;
                                        break;
                                    }
                                case ModeEnum.DeleteWithNewAndSettings:
                                    {
                                        if ((layoutView1.GetRow(e.ListSourceRowIndex) as WheelViewInfo).ConfigurationType == ConfigurationTypeEnum.FromDefinition)
                                        {
                                            e.Value = Properties.Resources.technology_32x32;
                                        }
                                        break;
                                    }
                            }
                            break;
                        }

                    case "layoutViewColumnImageDelete":
                        {
                            // The delete field shows its icon in every mode.
                            e.Value = Properties.Resources.delete_32x32;
                            break;
                        }

                }
            }
        }
        /// <summary>
        /// Handles the CardClick event of the layoutView1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CardClickEventArgs"/> instance containing the event data.</param>
        private void LayoutView1_CardClick(object sender, DevExpress.XtraGrid.Views.Layout.Events.CardClickEventArgs e)
        {
            // The hit test finds which field of which card was clicked. The row handle is then
            // used directly as an index into _wheelConfigurations.
            LayoutViewHitInfo hitInfo = layoutView1.CalcHitInfo(e.Location);
            if (hitInfo.Column != null && hitInfo.Column.Name == "layoutViewColumnSettingImage")
            {
                switch (_mode)
                {
                    case ModeEnum.NewAndSettingsFunction:
                        {
                            //Prevent user from editing pre-defined items
                            if (_wheelConfigurations[hitInfo.RowHandle].ConfigurationType == ConfigurationTypeEnum.FromDefinition)
                            {
                                CreateSettingsForWheelConfig(_wheelConfigurations[hitInfo.RowHandle]);
                            }

                            break;
                        }
                    case ModeEnum.DeleteOnly:
                        {
                            // In DeleteOnly the settings field carries the delete icon, so a click
                            // there deletes.
                            var item = _wheelConfigurations[hitInfo.RowHandle];
                            DeleteItem(item);

                            break;
                        }
                    case ModeEnum.DeleteWithNewAndSettings:
                        {
                            //Prevent user from editing pre-defined items
                            if (_wheelConfigurations[hitInfo.RowHandle].ConfigurationType == ConfigurationTypeEnum.FromDefinition)
                            {
                                CreateSettingsForWheelConfig(_wheelConfigurations[hitInfo.RowHandle]);
                            }
                           
                          
                            break;
                        }
                }



            }
            else if (hitInfo.Column != null && hitInfo.Column.Name == "layoutViewColumnImageDelete")
            {
                // Clicking the delete field deletes in every mode.
                var item = _wheelConfigurations[hitInfo.RowHandle];
                DeleteItem(item);
            }
        }

        private void SimpleButtonNew_Click(object sender, EventArgs e)
        {


            //Creates the normal settingsview. It uses the SettingsControlManager in Core to manage the creation
            //Use Settingsmanager to create all controls for wheelconfiguration


          CreateSettingsForWheelConfig(null);
        }

        /// <summary>
        /// On OK, looks up the returned wheel by Id. If it is absent, it is appended to both the
        /// grid list and DefinedWheels. In every OK case all defined wheels are saved and the grid
        /// is refreshed. SingleOrDefault throws if two rows share the Id.
        /// </summary>
        private void WheelConfigConfirmed(Object sender, CloseWithObjectEventArgs e)
        {
            if (e.Result == DialogResult.OK)
            {

                WheelInfo wheel = (WheelInfo)e.HandledObject;
                //Update wheelconfigurations in gridview
                WheelViewInfo newConfig = _wheelConfigurations.SingleOrDefault(o => o.Id == wheel.Id);
                if (newConfig == null)
                {
                    _wheelConfigurations.Add(new WheelViewInfo(wheel));
                    CoreService.DefinedWheels.Add(wheel);

                   
                }
                Helper.SaveWheelConfigurations( null, CoreService.DefinedWheels, out _);
                _wheelConfigurations.ResetBindings();


            }
            // The editor counts as closed whenever the close is not cancelled, whatever the
            // result, which lets CanClose succeed again.
            if (!e.Cancel)
            {
                _configOpen = false;
            }
        }


        private void SimpleButtonCancel_Click(object sender, EventArgs e)
        {

        }

        private void LayoutView1_CustomDrawCardBackground(object sender, DevExpress.XtraGrid.Views.Layout.Events.LayoutViewCustomDrawCardBackgroundEventArgs e)
        {
            // Cards that are neither focused nor hot return early and keep the view's default
            // painting.
            if (!e.IsFocused && e.RowHandle != hotTrackRow)
                return;

            // Default painting comes first so the translucent tint lies over it.
            e.DefaultDraw();

            // A focused card with ShowSelected set gets red even if it is also hot. A focused card
            // without ShowSelected falls through to the hot check.
            if (e.IsFocused && _showSelected)
            {
                // An alpha of 25 out of 255 is about 10% opacity. Inflating by -1 shrinks the
                // bounds by one pixel on each side, so a 100x50 card is filled as 98x48.
                using (SolidBrush sb = new SolidBrush(Color.FromArgb(25, Color.Red)))
                {
                    e.Cache.FillRectangle(sb, Rectangle.Inflate(e.Bounds, -1, -1));
                }
            }
            else
            if (e.RowHandle == hotTrackRow)
            {
                using (SolidBrush sb = new SolidBrush(Color.FromArgb(25, Color.Blue)))
                {
                    e.Cache.FillRectangle(sb, Rectangle.Inflate(e.Bounds, -1, -1));
                }
            }

        }

        private void LayoutView1_MouseMove(object sender, MouseEventArgs e)
        {
            LayoutViewHitInfo hitInfo = (sender as LayoutView).CalcHitInfo(new Point(e.X, e.Y));
            // Both branches store the hit row handle, since a miss reports int.MinValue, the
            // no-hot-row marker.
            if (hitInfo.RowHandle != int.MinValue)
            {
                HotTrackRow = hitInfo.RowHandle;
            }
            else
            {
                HotTrackRow = int.MinValue;
            }
        }

   

      
        #endregion Private Methods
    }
}
