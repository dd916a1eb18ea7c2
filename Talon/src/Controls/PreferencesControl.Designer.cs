namespace Talon.Controls
{
    partial class PreferencesControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        private DevExpress.XtraVerticalGrid.VGridControl vGridControl1;
        private DevExpress.XtraEditors.Repository.RepositoryItemToggleSwitch repositoryItemToggleSwitch1;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow categoryGeneral;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowGpsLevel1;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowDepthFor45;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow categoryGpsLevels;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowGpsLevel2;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowGpsLevel3;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowGpsLevel4;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowDepthScale;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowUnitSystem;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow categoryMap;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMapProvider;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow categoryUserInterface;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowStartInFullScreen;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowEnableCloseButton;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowGpsLevel5;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowGpsLevel6;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowGpsLevel7;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowGpsLevel8;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonEdit1;
        private DevExpress.XtraVerticalGrid.Rows.CategoryRow categoryMeasureSettings;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMeasureMode;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowGroundVelocity;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowBitMode;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit repositoryItemLookUpEditBitMode;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit repositoryItemLookUpEditMeasureMode;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit repositoryItemLookUpEditWindowMode;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowDepthFor17;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowDepthFor80;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMinimumDistanceBetweenPoints;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowShowControlsForContinuousMeasure;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowUpdateCheckInterval;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit repositoryItemLookUpEditUpdateCheckInterval;
        private DevExpress.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit1;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowProjectRootFolder;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowWindowMode;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowProposeProjectNameAutomatically;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowDepthFor160;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowPointDistance17;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowPointDistance45;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowPointDistance80;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowPointDistance160;
        private CommonControls.UltraflatButton simpleButtonSurfaceFeatureManager;
        private System.Windows.Forms.Panel panelBottom;
        private DevExpress.XtraVerticalGrid.Rows.EditorRow rowMapRenderMode;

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
            this.components = new System.ComponentModel.Container();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.vGridControl1 = new DevExpress.XtraVerticalGrid.VGridControl();
            this.repositoryItemToggleSwitch1 = new DevExpress.XtraEditors.Repository.RepositoryItemToggleSwitch();
            this.repositoryItemButtonEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.repositoryItemLookUpEditBitMode = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.repositoryItemLookUpEditWindowMode = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.repositoryItemLookUpEditMeasureMode = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.repositoryItemLookUpEditUpdateCheckInterval = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.repositoryItemTextEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemTextEdit();
            this.categoryGeneral = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowProposeProjectNameAutomatically = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowProjectRootFolder = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowWindowMode = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowGroundVelocity = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowUpdateCheckInterval = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowDepthScale = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowUnitSystem = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.categoryGpsLevels = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowGpsLevel1 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowGpsLevel2 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowGpsLevel3 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowGpsLevel4 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowGpsLevel5 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowGpsLevel6 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowGpsLevel7 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowGpsLevel8 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.categoryMap = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowMinimumDistanceBetweenPoints = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowMapProvider = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.categoryMeasureSettings = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowMeasureMode = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowBitMode = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowShowControlsForContinuousMeasure = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowDepthFor17 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowDepthFor45 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowDepthFor80 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowDepthFor160 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowPointDistance17 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowPointDistance45 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowPointDistance80 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowPointDistance160 = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.categoryUserInterface = new DevExpress.XtraVerticalGrid.Rows.CategoryRow();
            this.rowStartInFullScreen = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.rowEnableCloseButton = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.simpleButtonSurfaceFeatureManager = new CommonControls.UltraflatButton();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.rowMapRenderMode = new DevExpress.XtraVerticalGrid.Rows.EditorRow();
            this.contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.vGridControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemToggleSwitch1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEditBitMode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEditMeasureMode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEditWindowMode)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEditUpdateCheckInterval)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).BeginInit();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(118, 26);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.removeToolStripMenuItem.Text = "Remove";
            // 
            // vGridControl1
            // 
            this.vGridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.vGridControl1.LayoutStyle = DevExpress.XtraVerticalGrid.LayoutViewStyle.SingleRecordView;
            this.vGridControl1.Location = new System.Drawing.Point(0, 0);
            this.vGridControl1.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.vGridControl1.Name = "vGridControl1";
            this.vGridControl1.OptionsFilter.AllowFilter = false;
            this.vGridControl1.OptionsView.CategoryLevelIndentStyle = DevExpress.XtraVerticalGrid.CategoryLevelIndentStyle.Offset;
            this.vGridControl1.OptionsView.MinRowAutoHeight = 40;
            this.vGridControl1.OptionsView.ShowFocusedFrame = false;
            this.vGridControl1.OptionsView.ShowHorzLines = false;
            this.vGridControl1.OptionsView.ShowVertLines = false;
            this.vGridControl1.RecordWidth = 185;
            this.vGridControl1.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemToggleSwitch1,
            this.repositoryItemButtonEdit1,
            this.repositoryItemLookUpEditBitMode,
            this.repositoryItemLookUpEditMeasureMode,
            this.repositoryItemLookUpEditWindowMode,
            this.repositoryItemCheckEdit1,
            this.repositoryItemLookUpEditUpdateCheckInterval,
            this.repositoryItemTextEdit1});
            this.vGridControl1.RowHeaderWidth = 15;
            this.vGridControl1.Rows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.categoryGeneral,
            this.categoryGpsLevels,
            this.categoryMap,
            this.categoryMeasureSettings,
            this.categoryUserInterface});
            this.vGridControl1.Size = new System.Drawing.Size(637, 549);
            this.vGridControl1.TabIndex = 1;
            this.vGridControl1.TreeButtonStyle = DevExpress.XtraVerticalGrid.TreeButtonStyle.Touch;
            this.vGridControl1.CustomUnboundData += new DevExpress.XtraVerticalGrid.Events.CustomDataEventHandler(this.VGridControl1_CustomUnboundData);
            this.vGridControl1.CustomRecordDisplayText += new DevExpress.XtraVerticalGrid.Events.CustomRecordDisplayTextEventHandler(this.vGridControl1_CustomRecordDisplayText);
            this.vGridControl1.CellValueChanging += new DevExpress.XtraVerticalGrid.Events.CellValueChangedEventHandler(this.VGridControl1_CellValueChanging);
            this.vGridControl1.CellValueChanged += new DevExpress.XtraVerticalGrid.Events.CellValueChangedEventHandler(this.vGridControl1_CellValueChanged);
            this.vGridControl1.Click += new System.EventHandler(this.VGridControl1_Click);
            this.vGridControl1.Resize += new System.EventHandler(this.vGridControl1_Resize);
            // 
            // repositoryItemToggleSwitch1
            // 
            this.repositoryItemToggleSwitch1.AutoHeight = false;
            this.repositoryItemToggleSwitch1.Name = "repositoryItemToggleSwitch1";
            this.repositoryItemToggleSwitch1.OffText = "Off";
            this.repositoryItemToggleSwitch1.OnText = "On";
            // 
            // repositoryItemButtonEdit1
            // 
            this.repositoryItemButtonEdit1.AutoHeight = false;
            this.repositoryItemButtonEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", 40, true, true, true, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default)});
            this.repositoryItemButtonEdit1.Name = "repositoryItemButtonEdit1";
            this.repositoryItemButtonEdit1.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.RepositoryItemButtonEdit1_ButtonClick);
            // 
            // repositoryItemLookUpEditBitMode
            // 
            this.repositoryItemLookUpEditBitMode.Appearance.Options.UseTextOptions = true;
            this.repositoryItemLookUpEditBitMode.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemLookUpEditBitMode.AppearanceDropDown.Options.UseTextOptions = true;
            this.repositoryItemLookUpEditBitMode.AppearanceDropDown.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemLookUpEditBitMode.AppearanceFocused.Options.UseTextOptions = true;
            this.repositoryItemLookUpEditBitMode.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemLookUpEditBitMode.AppearanceReadOnly.Options.UseTextOptions = true;
            this.repositoryItemLookUpEditBitMode.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemLookUpEditBitMode.AutoHeight = false;
            this.repositoryItemLookUpEditBitMode.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemLookUpEditBitMode.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("BitMode", "Bit mode", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name")});
            this.repositoryItemLookUpEditBitMode.Name = "repositoryItemLookUpEditBitMode";
            this.repositoryItemLookUpEditBitMode.ShowFooter = false;
            this.repositoryItemLookUpEditBitMode.ShowHeader = false;
            this.repositoryItemLookUpEditBitMode.EditValueChanged += new System.EventHandler(this.RepositoryItemLookUpEdit1_EditValueChanged);
            // 
            // repositoryItemLookUpEditWindowMode
            // 
            this.repositoryItemLookUpEditWindowMode.Appearance.Options.UseTextOptions = true;
            this.repositoryItemLookUpEditWindowMode.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemLookUpEditWindowMode.AppearanceDropDown.Options.UseTextOptions = true;
            this.repositoryItemLookUpEditWindowMode.AppearanceDropDown.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemLookUpEditWindowMode.AppearanceFocused.Options.UseTextOptions = true;
            this.repositoryItemLookUpEditWindowMode.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemLookUpEditWindowMode.AppearanceReadOnly.Options.UseTextOptions = true;
            this.repositoryItemLookUpEditWindowMode.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemLookUpEditWindowMode.AutoHeight = false;
            this.repositoryItemLookUpEditWindowMode.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemLookUpEditWindowMode.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("WindowMode", "Window mode", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name")});
            this.repositoryItemLookUpEditWindowMode.Name = "repositoryItemLookUpEditWindowMode";
            this.repositoryItemLookUpEditWindowMode.ShowFooter = false;
            this.repositoryItemLookUpEditWindowMode.ShowHeader = false;
            this.repositoryItemLookUpEditWindowMode.EditValueChanged += new System.EventHandler(this.RepositoryItemLookUpEditWindowMode_EditValueChanged);
            // 
            // repositoryItemLookUpEditMeasureMode
            // 
            this.repositoryItemLookUpEditMeasureMode.Appearance.Options.UseTextOptions = true;
            this.repositoryItemLookUpEditMeasureMode.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemLookUpEditMeasureMode.AppearanceDropDown.Options.UseTextOptions = true;
            this.repositoryItemLookUpEditMeasureMode.AppearanceDropDown.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemLookUpEditMeasureMode.AppearanceFocused.Options.UseTextOptions = true;
            this.repositoryItemLookUpEditMeasureMode.AppearanceFocused.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemLookUpEditMeasureMode.AppearanceReadOnly.Options.UseTextOptions = true;
            this.repositoryItemLookUpEditMeasureMode.AppearanceReadOnly.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemLookUpEditMeasureMode.AutoHeight = false;
            this.repositoryItemLookUpEditMeasureMode.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemLookUpEditMeasureMode.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("MeasureMode", "Measure mode", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name")});
            this.repositoryItemLookUpEditMeasureMode.Name = "repositoryItemLookUpEditMeasureMode";
            this.repositoryItemLookUpEditMeasureMode.ShowFooter = false;
            this.repositoryItemLookUpEditMeasureMode.ShowHeader = false;
            this.repositoryItemLookUpEditMeasureMode.EditValueChanged += new System.EventHandler(this.RepositoryItemLookUpEditMeasureMode_EditValueChanged);
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.CheckBoxOptions.Style = DevExpress.XtraEditors.Controls.CheckBoxStyle.SvgToggle1;
            this.repositoryItemCheckEdit1.CheckBoxOptions.SvgColorUnchecked = System.Drawing.Color.Red;
            this.repositoryItemCheckEdit1.CheckBoxOptions.SvgImageSize = new System.Drawing.Size(24, 24);
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // repositoryItemLookUpEditUpdateCheckInterval
            // 
            this.repositoryItemLookUpEditUpdateCheckInterval.Appearance.Options.UseTextOptions = true;
            this.repositoryItemLookUpEditUpdateCheckInterval.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemLookUpEditUpdateCheckInterval.AppearanceDropDown.Options.UseTextOptions = true;
            this.repositoryItemLookUpEditUpdateCheckInterval.AppearanceDropDown.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.repositoryItemLookUpEditUpdateCheckInterval.AutoHeight = false;
            this.repositoryItemLookUpEditUpdateCheckInterval.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemLookUpEditUpdateCheckInterval.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Interval", "Interval", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("IntervalName", "Interval Name")});
            this.repositoryItemLookUpEditUpdateCheckInterval.Name = "repositoryItemLookUpEditUpdateCheckInterval";
            this.repositoryItemLookUpEditUpdateCheckInterval.ShowFooter = false;
            this.repositoryItemLookUpEditUpdateCheckInterval.ShowHeader = false;
            // 
            // repositoryItemTextEdit1
            // 
            this.repositoryItemTextEdit1.AutoHeight = false;
            this.repositoryItemTextEdit1.Name = "repositoryItemTextEdit1";
            // 
            // categoryGeneral
            // 
            this.categoryGeneral.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowProposeProjectNameAutomatically,
            this.rowProjectRootFolder,
            this.rowWindowMode,
            this.rowGroundVelocity,
            this.rowUpdateCheckInterval,
            this.rowDepthScale,
            this.rowUnitSystem});
            this.categoryGeneral.Expanded = false;
            this.categoryGeneral.Height = 40;
            this.categoryGeneral.Name = "categoryGeneral";
            this.categoryGeneral.Properties.Caption = "General";
            // 
            // rowProposeProjectNameAutomatically
            // 
            this.rowProposeProjectNameAutomatically.Name = "rowProposeProjectNameAutomatically";
            this.rowProposeProjectNameAutomatically.Properties.Caption = "Propose project name automatically";
            this.rowProposeProjectNameAutomatically.Properties.FieldName = "ProposeProjectNameAutomatically";
            this.rowProposeProjectNameAutomatically.Properties.RowEdit = this.repositoryItemCheckEdit1;
            // 
            // rowProjectRootFolder
            // 
            this.rowProjectRootFolder.Name = "rowProjectRootFolder";
            this.rowProjectRootFolder.Properties.Caption = "Project Root Folder";
            this.rowProjectRootFolder.Properties.FieldName = "ProjectRootFolder";
            this.rowProjectRootFolder.Properties.RowEdit = this.repositoryItemTextEdit1;
            // 
            // rowWindowMode
            // 
            this.rowWindowMode.AppearanceCell.Options.UseTextOptions = true;
            this.rowWindowMode.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowWindowMode.Name = "rowWindowMode";
            this.rowWindowMode.Properties.Caption = "Window mode";
            this.rowWindowMode.Properties.FieldName = "WindowMode";
            this.rowWindowMode.Properties.RowEdit = this.repositoryItemLookUpEditWindowMode;
            // 
            // rowGroundVelocity
            // 
            this.rowGroundVelocity.AppearanceCell.Options.UseTextOptions = true;
            this.rowGroundVelocity.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowGroundVelocity.Name = "rowGroundVelocity";
            this.rowGroundVelocity.Properties.Caption = "Ground velocity (m/µs)";
            this.rowGroundVelocity.Properties.FieldName = "GroundVelocity";
            // 
            // rowUpdateCheckInterval
            // 
            this.rowUpdateCheckInterval.AppearanceCell.Options.UseTextOptions = true;
            this.rowUpdateCheckInterval.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowUpdateCheckInterval.Name = "rowUpdateCheckInterval";
            this.rowUpdateCheckInterval.Properties.Caption = "Update check interval";
            this.rowUpdateCheckInterval.Properties.FieldName = "UpdateCheckInterval";
            this.rowUpdateCheckInterval.Properties.RowEdit = this.repositoryItemLookUpEditUpdateCheckInterval;
            // 
            // rowDepthScale
            // 
            this.rowDepthScale.AppearanceCell.Options.UseTextOptions = true;
            this.rowDepthScale.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowDepthScale.Name = "rowDepthScale";
            this.rowDepthScale.Properties.Caption = "Vertical scale";
            this.rowDepthScale.Properties.FieldName = "DepthScale";
            this.rowDepthScale.Properties.UnboundType = DevExpress.Data.UnboundColumnType.String;
            // 
            // rowUnitSystem
            // 
            this.rowUnitSystem.AppearanceCell.Options.UseTextOptions = true;
            this.rowUnitSystem.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowUnitSystem.Name = "rowUnitSystem";
            this.rowUnitSystem.Properties.Caption = "Units";
            this.rowUnitSystem.Properties.FieldName = "UnitSystem";
            // 
            // rowMeasureMode
            // 
            this.rowMeasureMode.AppearanceCell.Options.UseTextOptions = true;
            this.rowMeasureMode.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowMeasureMode.Name = "rowMeasureMode";
            this.rowMeasureMode.Properties.Caption = "Measure mode";
            this.rowMeasureMode.Properties.FieldName = "MeasureMode";
            this.rowMeasureMode.Properties.RowEdit = this.repositoryItemLookUpEditMeasureMode;
            // 
            // categoryGpsLevels
            // 
            this.categoryGpsLevels.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowGpsLevel1,
            this.rowGpsLevel2,
            this.rowGpsLevel3,
            this.rowGpsLevel4,
            this.rowGpsLevel5,
            this.rowGpsLevel6,
            this.rowGpsLevel7,
            this.rowGpsLevel8});
            this.categoryGpsLevels.Expanded = false;
            this.categoryGpsLevels.Name = "categoryGpsLevels";
            this.categoryGpsLevels.Properties.Caption = "Gps Quality Levels";
            // 
            // rowGpsLevel1
            // 
            this.rowGpsLevel1.Name = "rowGpsLevel1";
            this.rowGpsLevel1.Properties.Caption = "Level 1 (Gps fix)";
            this.rowGpsLevel1.Properties.FieldName = "GpsLevels.Level1";
            this.rowGpsLevel1.Properties.RowEdit = this.repositoryItemCheckEdit1;
            // 
            // rowGpsLevel2
            // 
            this.rowGpsLevel2.Name = "rowGpsLevel2";
            this.rowGpsLevel2.Properties.Caption = "Level 2 (Differential)";
            this.rowGpsLevel2.Properties.FieldName = "GpsLevels.Level2";
            this.rowGpsLevel2.Properties.RowEdit = this.repositoryItemCheckEdit1;
            // 
            // rowGpsLevel3
            // 
            this.rowGpsLevel3.Name = "rowGpsLevel3";
            this.rowGpsLevel3.Properties.Caption = "Level 3 (PPS fix)";
            this.rowGpsLevel3.Properties.FieldName = "GpsLevels.Level3";
            this.rowGpsLevel3.Properties.RowEdit = this.repositoryItemCheckEdit1;
            // 
            // rowGpsLevel4
            // 
            this.rowGpsLevel4.Name = "rowGpsLevel4";
            this.rowGpsLevel4.Properties.Caption = "Level 4 (real time)";
            this.rowGpsLevel4.Properties.FieldName = "GpsLevels.Level4";
            this.rowGpsLevel4.Properties.RowEdit = this.repositoryItemCheckEdit1;
            // 
            // rowGpsLevel5
            // 
            this.rowGpsLevel5.Name = "rowGpsLevel5";
            this.rowGpsLevel5.Properties.Caption = "Level 5 (float)";
            this.rowGpsLevel5.Properties.FieldName = "GpsLevels.Level5";
            this.rowGpsLevel5.Properties.RowEdit = this.repositoryItemCheckEdit1;
            // 
            // rowGpsLevel6
            // 
            this.rowGpsLevel6.Name = "rowGpsLevel6";
            this.rowGpsLevel6.Properties.Caption = "Level 6 (estimated)";
            this.rowGpsLevel6.Properties.FieldName = "GpsLevels.Level6";
            this.rowGpsLevel6.Properties.RowEdit = this.repositoryItemCheckEdit1;
            // 
            // rowGpsLevel7
            // 
            this.rowGpsLevel7.Name = "rowGpsLevel7";
            this.rowGpsLevel7.Properties.Caption = "Level 7 (Manual mode)";
            this.rowGpsLevel7.Properties.FieldName = "GpsLevels.Level7";
            this.rowGpsLevel7.Properties.RowEdit = this.repositoryItemCheckEdit1;
            // 
            // rowGpsLevel8
            // 
            this.rowGpsLevel8.Name = "rowGpsLevel8";
            this.rowGpsLevel8.Properties.Caption = "Level 8 (simulation mode)";
            this.rowGpsLevel8.Properties.FieldName = "GpsLevels.Level8";
            this.rowGpsLevel8.Properties.RowEdit = this.repositoryItemCheckEdit1;
            // 
            // categoryMap
            // 
            this.categoryMap.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowMinimumDistanceBetweenPoints,
            this.rowMapProvider,
            this.rowMapRenderMode});
            this.categoryMap.Expanded = false;
            this.categoryMap.Name = "categoryMap";
            this.categoryMap.Properties.Caption = "Map";
            // 
            // rowMinimumDistanceBetweenPoints
            // 
            this.rowMinimumDistanceBetweenPoints.AppearanceCell.Options.UseTextOptions = true;
            this.rowMinimumDistanceBetweenPoints.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowMinimumDistanceBetweenPoints.Name = "rowMinimumDistanceBetweenPoints";
            this.rowMinimumDistanceBetweenPoints.Properties.Caption = "Minimum distance between position points (m):";
            this.rowMinimumDistanceBetweenPoints.Properties.FieldName = "MinimumDistanceBetweenPoints";
            // 
            // rowMapProvider
            // 
            this.rowMapProvider.AppearanceCell.Options.UseTextOptions = true;
            this.rowMapProvider.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowMapProvider.Name = "rowMapProvider";
            this.rowMapProvider.Properties.Caption = "Map provider";
            this.rowMapProvider.Properties.FieldName = "MapProvider";
            // 
            // categoryMeasureSettings
            // 
            this.categoryMeasureSettings.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowMeasureMode,
            this.rowBitMode,
            this.rowShowControlsForContinuousMeasure,
            this.rowDepthFor17,
            this.rowDepthFor45,
            this.rowDepthFor80,
            this.rowDepthFor160,
            this.rowPointDistance17,
            this.rowPointDistance45,
            this.rowPointDistance80,
            this.rowPointDistance160});
            this.categoryMeasureSettings.Name = "categoryMeasureSettings";
            this.categoryMeasureSettings.Properties.Caption = "Data acquisition";
            // 
            // rowBitMode
            // 
            this.rowBitMode.AppearanceCell.Options.UseTextOptions = true;
            this.rowBitMode.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowBitMode.Name = "rowBitMode";
            this.rowBitMode.Properties.Caption = "Data format";
            this.rowBitMode.Properties.FieldName = "BitMode";
            this.rowBitMode.Properties.RowEdit = this.repositoryItemLookUpEditBitMode;
            // 
            // rowShowControlsForContinuousMeasure
            // 
            this.rowShowControlsForContinuousMeasure.Name = "rowShowControlsForContinuousMeasure";
            this.rowShowControlsForContinuousMeasure.Properties.Caption = "Allow measure auto restart";
            this.rowShowControlsForContinuousMeasure.Properties.FieldName = "ShowControlsForContinuousMeasure";
            this.rowShowControlsForContinuousMeasure.Properties.RowEdit = this.repositoryItemCheckEdit1;
            // 
            // rowDepthFor17
            // 
            this.rowDepthFor17.AppearanceCell.Options.UseTextOptions = true;
            this.rowDepthFor17.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowDepthFor17.Name = "rowDepthFor17";
            this.rowDepthFor17.Properties.Caption = "Depth for Raptor 17";
            this.rowDepthFor17.Properties.DisplayFormat.FormatString = "N3";
            this.rowDepthFor17.Properties.FieldName = "Depth17";
            // 
            // rowDepthFor45
            // 
            this.rowDepthFor45.AppearanceCell.Options.UseTextOptions = true;
            this.rowDepthFor45.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowDepthFor45.Name = "rowDepthFor45";
            this.rowDepthFor45.Properties.Caption = "Depth for Raptor 45";
            this.rowDepthFor45.Properties.FieldName = "Depth45";
            // 
            // rowDepthFor80
            // 
            this.rowDepthFor80.AppearanceCell.Options.UseTextOptions = true;
            this.rowDepthFor80.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowDepthFor80.Name = "rowDepthFor80";
            this.rowDepthFor80.Properties.Caption = "Depth for Raptor 80";
            this.rowDepthFor80.Properties.FieldName = "Depth80";
            // 
            // rowDepthFor160
            // 
            this.rowDepthFor160.AppearanceCell.Options.UseTextOptions = true;
            this.rowDepthFor160.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowDepthFor160.Name = "rowDepthFor160";
            this.rowDepthFor160.Properties.Caption = "Depth for Raptor 160";
            this.rowDepthFor160.Properties.FieldName = "Depth160";
            // 
            // rowPointDistance17
            // 
            this.rowPointDistance17.AppearanceCell.Options.UseTextOptions = true;
            this.rowPointDistance17.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowPointDistance17.Name = "rowPointDistance17";
            this.rowPointDistance17.Properties.Caption = "Default point distance for Raptor 17 (cm)";
            this.rowPointDistance17.Properties.FieldName = "DefaultPointDistance17";
            // 
            // rowPointDistance45
            // 
            this.rowPointDistance45.AppearanceCell.Options.UseTextOptions = true;
            this.rowPointDistance45.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowPointDistance45.Name = "rowPointDistance45";
            this.rowPointDistance45.Properties.Caption = "Default point distance for Raptor 45 (cm)";
            this.rowPointDistance45.Properties.FieldName = "DefaultPointDistance45";
            // 
            // rowPointDistance80
            // 
            this.rowPointDistance80.AppearanceCell.Options.UseTextOptions = true;
            this.rowPointDistance80.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowPointDistance80.Name = "rowPointDistance80";
            this.rowPointDistance80.Properties.Caption = "Default point distance for Raptor 80 (cm)";
            this.rowPointDistance80.Properties.FieldName = "DefaultPointDistance80";
            // 
            // rowPointDistance160
            // 
            this.rowPointDistance160.AppearanceCell.Options.UseTextOptions = true;
            this.rowPointDistance160.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowPointDistance160.Name = "rowPointDistance160";
            this.rowPointDistance160.Properties.Caption = "Default point distance for Raptor 160 (cm)";
            this.rowPointDistance160.Properties.FieldName = "DefaultPointDistance160";
            // 
            // categoryUserInterface
            // 
            this.categoryUserInterface.ChildRows.AddRange(new DevExpress.XtraVerticalGrid.Rows.BaseRow[] {
            this.rowStartInFullScreen,
            this.rowEnableCloseButton});
            this.categoryUserInterface.Name = "categoryUserInterface";
            this.categoryUserInterface.Properties.Caption = "User interface";
            // 
            // rowStartInFullScreen
            // 
            this.rowStartInFullScreen.Name = "rowStartInFullScreen";
            this.rowStartInFullScreen.Properties.Caption = "Start in full screen mode";
            this.rowStartInFullScreen.Properties.FieldName = "StartInFullScreenMode";
            this.rowStartInFullScreen.Properties.RowEdit = this.repositoryItemCheckEdit1;
            // 
            // rowEnableCloseButton
            // 
            this.rowEnableCloseButton.Name = "rowEnableCloseButton";
            this.rowEnableCloseButton.Properties.Caption = "Enable close button (requires restart)";
            this.rowEnableCloseButton.Properties.FieldName = "EnableCloseButton";
            this.rowEnableCloseButton.Properties.RowEdit = this.repositoryItemCheckEdit1;
            // 
            // simpleButtonSurfaceFeatureManager
            // 
            this.simpleButtonSurfaceFeatureManager.Dock = System.Windows.Forms.DockStyle.Fill;
            this.simpleButtonSurfaceFeatureManager.Location = new System.Drawing.Point(10, 10);
            this.simpleButtonSurfaceFeatureManager.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.simpleButtonSurfaceFeatureManager.Name = "simpleButtonSurfaceFeatureManager";
            this.simpleButtonSurfaceFeatureManager.Size = new System.Drawing.Size(617, 41);
            this.simpleButtonSurfaceFeatureManager.SizeChangedWhenPressed = false;
            this.simpleButtonSurfaceFeatureManager.TabIndex = 8;
            this.simpleButtonSurfaceFeatureManager.Text = "Surface feature manager";
            this.simpleButtonSurfaceFeatureManager.Click += new System.EventHandler(this.simpleButtonSurfaceFeatureManager_Click);
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.simpleButtonSurfaceFeatureManager);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 549);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Padding = new System.Windows.Forms.Padding(10);
            this.panelBottom.Size = new System.Drawing.Size(637, 61);
            this.panelBottom.TabIndex = 9;
            //
            // rowMapRenderMode 
            //
            this.rowMapRenderMode.AppearanceCell.Options.UseTextOptions = true;
            this.rowMapRenderMode.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.rowMapRenderMode.Name = "rowMapRenderMode";
            this.rowMapRenderMode.Properties.Caption = "Map render mode";
            this.rowMapRenderMode.Properties.FieldName = "MapRenderMode";
            //
            // PreferencesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.vGridControl1);
            this.Controls.Add(this.panelBottom);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "PreferencesControl";
            this.Size = new System.Drawing.Size(637, 610);
            this.Load += new System.EventHandler(this.PreferencesControl_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.vGridControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemToggleSwitch1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEditBitMode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEditMeasureMode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEditWindowMode)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEditUpdateCheckInterval)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemTextEdit1)).EndInit();
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
