/*
 * Shows the channel configurations from CoreService.DefinedChannelConfigurations as cards,
 * filtered to fit the current project, and lets the user pick, edit, create or delete them.
 * LoadData builds the bound list, and the Load handler binds it to the grid, since LoadData only
 * binds once loading is complete. Unbound columns supply each card's icons according to Mode, and
 * card clicks lead to the settings editor, to deletion or to the ItemSelected event. An edit runs
 * on a clone inside an OK/Cancel container, and ChannelConfigConfirmed validates it, merges it
 * into both lists and saves the whole defined list. _channelConfigOpen is true while an editor is
 * shown, and CanClose uses it to refuse closing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Layout.Events;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
using QuadaLor.Core;
using QuadaLor.Language;
using Talon.ViewModels;
using SettingsTypeEnum = Talon.SettingsTypeEnum;

namespace Talon.Controls
{
    public partial class ChannelListControl : XtraUserControl, IApplicationMenuControl
    {
        /// <summary>
        /// Mode decides which icon the settings column shows, what a click on it does, and whether
        /// the bottom button panel is visible; only DeleteOnly hides the panel.
        /// </summary>
        public enum ModeEnum { NewAndSettingsFunction, DeleteOnly, DeleteWithNewAndSettings }

        /// <summary>
        /// Set just before an editor is shown and cleared when ChannelConfigConfirmed ends without
        /// cancelling.
        /// </summary>
        private bool _channelConfigOpen;
        /// <summary>
        /// The grid's data source; LoadData replaces the instance, and the click handlers use grid
        /// row handles directly as indexes into it.
        /// </summary>
        private BindingList<IChannelConfigurationForArray> channelConfigurations = new BindingList<IChannelConfigurationForArray>();
        /// <summary>
        /// int.MinValue means no card is under the mouse; the MouseMove handler uses the same value
        /// for that case.
        /// </summary>
        private int hotTrackRow = int.MinValue;
        /// <summary>
        /// Set in the Load handler; until then LoadData only fills the list and leaves binding to
        /// the Load handler.
        /// </summary>
        private bool LoadComplete;
        private ModeEnum mode;
        /// <summary>
        /// Card icon, sized in the Load handler and null before it runs.
        /// </summary>
        private Image RowImage;
        private IChannelConfigurationForArray LastChannelConfigUsed;
        private IProject Project;
        private bool _showSelected;
        public event EventHandler<IChannelConfigurationForArray> ItemSelected;
        /// <summary>
        /// Only stores the project; the list is filled later by LoadData or by the Load handler.
        /// </summary>
        public ChannelListControl(IProject project) : this()
        {
            Project = project;
        }

        public ChannelListControl()
        {
            InitializeComponent();
            InitLanguage();
        }

        public IChannelConfigurationForArray SelectedConfig { get; set; }

        /// <summary>
        /// The setter acts only on a change, so assigning the current value does nothing; mode
        /// starts as NewAndSettingsFunction, the enum's first member, while the panel keeps its own
        /// visibility.
        /// </summary>
        public ModeEnum Mode
        {
            get => mode;
            set
            {
                if (mode != value)
                {
                    mode = value;
                    switch (mode)
                    {
                        case ModeEnum.NewAndSettingsFunction:
                            panelControlButtons.Visible = true;
                            break;
                        case ModeEnum.DeleteOnly:
                            panelControlButtons.Visible = false;
                            break;
                        case ModeEnum.DeleteWithNewAndSettings:
                            panelControlButtons.Visible = true;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Enables a red tint over the focused card in LayoutView1_CustomDrawCardBackground;
        /// Invalidate asks for a repaint.
        /// </summary>
        public bool ShowSelected
        {
            get => _showSelected;
            set
            {
                _showSelected = value;
                Invalidate();
            }
        }

        /// <summary>
        /// A null or empty title hides the top banner, and any other text shows it.
        /// </summary>
        public string Title
        {
            get => labelControlTitle.Text;
            set
            {
                labelControlTitle.Text = value;
                panelControlTop.Visible = !string.IsNullOrEmpty(value);
                Invalidate();
            }
        }

        /// <summary>
        /// Refreshes both the old and the new row, so the old card loses its tint and the new one
        /// gains it; an unchanged value causes no refresh on repeated mouse moves.
        /// </summary>
        private int HotTrackRow
        {
            get => hotTrackRow;
            set
            {
                if (hotTrackRow != value)
                {
                    var prevRow = hotTrackRow;
                    hotTrackRow = value;
                    layoutView1.RefreshRow(prevRow);
                    layoutView1.RefreshRow(hotTrackRow);
                }
            }
        }

        /// <summary>
        /// While an editor is open, returns false with a message telling the user to accept or
        /// cancel it.
        /// </summary>
        public bool CanClose(out string message)
        {
            message = _channelConfigOpen ? Resources.M_AcceptOrCancelConfig_Text : null;
            return !_channelConfigOpen;
        }

        /// <summary>
        /// Example: with 4 receivers in the project, only setups whose Count is 8 and whose
        /// ReceiverId is 0 or the current receiver remain. A project without receivers skips that
        /// filter. If the global list is null, the previous list is kept.
        /// </summary>
        public void LoadData(IProject project)
        {
            Project = project;
            List<IChannelConfigurationForArray> definedChannelConfigurations = null;
            if (CoreService.DefinedChannelConfigurations != null)
            {
                // Setups with an empty Id are always dropped. Reconstructed setups are
                // hidden unless one is the currently selected setup, so the selection stays in the
                // list.
                definedChannelConfigurations = CoreService.DefinedChannelConfigurations.Where(o =>
                    o.Id != Guid.Empty &&
                    (o.ConfigurationType != ConfigurationTypeEnum.Reconstructed ||
                     SelectedConfig != null && o.Id == SelectedConfig.Id)).ToList();

                if (Project != null && Project.ReceiverList.Count > 0)
                {
                    definedChannelConfigurations = definedChannelConfigurations.Where(o =>
                        (o.ReceiverId == 0 || o.ReceiverId == Project.CurrentReceiverId) &&
                        o.Count == Project.ReceiverList.Count * 2).ToList();
                }
            }


            if (definedChannelConfigurations != null)
                channelConfigurations = new BindingList<IChannelConfigurationForArray>(definedChannelConfigurations);
            // Before the Load handler has run, binding is left to that handler.
            if (LoadComplete) gridControlChannels.DataSource = channelConfigurations;
        }

        /// <summary>
        /// A null config means a new one; an existing config is cloned, so the listed object stays
        /// unchanged until the edit is confirmed. For an existing config, the custom-placement flag
        /// comes from its placement type (Free or Mixed) and replaces the argument; the flag is
        /// passed on as Option 1 or 0.
        /// </summary>
        private void CreateSettingsForChannelConfig(IChannelConfigurationForArray channelConfig, bool showCustomPlacement = false)
        {
            LastChannelConfigUsed = channelConfig;
            if (channelConfig != null)
            {
                channelConfig = Helper.Clone(channelConfig);
                showCustomPlacement = channelConfig.ArrayPlacementType == ArrayPlacementTypeEnum.Free ||
                                      channelConfig.ArrayPlacementType == ArrayPlacementTypeEnum.Mixed;
            }

            if (channelConfig != null)
                new ChannelConfigListViewModel(channelConfig);

            var data = new SettingsControlManager.SettingsData()
            {
                SettingType = SettingsTypeEnum.ChannelConfiguration,
                Project = Project,
                Clear = true,
                Option = showCustomPlacement ? 1 : 0,
                SettingObject = channelConfig,
                ShowErrors = false,
            };
            var control =
                SettingsControlManager.CreateSettings(data, Width);
            var containerControl = new ContainerControlWithBackOk
            {
                BackOption = ContainerControlWithBackOk.BackOptionEnum.OkCancel
            };
            containerControl.OnClosing += ChannelConfigConfirmed;
            containerControl.AddControl(control, data.SettingObject);
            // Set before the container is shown, so CanClose blocks closing while the editor is
            // visible.
            _channelConfigOpen = true;
            containerControl.ShowInParent(this, Resources.Channel_Text, true, 3);
        }

        /// <summary>
        /// Removes the item from both the bound list and the global list only on Yes; no save is
        /// called here.
        /// </summary>
        private bool DeleteItem(IChannelConfigurationForArray item)
        {
            if (XtraMessageBox.Show(string.Format(Resources.M_DoYouWantToDeleteItem_String, item.Name),
                    Resources.DeleteItem_Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                channelConfigurations.Remove(item);
                CoreService.DefinedChannelConfigurations.Remove(item);
                return true;
            }

            return false;
        }

        private void InitLanguage()
        {
            simpleButtonCancel.Text = Resources.Cancel_Text;
            simpleButtonCreateCustom.Text = Resources.CreateCustom_Text;
            simpleButtonNew.Text = Resources.New_Text;
        }

        /// <summary>
        /// Acts only in NewAndSettingsFunction mode and only when the item is in the list; its
        /// index is used as the row handle.
        /// </summary>
        private void SelectItemInList(IChannelConfigurationForArray item)
        {
            if (item != null && mode == ModeEnum.NewAndSettingsFunction)
            {
                var index = channelConfigurations.IndexOf(item);
                if (index >= 0)
                {
                    layoutView1.FocusedRowHandle = index;
                    layoutView1.VisibleRecordIndex = 0;
                }
            }
        }

        /// <summary>
        /// On OK, the result is rejected when any listed setup has the same name or Verify fails;
        /// e.Cancel then keeps the editor open. Cancelled dialogs skip all checks.
        /// </summary>
        private void ChannelConfigConfirmed(object sender, CloseWithObjectEventArgs e)
        {
            if (e.Result == DialogResult.OK)
            {
                var model = (ChannelConfigListViewModel)e.HandledObject;
                var config = model.InnerList;
                if (channelConfigurations.SingleOrDefault(o => o.Name == config.Name) != null)
                {
                    XtraMessageBox.Show(string.Format(Resources.M_ConfigWithNameAlreadyExist_SelectOther_String, config.Name),
                        Resources.DuplicateName_Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Cancel = true;
                    return;
                }

                if (!config.Verify(out var error))
                {
                    XtraMessageBox.Show(string.Format(Resources.Error_ConfigHasErrors_String, error), Resources.ConfigurationError_Text,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    e.Cancel = true;
                    return;
                }

                // A setup with the same Id is compared using the existing name, so only a rename
                // counts as equal. Example: a pure rename renames the listed entry in place; any
                // other change gets a new Id and is added as a separate setup, leaving the
                // original as it was.
                var existingChannel = channelConfigurations.SingleOrDefault(o => o.Id == config.Id);
                if (existingChannel != null)
                {
                    var originalName = config.Name;
                    config.Name = existingChannel.Name;
                    if (config.EqualsTo(existingChannel))
                    {
                        existingChannel.Name = originalName;
                        LastChannelConfigUsed = null;
                    }
                    else
                    {
                        config.Name = originalName;
                        config.GenerateNewId();
                        existingChannel = null;
                    }
                }

                if (existingChannel == null)
                {
                    channelConfigurations.Add(config);
                    CoreService.DefinedChannelConfigurations.Add(config);
                    SelectItemInList(config);
                }

                // The whole defined list is saved after each accepted edit; a save error is shown
                // to the user.
                Helper.SaveChannelConfigurations(null, CoreService.DefinedChannelConfigurations, out error);
                // The save reports failure through error; an empty or null error means success.
                if (!string.IsNullOrEmpty(error))
                    XtraMessageBox.Show(error, Resources.ConfigurationError_Text,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Makes the grid show in-place changes such as a rename, which add or remove
                // notifications would not cover.
                channelConfigurations.ResetBindings();
            }

            // A cancelled close leaves the editor open, so the flag stays set.
            if (!e.Cancel) _channelConfigOpen = false;
        }

        /// <summary>
        /// Loads data only if nothing is loaded yet and global setups exist, then binds. If
        /// SelectedConfig is not in the list, IndexOf gives -1 for both assignments.
        /// </summary>
        private void ChannelListControl_Load(object sender, EventArgs e)
        {
            if (channelConfigurations.Count == 0 && CoreService.DefinedChannelConfigurations != null &&
                CoreService.DefinedChannelConfigurations.Count > 0)
            {
                LoadData(Project);
            }
            LoadComplete = true;
            gridControlChannels.DataSource = channelConfigurations;
            if (SelectedConfig != null)
            {
                var index = channelConfigurations.IndexOf(SelectedConfig);
                layoutView1.FocusedRowHandle = index;
                layoutView1.VisibleRecordIndex = index;
            }

            //size the icon
            var layout = layoutView1.CardMinSize.Height - 4;
            var imagecol = layoutView1.Columns[layoutViewColumnImage.Name];
            var width = imagecol.VisibleWidth;
            layout = Math.Min(layout, width);
            // The icon side is the smaller of the card's minimum height minus 4 and the image
            // column's width. Example: a 66-pixel card and a 76-pixel column give 62; a larger
            // size yields a scaled square copy, and otherwise the resource is used unchanged, so
            // the icon is only scaled up.
            if (layout > Properties.Resources.documentmap_32x32.Height)
                RowImage = new Bitmap(Properties.Resources.documentmap_32x32, layout, layout);
            else
                RowImage = Properties.Resources.documentmap_32x32;
        }

        /// <summary>
        /// The image column always gets RowImage and the delete column always gets the delete icon.
        /// In the two settings modes, the settings column gets the gear icon only for
        /// FromDefinition rows; other rows get no value. DeleteOnly puts the delete icon there
        /// instead.
        /// </summary>
        private void LayoutView1_CustomUnboundColumnData(object sender, CustomColumnDataEventArgs e)
        {
            if (e.IsGetData)
                switch (e.Column.Name)
                {
                    case nameof(layoutViewColumnImage):
                        e.Value = RowImage;
                        break;
                    case nameof(layoutViewColumnSettingImage):
                        switch (mode)
                        {
                            case ModeEnum.NewAndSettingsFunction:
                                if (layoutView1.GetRow(e.ListSourceRowIndex) is IChannelConfigurationForArray channelConfig && channelConfig.ConfigurationType == ConfigurationTypeEnum.FromDefinition)
                                    e.Value = Properties.Resources.technology_32x32;
                                break;
                            case ModeEnum.DeleteOnly:
                                e.Value = Properties.Resources.delete_32x32;
                                break;
                            case ModeEnum.DeleteWithNewAndSettings:
                                if (layoutView1.GetRow(e.ListSourceRowIndex) is IChannelConfigurationForArray standardConfig && standardConfig.ConfigurationType == ConfigurationTypeEnum.FromDefinition)
                                    e.Value = Properties.Resources.technology_32x32;
                                break;
                        }

                        break;
                    case nameof(layoutViewColumnDeleteImage):
                        e.Value = Properties.Resources.delete_32x32;
                        break;
                }
        }

        /// <summary>
        /// Hit-tests the click to decide between the settings column, the delete column and the
        /// card itself. Row handles are used as list indexes, which the designer supports by
        /// disabling sorting and filtering.
        /// </summary>
        private void LayoutView1_CardClick(object sender, DevExpress.XtraGrid.Views.Layout.Events.CardClickEventArgs e)
        {
            gridControlChannels.PointToClient(e.Location);
            LayoutViewHitInfo info =
                layoutView1.CalcHitInfo(e.Location);
            if (info.Column != null && info.Column.Name == nameof(layoutViewColumnSettingImage))
            {
                switch (mode)
                {
                    // The when guards match the icon rules, so a click on a setting column that
                    // shows no icon does nothing and does not raise ItemSelected.
                    case ModeEnum.NewAndSettingsFunction when channelConfigurations[info.RowHandle].ConfigurationType == ConfigurationTypeEnum.FromDefinition:
                        CreateSettingsForChannelConfig(channelConfigurations[info.RowHandle]);
                        break;
                    case ModeEnum.DeleteOnly:
                        var customChannelConfig = channelConfigurations[info.RowHandle];
                        DeleteItem(customChannelConfig);
                        break;
                    case ModeEnum.DeleteWithNewAndSettings when channelConfigurations[info.RowHandle].ConfigurationType == ConfigurationTypeEnum.FromDefinition:
                        CreateSettingsForChannelConfig(channelConfigurations[info.RowHandle]);
                        break;
                }
            }
            else if (info.Column != null && info.Column.Name == nameof(layoutViewColumnDeleteImage))
            {
                var channelConfig = channelConfigurations[info.RowHandle];
                DeleteItem(channelConfig);
            }
            else
            {
                // Any click outside the two icon columns reports the card as chosen.
                ItemSelected?.Invoke(this, channelConfigurations[e.RowHandle]);
            }
        }

        private void SimpleButtonNew_Click(object sender, EventArgs e)
        {
            CreateSettingsForChannelConfig(null);
        }

        /// <summary>
        /// Null with true opens a new setup with the custom placement option.
        /// </summary>
        private void SimpleButtonCreateCustom_Click(object sender, EventArgs e)
        {
            CreateSettingsForChannelConfig(null, true);
        }


        /// <summary>
        /// Raises ItemSelected with null, so handlers can tell a cancel apart from a chosen setup.
        /// </summary>
        private void SimpleButtonCancel_Click(object sender, EventArgs e)
        {
            ItemSelected?.Invoke(this, null);
        }

        private void LayoutView1_CustomCardLayout(object sender, LayoutViewCustomCardLayoutEventArgs e)
        {
            // Reconstructed setups have their settings icon hidden on their own card.
            if (layoutView1.GetRow(e.RowHandle) is IChannelConfigurationForArray channelConfig && channelConfig.ConfigurationType == ConfigurationTypeEnum.Reconstructed)
            {
                // The field name is read from the column's LayoutViewField, so the visibility
                // difference targets the field the designer bound to that column.
                var name = layoutView1.Columns[layoutViewColumnSettingImage.Name].LayoutViewField.Name;
            e.CardDifferences.AddItemDifference(name, LayoutItemDifferenceType.Visibility, false);
            }
        }

        /// <summary>
        /// Only focused or hot-tracked cards get the default drawing plus a tint with alpha 25,
        /// inset by one pixel. Example: a focused card under the mouse with ShowSelected off falls
        /// through to the blue hot-track tint.
        /// </summary>
        private void LayoutView1_CustomDrawCardBackground(object sender, DevExpress.XtraGrid.Views.Layout.Events.LayoutViewCustomDrawCardBackgroundEventArgs e)
        {
            if (!e.IsFocused && e.RowHandle != hotTrackRow)
                return;
            e.DefaultDraw();
            if (e.IsFocused && _showSelected)
            {
                using (var brush = new SolidBrush(Color.FromArgb(25, Color.Red)))
                    e.Cache.FillRectangle(brush, Rectangle.Inflate(e.Bounds, -1, -1));
            }
            else if (e.RowHandle == hotTrackRow)
            {
                using (var brush = new SolidBrush(Color.FromArgb(25, Color.Blue)))
                    e.Cache.FillRectangle(brush, Rectangle.Inflate(e.Bounds, -1, -1));
            }
        }

        /// <summary>
        /// Follows the card under the pointer; over empty space the value becomes int.MinValue, and
        /// the HotTrackRow setter then clears the old tint.
        /// </summary>
        private void LayoutView1_MouseMove(object sender, MouseEventArgs e)
        {
            var hitInfo = ((LayoutView) sender).CalcHitInfo(new Point(e.X, e.Y));
            if (hitInfo.RowHandle != int.MinValue)
                HotTrackRow = hitInfo.RowHandle;
            else
                HotTrackRow = int.MinValue;
        }
    }
}
