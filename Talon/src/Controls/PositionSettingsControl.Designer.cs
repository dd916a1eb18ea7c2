using CommonControls;

namespace Talon.Controls
{
    partial class PositionSettingsControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelControlTitle = new DevExpress.XtraEditors.LabelControl();
            this.listBoxControl1 = new System.Windows.Forms.ListBox();
            this.labelControlSerialPortStatus = new DevExpress.XtraEditors.LabelControl();
            this.labelControlConnectionStatus = new DevExpress.XtraEditors.LabelControl();
            this.labelControlLongitudeValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlAltitudeValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlLatitudeValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlCoordinates = new DevExpress.XtraEditors.LabelControl();
            this.labelControlLatitudeCaption = new DevExpress.XtraEditors.LabelControl();
            this.labelControlAltitudeCaption = new DevExpress.XtraEditors.LabelControl();
            this.labelControlLongitudeCaption = new DevExpress.XtraEditors.LabelControl();
            this.lookUpEditPositioningSource = new DevExpress.XtraEditors.LookUpEdit();
            this.labelControlPositionSource = new DevExpress.XtraEditors.LabelControl();
            this.labelControlAdvanced = new DevExpress.XtraEditors.LabelControl();
            this.toggleSwitchAdvanced = new DevExpress.XtraEditors.ToggleSwitch();
            this.stackPanelPositionSystem = new DevExpress.Utils.Layout.StackPanel();
            this.tablePanelGpsCoordinates = new DevExpress.Utils.Layout.TablePanel();
            this.stackPanelAdvancedSwitch = new DevExpress.Utils.Layout.StackPanel();
            this.simpleButtonPauseSerialDataOutput = new DevExpress.XtraEditors.SimpleButton();
            this.labelControlTotalStation = new DevExpress.XtraEditors.LabelControl();
            this.lookUpEditTotalStation = new DevExpress.XtraEditors.LookUpEdit();
            this.tablePanelTotalStationSettings = new DevExpress.Utils.Layout.TablePanel();
            this.labelControlTotalStationUnitSystem = new DevExpress.XtraEditors.LabelControl();
            this.lookUpEditTotalStationUnitSystem = new DevExpress.XtraEditors.LookUpEdit();
            this.labelControlTotalStationSettingsCaption = new DevExpress.XtraEditors.LabelControl();
            this.serialPortConfigurationControl1 = new SerialPortConfigurationControl();
            this.xtraScrollableControlMain = new DevExpress.XtraEditors.XtraScrollableControl();
            this.quadaLorPanelControlSerialPortData = new QuadaLorPanelControl();
            this.tablePanelSerialPortStatus = new DevExpress.Utils.Layout.TablePanel();
            this.quadaLorPanelControlTotalStationSettings = new QuadaLorPanelControl();
            this.quadaLorPanelControlSerialPortSettings = new QuadaLorPanelControl();
            this.panelControlPositioning = new QuadaLorPanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditPositioningSource.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.toggleSwitchAdvanced.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.stackPanelPositionSystem)).BeginInit();
            this.stackPanelPositionSystem.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanelGpsCoordinates)).BeginInit();
            this.tablePanelGpsCoordinates.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stackPanelAdvancedSwitch)).BeginInit();
            this.stackPanelAdvancedSwitch.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditTotalStation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanelTotalStationSettings)).BeginInit();
            this.tablePanelTotalStationSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditTotalStationUnitSystem.Properties)).BeginInit();
            this.xtraScrollableControlMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.quadaLorPanelControlSerialPortData)).BeginInit();
            this.quadaLorPanelControlSerialPortData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanelSerialPortStatus)).BeginInit();
            this.tablePanelSerialPortStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.quadaLorPanelControlTotalStationSettings)).BeginInit();
            this.quadaLorPanelControlTotalStationSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.quadaLorPanelControlSerialPortSettings)).BeginInit();
            this.quadaLorPanelControlSerialPortSettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlPositioning)).BeginInit();
            this.panelControlPositioning.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelControlTitle
            // 
            this.labelControlTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
            this.labelControlTitle.Appearance.Options.UseFont = true;
            this.labelControlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlTitle.Location = new System.Drawing.Point(0, 0);
            this.labelControlTitle.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlTitle.Name = "labelControlTitle";
            this.labelControlTitle.Padding = new System.Windows.Forms.Padding(5);
            this.labelControlTitle.Size = new System.Drawing.Size(146, 29);
            this.labelControlTitle.TabIndex = 0;
            this.labelControlTitle.Text = "Position settings";
            this.labelControlTitle.Visible = false;
            // 
            // listBoxControl1
            // 
            this.tablePanelSerialPortStatus.SetColumn(this.listBoxControl1, 0);
            this.tablePanelSerialPortStatus.SetColumnSpan(this.listBoxControl1, 2);
            this.listBoxControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxControl1.FormattingEnabled = true;
            this.listBoxControl1.ItemHeight = 23;
            this.listBoxControl1.Location = new System.Drawing.Point(5, 31);
            this.listBoxControl1.Margin = new System.Windows.Forms.Padding(5);
            this.listBoxControl1.Name = "listBoxControl1";
            this.tablePanelSerialPortStatus.SetRow(this.listBoxControl1, 1);
            this.listBoxControl1.Size = new System.Drawing.Size(1113, 158);
            this.listBoxControl1.TabIndex = 5;
            // 
            // labelControlSerialPortStatus
            // 
            this.tablePanelSerialPortStatus.SetColumn(this.labelControlSerialPortStatus, 0);
            this.tablePanelSerialPortStatus.SetColumnSpan(this.labelControlSerialPortStatus, 2);
            this.labelControlSerialPortStatus.Location = new System.Drawing.Point(5, 199);
            this.labelControlSerialPortStatus.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlSerialPortStatus.Name = "labelControlSerialPortStatus";
            this.tablePanelSerialPortStatus.SetRow(this.labelControlSerialPortStatus, 2);
            this.labelControlSerialPortStatus.Size = new System.Drawing.Size(25, 12);
            this.labelControlSerialPortStatus.TabIndex = 4;
            this.labelControlSerialPortStatus.Text = "OK";
            // 
            // labelControlConnectionStatus
            // 
            this.tablePanelSerialPortStatus.SetColumn(this.labelControlConnectionStatus, 0);
            this.labelControlConnectionStatus.Location = new System.Drawing.Point(5, 5);
            this.labelControlConnectionStatus.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlConnectionStatus.Name = "labelControlConnectionStatus";
            this.tablePanelSerialPortStatus.SetRow(this.labelControlConnectionStatus, 0);
            this.labelControlConnectionStatus.Size = new System.Drawing.Size(136, 16);
            this.labelControlConnectionStatus.TabIndex = 2;
            this.labelControlConnectionStatus.Text = "Serial port data:";
            // 
            // labelControlLongitudeValue
            // 
            this.labelControlLongitudeValue.Appearance.FontSizeDelta = 1;
            this.labelControlLongitudeValue.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlLongitudeValue.Appearance.Options.UseFont = true;
            this.tablePanelGpsCoordinates.SetColumn(this.labelControlLongitudeValue, 2);
            this.labelControlLongitudeValue.Location = new System.Drawing.Point(457, 38);
            this.labelControlLongitudeValue.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlLongitudeValue.Name = "labelControlLongitudeValue";
            this.tablePanelGpsCoordinates.SetRow(this.labelControlLongitudeValue, 1);
            this.labelControlLongitudeValue.Size = new System.Drawing.Size(18, 24);
            this.labelControlLongitudeValue.TabIndex = 6;
            this.labelControlLongitudeValue.Text = "--";
            // 
            // labelControlAltitudeValue
            // 
            this.labelControlAltitudeValue.Appearance.FontSizeDelta = 1;
            this.labelControlAltitudeValue.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlAltitudeValue.Appearance.Options.UseFont = true;
            this.tablePanelGpsCoordinates.SetColumn(this.labelControlAltitudeValue, 3);
            this.labelControlAltitudeValue.Location = new System.Drawing.Point(795, 38);
            this.labelControlAltitudeValue.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlAltitudeValue.Name = "labelControlAltitudeValue";
            this.tablePanelGpsCoordinates.SetRow(this.labelControlAltitudeValue, 1);
            this.labelControlAltitudeValue.Size = new System.Drawing.Size(18, 24);
            this.labelControlAltitudeValue.TabIndex = 5;
            this.labelControlAltitudeValue.Text = "--";
            // 
            // labelControlLatitudeValue
            // 
            this.labelControlLatitudeValue.Appearance.FontSizeDelta = 1;
            this.labelControlLatitudeValue.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlLatitudeValue.Appearance.Options.UseFont = true;
            this.tablePanelGpsCoordinates.SetColumn(this.labelControlLatitudeValue, 1);
            this.labelControlLatitudeValue.Location = new System.Drawing.Point(120, 38);
            this.labelControlLatitudeValue.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlLatitudeValue.Name = "labelControlLatitudeValue";
            this.tablePanelGpsCoordinates.SetRow(this.labelControlLatitudeValue, 1);
            this.labelControlLatitudeValue.Size = new System.Drawing.Size(18, 24);
            this.labelControlLatitudeValue.TabIndex = 5;
            this.labelControlLatitudeValue.Text = "--";
            // 
            // labelControlCoordinates
            // 
            this.tablePanelGpsCoordinates.SetColumn(this.labelControlCoordinates, 0);
            this.labelControlCoordinates.Location = new System.Drawing.Point(5, 38);
            this.labelControlCoordinates.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlCoordinates.Name = "labelControlCoordinates";
            this.tablePanelGpsCoordinates.SetRow(this.labelControlCoordinates, 1);
            this.labelControlCoordinates.Size = new System.Drawing.Size(105, 23);
            this.labelControlCoordinates.TabIndex = 4;
            this.labelControlCoordinates.Text = "Coordinates:";
            // 
            // labelControlLatitudeCaption
            // 
            this.tablePanelGpsCoordinates.SetColumn(this.labelControlLatitudeCaption, 1);
            this.labelControlLatitudeCaption.Location = new System.Drawing.Point(120, 5);
            this.labelControlLatitudeCaption.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlLatitudeCaption.Name = "labelControlLatitudeCaption";
            this.tablePanelGpsCoordinates.SetRow(this.labelControlLatitudeCaption, 0);
            this.labelControlLatitudeCaption.Size = new System.Drawing.Size(67, 23);
            this.labelControlLatitudeCaption.TabIndex = 3;
            this.labelControlLatitudeCaption.Text = "Latitude";
            // 
            // labelControlAltitudeCaption
            // 
            this.tablePanelGpsCoordinates.SetColumn(this.labelControlAltitudeCaption, 3);
            this.labelControlAltitudeCaption.Location = new System.Drawing.Point(795, 5);
            this.labelControlAltitudeCaption.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlAltitudeCaption.Name = "labelControlAltitudeCaption";
            this.tablePanelGpsCoordinates.SetRow(this.labelControlAltitudeCaption, 0);
            this.labelControlAltitudeCaption.Size = new System.Drawing.Size(63, 23);
            this.labelControlAltitudeCaption.TabIndex = 3;
            this.labelControlAltitudeCaption.Text = "Altitude";
            // 
            // labelControlLongitudeCaption
            // 
            this.tablePanelGpsCoordinates.SetColumn(this.labelControlLongitudeCaption, 2);
            this.labelControlLongitudeCaption.Location = new System.Drawing.Point(457, 5);
            this.labelControlLongitudeCaption.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlLongitudeCaption.Name = "labelControlLongitudeCaption";
            this.tablePanelGpsCoordinates.SetRow(this.labelControlLongitudeCaption, 0);
            this.labelControlLongitudeCaption.Size = new System.Drawing.Size(83, 23);
            this.labelControlLongitudeCaption.TabIndex = 3;
            this.labelControlLongitudeCaption.Text = "Longitude";
            // 
            // lookUpEditPositioningSource
            // 
            this.lookUpEditPositioningSource.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.lookUpEditPositioningSource.Location = new System.Drawing.Point(148, 10);
            this.lookUpEditPositioningSource.Margin = new System.Windows.Forms.Padding(5);
            this.lookUpEditPositioningSource.Name = "lookUpEditPositioningSource";
            this.lookUpEditPositioningSource.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lookUpEditPositioningSource.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name")});
            this.lookUpEditPositioningSource.Properties.ShowFooter = false;
            this.lookUpEditPositioningSource.Properties.ShowHeader = false;
            this.lookUpEditPositioningSource.Size = new System.Drawing.Size(974, 30);
            this.stackPanelPositionSystem.SetStretched(this.lookUpEditPositioningSource, true);
            this.lookUpEditPositioningSource.TabIndex = 2;
            this.lookUpEditPositioningSource.EditValueChanged += new System.EventHandler(this.LookUpEditPositioningSource_EditValueChanged);
            // 
            // labelControlPositionSource
            // 
            this.labelControlPositionSource.Location = new System.Drawing.Point(5, 13);
            this.labelControlPositionSource.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlPositionSource.Name = "labelControlPositionSource";
            this.labelControlPositionSource.Size = new System.Drawing.Size(133, 23);
            this.labelControlPositionSource.TabIndex = 1;
            this.labelControlPositionSource.Text = "Position system:";
            // 
            // labelControlAdvanced
            // 
            this.labelControlAdvanced.Location = new System.Drawing.Point(5, 10);
            this.labelControlAdvanced.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlAdvanced.Name = "labelControlAdvanced";
            this.labelControlAdvanced.Size = new System.Drawing.Size(159, 23);
            this.labelControlAdvanced.TabIndex = 8;
            this.labelControlAdvanced.Text = "Advanced settings:";
            // 
            // toggleSwitchAdvanced
            // 
            this.toggleSwitchAdvanced.Location = new System.Drawing.Point(174, 8);
            this.toggleSwitchAdvanced.Margin = new System.Windows.Forms.Padding(5);
            this.toggleSwitchAdvanced.Name = "toggleSwitchAdvanced";
            this.toggleSwitchAdvanced.Properties.OffText = "Off";
            this.toggleSwitchAdvanced.Properties.OnText = "On";
            this.toggleSwitchAdvanced.Size = new System.Drawing.Size(158, 27);
            this.toggleSwitchAdvanced.TabIndex = 7;
            this.toggleSwitchAdvanced.Toggled += new System.EventHandler(this.ToggleSwitchAdvanced_Toggled);
            // 
            // stackPanelPositionSystem
            // 
            this.stackPanelPositionSystem.Controls.Add(this.labelControlPositionSource);
            this.stackPanelPositionSystem.Controls.Add(this.lookUpEditPositioningSource);
            this.stackPanelPositionSystem.Dock = System.Windows.Forms.DockStyle.Top;
            this.stackPanelPositionSystem.Location = new System.Drawing.Point(5, 5);
            this.stackPanelPositionSystem.Margin = new System.Windows.Forms.Padding(5);
            this.stackPanelPositionSystem.Name = "stackPanelPositionSystem";
            this.stackPanelPositionSystem.Size = new System.Drawing.Size(1127, 50);
            this.stackPanelPositionSystem.TabIndex = 11;
            // 
            // tablePanelGpsCoordinates
            // 
            this.tablePanelGpsCoordinates.AutoSize = true;
            this.tablePanelGpsCoordinates.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 5F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F)});
            this.tablePanelGpsCoordinates.Controls.Add(this.labelControlCoordinates);
            this.tablePanelGpsCoordinates.Controls.Add(this.labelControlAltitudeValue);
            this.tablePanelGpsCoordinates.Controls.Add(this.labelControlLongitudeValue);
            this.tablePanelGpsCoordinates.Controls.Add(this.labelControlLatitudeCaption);
            this.tablePanelGpsCoordinates.Controls.Add(this.labelControlLongitudeCaption);
            this.tablePanelGpsCoordinates.Controls.Add(this.labelControlLatitudeValue);
            this.tablePanelGpsCoordinates.Controls.Add(this.labelControlAltitudeCaption);
            this.tablePanelGpsCoordinates.Dock = System.Windows.Forms.DockStyle.Top;
            this.tablePanelGpsCoordinates.Location = new System.Drawing.Point(5, 55);
            this.tablePanelGpsCoordinates.Margin = new System.Windows.Forms.Padding(5);
            this.tablePanelGpsCoordinates.Name = "tablePanelGpsCoordinates";
            this.tablePanelGpsCoordinates.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 26F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 26F)});
            this.tablePanelGpsCoordinates.Size = new System.Drawing.Size(1127, 67);
            this.tablePanelGpsCoordinates.TabIndex = 7;
            // 
            // stackPanelAdvancedSwitch
            // 
            this.stackPanelAdvancedSwitch.Controls.Add(this.labelControlAdvanced);
            this.stackPanelAdvancedSwitch.Controls.Add(this.toggleSwitchAdvanced);
            this.stackPanelAdvancedSwitch.Dock = System.Windows.Forms.DockStyle.Top;
            this.stackPanelAdvancedSwitch.Location = new System.Drawing.Point(0, 391);
            this.stackPanelAdvancedSwitch.Margin = new System.Windows.Forms.Padding(5);
            this.stackPanelAdvancedSwitch.Name = "stackPanelAdvancedSwitch";
            this.stackPanelAdvancedSwitch.Size = new System.Drawing.Size(1137, 44);
            this.stackPanelAdvancedSwitch.TabIndex = 11;
            // 
            // simpleButtonPauseSerialDataOutput
            // 
            this.tablePanelSerialPortStatus.SetColumn(this.simpleButtonPauseSerialDataOutput, 1);
            this.simpleButtonPauseSerialDataOutput.ImageOptions.Image = global::Talon.Properties.Resources.pause_16x161;
            this.simpleButtonPauseSerialDataOutput.Location = new System.Drawing.Point(151, 5);
            this.simpleButtonPauseSerialDataOutput.Margin = new System.Windows.Forms.Padding(5);
            this.simpleButtonPauseSerialDataOutput.Name = "simpleButtonPauseSerialDataOutput";
            this.simpleButtonPauseSerialDataOutput.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
            this.tablePanelSerialPortStatus.SetRow(this.simpleButtonPauseSerialDataOutput, 0);
            this.simpleButtonPauseSerialDataOutput.Size = new System.Drawing.Size(967, 16);
            this.simpleButtonPauseSerialDataOutput.TabIndex = 6;
            this.simpleButtonPauseSerialDataOutput.Click += new System.EventHandler(this.SimpleButtonPauseSerialDataOutput_Click);
            // 
            // labelControlTotalStation
            // 
            this.labelControlTotalStation.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.tablePanelTotalStationSettings.SetColumn(this.labelControlTotalStation, 0);
            this.labelControlTotalStation.Location = new System.Drawing.Point(5, 50);
            this.labelControlTotalStation.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlTotalStation.Name = "labelControlTotalStation";
            this.labelControlTotalStation.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tablePanelTotalStationSettings.SetRow(this.labelControlTotalStation, 1);
            this.labelControlTotalStation.Size = new System.Drawing.Size(115, 30);
            this.labelControlTotalStation.TabIndex = 2;
            this.labelControlTotalStation.Text = "Total station:";
            // 
            // lookUpEditTotalStation
            // 
            this.tablePanelTotalStationSettings.SetColumn(this.lookUpEditTotalStation, 1);
            this.lookUpEditTotalStation.Location = new System.Drawing.Point(197, 50);
            this.lookUpEditTotalStation.Margin = new System.Windows.Forms.Padding(5);
            this.lookUpEditTotalStation.Name = "lookUpEditTotalStation";
            this.lookUpEditTotalStation.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lookUpEditTotalStation.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("TotalStationOutputFormat", "Brand"),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default)});
            this.lookUpEditTotalStation.Properties.ShowFooter = false;
            this.lookUpEditTotalStation.Properties.ShowHeader = false;
            this.tablePanelTotalStationSettings.SetRow(this.lookUpEditTotalStation, 1);
            this.lookUpEditTotalStation.Size = new System.Drawing.Size(921, 30);
            this.lookUpEditTotalStation.TabIndex = 3;
            this.lookUpEditTotalStation.EditValueChanged += new System.EventHandler(this.LookUpEditTotalStation_EditValueChanged);
            // 
            // tablePanelTotalStationSettings
            // 
            this.tablePanelTotalStationSettings.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 5F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 55F)});
            this.tablePanelTotalStationSettings.Controls.Add(this.labelControlTotalStation);
            this.tablePanelTotalStationSettings.Controls.Add(this.lookUpEditTotalStation);
            this.tablePanelTotalStationSettings.Controls.Add(this.labelControlTotalStationUnitSystem);
            this.tablePanelTotalStationSettings.Controls.Add(this.lookUpEditTotalStationUnitSystem);
            this.tablePanelTotalStationSettings.Controls.Add(this.labelControlTotalStationSettingsCaption);
            this.tablePanelTotalStationSettings.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablePanelTotalStationSettings.Location = new System.Drawing.Point(7, 7);
            this.tablePanelTotalStationSettings.Margin = new System.Windows.Forms.Padding(5);
            this.tablePanelTotalStationSettings.Name = "tablePanelTotalStationSettings";
            this.tablePanelTotalStationSettings.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 26F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 26F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 26F)});
            this.tablePanelTotalStationSettings.Size = new System.Drawing.Size(1123, 126);
            this.tablePanelTotalStationSettings.TabIndex = 5;
            // 
            // labelControlTotalStationUnitSystem
            // 
            this.labelControlTotalStationUnitSystem.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.tablePanelTotalStationSettings.SetColumn(this.labelControlTotalStationUnitSystem, 0);
            this.labelControlTotalStationUnitSystem.Location = new System.Drawing.Point(5, 91);
            this.labelControlTotalStationUnitSystem.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlTotalStationUnitSystem.Name = "labelControlTotalStationUnitSystem";
            this.labelControlTotalStationUnitSystem.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tablePanelTotalStationSettings.SetRow(this.labelControlTotalStationUnitSystem, 2);
            this.labelControlTotalStationUnitSystem.Size = new System.Drawing.Size(182, 30);
            this.labelControlTotalStationUnitSystem.TabIndex = 4;
            this.labelControlTotalStationUnitSystem.Text = "Unit system from TS:";
            // 
            // lookUpEditTotalStationUnitSystem
            // 
            this.tablePanelTotalStationSettings.SetColumn(this.lookUpEditTotalStationUnitSystem, 1);
            this.lookUpEditTotalStationUnitSystem.Location = new System.Drawing.Point(197, 91);
            this.lookUpEditTotalStationUnitSystem.Margin = new System.Windows.Forms.Padding(5);
            this.lookUpEditTotalStationUnitSystem.Name = "lookUpEditTotalStationUnitSystem";
            this.lookUpEditTotalStationUnitSystem.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lookUpEditTotalStationUnitSystem.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("UnitSystem", "UnitSystem", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name")});
            this.lookUpEditTotalStationUnitSystem.Properties.DisplayMember = "Name";
            this.lookUpEditTotalStationUnitSystem.Properties.ShowFooter = false;
            this.lookUpEditTotalStationUnitSystem.Properties.ShowHeader = false;
            this.lookUpEditTotalStationUnitSystem.Properties.ValueMember = "UnitSystem";
            this.tablePanelTotalStationSettings.SetRow(this.lookUpEditTotalStationUnitSystem, 2);
            this.lookUpEditTotalStationUnitSystem.Size = new System.Drawing.Size(921, 30);
            this.lookUpEditTotalStationUnitSystem.TabIndex = 5;
            this.lookUpEditTotalStationUnitSystem.EditValueChanged += new System.EventHandler(this.LookUpEditTotalStationUnitSystem_EditValueChanged);
            // 
            // labelControlTotalStationSettingsCaption
            // 
            this.labelControlTotalStationSettingsCaption.Appearance.FontSizeDelta = 2;
            this.labelControlTotalStationSettingsCaption.Appearance.Options.UseFont = true;
            this.labelControlTotalStationSettingsCaption.AppearanceHovered.FontSizeDelta = 2;
            this.labelControlTotalStationSettingsCaption.AppearanceHovered.Options.UseFont = true;
            this.labelControlTotalStationSettingsCaption.AppearancePressed.FontSizeDelta = 2;
            this.labelControlTotalStationSettingsCaption.AppearancePressed.Options.UseFont = true;
            this.labelControlTotalStationSettingsCaption.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.tablePanelTotalStationSettings.SetColumn(this.labelControlTotalStationSettingsCaption, 1);
            this.labelControlTotalStationSettingsCaption.Location = new System.Drawing.Point(197, 5);
            this.labelControlTotalStationSettingsCaption.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlTotalStationSettingsCaption.Name = "labelControlTotalStationSettingsCaption";
            this.labelControlTotalStationSettingsCaption.Padding = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.tablePanelTotalStationSettings.SetRow(this.labelControlTotalStationSettingsCaption, 0);
            this.labelControlTotalStationSettingsCaption.Size = new System.Drawing.Size(209, 35);
            this.labelControlTotalStationSettingsCaption.TabIndex = 2;
            this.labelControlTotalStationSettingsCaption.Text = "Total station settings";
            // 
            // serialPortConfigurationControl1
            // 
            this.serialPortConfigurationControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.serialPortConfigurationControl1.ComPortMessage = "";
            this.serialPortConfigurationControl1.DisplayMode = SerialPortConfigurationControl.DisplayModeEnum.All;
            this.serialPortConfigurationControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.serialPortConfigurationControl1.Location = new System.Drawing.Point(7, 7);
            this.serialPortConfigurationControl1.Margin = new System.Windows.Forms.Padding(8, 9, 8, 9);
            this.serialPortConfigurationControl1.Name = "serialPortConfigurationControl1";
            this.serialPortConfigurationControl1.Size = new System.Drawing.Size(1123, 250);
            this.serialPortConfigurationControl1.TabIndex = 1;
            this.serialPortConfigurationControl1.SettingsChanged += new System.Action<QuadaLor.Core.SerialPortSettings>(this.SerialPortConfigurationControl1_SettingsChanged);
            this.serialPortConfigurationControl1.SizeChanged += new System.EventHandler(this.SerialPortConfigurationControl1_SizeChanged);
            this.serialPortConfigurationControl1.Resize += new System.EventHandler(this.SerialPortConfigurationControl1_Resize);
            // 
            // xtraScrollableControlMain
            // 
            this.xtraScrollableControlMain.Controls.Add(this.quadaLorPanelControlSerialPortData);
            this.xtraScrollableControlMain.Controls.Add(this.quadaLorPanelControlTotalStationSettings);
            this.xtraScrollableControlMain.Controls.Add(this.stackPanelAdvancedSwitch);
            this.xtraScrollableControlMain.Controls.Add(this.quadaLorPanelControlSerialPortSettings);
            this.xtraScrollableControlMain.Controls.Add(this.panelControlPositioning);
            this.xtraScrollableControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xtraScrollableControlMain.Location = new System.Drawing.Point(0, 29);
            this.xtraScrollableControlMain.Margin = new System.Windows.Forms.Padding(5);
            this.xtraScrollableControlMain.Name = "xtraScrollableControlMain";
            this.xtraScrollableControlMain.Size = new System.Drawing.Size(1137, 904);
            this.xtraScrollableControlMain.TabIndex = 7;
            // 
            // quadaLorPanelControlSerialPortData
            // 
            this.quadaLorPanelControlSerialPortData.Appearance.BackColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.quadaLorPanelControlSerialPortData.Appearance.Options.UseBackColor = true;
            this.quadaLorPanelControlSerialPortData.Controls.Add(this.tablePanelSerialPortStatus);
            this.quadaLorPanelControlSerialPortData.Dock = System.Windows.Forms.DockStyle.Top;
            this.quadaLorPanelControlSerialPortData.Location = new System.Drawing.Point(0, 575);
            this.quadaLorPanelControlSerialPortData.Margin = new System.Windows.Forms.Padding(5);
            this.quadaLorPanelControlSerialPortData.Name = "quadaLorPanelControlSerialPortData";
            this.quadaLorPanelControlSerialPortData.Padding = new System.Windows.Forms.Padding(5);
            this.quadaLorPanelControlSerialPortData.Size = new System.Drawing.Size(1137, 230);
            this.quadaLorPanelControlSerialPortData.TabIndex = 20;
            // 
            // tablePanelSerialPortStatus
            // 
            this.tablePanelSerialPortStatus.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 5F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 55F)});
            this.tablePanelSerialPortStatus.Controls.Add(this.simpleButtonPauseSerialDataOutput);
            this.tablePanelSerialPortStatus.Controls.Add(this.labelControlSerialPortStatus);
            this.tablePanelSerialPortStatus.Controls.Add(this.listBoxControl1);
            this.tablePanelSerialPortStatus.Controls.Add(this.labelControlConnectionStatus);
            this.tablePanelSerialPortStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablePanelSerialPortStatus.Location = new System.Drawing.Point(7, 7);
            this.tablePanelSerialPortStatus.Margin = new System.Windows.Forms.Padding(5);
            this.tablePanelSerialPortStatus.Name = "tablePanelSerialPortStatus";
            this.tablePanelSerialPortStatus.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 10F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 22F)});
            this.tablePanelSerialPortStatus.Size = new System.Drawing.Size(1123, 216);
            this.tablePanelSerialPortStatus.TabIndex = 18;
            // 
            // quadaLorPanelControlTotalStationSettings
            // 
            this.quadaLorPanelControlTotalStationSettings.Appearance.BackColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.quadaLorPanelControlTotalStationSettings.Appearance.Options.UseBackColor = true;
            this.quadaLorPanelControlTotalStationSettings.Controls.Add(this.tablePanelTotalStationSettings);
            this.quadaLorPanelControlTotalStationSettings.Dock = System.Windows.Forms.DockStyle.Top;
            this.quadaLorPanelControlTotalStationSettings.Location = new System.Drawing.Point(0, 435);
            this.quadaLorPanelControlTotalStationSettings.Margin = new System.Windows.Forms.Padding(5);
            this.quadaLorPanelControlTotalStationSettings.Name = "quadaLorPanelControlTotalStationSettings";
            this.quadaLorPanelControlTotalStationSettings.Padding = new System.Windows.Forms.Padding(5);
            this.quadaLorPanelControlTotalStationSettings.Size = new System.Drawing.Size(1137, 140);
            this.quadaLorPanelControlTotalStationSettings.TabIndex = 19;
            // 
            // quadaLorPanelControlSerialPortSettings
            // 
            this.quadaLorPanelControlSerialPortSettings.Appearance.BackColor = System.Drawing.Color.FromArgb(200, 200, 200);
            this.quadaLorPanelControlSerialPortSettings.Appearance.Options.UseBackColor = true;
            this.quadaLorPanelControlSerialPortSettings.Controls.Add(this.serialPortConfigurationControl1);
            this.quadaLorPanelControlSerialPortSettings.Dock = System.Windows.Forms.DockStyle.Top;
            this.quadaLorPanelControlSerialPortSettings.Location = new System.Drawing.Point(0, 127);
            this.quadaLorPanelControlSerialPortSettings.Margin = new System.Windows.Forms.Padding(5);
            this.quadaLorPanelControlSerialPortSettings.Name = "quadaLorPanelControlSerialPortSettings";
            this.quadaLorPanelControlSerialPortSettings.Padding = new System.Windows.Forms.Padding(5);
            this.quadaLorPanelControlSerialPortSettings.Size = new System.Drawing.Size(1137, 264);
            this.quadaLorPanelControlSerialPortSettings.TabIndex = 7;
            // 
            // panelControlPositioning
            // 
            this.panelControlPositioning.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.panelControlPositioning.Appearance.Options.UseBackColor = true;
            this.panelControlPositioning.AutoSize = true;
            this.panelControlPositioning.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelControlPositioning.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlPositioning.Controls.Add(this.tablePanelGpsCoordinates);
            this.panelControlPositioning.Controls.Add(this.stackPanelPositionSystem);
            this.panelControlPositioning.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlPositioning.Location = new System.Drawing.Point(0, 0);
            this.panelControlPositioning.Margin = new System.Windows.Forms.Padding(5);
            this.panelControlPositioning.Name = "panelControlPositioning";
            this.panelControlPositioning.Padding = new System.Windows.Forms.Padding(5);
            this.panelControlPositioning.Size = new System.Drawing.Size(1137, 127);
            this.panelControlPositioning.TabIndex = 7;
            // 
            // PositionSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.xtraScrollableControlMain);
            this.Controls.Add(this.labelControlTitle);
            this.Margin = new System.Windows.Forms.Padding(8, 9, 8, 9);
            this.Name = "PositionSettingsControl";
            this.Size = new System.Drawing.Size(1137, 933);
            this.Load += new System.EventHandler(this.PositionSettingsControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditPositioningSource.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.toggleSwitchAdvanced.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.stackPanelPositionSystem)).EndInit();
            this.stackPanelPositionSystem.ResumeLayout(false);
            this.stackPanelPositionSystem.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanelGpsCoordinates)).EndInit();
            this.tablePanelGpsCoordinates.ResumeLayout(false);
            this.tablePanelGpsCoordinates.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.stackPanelAdvancedSwitch)).EndInit();
            this.stackPanelAdvancedSwitch.ResumeLayout(false);
            this.stackPanelAdvancedSwitch.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditTotalStation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanelTotalStationSettings)).EndInit();
            this.tablePanelTotalStationSettings.ResumeLayout(false);
            this.tablePanelTotalStationSettings.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditTotalStationUnitSystem.Properties)).EndInit();
            this.xtraScrollableControlMain.ResumeLayout(false);
            this.xtraScrollableControlMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.quadaLorPanelControlSerialPortData)).EndInit();
            this.quadaLorPanelControlSerialPortData.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tablePanelSerialPortStatus)).EndInit();
            this.tablePanelSerialPortStatus.ResumeLayout(false);
            this.tablePanelSerialPortStatus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.quadaLorPanelControlTotalStationSettings)).EndInit();
            this.quadaLorPanelControlTotalStationSettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.quadaLorPanelControlSerialPortSettings)).EndInit();
            this.quadaLorPanelControlSerialPortSettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlPositioning)).EndInit();
            this.panelControlPositioning.ResumeLayout(false);
            this.panelControlPositioning.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DevExpress.XtraEditors.LabelControl labelControlTitle;
        private SerialPortConfigurationControl serialPortConfigurationControl1;
        private DevExpress.XtraEditors.LabelControl labelControlPositionSource;
        private DevExpress.XtraEditors.LookUpEdit lookUpEditPositioningSource;
        private DevExpress.XtraEditors.LabelControl labelControlConnectionStatus;
        private DevExpress.XtraEditors.LabelControl labelControlSerialPortStatus;
        private DevExpress.XtraEditors.LabelControl labelControlLongitudeValue;
        private DevExpress.XtraEditors.LabelControl labelControlAltitudeValue;
        private DevExpress.XtraEditors.LabelControl labelControlLatitudeValue;
        private DevExpress.XtraEditors.LabelControl labelControlCoordinates;
        private DevExpress.XtraEditors.LabelControl labelControlLatitudeCaption;
        private DevExpress.XtraEditors.LabelControl labelControlAltitudeCaption;
        private DevExpress.XtraEditors.LabelControl labelControlLongitudeCaption;
        private System.Windows.Forms.ListBox listBoxControl1;
        private DevExpress.XtraEditors.LabelControl labelControlAdvanced;
        private DevExpress.XtraEditors.ToggleSwitch toggleSwitchAdvanced;
        private DevExpress.Utils.Layout.StackPanel stackPanelPositionSystem;
        private DevExpress.Utils.Layout.StackPanel stackPanelAdvancedSwitch;
        private DevExpress.XtraEditors.LabelControl labelControlTotalStation;
        private DevExpress.XtraEditors.LookUpEdit lookUpEditTotalStation;
        private DevExpress.XtraEditors.SimpleButton simpleButtonPauseSerialDataOutput;
        private DevExpress.Utils.Layout.TablePanel tablePanelGpsCoordinates;
        private DevExpress.Utils.Layout.TablePanel tablePanelTotalStationSettings;
        private DevExpress.XtraEditors.LabelControl labelControlTotalStationUnitSystem;
        private DevExpress.XtraEditors.LookUpEdit lookUpEditTotalStationUnitSystem;
        private DevExpress.XtraEditors.LabelControl labelControlTotalStationSettingsCaption;
        private DevExpress.XtraEditors.XtraScrollableControl xtraScrollableControlMain;
        private DevExpress.Utils.Layout.TablePanel tablePanelSerialPortStatus;
        private QuadaLorPanelControl panelControlPositioning;
        private QuadaLorPanelControl quadaLorPanelControlSerialPortSettings;
        private QuadaLorPanelControl quadaLorPanelControlTotalStationSettings;
        private QuadaLorPanelControl quadaLorPanelControlSerialPortData;
    }
}
