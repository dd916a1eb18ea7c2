namespace Talon
{
    public partial class MainForm
    {
        /// <summary>
        /// Creates the designer controls that MainForm.cs declares: the title with the menu button,
        /// the bars (status line with project, swath, position, speed and battery), the status bar
        /// of status controls, the side panel (contrast and time gain, test tools), the log panel
        /// and the centre panel, and wires them to the form's handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splashScreenManagerLoadComponent = new DevExpress.XtraSplashScreen.SplashScreenManager(this, typeof(WaitForm1), true, true);
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.bar1 = new DevExpress.XtraBars.Bar();
            this.bar2 = new DevExpress.XtraBars.Bar();
            this.bar3 = new DevExpress.XtraBars.Bar();
            this.barStaticItemProjectName = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItem1 = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItemSwathNumber = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItemCurrentPosition = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItemSpeed = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItemBattery = new DevExpress.XtraBars.BarStaticItem();
            this.barEditItem1 = new DevExpress.XtraBars.BarEditItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.popupMenuCombineSwaths = new DevExpress.XtraBars.PopupMenu(this.components);
            this.barButtonItemCombineSwaths = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemCombineAllSwaths = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemCreateCombinedFilesCurrentSwath = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemDeleteSwath = new DevExpress.XtraBars.BarButtonItem();
            this.dockManager1 = new DevExpress.XtraBars.Docking.DockManager(this.components);
            this.hideContainerBottom = new DevExpress.XtraBars.Docking.AutoHideContainer();
            this.dockPanelLogView = new DevExpress.XtraBars.Docking.DockPanel();
            this.dockPanel2_Container = new DevExpress.XtraBars.Docking.ControlContainer();
            this.listBoxControlLogMessages = new DevExpress.XtraEditors.ListBoxControl();
            this.dockPanel2 = new DevExpress.XtraBars.Docking.DockPanel();
            this.controlContainer1 = new DevExpress.XtraBars.Docking.ControlContainer();
            this.panelControlTestTools = new DevExpress.XtraEditors.PanelControl();
            this.buttonTestMode = new DevExpress.XtraEditors.SimpleButton();
            this.buttonDisableKeepAliveAndAdditionalData = new DevExpress.XtraEditors.SimpleButton();
            this.labelControlTestControlsTitle = new DevExpress.XtraEditors.LabelControl();
            this.panelControlDefaultSidePanelControls = new DevExpress.XtraEditors.PanelControl();
            this.panelControlTimeGain = new DevExpress.XtraEditors.PanelControl();
            this.zoomTrackBarControlTimeGain = new DevExpress.XtraEditors.ZoomTrackBarControl();
            this.labelControlTimeGain = new DevExpress.XtraEditors.LabelControl();
            this.panelControlContrast = new DevExpress.XtraEditors.PanelControl();
            this.zoomTrackBarControlContrast = new DevExpress.XtraEditors.ZoomTrackBarControl();
            this.labelControlContrastTitle = new DevExpress.XtraEditors.LabelControl();
            this.dockPanel1 = new DevExpress.XtraBars.Docking.DockPanel();
            this.dockPanel1_Container = new DevExpress.XtraBars.Docking.ControlContainer();
            this.imageCollection1 = new DevExpress.Utils.ImageCollection(this.components);
            this.panelCenter = new DevExpress.XtraEditors.PanelControl();
            this.statusBarControl1 = new Talon.Controls.StatusBarControl();
            this.labelControlTitle = new DevExpress.XtraEditors.LabelControl();
            this.menuButtonControl1 = new Talon.Controls.MenuButtonControl();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuCombineSwaths)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager1)).BeginInit();
            this.hideContainerBottom.SuspendLayout();
            this.dockPanelLogView.SuspendLayout();
            this.dockPanel2_Container.SuspendLayout();
            this.dockPanel2.SuspendLayout();
            this.controlContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTestTools)).BeginInit();
            this.panelControlTestTools.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlDefaultSidePanelControls)).BeginInit();
            this.panelControlDefaultSidePanelControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTimeGain)).BeginInit();
            this.panelControlTimeGain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zoomTrackBarControlTimeGain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.zoomTrackBarControlTimeGain.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlContrast)).BeginInit();
            this.panelControlContrast.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zoomTrackBarControlContrast)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.zoomTrackBarControlContrast.Properties)).BeginInit();
            this.dockPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelCenter)).BeginInit();
            this.labelControlTitle.SuspendLayout();
            this.SuspendLayout();
            // 
            // splashScreenManagerLoadComponent
            // 
            this.splashScreenManagerLoadComponent.ClosingDelay = 500;
            // 
            // barManager1
            // 
            this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.bar1,
            this.bar2,
            this.bar3});
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.DockManager = this.dockManager1;
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barStaticItemProjectName,
            this.barStaticItem1,
            this.barStaticItemSwathNumber,
            this.barStaticItemCurrentPosition,
            this.barStaticItemSpeed,
            this.barStaticItemBattery,
            this.barEditItem1,
            this.barButtonItemCombineSwaths,
            this.barButtonItemCombineAllSwaths,
            this.barButtonItemCreateCombinedFilesCurrentSwath,
            this.barButtonItemDeleteSwath});
            this.barManager1.MaxItemId = 11;
            this.barManager1.StatusBar = this.bar3;
            this.barManager1.ToolTipController = this.toolTipController1;
            // 
            // bar1
            // 
            this.bar1.BarName = "Tools";
            this.bar1.DockCol = 0;
            this.bar1.DockRow = 0;
            this.bar1.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemCombineSwaths),
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonItemDeleteSwath)});
            this.bar1.Text = "Tools";
            this.bar1.Visible = true;
            // 
            // bar2
            // 
            this.bar2.BarName = "Main menu";
            this.bar2.DockCol = 0;
            this.bar2.DockRow = 1;
            this.bar2.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.bar2.OptionsBar.MultiLine = true;
            this.bar2.OptionsBar.UseWholeRow = true;
            this.bar2.Text = "Main menu";
            this.bar2.Visible = false;
            // 
            // bar3
            // 
            this.bar3.BarName = "Status bar";
            this.bar3.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Bottom;
            this.bar3.DockCol = 0;
            this.bar3.DockRow = 0;
            this.bar3.DockStyle = DevExpress.XtraBars.BarDockStyle.Bottom;
            this.bar3.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItemProjectName),
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItemSwathNumber, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItemCurrentPosition, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItemSpeed, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItemBattery, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItem1, true)});
            this.bar3.OptionsBar.AllowQuickCustomization = false;
            this.bar3.OptionsBar.DrawDragBorder = false;
            this.bar3.OptionsBar.UseWholeRow = true;
            this.bar3.Text = "Status bar";
            // 
            // barStaticItemProjectName
            // 
            this.barStaticItemProjectName.Caption = "--None--";
            this.barStaticItemProjectName.Id = 0;
            this.barStaticItemProjectName.Name = "barStaticItemProjectName";
            // 
            // barStaticItem1
            // 
            this.barStaticItem1.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.barStaticItem1.Id = 1;
            this.barStaticItem1.Name = "barStaticItem1";
            // 
            // barStaticItemSwathNumber
            // 
            this.barStaticItemSwathNumber.Caption = "Swath:--";
            this.barStaticItemSwathNumber.Id = 2;
            this.barStaticItemSwathNumber.Name = "barStaticItemSwathNumber";
            // 
            // barStaticItemCurrentPosition
            // 
            this.barStaticItemCurrentPosition.Id = 3;
            this.barStaticItemCurrentPosition.Name = "barStaticItemCurrentPosition";
            // 
            // barStaticItemSpeed
            // 
            this.barStaticItemSpeed.Id = 4;
            this.barStaticItemSpeed.Name = "barStaticItemSpeed";
            // 
            // barStaticItemBattery
            // 
            this.barStaticItemBattery.Caption = "Battery: -";
            this.barStaticItemBattery.Id = 5;
            this.barStaticItemBattery.Name = "barStaticItemBattery";
            // 
            // barEditItem1
            // 
            this.barEditItem1.Id = 6;
            this.barEditItem1.Name = "barEditItem1";
            // 
            // barButtonItemCombineSwaths
            // 
            this.barButtonItemCombineSwaths.ActAsDropDown = true;
            this.barButtonItemCombineSwaths.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.barButtonItemCombineSwaths.Caption = "Combine swaths";
            this.barButtonItemCombineSwaths.DropDownControl = this.popupMenuCombineSwaths;
            this.barButtonItemCombineSwaths.Id = 7;
            this.barButtonItemCombineSwaths.Name = "barButtonItemCombineSwaths";
            this.barButtonItemCombineSwaths.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemCombineSwaths_ItemClick);
            // 
            // barButtonItemCombineAllSwaths
            // 
            this.barButtonItemCombineAllSwaths.Caption = "Combine all swaths";
            this.barButtonItemCombineAllSwaths.Id = 8;
            this.barButtonItemCombineAllSwaths.Name = "barButtonItemCombineAllSwaths";
            this.barButtonItemCombineAllSwaths.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemCombineAllSwaths_ItemClick);
            // 
            // barButtonItemCreateCombinedFilesCurrentSwath
            // 
            this.barButtonItemCreateCombinedFilesCurrentSwath.Caption = "Combine files for current swath";
            this.barButtonItemCreateCombinedFilesCurrentSwath.Id = 9;
            this.barButtonItemCreateCombinedFilesCurrentSwath.Name = "barButtonItemCreateCombinedFilesCurrentSwath";
            this.barButtonItemCreateCombinedFilesCurrentSwath.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemCreateCombinedFilesCurrentSwath_ItemClick);
            // 
            // barButtonItemDeleteSwath
            // 
            this.barButtonItemDeleteSwath.Caption = "Delete Swath";
            this.barButtonItemDeleteSwath.Id = 10;
            this.barButtonItemDeleteSwath.Name = "barButtonItemDeleteSwath";
            this.barButtonItemDeleteSwath.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemDeleteSwath_ItemClick);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(1200, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 776);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(1200, 24);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 776);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1200, 0);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 776);
            // 
            // popupMenuCombineSwaths
            // 
            this.popupMenuCombineSwaths.ItemLinks.Add(this.barButtonItemCombineAllSwaths);
            this.popupMenuCombineSwaths.ItemLinks.Add(this.barButtonItemCreateCombinedFilesCurrentSwath);
            this.popupMenuCombineSwaths.Manager = this.barManager1;
            this.popupMenuCombineSwaths.Name = "popupMenuCombineSwaths";
            this.popupMenuCombineSwaths.Popup += new System.EventHandler(this.PopupMenuCombineSwaths_Popup);
            // 
            // dockManager1
            // 
            this.dockManager1.AutoHideContainers.AddRange(new DevExpress.XtraBars.Docking.AutoHideContainer[] {
            this.hideContainerBottom});
            this.dockManager1.Form = this;
            this.dockManager1.HiddenPanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] {
            this.dockPanel1});
            this.dockManager1.MenuManager = this.barManager1;
            this.dockManager1.RootPanels.AddRange(new DevExpress.XtraBars.Docking.DockPanel[] {
            this.dockPanel2});
            this.dockManager1.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "DevExpress.XtraBars.StandaloneBarDockControl",
            "System.Windows.Forms.StatusBar",
            "System.Windows.Forms.MenuStrip",
            "System.Windows.Forms.StatusStrip"});
            // 
            // hideContainerBottom
            // 
            this.hideContainerBottom.Controls.Add(this.dockPanelLogView);
            this.hideContainerBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hideContainerBottom.Location = new System.Drawing.Point(0, 731);
            this.hideContainerBottom.Name = "hideContainerBottom";
            this.hideContainerBottom.Size = new System.Drawing.Size(1200, 21);
            // 
            // dockPanelLogView
            // 
            this.dockPanelLogView.Controls.Add(this.dockPanel2_Container);
            this.dockPanelLogView.Dock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;
            this.dockPanelLogView.ID = new System.Guid("7101db4c-a866-47d5-985a-4a5f85d456bb");
            this.dockPanelLogView.Location = new System.Drawing.Point(0, 0);
            this.dockPanelLogView.Name = "dockPanelLogView";
            this.dockPanelLogView.OriginalSize = new System.Drawing.Size(200, 120);
            this.dockPanelLogView.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;
            this.dockPanelLogView.SavedIndex = 1;
            this.dockPanelLogView.Size = new System.Drawing.Size(1200, 120);
            this.dockPanelLogView.Text = "Log messages";
            this.dockPanelLogView.Visibility = DevExpress.XtraBars.Docking.DockVisibility.AutoHide;
            // 
            // dockPanel2_Container
            // 
            this.dockPanel2_Container.Controls.Add(this.listBoxControlLogMessages);
            this.dockPanel2_Container.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockPanel2_Container.Location = new System.Drawing.Point(0, 22);
            this.dockPanel2_Container.Name = "dockPanel2_Container";
            this.dockPanel2_Container.Size = new System.Drawing.Size(1200, 98);
            this.dockPanel2_Container.TabIndex = 0;
            // 
            // listBoxControlLogMessages
            // 
            this.listBoxControlLogMessages.Dock = System.Windows.Forms.DockStyle.Top;
            this.listBoxControlLogMessages.Location = new System.Drawing.Point(0, 0);
            this.listBoxControlLogMessages.Name = "listBoxControlLogMessages";
            this.listBoxControlLogMessages.Size = new System.Drawing.Size(1200, 40);
            this.listBoxControlLogMessages.TabIndex = 0;
            // 
            // dockPanel2
            // 
            this.dockPanel2.Controls.Add(this.controlContainer1);
            this.dockPanel2.Dock = DevExpress.XtraBars.Docking.DockingStyle.Right;
            this.dockPanel2.ID = new System.Guid("d6ac83d6-0884-487a-8108-86666d8435d3");
            this.dockPanel2.Location = new System.Drawing.Point(1000, 40);
            this.dockPanel2.Name = "dockPanel2";
            this.dockPanel2.Options.ShowCloseButton = false;
            this.dockPanel2.OriginalSize = new System.Drawing.Size(200, 200);
            this.dockPanel2.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Right;
            this.dockPanel2.SavedIndex = 0;
            this.dockPanel2.Size = new System.Drawing.Size(200, 691);
            this.dockPanel2.Text = "Controls";
            // 
            // controlContainer1
            // 
            this.controlContainer1.AutoScroll = true;
            this.controlContainer1.Controls.Add(this.panelControlTestTools);
            this.controlContainer1.Controls.Add(this.panelControlDefaultSidePanelControls);
            this.controlContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlContainer1.Location = new System.Drawing.Point(0, 22);
            this.controlContainer1.Name = "controlContainer1";
            this.controlContainer1.Size = new System.Drawing.Size(200, 669);
            this.controlContainer1.TabIndex = 0;
            this.controlContainer1.Layout += new System.Windows.Forms.LayoutEventHandler(this.ControlContainer1_Layout);
            // 
            // panelControlTestTools
            // 
            this.panelControlTestTools.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.panelControlTestTools.Appearance.Options.UseBackColor = true;
            this.panelControlTestTools.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.panelControlTestTools.Controls.Add(this.buttonTestMode);
            this.panelControlTestTools.Controls.Add(this.buttonDisableKeepAliveAndAdditionalData);
            this.panelControlTestTools.Controls.Add(this.labelControlTestControlsTitle);
            this.panelControlTestTools.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlTestTools.Location = new System.Drawing.Point(0, 90);
            this.panelControlTestTools.Name = "panelControlTestTools";
            this.panelControlTestTools.Size = new System.Drawing.Size(200, 118);
            this.panelControlTestTools.TabIndex = 16;
            this.panelControlTestTools.Visible = false;
            // 
            // buttonTestMode
            // 
            this.buttonTestMode.Dock = System.Windows.Forms.DockStyle.Top;
            this.buttonTestMode.Location = new System.Drawing.Point(2, 85);
            this.buttonTestMode.Name = "buttonTestMode";
            this.buttonTestMode.Size = new System.Drawing.Size(196, 31);
            this.buttonTestMode.TabIndex = 11;
            this.buttonTestMode.Text = "Test Mode";
            this.buttonTestMode.Click += new System.EventHandler(this.ButtonTestMode_Click);
            // 
            // buttonDisableKeepAliveAndAdditionalData
            // 
            this.buttonDisableKeepAliveAndAdditionalData.Dock = System.Windows.Forms.DockStyle.Top;
            this.buttonDisableKeepAliveAndAdditionalData.Location = new System.Drawing.Point(2, 54);
            this.buttonDisableKeepAliveAndAdditionalData.Name = "buttonDisableKeepAliveAndAdditionalData";
            this.buttonDisableKeepAliveAndAdditionalData.Size = new System.Drawing.Size(196, 31);
            this.buttonDisableKeepAliveAndAdditionalData.TabIndex = 12;
            this.buttonDisableKeepAliveAndAdditionalData.Text = "Disable keep alive";
            this.buttonDisableKeepAliveAndAdditionalData.Click += new System.EventHandler(this.ButtonDisableKeepAliveAndAdditionalData_Click);
            // 
            // labelControlTestControlsTitle
            // 
            this.labelControlTestControlsTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
            this.labelControlTestControlsTitle.Appearance.Options.UseFont = true;
            this.labelControlTestControlsTitle.Appearance.Options.UseTextOptions = true;
            this.labelControlTestControlsTitle.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControlTestControlsTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControlTestControlsTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlTestControlsTitle.Location = new System.Drawing.Point(2, 2);
            this.labelControlTestControlsTitle.Name = "labelControlTestControlsTitle";
            this.labelControlTestControlsTitle.Padding = new System.Windows.Forms.Padding(3);
            this.labelControlTestControlsTitle.Size = new System.Drawing.Size(196, 52);
            this.labelControlTestControlsTitle.TabIndex = 13;
            this.labelControlTestControlsTitle.Text = "Test Controls";
            // 
            // panelControlDefaultSidePanelControls
            // 
            this.panelControlDefaultSidePanelControls.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlDefaultSidePanelControls.Controls.Add(this.panelControlTimeGain);
            this.panelControlDefaultSidePanelControls.Controls.Add(this.panelControlContrast);
            this.panelControlDefaultSidePanelControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlDefaultSidePanelControls.Location = new System.Drawing.Point(0, 0);
            this.panelControlDefaultSidePanelControls.Name = "panelControlDefaultSidePanelControls";
            this.panelControlDefaultSidePanelControls.Size = new System.Drawing.Size(200, 90);
            this.panelControlDefaultSidePanelControls.TabIndex = 16;
            this.panelControlDefaultSidePanelControls.Visible = false;
            // 
            // panelControlTimeGain
            // 
            this.panelControlTimeGain.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlTimeGain.Controls.Add(this.zoomTrackBarControlTimeGain);
            this.panelControlTimeGain.Controls.Add(this.labelControlTimeGain);
            this.panelControlTimeGain.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlTimeGain.Location = new System.Drawing.Point(0, 45);
            this.panelControlTimeGain.Name = "panelControlTimeGain";
            this.panelControlTimeGain.Size = new System.Drawing.Size(200, 45);
            this.panelControlTimeGain.TabIndex = 17;
            // 
            // zoomTrackBarControlTimeGain
            // 
            this.zoomTrackBarControlTimeGain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zoomTrackBarControlTimeGain.EditValue = 0;
            this.zoomTrackBarControlTimeGain.Location = new System.Drawing.Point(0, 18);
            this.zoomTrackBarControlTimeGain.Name = "zoomTrackBarControlTimeGain";
            this.zoomTrackBarControlTimeGain.Properties.Maximum = 100;
            this.zoomTrackBarControlTimeGain.Size = new System.Drawing.Size(200, 27);
            this.zoomTrackBarControlTimeGain.TabIndex = 1;
            this.zoomTrackBarControlTimeGain.EditValueChanged += new System.EventHandler(this.ZoomTrackBarControlTimeGain_EditValueChanged);
            // 
            // labelControlTimeGain
            // 
            this.labelControlTimeGain.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlTimeGain.Location = new System.Drawing.Point(0, 0);
            this.labelControlTimeGain.Name = "labelControlTimeGain";
            this.labelControlTimeGain.Size = new System.Drawing.Size(200, 18);
            this.labelControlTimeGain.TabIndex = 0;
            this.labelControlTimeGain.Text = "Time gain";
            // 
            // panelControlContrast
            // 
            this.panelControlContrast.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlContrast.Controls.Add(this.zoomTrackBarControlContrast);
            this.panelControlContrast.Controls.Add(this.labelControlContrastTitle);
            this.panelControlContrast.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlContrast.Location = new System.Drawing.Point(0, 0);
            this.panelControlContrast.Name = "panelControlContrast";
            this.panelControlContrast.Size = new System.Drawing.Size(200, 45);
            this.panelControlContrast.TabIndex = 16;
            // 
            // zoomTrackBarControlContrast
            // 
            this.zoomTrackBarControlContrast.Dock = System.Windows.Forms.DockStyle.Fill;
            this.zoomTrackBarControlContrast.EditValue = 0;
            this.zoomTrackBarControlContrast.Location = new System.Drawing.Point(0, 18);
            this.zoomTrackBarControlContrast.Name = "zoomTrackBarControlContrast";
            this.zoomTrackBarControlContrast.Properties.Maximum = 100;
            this.zoomTrackBarControlContrast.Size = new System.Drawing.Size(200, 27);
            this.zoomTrackBarControlContrast.TabIndex = 1;
            this.zoomTrackBarControlContrast.EditValueChanged += new System.EventHandler(this.ZoomTrackBarControlContrast_EditValueChanged);
            // 
            // labelControlContrastTitle
            // 
            this.labelControlContrastTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlContrastTitle.Location = new System.Drawing.Point(0, 0);
            this.labelControlContrastTitle.Name = "labelControlContrastTitle";
            this.labelControlContrastTitle.Size = new System.Drawing.Size(200, 18);
            this.labelControlContrastTitle.TabIndex = 0;
            this.labelControlContrastTitle.Text = "Contrast";
            // 
            // dockPanel1
            // 
            this.dockPanel1.Controls.Add(this.dockPanel1_Container);
            this.dockPanel1.Dock = DevExpress.XtraBars.Docking.DockingStyle.Left;
            this.dockPanel1.ID = new System.Guid("4e1f0c5a-0d2b-4c53-9b1e-5a4c9f3b2d10");
            this.dockPanel1.Location = new System.Drawing.Point(0, 40);
            this.dockPanel1.Name = "dockPanel1";
            this.dockPanel1.OriginalSize = new System.Drawing.Size(200, 200);
            this.dockPanel1.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Left;
            this.dockPanel1.SavedIndex = 0;
            this.dockPanel1.Size = new System.Drawing.Size(200, 691);
            this.dockPanel1.Text = "dockPanel1";
            this.dockPanel1.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
            // 
            // dockPanel1_Container
            // 
            this.dockPanel1_Container.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockPanel1_Container.Location = new System.Drawing.Point(0, 22);
            this.dockPanel1_Container.Name = "dockPanel1_Container";
            this.dockPanel1_Container.Size = new System.Drawing.Size(200, 669);
            this.dockPanel1_Container.TabIndex = 0;
            // 
            // panelCenter
            // 
            this.panelCenter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCenter.Location = new System.Drawing.Point(0, 40);
            this.panelCenter.Name = "panelCenter";
            this.panelCenter.Size = new System.Drawing.Size(1000, 667);
            this.panelCenter.TabIndex = 0;
            this.panelCenter.Resize += new System.EventHandler(this.PanelCenter_Resize);
            // 
            // statusBarControl1
            // 
            this.statusBarControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.statusBarControl1.Location = new System.Drawing.Point(0, 707);
            this.statusBarControl1.Name = "statusBarControl1";
            this.statusBarControl1.Size = new System.Drawing.Size(1000, 42);
            this.statusBarControl1.TabIndex = 1;
            // 
            // labelControlTitle
            // 
            this.labelControlTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 16F, System.Drawing.FontStyle.Bold);
            this.labelControlTitle.Appearance.Options.UseFont = true;
            this.labelControlTitle.Appearance.Options.UseTextOptions = true;
            this.labelControlTitle.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControlTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControlTitle.Controls.Add(this.menuButtonControl1);
            this.labelControlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlTitle.Location = new System.Drawing.Point(0, 0);
            this.labelControlTitle.Name = "labelControlTitle";
            this.labelControlTitle.Size = new System.Drawing.Size(1200, 40);
            this.labelControlTitle.TabIndex = 2;
            this.labelControlTitle.Text = "Talon";
            // 
            // menuButtonControl1
            // 
            this.menuButtonControl1.Dock = System.Windows.Forms.DockStyle.Left;
            this.menuButtonControl1.Location = new System.Drawing.Point(0, 0);
            this.menuButtonControl1.Name = "menuButtonControl1";
            this.menuButtonControl1.Size = new System.Drawing.Size(100, 40);
            this.menuButtonControl1.TabIndex = 0;
            this.menuButtonControl1.Click += new System.EventHandler(this.MenuButtonControl1_Click);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorker1_RunWorkerCompleted);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(1200, 800);
            this.Controls.Add(this.panelCenter);
            this.Controls.Add(this.statusBarControl1);
            this.Controls.Add(this.dockPanel2);
            this.Controls.Add(this.hideContainerBottom);
            this.Controls.Add(this.labelControlTitle);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Talon";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuCombineSwaths)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager1)).EndInit();
            this.hideContainerBottom.ResumeLayout(false);
            this.dockPanelLogView.ResumeLayout(false);
            this.dockPanel2_Container.ResumeLayout(false);
            this.dockPanel2.ResumeLayout(false);
            this.controlContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTestTools)).EndInit();
            this.panelControlTestTools.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlDefaultSidePanelControls)).EndInit();
            this.panelControlDefaultSidePanelControls.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTimeGain)).EndInit();
            this.panelControlTimeGain.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.zoomTrackBarControlTimeGain.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.zoomTrackBarControlTimeGain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlContrast)).EndInit();
            this.panelControlContrast.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.zoomTrackBarControlContrast.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.zoomTrackBarControlContrast)).EndInit();
            this.dockPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelCenter)).EndInit();
            this.labelControlTitle.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
