namespace Talon.Controls
{
    partial class WheelListControl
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.behaviorManager1 = new DevExpress.Utils.Behaviors.BehaviorManager(this.components);
            this.gridControlChannels = new DevExpress.XtraGrid.GridControl();
            this.layoutView1 = new DevExpress.XtraGrid.Views.Layout.LayoutView();
            this.layoutViewColumnDisplayName = new DevExpress.XtraGrid.Columns.LayoutViewColumn();
            this.layoutViewColumnInfo = new DevExpress.XtraGrid.Columns.LayoutViewColumn();
            this.layoutViewColumnImage = new DevExpress.XtraGrid.Columns.LayoutViewColumn();
            this.repositoryItemPictureEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.layoutViewColumnSettingImage = new DevExpress.XtraGrid.Columns.LayoutViewColumn();
            this.layoutViewColumnImageDelete = new DevExpress.XtraGrid.Columns.LayoutViewColumn();
            this.panelControlButtons = new DevExpress.XtraEditors.PanelControl();
            this.tablePanel1 = new DevExpress.Utils.Layout.TablePanel();
            this.simpleButtonNew = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.panelControlTop = new DevExpress.XtraEditors.PanelControl();
            this.labelControlTitle = new DevExpress.XtraEditors.LabelControl();
            this.layoutViewCard1 = new DevExpress.XtraGrid.Views.Layout.LayoutViewCard();
            this.layoutViewField_layoutViewColumnDisplayName = new DevExpress.XtraGrid.Views.Layout.LayoutViewField();
            this.layoutViewField_layoutViewColumnInfo = new DevExpress.XtraGrid.Views.Layout.LayoutViewField();
            this.layoutViewField_layoutViewColumnSettingImage = new DevExpress.XtraGrid.Views.Layout.LayoutViewField();
            this.layoutViewField_layoutViewColumnImage = new DevExpress.XtraGrid.Views.Layout.LayoutViewField();
            this.layoutViewField_layoutViewColumn1 = new DevExpress.XtraGrid.Views.Layout.LayoutViewField();
            ((System.ComponentModel.ISupportInitialize)(this.behaviorManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlChannels)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).BeginInit();
            this.panelControlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel1)).BeginInit();
            this.tablePanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTop)).BeginInit();
            this.panelControlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewCard1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumnDisplayName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumnInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumnSettingImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumnImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumn1)).BeginInit();
            this.SuspendLayout();
            // 
            // gridControlChannels
            // 
            this.gridControlChannels.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControlChannels.Location = new System.Drawing.Point(0, 31);
            this.gridControlChannels.MainView = this.layoutView1;
            this.gridControlChannels.Name = "gridControlChannels";
            this.gridControlChannels.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemPictureEdit1});
            this.gridControlChannels.Size = new System.Drawing.Size(628, 326);
            this.gridControlChannels.TabIndex = 1;
            this.gridControlChannels.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.layoutView1});
            // 
            // layoutView1
            // 
            this.layoutView1.CardMinSize = new System.Drawing.Size(205, 48);
            this.layoutView1.Columns.AddRange(new DevExpress.XtraGrid.Columns.LayoutViewColumn[] {
            this.layoutViewColumnDisplayName,
            this.layoutViewColumnInfo,
            this.layoutViewColumnImage,
            this.layoutViewColumnSettingImage,
            this.layoutViewColumnImageDelete});
            this.layoutView1.DetailAutoHeight = false;
            this.layoutView1.GridControl = this.gridControlChannels;
            this.layoutView1.Name = "layoutView1";
            this.layoutView1.OptionsBehavior.AllowExpandCollapse = false;
            this.layoutView1.OptionsBehavior.Editable = false;
            this.layoutView1.OptionsCustomization.AllowFilter = false;
            this.layoutView1.OptionsCustomization.AllowSort = false;
            this.layoutView1.OptionsMultiRecordMode.StretchCardToViewWidth = true;
            this.layoutView1.OptionsView.AllowHotTrackFields = false;
            this.layoutView1.OptionsView.CardArrangeRule = DevExpress.XtraGrid.Views.Layout.LayoutCardArrangeRule.AllowPartialCards;
            this.layoutView1.OptionsView.ShowCardCaption = false;
            this.layoutView1.OptionsView.ShowCardExpandButton = false;
            this.layoutView1.OptionsView.ShowHeaderPanel = false;
            this.layoutView1.OptionsView.ViewMode = DevExpress.XtraGrid.Views.Layout.LayoutViewMode.Column;
            this.layoutView1.TemplateCard = this.layoutViewCard1;
            this.layoutView1.CustomDrawCardBackground += new DevExpress.XtraGrid.Views.Layout.Events.LayoutViewCustomDrawCardBackgroundEventHandler(this.LayoutView1_CustomDrawCardBackground);
            this.layoutView1.CardClick += new DevExpress.XtraGrid.Views.Layout.Events.CardClickEventHandler(this.LayoutView1_CardClick);
            this.layoutView1.CustomUnboundColumnData += new DevExpress.XtraGrid.Views.Base.CustomColumnDataEventHandler(this.LayoutView1_CustomUnboundColumnData);
            this.layoutView1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.LayoutView1_MouseMove);
            // 
            // layoutViewColumnDisplayName
            // 
            this.layoutViewColumnDisplayName.Caption = "Name";
            this.layoutViewColumnDisplayName.FieldName = "DisplayName";
            this.layoutViewColumnDisplayName.LayoutViewField = this.layoutViewField_layoutViewColumnDisplayName;
            this.layoutViewColumnDisplayName.Name = "layoutViewColumnDisplayName";
            this.layoutViewColumnDisplayName.OptionsFilter.AllowFilter = false;
            this.layoutViewColumnDisplayName.Width = 45;
            // 
            // layoutViewColumnInfo
            // 
            this.layoutViewColumnInfo.Caption = "Info";
            this.layoutViewColumnInfo.FieldName = "Info";
            this.layoutViewColumnInfo.LayoutViewField = this.layoutViewField_layoutViewColumnInfo;
            this.layoutViewColumnInfo.Name = "layoutViewColumnInfo";
            this.layoutViewColumnInfo.Width = 45;
            // 
            // layoutViewColumnImage
            // 
            this.layoutViewColumnImage.Caption = "-";
            this.layoutViewColumnImage.ColumnEdit = this.repositoryItemPictureEdit1;
            this.layoutViewColumnImage.FieldName = "layoutViewColumnImage";
            this.layoutViewColumnImage.LayoutViewField = this.layoutViewField_layoutViewColumnImage;
            this.layoutViewColumnImage.Name = "layoutViewColumnImage";
            this.layoutViewColumnImage.OptionsColumn.ShowCaption = false;
            this.layoutViewColumnImage.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            this.layoutViewColumnImage.Width = 45;
            // 
            // repositoryItemPictureEdit1
            // 
            this.repositoryItemPictureEdit1.Name = "repositoryItemPictureEdit1";
            // 
            // layoutViewColumnSettingImage
            // 
            this.layoutViewColumnSettingImage.Caption = "layoutViewColumn1";
            this.layoutViewColumnSettingImage.ColumnEdit = this.repositoryItemPictureEdit1;
            this.layoutViewColumnSettingImage.FieldName = "layoutViewColumnSettingImage";
            this.layoutViewColumnSettingImage.LayoutViewField = this.layoutViewField_layoutViewColumnSettingImage;
            this.layoutViewColumnSettingImage.Name = "layoutViewColumnSettingImage";
            this.layoutViewColumnSettingImage.UnboundType = DevExpress.Data.UnboundColumnType.Object;
            this.layoutViewColumnSettingImage.Width = 45;
            // 
            // layoutViewColumnImageDelete
            // 
            this.layoutViewColumnImageDelete.Caption = "layoutViewColumnImageDelete";
            this.layoutViewColumnImageDelete.ColumnEdit = this.repositoryItemPictureEdit1;
            this.layoutViewColumnImageDelete.FieldName = "layoutViewColumnImageDelete";
            this.layoutViewColumnImageDelete.LayoutViewField = this.layoutViewField_layoutViewColumn1;
            this.layoutViewColumnImageDelete.Name = "layoutViewColumnImageDelete";
            this.layoutViewColumnImageDelete.UnboundDataType = typeof(object);
            this.layoutViewColumnImageDelete.Width = 45;
            // 
            // panelControlButtons
            // 
            this.panelControlButtons.Controls.Add(this.tablePanel1);
            this.panelControlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControlButtons.Location = new System.Drawing.Point(0, 357);
            this.panelControlButtons.Name = "panelControlButtons";
            this.panelControlButtons.Padding = new System.Windows.Forms.Padding(3);
            this.panelControlButtons.Size = new System.Drawing.Size(628, 49);
            this.panelControlButtons.TabIndex = 2;
            // 
            // tablePanel1
            // 
            this.tablePanel1.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F, false),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F)});
            this.tablePanel1.Controls.Add(this.simpleButtonNew);
            this.tablePanel1.Controls.Add(this.simpleButtonCancel);
            this.tablePanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablePanel1.Location = new System.Drawing.Point(5, 5);
            this.tablePanel1.Name = "tablePanel1";
            this.tablePanel1.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F)});
            this.tablePanel1.Size = new System.Drawing.Size(618, 39);
            this.tablePanel1.TabIndex = 2;
            // 
            // simpleButtonNew
            // 
            this.tablePanel1.SetColumn(this.simpleButtonNew, 1);
            this.simpleButtonNew.ImageOptions.Image = global::Talon.Properties.Resources.add_32x32;
            this.simpleButtonNew.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.simpleButtonNew.Location = new System.Drawing.Point(312, 3);
            this.simpleButtonNew.Name = "simpleButtonNew";
            this.tablePanel1.SetRow(this.simpleButtonNew, 0);
            this.simpleButtonNew.Size = new System.Drawing.Size(303, 33);
            this.simpleButtonNew.TabIndex = 1;
            this.simpleButtonNew.Text = "Create new";
            this.simpleButtonNew.Click += new System.EventHandler(this.SimpleButtonNew_Click);
            // 
            // simpleButtonCancel
            // 
            this.tablePanel1.SetColumn(this.simpleButtonCancel, 0);
            this.simpleButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonCancel.ImageOptions.Image = global::Talon.Properties.Resources.cancel_32x324;
            this.simpleButtonCancel.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.simpleButtonCancel.Location = new System.Drawing.Point(3, 3);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.tablePanel1.SetRow(this.simpleButtonCancel, 0);
            this.simpleButtonCancel.Size = new System.Drawing.Size(303, 33);
            this.simpleButtonCancel.TabIndex = 1;
            this.simpleButtonCancel.Text = "Cancel";
            this.simpleButtonCancel.Click += new System.EventHandler(this.SimpleButtonCancel_Click);
            // 
            // panelControlTop
            // 
            this.panelControlTop.AllowTouchScroll = true;
            this.panelControlTop.Appearance.BackColor = System.Drawing.SystemColors.HotTrack;
            this.panelControlTop.Appearance.Options.UseBackColor = true;
            this.panelControlTop.Controls.Add(this.labelControlTitle);
            this.panelControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlTop.Location = new System.Drawing.Point(0, 0);
            this.panelControlTop.Margin = new System.Windows.Forms.Padding(2);
            this.panelControlTop.Name = "panelControlTop";
            this.panelControlTop.Size = new System.Drawing.Size(628, 31);
            this.panelControlTop.TabIndex = 3;
            this.panelControlTop.Visible = false;
            // 
            // labelControlTitle
            // 
            this.labelControlTitle.AllowHtmlString = true;
            this.labelControlTitle.Appearance.BackColor = System.Drawing.SystemColors.HotTrack;
            this.labelControlTitle.Appearance.ForeColor = System.Drawing.Color.White;
            this.labelControlTitle.Appearance.Options.UseBackColor = true;
            this.labelControlTitle.Appearance.Options.UseForeColor = true;
            this.labelControlTitle.Appearance.Options.UseTextOptions = true;
            this.labelControlTitle.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.labelControlTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControlTitle.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelControlTitle.Location = new System.Drawing.Point(2, 2);
            this.labelControlTitle.Margin = new System.Windows.Forms.Padding(2);
            this.labelControlTitle.Name = "labelControlTitle";
            this.labelControlTitle.Padding = new System.Windows.Forms.Padding(6, 0, 0, 0);
            this.labelControlTitle.Size = new System.Drawing.Size(624, 27);
            this.labelControlTitle.TabIndex = 0;
            this.labelControlTitle.Text = "labelControl1";
            // 
            // layoutViewCard1
            // 
            this.layoutViewCard1.CustomizationFormText = "TemplateCard";
            this.layoutViewCard1.GroupBordersVisible = false;
            this.layoutViewCard1.HeaderButtonsLocation = DevExpress.Utils.GroupElementLocation.AfterText;
            this.layoutViewCard1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.layoutViewField_layoutViewColumnDisplayName,
            this.layoutViewField_layoutViewColumnInfo,
            this.layoutViewField_layoutViewColumnSettingImage,
            this.layoutViewField_layoutViewColumnImage,
            this.layoutViewField_layoutViewColumn1});
            this.layoutViewCard1.Name = "layoutViewCard1";
            this.layoutViewCard1.OptionsItemText.TextToControlDistance = 5;
            this.layoutViewCard1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutViewCard1.Text = "TemplateCard";
            // 
            // layoutViewField_layoutViewColumnDisplayName
            // 
            this.layoutViewField_layoutViewColumnDisplayName.EditorPreferredWidth = 78;
            this.layoutViewField_layoutViewColumnDisplayName.Location = new System.Drawing.Point(27, 0);
            this.layoutViewField_layoutViewColumnDisplayName.Name = "layoutViewField_layoutViewColumnDisplayName";
            this.layoutViewField_layoutViewColumnDisplayName.Size = new System.Drawing.Size(118, 24);
            this.layoutViewField_layoutViewColumnDisplayName.TextSize = new System.Drawing.Size(31, 13);
            // 
            // layoutViewField_layoutViewColumnInfo
            // 
            this.layoutViewField_layoutViewColumnInfo.EditorPreferredWidth = 78;
            this.layoutViewField_layoutViewColumnInfo.Location = new System.Drawing.Point(27, 24);
            this.layoutViewField_layoutViewColumnInfo.Name = "layoutViewField_layoutViewColumnInfo";
            this.layoutViewField_layoutViewColumnInfo.Size = new System.Drawing.Size(118, 24);
            this.layoutViewField_layoutViewColumnInfo.TextSize = new System.Drawing.Size(31, 13);
            // 
            // layoutViewField_layoutViewColumnSettingImage
            // 
            this.layoutViewField_layoutViewColumnSettingImage.EditorPreferredWidth = 27;
            this.layoutViewField_layoutViewColumnSettingImage.Location = new System.Drawing.Point(145, 0);
            this.layoutViewField_layoutViewColumnSettingImage.Name = "layoutViewField_layoutViewColumnSettingImage";
            this.layoutViewField_layoutViewColumnSettingImage.Size = new System.Drawing.Size(31, 48);
            this.layoutViewField_layoutViewColumnSettingImage.StartNewLine = true;
            this.layoutViewField_layoutViewColumnSettingImage.TextSize = new System.Drawing.Size(0, 0);
            this.layoutViewField_layoutViewColumnSettingImage.TextVisible = false;
            // 
            // layoutViewField_layoutViewColumnImage
            // 
            this.layoutViewField_layoutViewColumnImage.EditorPreferredWidth = 23;
            this.layoutViewField_layoutViewColumnImage.Location = new System.Drawing.Point(0, 0);
            this.layoutViewField_layoutViewColumnImage.Name = "layoutViewField_layoutViewColumnImage";
            this.layoutViewField_layoutViewColumnImage.Size = new System.Drawing.Size(27, 48);
            this.layoutViewField_layoutViewColumnImage.StartNewLine = true;
            this.layoutViewField_layoutViewColumnImage.TextSize = new System.Drawing.Size(0, 0);
            this.layoutViewField_layoutViewColumnImage.TextVisible = false;
            // 
            // layoutViewField_layoutViewColumn1
            // 
            this.layoutViewField_layoutViewColumn1.EditorPreferredWidth = 25;
            this.layoutViewField_layoutViewColumn1.Location = new System.Drawing.Point(176, 0);
            this.layoutViewField_layoutViewColumn1.Name = "layoutViewField_layoutViewColumn1";
            this.layoutViewField_layoutViewColumn1.Size = new System.Drawing.Size(29, 48);
            this.layoutViewField_layoutViewColumn1.TextSize = new System.Drawing.Size(0, 0);
            this.layoutViewField_layoutViewColumn1.TextVisible = false;
            // 
            // WheelListControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridControlChannels);
            this.Controls.Add(this.panelControlButtons);
            this.Controls.Add(this.panelControlTop);
            this.Name = "WheelListControl";
            this.Size = new System.Drawing.Size(628, 406);
            this.Load += new System.EventHandler(this.WheelConfigurationControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.behaviorManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlChannels)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).EndInit();
            this.panelControlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel1)).EndInit();
            this.tablePanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTop)).EndInit();
            this.panelControlTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewCard1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumnDisplayName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumnInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumnSettingImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumnImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.layoutViewField_layoutViewColumn1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.Utils.Behaviors.BehaviorManager behaviorManager1;
        private DevExpress.XtraGrid.GridControl gridControlChannels;
        private DevExpress.XtraGrid.Views.Layout.LayoutView layoutView1;
        private DevExpress.XtraGrid.Columns.LayoutViewColumn layoutViewColumnDisplayName;
        private DevExpress.XtraGrid.Columns.LayoutViewColumn layoutViewColumnInfo;
        private DevExpress.XtraGrid.Columns.LayoutViewColumn layoutViewColumnImage;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit repositoryItemPictureEdit1;
        private DevExpress.XtraGrid.Columns.LayoutViewColumn layoutViewColumnSettingImage;
        private DevExpress.XtraEditors.PanelControl panelControlButtons;
        private DevExpress.XtraEditors.SimpleButton simpleButtonNew;
        private DevExpress.Utils.Layout.TablePanel tablePanel1;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
        private DevExpress.XtraEditors.PanelControl panelControlTop;
        private DevExpress.XtraEditors.LabelControl labelControlTitle;
        private DevExpress.XtraGrid.Columns.LayoutViewColumn layoutViewColumnImageDelete;
        private DevExpress.XtraGrid.Views.Layout.LayoutViewField layoutViewField_layoutViewColumnDisplayName;
        private DevExpress.XtraGrid.Views.Layout.LayoutViewField layoutViewField_layoutViewColumnInfo;
        private DevExpress.XtraGrid.Views.Layout.LayoutViewField layoutViewField_layoutViewColumnImage;
        private DevExpress.XtraGrid.Views.Layout.LayoutViewField layoutViewField_layoutViewColumnSettingImage;
        private DevExpress.XtraGrid.Views.Layout.LayoutViewField layoutViewField_layoutViewColumn1;
        private DevExpress.XtraGrid.Views.Layout.LayoutViewCard layoutViewCard1;
    }
}
