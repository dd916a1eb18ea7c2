using DevExpress.XtraEditors;
using System.ComponentModel;
namespace Talon
{
    public partial class MainFormRS
    {
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            DevExpress.XtraSplashScreen.SplashScreenManager splashScreenManagerLoad =
                new DevExpress.XtraSplashScreen.SplashScreenManager(this, null, true, true);
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(MainFormRS));
            var itemTemplate = new DevExpress.XtraEditors.TableLayout.ItemTemplateBase();
            var tableColumnDefinition2 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            var tableColumnDefinition3 = new DevExpress.XtraEditors.TableLayout.TableColumnDefinition();
            var templatedItemElement2 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            var templatedItemElement3 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            var templatedItemElement4 = new DevExpress.XtraEditors.TableLayout.TemplatedItemElement();
            var tableRowDefinition2 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            var tableRowDefinition3 = new DevExpress.XtraEditors.TableLayout.TableRowDefinition();
            var tableSpan2 = new DevExpress.XtraEditors.TableLayout.TableSpan();

            //Load Splash
            splashScreenManagerLoadComponent = new DevExpress.XtraSplashScreen.SplashScreenManager(this,
              typeof(WaitForm1), true, true);

            this.ribbonControlMain =
                new DevExpress.XtraBars.Ribbon.RibbonControl();
            this.backstageViewControl1 =
                new DevExpress.XtraBars.Ribbon.BackstageViewControl();
            this.backstageViewClientControl1 =
                new DevExpress.XtraBars.Ribbon.BackstageViewClientControl();
            this.backstageViewClientControl3 = new DevExpress.XtraBars.Ribbon.BackstageViewClientControl();
            this.channelListControl1 = new Talon.Controls.ChannelListControl();
            this.backstageViewClientControl5 = new DevExpress.XtraBars.Ribbon.BackstageViewClientControl();
            this.openSwathListControl = new Talon.Controls.SwathListControl();
            this.backstageViewClientControl2 =
                new DevExpress.XtraBars.Ribbon.BackstageViewClientControl();
            this.aboutBox1 = new Talon.Controls.AboutBox();
            this.backstageViewTabItemOptions = new DevExpress.XtraBars.Ribbon.BackstageViewTabItem();
            this.backstageViewTabItemChannelConfigurations = new DevExpress.XtraBars.Ribbon.BackstageViewTabItem();
            this.backstageViewTabSwathList = new DevExpress.XtraBars.Ribbon.BackstageViewTabItem();
            this.backstageViewTabItemAbout = new DevExpress.XtraBars.Ribbon.BackstageViewTabItem();
            this.backstageViewButtonClose = new DevExpress.XtraBars.Ribbon.BackstageViewButtonItem();
            this.barButtonItemProject = new DevExpress.XtraBars.BarButtonItem();
            this.barStaticItemProjectName = new DevExpress.XtraBars.BarStaticItem();
            this.barCheckItemReceiverList = new DevExpress.XtraBars.BarCheckItem();
            this.barButtonItemConfigurations = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemProjectProperties = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemSwitchView = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemOpenSwath = new DevExpress.XtraBars.BarButtonItem();
            this.popupControlContainerSwathList = new DevExpress.XtraBars.PopupControlContainer(this.components);
            this.listBoxControlSwath = new DevExpress.XtraEditors.ListBoxControl();
            this.barButtonItemCreateCombinedFilesCurrentSwath = new DevExpress.XtraBars.BarButtonItem();
            this.barStaticItemSwathNumber = new DevExpress.XtraBars.BarStaticItem();
            this.barButtonItemCombineSwaths = new DevExpress.XtraBars.BarButtonItem();
            this.popupMenuCombineSwaths = new DevExpress.XtraBars.PopupMenu(this.components);
            this.barButtonItemCombineAllSwaths = new DevExpress.XtraBars.BarButtonItem();
            this.barStaticItemStatus = new DevExpress.XtraBars.BarStaticItem();
            this.barButtonItemTimeZero = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemUpgradeFirmware = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemUpdateFPGA = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemDeleteSwath = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemTotalStation = new DevExpress.XtraBars.BarButtonItem();
            this.barButtonItemViewProjectProperties = new DevExpress.XtraBars.BarButtonItem();
            this.barStaticItemCurrentPosition = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItemVersion = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItemSpeed = new DevExpress.XtraBars.BarStaticItem();
            this.barStaticItemBattery = new DevExpress.XtraBars.BarStaticItem();
            this.barButtonItemCheckForUpdates = new DevExpress.XtraBars.BarButtonItem();
            this.ribbonPageStart = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroupProject = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupProjectSettings = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupConfigurations = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroup3 = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageAdvanced = new DevExpress.XtraBars.Ribbon.RibbonPage();
            this.ribbonPageGroupUpgrade = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.ribbonPageGroupUpdate = new DevExpress.XtraBars.Ribbon.RibbonPageGroup();
            this.pictureConnectionStatus = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.popUpFilters = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            this.repositoryItemButtonEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.repositoryItemLookUpEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit();
            this.repositoryItemPopupContainerEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit();
            this.repositoryItemPictureEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit();
            this.ribbonStatusBar1 = new DevExpress.XtraBars.Ribbon.RibbonStatusBar();
            this.dockManager1 = new DevExpress.XtraBars.Docking.DockManager(this.components);
            this.hideContainerBottom = new DevExpress.XtraBars.Docking.AutoHideContainer();
            this.dockPanelLogView = new DevExpress.XtraBars.Docking.DockPanel();
            this.dockPanel2_Container = new DevExpress.XtraBars.Docking.ControlContainer();
            this.listBoxControlLogMessages = new DevExpress.XtraEditors.ListBoxControl();
            this.hideContainerRight = new DevExpress.XtraBars.Docking.AutoHideContainer();
            this.dockPanel2 = new DevExpress.XtraBars.Docking.DockPanel();
            this.controlContainer1 = new DevExpress.XtraBars.Docking.ControlContainer();
            this.panelControlDebugInfo = new DevExpress.XtraEditors.PanelControl();
            this.labelControlTimeoutsValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlTimeouts = new DevExpress.XtraEditors.LabelControl();
            this.panelControlTestTools = new DevExpress.XtraEditors.PanelControl();
            this.buttonTestMode = new DevExpress.XtraEditors.SimpleButton();
            this.buttonDisableKeepAliveAndAdditionalData = new DevExpress.XtraEditors.SimpleButton();
            this.labelControlTestControlsTitle = new DevExpress.XtraEditors.LabelControl();
            this.panelControlDefaultSidePanelControls = new DevExpress.XtraEditors.PanelControl();
            this.panelControlTimeGain = new DevExpress.XtraEditors.PanelControl();
            this.zoomTrackBarControlTimeGain = new
                DevExpress.XtraEditors.ZoomTrackBarControl();
            this.labelControlTimeGain = new DevExpress.XtraEditors.LabelControl();
            this.panelControlContrast = new DevExpress.XtraEditors.PanelControl();
            this.zoomTrackBarControlContrast = new
                DevExpress.XtraEditors.ZoomTrackBarControl();
            this.labelControlContrastTitle = new DevExpress.XtraEditors.LabelControl();
            this.dockPanel1 = new DevExpress.XtraBars.Docking.DockPanel();
            this.dockPanel1_Container = new DevExpress.XtraBars.Docking.ControlContainer();
            this.barEditItem1 = new DevExpress.XtraBars.BarEditItem();
            this.imageCollection1 = new DevExpress.Utils.ImageCollection(this.components);
            this.panelCenter = new DevExpress.XtraEditors.PanelControl();
            this.statusBarControl1 = new Talon.Controls.StatusBarControl();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ribbonControlMain)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.backstageViewControl1)).BeginInit();
            this.backstageViewControl1.SuspendLayout();
            this.backstageViewClientControl3.SuspendLayout();
            this.backstageViewClientControl5.SuspendLayout();
            this.backstageViewClientControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.popupControlContainerSwathList)).BeginInit();
            this.popupControlContainerSwathList.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControlSwath)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuCombineSwaths)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureConnectionStatus)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popUpFilters)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPopupContainerEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager1)).BeginInit();
            this.hideContainerBottom.SuspendLayout();
            this.dockPanelLogView.SuspendLayout();
            this.dockPanel2_Container.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControlLogMessages)).BeginInit();
            this.hideContainerRight.SuspendLayout();
            this.dockPanel2.SuspendLayout();
            this.controlContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlDebugInfo)).BeginInit();
            this.panelControlDebugInfo.SuspendLayout();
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
            this.panelCenter.SuspendLayout();
            this.SuspendLayout();
            // 
            // splashScreenManagerLoad
            //
            splashScreenManagerLoad.ClosingDelay = 100;
            splashScreenManagerLoadComponent.ClosingDelay = 500;
            this.ribbonControlMain.ApplicationButtonAccessibleName = "File";
            this.ribbonControlMain.ApplicationButtonDropDownControl = 
                this.backstageViewControl1;
            this.ribbonControlMain.ApplicationButtonText = "File";
            this.ribbonControlMain.BackColor = 
                System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
            // 
            // 
            // 
            this.ribbonControlMain.ExpandCollapseItem.Id = 0;
            this.ribbonControlMain.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.ribbonControlMain.ExpandCollapseItem,
            this.ribbonControlMain.SearchEditItem,
            this.barButtonItemProject,
            this.barStaticItemProjectName,
            this.barCheckItemReceiverList,
            this.barButtonItemConfigurations,
            this.barButtonItemProjectProperties,
            this.barButtonItemSwitchView,
            this.barButtonItemOpenSwath,
            this.barButtonItemCreateCombinedFilesCurrentSwath,
            this.barStaticItemSwathNumber,
            this.barButtonItemCombineSwaths,
            this.barButtonItemCombineAllSwaths,
            this.barStaticItemStatus,
            this.barButtonItemTimeZero,
            this.barButtonItemUpgradeFirmware,
            this.barButtonItemUpdateFPGA,
            this.barButtonItemDeleteSwath,
            this.barButtonItemTotalStation,
            this.barButtonItemViewProjectProperties,
            this.barStaticItemCurrentPosition,
            this.barStaticItemVersion,
            this.barStaticItemSpeed,
            this.barStaticItemBattery,
            this.barButtonItemCheckForUpdates});
            this.ribbonControlMain.Location = new System.Drawing.Point(0, 0);
            this.ribbonControlMain.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ribbonControlMain.MaxItemId = 40;
            this.ribbonControlMain.Name = "ribbonControlMain";
            this.ribbonControlMain.OptionsAnimation.PageCategoryShowAnimation = DevExpress.Utils.DefaultBoolean.False;
            this.ribbonControlMain.OptionsMenuMinWidth = 198;
            this.ribbonControlMain.Pages.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPage[] {
            this.ribbonPageStart,
            this.ribbonPageAdvanced});
            this.ribbonControlMain.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.pictureConnectionStatus,
            this.repositoryItemSpinEdit1,
            this.popUpFilters,
            this.repositoryItemButtonEdit1,
            this.repositoryItemLookUpEdit1,
            this.repositoryItemPopupContainerEdit1,
            this.repositoryItemPictureEdit1});
            this.ribbonControlMain.ShowQatLocationSelector = false;
            this.ribbonControlMain.ShowToolbarCustomizeItem = false;
            this.ribbonControlMain.Size = new System.Drawing.Size(837, 158);
            this.ribbonControlMain.StatusBar = this.ribbonStatusBar1;
            this.ribbonControlMain.Toolbar.ShowCustomizeItem = false;
            this.ribbonControlMain.ToolbarLocation = DevExpress.XtraBars.Ribbon.RibbonQuickAccessToolbarLocation.Hidden;
            this.ribbonControlMain.AfterApplicationButtonContentControlHidden += new System.EventHandler(this.RibbonControlMain_AfterApplicationButtonContentControlHidden);
            this.ribbonControlMain.ApplicationButtonClick += new System.EventHandler(this.RibbonControlMain_ApplicationButtonClick);
            this.ribbonControlMain.Paint += new System.Windows.Forms.PaintEventHandler(this.RibbonControlMain_Paint);
            this.ribbonControlMain.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RibbonControlMain_MouseDown);
            // 
            // backstageViewControl1
            // 
            this.backstageViewControl1.BackstageViewShowRibbonItems = DevExpress.XtraBars.Ribbon.BackstageViewShowRibbonItems.FormButtons | DevExpress.XtraBars.Ribbon.BackstageViewShowRibbonItems.Title;
            this.backstageViewControl1.Controls.Add(this.backstageViewClientControl1);
            this.backstageViewControl1.Controls.Add(this.backstageViewClientControl3);
            this.backstageViewControl1.Controls.Add(this.backstageViewClientControl5);
            this.backstageViewControl1.Controls.Add(this.backstageViewClientControl2);
            this.backstageViewControl1.Items.Add(this.backstageViewTabItemOptions);
            this.backstageViewControl1.Items.Add(this.backstageViewTabItemChannelConfigurations);
            this.backstageViewControl1.Items.Add(this.backstageViewTabSwathList);
            this.backstageViewControl1.Items.Add(this.backstageViewTabItemAbout);
            this.backstageViewControl1.Items.Add(this.backstageViewButtonClose);
            this.backstageViewControl1.Location = new System.Drawing.Point(8, 10);
            this.backstageViewControl1.Name = "backstageViewControl1";
            this.backstageViewControl1.OwnerControl = this.ribbonControlMain;
            this.backstageViewControl1.Size = new System.Drawing.Size(582, 405);
            this.backstageViewControl1.TabIndex = 0;
            this.backstageViewControl1.Text = "backstageViewControl1";
            this.backstageViewControl1.VisibleInDesignTime = true;
            this.backstageViewControl1.Showing += new System.EventHandler(this.BackstageViewControl1_Showing);

            // 
            // backstageViewClientControl1
            // 
            this.backstageViewClientControl1.Location = new System.Drawing.Point(202, 63);


            this.backstageViewClientControl1.Name =
                "backstageViewClientControl1";

            this.backstageViewClientControl1.Size = new System.Drawing.Size(379, 341);
            this.backstageViewClientControl1.TabIndex = 1;
            // 
            // backstageViewClientControl3
            // 
            this.backstageViewClientControl3.Controls.Add(this.channelListControl1);
            this.backstageViewClientControl3.Location = new System.Drawing.Point(202, 62);
            this.backstageViewClientControl3.Margin = new System.Windows.Forms.Padding(2);
            this.backstageViewClientControl3.Name = "backstageViewClientControl3";
            this.backstageViewClientControl3.Size = new System.Drawing.Size(380, 343);
            this.backstageViewClientControl3.TabIndex = 3;
            // 
            // channelListControl1
            // 
            this.channelListControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.channelListControl1.Location = new System.Drawing.Point(0, 0);
            this.channelListControl1.Margin = new System.Windows.Forms.Padding(5);
            this.channelListControl1.Mode = Talon.Controls.ChannelListControl.ModeEnum.DeleteWithNewAndSettings;
            this.channelListControl1.Name = "channelListControl1";
            this.channelListControl1.SelectedConfig = null;
            this.channelListControl1.ShowSelected = false;
            this.channelListControl1.Size = new System.Drawing.Size(380, 343);
            this.channelListControl1.TabIndex = 0;
            this.channelListControl1.Title = "labelControl1";
            // 
            // backstageViewClientControl5
            // 
            this.backstageViewClientControl5.Controls.Add(this.openSwathListControl);
            this.backstageViewClientControl5.Location = new System.Drawing.Point(202, 62);
            this.backstageViewClientControl5.Margin = new System.Windows.Forms.Padding(2);
            this.backstageViewClientControl5.Name = "backstageViewClientControl5";
            this.backstageViewClientControl5.Size = new System.Drawing.Size(380, 343);
            this.backstageViewClientControl5.TabIndex = 5;
            // 
            // openSwathListControl
            // 
            this.openSwathListControl.ColumnWidth = 0;
            this.openSwathListControl.DataSource = null;
            this.openSwathListControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.openSwathListControl.Location = new System.Drawing.Point(0, 0);
            this.openSwathListControl.MultiColumn = false;
            this.openSwathListControl.Name = "openSwathListControl";
            this.openSwathListControl.SelectionMode = System.Windows.Forms.SelectionMode.One;
            this.openSwathListControl.Size = new System.Drawing.Size(380, 343);
            this.openSwathListControl.TabIndex = 0;
            this.openSwathListControl.SwathSelectedEvent += new System.EventHandler<RaptorData.SwathInfo>(this.OpenSwathListControl_SwathSelectedEvent);
            // 
            // backstageViewClientControl2
            // 
            this.backstageViewClientControl2.Controls.Add(this.aboutBox1);
            this.backstageViewClientControl2.Location = new System.Drawing.Point(202, 62);
            this.backstageViewClientControl2.Name = "backstageViewClientControl2";
            this.backstageViewClientControl2.Size = new System.Drawing.Size(380, 343);
            this.backstageViewClientControl2.TabIndex = 2;
            // 
            // aboutBox1
            // 
            this.aboutBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.aboutBox1.Location = new System.Drawing.Point(0, 0);
            this.aboutBox1.Margin = new System.Windows.Forms.Padding(5);
            this.aboutBox1.Name = "aboutBox1";
            this.aboutBox1.Size = new System.Drawing.Size(380, 343);
            this.aboutBox1.TabIndex = 0;
            // 
            // backstageViewTabItemOptions
            // 
            this.backstageViewTabItemOptions.Caption = "Preferences";
            this.backstageViewTabItemOptions.ContentControl = this.backstageViewClientControl1;
            this.backstageViewTabItemOptions.ImageOptions.ItemNormal.Image = Talon.Properties.Resources.initialstate_32x32;
            this.backstageViewTabItemOptions.Name = "backstageViewTabItemOptions";

            // 
            // backstageViewTabItemChannelConfigurations
            // 
            this.backstageViewTabItemChannelConfigurations.Caption = "Channels";
            this.backstageViewTabItemChannelConfigurations.ContentControl = this.backstageViewClientControl3;
            this.backstageViewTabItemChannelConfigurations.ImageOptions.ItemNormal.Image = Talon.Properties.Resources.documentmap_32x32;
            this.backstageViewTabItemChannelConfigurations.Name = "backstageViewTabItemChannelConfigurations";
            // 
            // backstageViewTabSwathList
            // 
            this.backstageViewTabSwathList.Caption = "Swath list";
            this.backstageViewTabSwathList.ContentControl = this.backstageViewClientControl5;
            this.backstageViewTabSwathList.ImageOptions.ItemNormal.Image = Talon.Properties.Resources.rowindex_32x32;
            this.backstageViewTabSwathList.Name = "backstageViewTabSwathList";
            this.backstageViewTabSwathList.SelectedChanged += new DevExpress.XtraBars.Ribbon.BackstageViewItemEventHandler(this.BackstageViewTabSwathList_SelectedChanged);
            // 
            // backstageViewTabItemAbout
            // 
            this.backstageViewTabItemAbout.Caption = "About";
            this.backstageViewTabItemAbout.ContentControl = this.backstageViewClientControl2;
            this.backstageViewTabItemAbout.ImageOptions.ItemNormal.Image = Talon.Properties.Resources.info_32x321;
            this.backstageViewTabItemAbout.Name = "backstageViewTabItemAbout";
            // 
            // backstageViewButtonClose
            // 
            this.backstageViewButtonClose.Caption = "Close";
            this.backstageViewButtonClose.ImageOptions.ItemNormal.Image = Talon.Properties.Resources.close_32x32;
            this.backstageViewButtonClose.Name = "backstageViewButtonClose";
            this.backstageViewButtonClose.ItemClick += new DevExpress.XtraBars.Ribbon.BackstageViewItemEventHandler(this.BackstageViewButtonClose_ItemClick);
            // 
            // barButtonItemProject
            // 
            this.barButtonItemProject.Caption = "Project";
            this.barButtonItemProject.Id = 3;
            this.barButtonItemProject.ImageOptions.Image =
                 ((System.Drawing.Image)
                (resources.GetObject("barButtonItemProject.ImageOptions.Image")));
            this.barButtonItemProject.ImageOptions.LargeImage =

                      ((System.Drawing.Image)
                (resources.GetObject("barButtonItemProject.ImageOptions.LargeImage")));
            this.barButtonItemProject.Name = "barButtonItemProject";
            this.barButtonItemProject.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemProject_ItemClick);
            // 
            // barStaticItemProjectName
            // 
            this.barStaticItemProjectName.Caption = "--None--";
            this.barStaticItemProjectName.Id = 5;
            this.barStaticItemProjectName.Name = "barStaticItemProjectName";
            // 
            // barCheckItemReceiverList
            // 
            this.barCheckItemReceiverList.Caption = "Receivers";
            this.barCheckItemReceiverList.Id = 6;

            this.barCheckItemReceiverList.ImageOptions.Image =
                ((System.Drawing.Image)
                (resources.GetObject("barCheckItemReceiverList.ImageOptions.Image")));
            this.barCheckItemReceiverList.ImageOptions.LargeImage =
                ((System.Drawing.Image)
                (resources.GetObject("barCheckItemReceiverList.ImageOptions.LargeImage")));
            this.barCheckItemReceiverList.Name = "barCheckItemReceiverList";
            this.barCheckItemReceiverList.CheckedChanged += new DevExpress.XtraBars.ItemClickEventHandler(this.BarCheckItemReceiverList_CheckedChanged);
            // 
            // barButtonItemConfigurations
            // 
            this.barButtonItemConfigurations.Caption = "Configurations";
            this.barButtonItemConfigurations.Id = 7;
            this.barButtonItemConfigurations.ImageOptions.Image =
                 ((System.Drawing.Image)
                (resources.GetObject("barButtonItemConfigurations.ImageOptions.Image")));
            this.barButtonItemConfigurations.ImageOptions.LargeImage =

                      ((System.Drawing.Image)
                (resources.GetObject("barButtonItemConfigurations.ImageOptions.LargeImage")));
            this.barButtonItemConfigurations.Name = "barButtonItemConfigurations";

            this.barButtonItemConfigurations.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemConfigurations_ItemClick);
            // 
            // barButtonItemProjectProperties
            // 
            this.barButtonItemProjectProperties.Caption = "Project settings";
            this.barButtonItemProjectProperties.Id = 8;
            this.barButtonItemProjectProperties.ImageOptions.Image =
                 ((System.Drawing.Image)
                (resources.GetObject("barButtonItemProjectProperties.ImageOptions.Image")));
            this.barButtonItemProjectProperties.ImageOptions.LargeImage =

                      ((System.Drawing.Image)
                (resources.GetObject("barButtonItemProjectProperties.ImageOptions.LargeImage")));
            this.barButtonItemProjectProperties.Name = "barButtonItemProjectProperties";
            this.barButtonItemProjectProperties.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemProjectProperties_ItemClick);
            // 
            // barButtonItemSwitchView
            // 
            this.barButtonItemSwitchView.Caption = "Switch view (F3)";
            this.barButtonItemSwitchView.Id = 11;
            this.barButtonItemSwitchView.ImageOptions.Image =
                ((System.Drawing.Image)
                (resources.GetObject("barButtonItemSwitchView.ImageOptions.Image")));
            this.barButtonItemSwitchView.ImageOptions.LargeImage =
                ((System.Drawing.Image)
                (resources.GetObject("barButtonItemSwitchView.ImageOptions.LargeImage")));
            this.barButtonItemSwitchView.ItemShortcut = new DevExpress.XtraBars.BarShortcut((System.Windows.Forms.Keys.F3));
            this.barButtonItemSwitchView.Name = "barButtonItemSwitchView";

            this.barButtonItemSwitchView.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemSwitchView_ItemClick);
            // 
            // barButtonItemOpenSwath
            // 
            this.barButtonItemOpenSwath.ActAsDropDown = true;
            this.barButtonItemOpenSwath.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.barButtonItemOpenSwath.Caption = "Open swath";
            this.barButtonItemOpenSwath.DropDownControl = this.popupControlContainerSwathList;
            this.barButtonItemOpenSwath.Id = 20;
            this.barButtonItemOpenSwath.ImageOptions.LargeImage = Talon.Properties.Resources.rowindex_32x32;
            this.barButtonItemOpenSwath.Name = "barButtonItemOpenSwath";
            this.barButtonItemOpenSwath.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemOpenSwath_ItemClick);
            // 
            // popupControlContainerSwathList
            // 
            this.popupControlContainerSwathList.AutoSizeMode =
                System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.popupControlContainerSwathList.BorderStyle =
                DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.popupControlContainerSwathList.Controls.Add(this.listBoxControlSwath);
            this.popupControlContainerSwathList.Location = new System.Drawing.Point(625, 34);
            this.popupControlContainerSwathList.Name = "popupControlContainerSwathList";
            this.popupControlContainerSwathList.Ribbon = this.ribbonControlMain;
            this.popupControlContainerSwathList.Size = new System.Drawing.Size(192, 511);
            this.popupControlContainerSwathList.TabIndex = 3;
            this.popupControlContainerSwathList.Visible = false;
            this.popupControlContainerSwathList.Popup += new System.EventHandler(this.PopupControlContainerSwathList_Popup);
            this.popupControlContainerSwathList.BeforePopup += new System.ComponentModel.CancelEventHandler(this.PopupControlContainerSwathList_BeforePopup);
            // 
            // listBoxControlSwath
            // 
            this.listBoxControlSwath.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxControlSwath.ItemHeight = 50;
            this.listBoxControlSwath.Location = new System.Drawing.Point(0, 0);
            this.listBoxControlSwath.Name = "listBoxControlSwath";
            this.listBoxControlSwath.Size = new System.Drawing.Size(192, 511);
            this.listBoxControlSwath.TabIndex = 3;

            tableColumnDefinition2.Length.Value = 63D;
            tableColumnDefinition3.Length.Value = 146D;
            itemTemplate.Columns.Add(tableColumnDefinition2);
            itemTemplate.Columns.Add(tableColumnDefinition3);
            templatedItemElement2.ColumnIndex = 1;
            templatedItemElement2.FieldName = "Name";
            templatedItemElement2.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement2.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement2.Text = "Name";
            templatedItemElement2.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            templatedItemElement3.Appearance.Normal.FontSizeDelta = -1;
            templatedItemElement3.Appearance.Normal.ForeColor = System.Drawing.Color.FromArgb(0, 0, 192);
            templatedItemElement3.Appearance.Normal.Options.UseFont = true;
            templatedItemElement3.Appearance.Normal.Options.UseForeColor = true;
            templatedItemElement3.ColumnIndex = 1;
            templatedItemElement3.FieldName = "Date";
            templatedItemElement3.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement3.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement3.RowIndex = 1;
            templatedItemElement3.Text = "Date";
            templatedItemElement3.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleLeft;
            templatedItemElement4.FieldName = "Symbol";
            templatedItemElement4.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("resource.Image")));
            templatedItemElement4.ImageOptions.ImageAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            templatedItemElement4.ImageOptions.ImageScaleMode = DevExpress.XtraEditors.TileItemImageScaleMode.ZoomInside;
            templatedItemElement4.Text = "Symbol";
            templatedItemElement4.TextAlignment = DevExpress.XtraEditors.TileItemContentAlignment.MiddleCenter;
            itemTemplate.Elements.Add(templatedItemElement2);
            itemTemplate.Elements.Add(templatedItemElement3);
            itemTemplate.Elements.Add(templatedItemElement4);
            itemTemplate.Name = "Template1";
            itemTemplate.Rows.Add(tableRowDefinition2);
            itemTemplate.Rows.Add(tableRowDefinition3);
            tableSpan2.RowSpan = 2;
            itemTemplate.Spans.Add(tableSpan2);
            this.listBoxControlSwath.Templates.Add(itemTemplate);
            this.listBoxControlSwath.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ListBoxControlSwath_MouseClick);
            // 
            // barButtonItemCreateCombinedFilesCurrentSwath
            // 
            this.barButtonItemCreateCombinedFilesCurrentSwath.Caption =
                "Combine files for current swath";
            this.barButtonItemCreateCombinedFilesCurrentSwath.Id = 21;
            this.barButtonItemCreateCombinedFilesCurrentSwath.ImageOptions.Image =
                ((System.Drawing.Image)
                (resources.GetObject("barButtonItemCreateCombinedFilesCurrentSwath.ImageOptions.Image")));
            this.barButtonItemCreateCombinedFilesCurrentSwath.ImageOptions.LargeImage =
                ((System.Drawing.Image)
                (resources.GetObject("barButtonItemCreateCombinedFilesCurrentSwath.ImageOptions.LargeImage")));
            this.barButtonItemCreateCombinedFilesCurrentSwath.Name = "barButtonItemCreateCombinedFilesCurrentSwath";
            this.barButtonItemCreateCombinedFilesCurrentSwath.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemCreateCombinedFilesCurrentSwath_ItemClick);
            // 
            // barStaticItemSwathNumber
            // 
            this.barStaticItemSwathNumber.Caption = "Swath:--";
            this.barStaticItemSwathNumber.Id = 22;
            this.barStaticItemSwathNumber.Name = "barStaticItemSwathNumber";
            // 
            // barButtonItemCombineSwaths
            // 
            this.barButtonItemCombineSwaths.ActAsDropDown = true;
            this.barButtonItemCombineSwaths.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.barButtonItemCombineSwaths.Caption = "Combine swaths";
            this.barButtonItemCombineSwaths.DropDownControl = this.popupMenuCombineSwaths;
            this.barButtonItemCombineSwaths.Id = 23;
            this.barButtonItemCombineSwaths.ImageOptions.Image =
                ((System.Drawing.Image)
                (resources.GetObject("barButtonItemCombineSwaths.ImageOptions.Image")));
            this.barButtonItemCombineSwaths.ImageOptions.LargeImage =
                ((System.Drawing.Image)
                (resources.GetObject("barButtonItemCombineSwaths.ImageOptions.LargeImage")));
            this.barButtonItemCombineSwaths.Name = "barButtonItemCombineSwaths";
            this.barButtonItemCombineSwaths.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemCombineSwaths_ItemClick);
            // 
            // popupMenuCombineSwaths
            // 
            this.popupMenuCombineSwaths.ItemLinks.Add(this.barButtonItemCombineAllSwaths);
            this.popupMenuCombineSwaths.ItemLinks.Add(this.barButtonItemCreateCombinedFilesCurrentSwath);
            this.popupMenuCombineSwaths.MenuDrawMode = DevExpress.XtraBars.MenuDrawMode.LargeImagesText;
            this.popupMenuCombineSwaths.Name = "popupMenuCombineSwaths";
            this.popupMenuCombineSwaths.Ribbon = this.ribbonControlMain;
            this.popupMenuCombineSwaths.Popup += new System.EventHandler(this.PopupMenuCombineSwaths_Popup);
            // 
            // barButtonItemCombineAllSwaths
            // 
            this.barButtonItemCombineAllSwaths.Caption = "Combine all swaths";
            this.barButtonItemCombineAllSwaths.Id = 24;
            this.barButtonItemCombineAllSwaths.ImageOptions.Image =
                ((System.Drawing.Image)
                (resources.GetObject("barButtonItemCombineAllSwaths.ImageOptions.Image")));
            this.barButtonItemCombineAllSwaths.ImageOptions.LargeImage =
                ((System.Drawing.Image)
                (resources.GetObject("barButtonItemCombineAllSwaths.ImageOptions.LargeImage")));
            this.barButtonItemCombineAllSwaths.Name = "barButtonItemCombineAllSwaths";
            this.barButtonItemCombineAllSwaths.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemCombineAllSwaths_ItemClick);
            // 
            // barStaticItemStatus
            // 
            this.barStaticItemStatus.Id = 25;
            this.barStaticItemStatus.Name = "barStaticItemStatus";
            // 
            // barButtonItemTimeZero
            // 
            this.barButtonItemTimeZero.Caption = "Find time zero";
            this.barButtonItemTimeZero.Enabled = false;
            this.barButtonItemTimeZero.Id = 26;
            this.barButtonItemTimeZero.ImageOptions.Image = Talon.Properties.Resources.historyitem_16x16;
            this.barButtonItemTimeZero.ImageOptions.LargeImage = Talon.Properties.Resources.historyitem_32x32;
            this.barButtonItemTimeZero.Name = "barButtonItemTimeZero";
            this.barButtonItemTimeZero.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemTimeZero_ItemClick);
            // 
            // barButtonItemUpgradeFirmware
            // 
            this.barButtonItemUpgradeFirmware.Caption = "Upgrade Firmware";
            this.barButtonItemUpgradeFirmware.Enabled = false;
            this.barButtonItemUpgradeFirmware.Id = 27;
            this.barButtonItemUpgradeFirmware.ImageOptions.Image = Talon.Properties.Resources.update_icon_32x32;
            this.barButtonItemUpgradeFirmware.ImageOptions.LargeImage = Talon.Properties.Resources.update_icon_32x32;

            this.barButtonItemUpgradeFirmware.Name = "barButtonItemUpgradeFirmware";
            this.barButtonItemUpgradeFirmware.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemUpgradeFirmware_ItemClick);
            // 
            // barButtonItemUpdateFPGA
            // 
            this.barButtonItemUpdateFPGA.Caption = "Upgrade FPGA";
            this.barButtonItemUpdateFPGA.Enabled = false;
            this.barButtonItemUpdateFPGA.Id = 28;
            this.barButtonItemUpdateFPGA.ImageOptions.Image = Talon.Properties.Resources.chip_32x32;
            this.barButtonItemUpdateFPGA.Name = "barButtonItemUpdateFPGA";
            this.barButtonItemUpdateFPGA.RibbonStyle = DevExpress.XtraBars.Ribbon.RibbonItemStyles.Large;
            this.barButtonItemUpdateFPGA.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemUpdateFPGA_ItemClick);
            // 
            // barButtonItemDeleteSwath
            // 
            this.barButtonItemDeleteSwath.Caption = "Delete Swath";
            this.barButtonItemDeleteSwath.Id = 29;
            this.barButtonItemDeleteSwath.ImageOptions.Image = Talon.Properties.Resources.delete_16x161;
            this.barButtonItemDeleteSwath.ImageOptions.LargeImage = Talon.Properties.Resources.delete_32x32;
            this.barButtonItemDeleteSwath.Name = "barButtonItemDeleteSwath";
            this.barButtonItemDeleteSwath.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemDeleteSwath_ItemClick);
            // 
            // barButtonItemTotalStation
            // 
            this.barButtonItemTotalStation.Caption = "Total station ref.points";
            this.barButtonItemTotalStation.Id = 31;
            this.barButtonItemTotalStation.ImageOptions.Image = Talon.Properties.Resources.deltacolorizermap_16x16;
            this.barButtonItemTotalStation.ImageOptions.LargeImage = Talon.Properties.Resources.deltacolorizermap_32x32;
            this.barButtonItemTotalStation.Name = "barButtonItemTotalStation";
            this.barButtonItemTotalStation.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemTotalStation_ItemClick);
            // 
            // barButtonItemViewProjectProperties
            // 
            this.barButtonItemViewProjectProperties.Caption = "Project properties";
            this.barButtonItemViewProjectProperties.Enabled = false;
            this.barButtonItemViewProjectProperties.Id = 32;
            this.barButtonItemViewProjectProperties.ImageOptions.Image = Talon.Properties.Resources.template_16x16;
            this.barButtonItemViewProjectProperties.ImageOptions.LargeImage = Talon.Properties.Resources.template_32x32;
            this.barButtonItemViewProjectProperties.Name = "barButtonItemViewProjectProperties";
            this.barButtonItemViewProjectProperties.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarButtonItemViewProjectProperties_ItemClick);
            // 
            // barStaticItemCurrentPosition
            // 
            this.barStaticItemCurrentPosition.Caption = "Pos:-";
            this.barStaticItemCurrentPosition.Id = 34;
            this.barStaticItemCurrentPosition.Name = "barStaticItemCurrentPosition";
            // 
            // barStaticItemVersion
            // 
            this.barStaticItemVersion.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.barStaticItemVersion.Id = 35;
            this.barStaticItemVersion.Name = "barStaticItemVersion";
            // 
            // barStaticItemSpeed
            // 
            this.barStaticItemSpeed.Caption = "Speed:";
            this.barStaticItemSpeed.Id = 37;
            this.barStaticItemSpeed.Name = "barStaticItemSpeed";
            // 
            // barStaticItemBattery
            // 
            this.barStaticItemBattery.Caption = "Battery:--";
            this.barStaticItemBattery.Id = 38;
            this.barStaticItemBattery.Name = "barStaticItemBattery";
            // 
            // barButtonItemCheckForUpdates
            // 
            this.barButtonItemCheckForUpdates.Caption = "Check for updates";
            this.barButtonItemCheckForUpdates.Id = 39;
            this.barButtonItemCheckForUpdates.ImageOptions.Image = Talon.Properties.Resources.download_16x16;
            this.barButtonItemCheckForUpdates.ImageOptions.LargeImage = Talon.Properties.Resources.download_32x32;
            this.barButtonItemCheckForUpdates.Name = "barButtonItemCheckForUpdates";

            // 
            // ribbonPageStart
            // 
            this.ribbonPageStart.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroupProject,
            this.ribbonPageGroupProjectSettings,
            this.ribbonPageGroupConfigurations,
            this.ribbonPageGroup3});
            this.ribbonPageStart.Name = "ribbonPageStart";
            this.ribbonPageStart.Text = "Start";
            // 
            // ribbonPageGroupProject
            // 
            this.ribbonPageGroupProject.ItemLinks.Add(this.barButtonItemProject);
            this.ribbonPageGroupProject.ItemLinks.Add(this.barButtonItemOpenSwath);
            this.ribbonPageGroupProject.ItemLinks.Add(this.barButtonItemCombineSwaths);
            this.ribbonPageGroupProject.ItemLinks.Add(this.barButtonItemDeleteSwath);
            this.ribbonPageGroupProject.Name = "ribbonPageGroupProject";
            this.ribbonPageGroupProject.Text = "Project";
            // 
            // ribbonPageGroupProjectSettings
            // 
            this.ribbonPageGroupProjectSettings.ItemLinks.Add(this.barCheckItemReceiverList);
            this.ribbonPageGroupProjectSettings.ItemLinks.Add(this.barButtonItemProjectProperties);
            this.ribbonPageGroupProjectSettings.ItemLinks.Add(this.barButtonItemTimeZero);
            this.ribbonPageGroupProjectSettings.ItemLinks.Add(this.barButtonItemTotalStation);
            this.ribbonPageGroupProjectSettings.Name = "ribbonPageGroupProjectSettings";
            this.ribbonPageGroupProjectSettings.Text = "Project Settings";
            // 
            // ribbonPageGroupConfigurations
            // 
            this.ribbonPageGroupConfigurations.ItemLinks.Add(this.barButtonItemConfigurations);
            this.ribbonPageGroupConfigurations.Name = "ribbonPageGroupConfigurations";
            this.ribbonPageGroupConfigurations.Text = "Configurations";
            // 
            // ribbonPageGroup3
            // 
            this.ribbonPageGroup3.ItemLinks.Add(this.barButtonItemSwitchView);
            this.ribbonPageGroup3.ItemLinks.Add(this.barButtonItemViewProjectProperties);
            this.ribbonPageGroup3.Name = "ribbonPageGroup3";
            this.ribbonPageGroup3.Text = "View";
            // 
            // ribbonPageAdvanced
            // 
            this.ribbonPageAdvanced.Groups.AddRange(new DevExpress.XtraBars.Ribbon.RibbonPageGroup[] {
            this.ribbonPageGroupUpgrade,
            this.ribbonPageGroupUpdate});
            this.ribbonPageAdvanced.Name = "ribbonPageAdvanced";
            this.ribbonPageAdvanced.Text = "Advanced";
            this.ribbonPageAdvanced.Visible = false;
            // 
            // ribbonPageGroupUpgrade
            // 
            this.ribbonPageGroupUpgrade.ItemLinks.Add(this.barButtonItemUpgradeFirmware);
            this.ribbonPageGroupUpgrade.ItemLinks.Add(this.barButtonItemUpdateFPGA);

            this.ribbonPageGroupUpgrade.Name = "ribbonPageGroupUpgrade";
            this.ribbonPageGroupUpgrade.Text = "Upgrade";
            // 
            // ribbonPageGroupUpdate
            // 
            this.ribbonPageGroupUpdate.ItemLinks.Add(this.barButtonItemCheckForUpdates);
            this.ribbonPageGroupUpdate.Name = "ribbonPageGroupUpdate";
            this.ribbonPageGroupUpdate.Text = "Update";
            // 
            // pictureConnectionStatus
            // 
            this.pictureConnectionStatus.Name = "pictureConnectionStatus";
            this.pictureConnectionStatus.PictureAlignment
                = System.Drawing.ContentAlignment.MiddleRight;
            this.pictureConnectionStatus.SizeMode =
                DevExpress.XtraEditors.Controls.PictureSizeMode.Squeeze;
            // 
            // repositoryItemSpinEdit1
            // 
            this.repositoryItemSpinEdit1.AutoHeight = false;
            this.repositoryItemSpinEdit1.Buttons.AddRange(new
                DevExpress.XtraEditors.Controls.EditorButton[]
                {
                    new DevExpress.XtraEditors.Controls.EditorButton(
                        DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
                });
            this.repositoryItemSpinEdit1.IsFloatValue = false;
            this.repositoryItemSpinEdit1.Mask.EditMask = "N00";
            this.repositoryItemSpinEdit1.MaxValue = new decimal(new int[] {
            64,
            0,
            0,
            0});
            this.repositoryItemSpinEdit1.MinValue = new decimal(new int[] {
            2,
            0,
            0,
            0});
            this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
            // 
            // popUpFilters
            // 
            this.popUpFilters.AutoHeight = false;
            this.popUpFilters.Buttons.AddRange(new
                DevExpress.XtraEditors.Controls.EditorButton[]
                {
                    new DevExpress.XtraEditors.Controls.EditorButton(
                        DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
                });
            this.popUpFilters.Name = "popUpFilters";
            // 
            // repositoryItemButtonEdit1
            // 
            this.repositoryItemButtonEdit1.AutoHeight = false;
            this.repositoryItemButtonEdit1.Buttons.AddRange(new
                DevExpress.XtraEditors.Controls.EditorButton[]
                {
                    new DevExpress.XtraEditors.Controls.EditorButton()
                });
            this.repositoryItemButtonEdit1.Name = "repositoryItemButtonEdit1";
            // 
            // repositoryItemLookUpEdit1
            // 
            this.repositoryItemLookUpEdit1.AutoHeight = false;
            this.repositoryItemLookUpEdit1.Buttons.AddRange(new
                DevExpress.XtraEditors.Controls.EditorButton[]
                {
                    new DevExpress.XtraEditors.Controls.EditorButton(
                        DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
                });
            this.repositoryItemLookUpEdit1.Columns.AddRange(new
                DevExpress.XtraEditors.Controls.LookUpColumnInfo[]
                {
                    new DevExpress.XtraEditors.Controls.LookUpColumnInfo(
                        "Name", "Name")
                });
            this.repositoryItemLookUpEdit1.Name = "repositoryItemLookUpEdit1";
            this.repositoryItemLookUpEdit1.ShowFooter = false;
            this.repositoryItemLookUpEdit1.ShowHeader = false;
            // 
            // repositoryItemPopupContainerEdit1
            // 
            this.repositoryItemPopupContainerEdit1.AutoHeight = false;
            this.repositoryItemPopupContainerEdit1.Buttons.AddRange(new
                DevExpress.XtraEditors.Controls.EditorButton[]
                {
                    new DevExpress.XtraEditors.Controls.EditorButton(
                        DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
                });
            this.repositoryItemPopupContainerEdit1.Name
                = "repositoryItemPopupContainerEdit1";
            this.repositoryItemPopupContainerEdit1.TextEditStyle
                = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            // 
            // repositoryItemPictureEdit1
            // 
            this.repositoryItemPictureEdit1.Name = "repositoryItemPictureEdit1";
            // 
            // ribbonStatusBar1
            // 
            this.ribbonStatusBar1.ItemLinks.Add(this.barStaticItemProjectName);
            this.ribbonStatusBar1.ItemLinks.Add(this.barStaticItemSwathNumber);
            this.ribbonStatusBar1.ItemLinks.Add(this.barStaticItemStatus);
            this.ribbonStatusBar1.ItemLinks.Add(this.barStaticItemCurrentPosition);
            this.ribbonStatusBar1.ItemLinks.Add(this.barStaticItemVersion);
            this.ribbonStatusBar1.ItemLinks.Add(this.barStaticItemSpeed);
            this.ribbonStatusBar1.ItemLinks.Add(this.barStaticItemBattery);
            this.ribbonStatusBar1.Location = new System.Drawing.Point(0, 597);
            this.ribbonStatusBar1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.ribbonStatusBar1.Name = "ribbonStatusBar1";
            this.ribbonStatusBar1.Ribbon = this.ribbonControlMain;
            this.ribbonStatusBar1.Size = new System.Drawing.Size(837, 24);
            // 
            // dockManager1
            // 
            this.dockManager1.AutoHideContainers.AddRange(
                new DevExpress.XtraBars.Docking.AutoHideContainer[] {
            this.hideContainerBottom,
            this.hideContainerRight});
            this.dockManager1.DockingOptions.HidePanelsImmediately =
                DevExpress.XtraBars.Docking.Helpers.HidePanelsImmediatelyMode.Always;
            this.dockManager1.Form = this;
            this.dockManager1.HiddenPanels.AddRange(new
                DevExpress.XtraBars.Docking.DockPanel[] {
            this.dockPanel1});

            this.dockManager1.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "DevExpress.XtraBars.StandaloneBarDockControl",
            "System.Windows.Forms.StatusBar",
            "System.Windows.Forms.MenuStrip",
            "System.Windows.Forms.StatusStrip",
            "DevExpress.XtraBars.Ribbon.RibbonStatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonControl",
            "DevExpress.XtraBars.Navigation.OfficeNavigationBar",
            "DevExpress.XtraBars.Navigation.TileNavPane",
            "DevExpress.XtraBars.TabFormControl",
            "DevExpress.XtraBars.FluentDesignSystem.FluentDesignFormControl",
            "DevExpress.XtraBars.ToolbarForm.ToolbarFormControl"});
            // 
            // hideContainerBottom
            // 
            this.hideContainerBottom.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
            this.hideContainerBottom.Controls.Add(this.dockPanelLogView);
            this.hideContainerBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hideContainerBottom.Location = new System.Drawing.Point(0, 576);
            this.hideContainerBottom.Name = "hideContainerBottom";
            this.hideContainerBottom.Size = new System.Drawing.Size(816, 21);
            this.hideContainerBottom.Visible = false;
            // 
            // dockPanelLogView
            // 
            this.dockPanelLogView.Controls.Add(this.dockPanel2_Container);
            this.dockPanelLogView.Dock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;
            this.dockPanelLogView.ID = new System.Guid("7101db4c-a866-47d5-985a-4a5f85d456bb");
            this.dockPanelLogView.Location = new System.Drawing.Point(0, 0);
            this.dockPanelLogView.Name = "dockPanelLogView";
            this.dockPanelLogView.OriginalSize = new System.Drawing.Size(200, 96);
            this.dockPanelLogView.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Bottom;
            this.dockPanelLogView.SavedIndex = 1;
            this.dockPanelLogView.Size = new System.Drawing.Size(814, 54);
            this.dockPanelLogView.Text = "Log messages";
            this.dockPanelLogView.Visibility = DevExpress.XtraBars.Docking.DockVisibility.AutoHide;
            // 
            // dockPanel2_Container
            // 
            this.dockPanel2_Container.Controls.Add(this.listBoxControlLogMessages);
            this.dockPanel2_Container.Location = new System.Drawing.Point(2, 28);
            this.dockPanel2_Container.Name = "dockPanel2_Container";
            this.dockPanel2_Container.Size = new System.Drawing.Size(810, 24);
            this.dockPanel2_Container.TabIndex = 0;
            // 
            // listBoxControlLogMessages
            // 
            this.listBoxControlLogMessages.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxControlLogMessages.Location = new System.Drawing.Point(0, 0);
            this.listBoxControlLogMessages.Name = "listBoxControlLogMessages";
            this.listBoxControlLogMessages.Size = new System.Drawing.Size(810, 24);
            this.listBoxControlLogMessages.TabIndex = 0;
            // 
            // hideContainerRight
            // 
            this.hideContainerRight.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
            this.hideContainerRight.Controls.Add(this.dockPanel2);
            this.hideContainerRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.hideContainerRight.Location = new System.Drawing.Point(816, 158);
            this.hideContainerRight.Margin = new System.Windows.Forms.Padding(2);
            this.hideContainerRight.Name = "hideContainerRight";
            this.hideContainerRight.Size = new System.Drawing.Size(21, 439);
            // 
            // dockPanel2
            // 
            this.dockPanel2.Controls.Add(this.controlContainer1);
            this.dockPanel2.Dock = DevExpress.XtraBars.Docking.DockingStyle.Right;
            this.dockPanel2.ID = new System.Guid("d6ac83d6-0884-487a-8108-86666d8435d3");
            this.dockPanel2.Location = new System.Drawing.Point(0, 0);
            this.dockPanel2.Name = "dockPanel2";
            this.dockPanel2.Options.ShowCloseButton = false;
            this.dockPanel2.OriginalSize = new System.Drawing.Size(134, 200);
            this.dockPanel2.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Right;
            this.dockPanel2.SavedIndex = 0;
            this.dockPanel2.Size = new System.Drawing.Size(134, 418);
            this.dockPanel2.Text = "Controls";
            this.dockPanel2.Visibility = DevExpress.XtraBars.Docking.DockVisibility.AutoHide;
            // 
            // controlContainer1
            // 
            this.controlContainer1.Controls.Add(this.panelControlDebugInfo);
            this.controlContainer1.Controls.Add(this.panelControlTestTools);
            this.controlContainer1.Controls.Add(this.panelControlDefaultSidePanelControls);
            this.controlContainer1.Location = new System.Drawing.Point(4, 26);
            this.controlContainer1.Name = "controlContainer1";
            this.controlContainer1.Size = new System.Drawing.Size(127, 389);
            this.controlContainer1.TabIndex = 0;
            this.controlContainer1.Layout += new System.Windows.Forms.LayoutEventHandler(this.ControlContainer1_Layout);

            // 
            // panelControlDebugInfo
            // 
            this.panelControlDebugInfo.Controls.Add(this.labelControlTimeoutsValue);
            this.panelControlDebugInfo.Controls.Add(this.labelControlTimeouts);
            this.panelControlDebugInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlDebugInfo.Location = new System.Drawing.Point(0, 179);
            this.panelControlDebugInfo.Name = "panelControlDebugInfo";
            this.panelControlDebugInfo.Size = new System.Drawing.Size(127, 32);
            this.panelControlDebugInfo.TabIndex = 17;
            this.panelControlDebugInfo.Visible = false;
            // 
            // labelControlTimeoutsValue
            // 

            this.labelControlTimeoutsValue.Location = new System.Drawing.Point(58, 6);
            this.labelControlTimeoutsValue.Name = "labelControlTimeoutsValue";
            this.labelControlTimeoutsValue.Size = new System.Drawing.Size(4, 13);
            this.labelControlTimeoutsValue.TabIndex = 0;
            this.labelControlTimeoutsValue.Text = "-";
            // 
            // labelControlTimeouts
            // 
            this.labelControlTimeouts.Location = new System.Drawing.Point(5, 6);
            this.labelControlTimeouts.Name = "labelControlTimeouts";
            this.labelControlTimeouts.Size = new System.Drawing.Size(47, 13);
            this.labelControlTimeouts.TabIndex = 0;
            this.labelControlTimeouts.Text = "Timeouts:";

            // 
            // panelControlTestTools
            // 
            this.panelControlTestTools.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.panelControlTestTools.Appearance.Options.UseBackColor = true;
            this.panelControlTestTools.AutoSize = true;
            this.panelControlTestTools.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelControlTestTools.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.panelControlTestTools.Controls.Add(this.buttonTestMode);
            this.panelControlTestTools.Controls.Add(this.buttonDisableKeepAliveAndAdditionalData);
            this.panelControlTestTools.Controls.Add(this.labelControlTestControlsTitle);
            this.panelControlTestTools.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlTestTools.Location = new System.Drawing.Point(0, 61);
            this.panelControlTestTools.Name = "panelControlTestTools";
            this.panelControlTestTools.Size = new System.Drawing.Size(127, 118);
            this.panelControlTestTools.TabIndex = 16;
            this.panelControlTestTools.Visible = false;
            // 
            // buttonTestMode
            // 
            this.buttonTestMode.Dock = System.Windows.Forms.DockStyle.Top;
            this.buttonTestMode.Location = new System.Drawing.Point(2, 85);

            this.buttonTestMode.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.buttonTestMode.Name = "buttonTestMode";
            this.buttonTestMode.Size = new System.Drawing.Size(123, 31);
            this.buttonTestMode.TabIndex = 11;
            this.buttonTestMode.Text = "Test Mode";
            this.buttonTestMode.Click += new System.EventHandler(this.ButtonTestMode_Click);
            // 
            // buttonDisableKeepAliveAndAdditionalData
            // 
            this.buttonDisableKeepAliveAndAdditionalData.Dock = System.Windows.Forms.DockStyle.Top;
            this.buttonDisableKeepAliveAndAdditionalData.Location = new System.Drawing.Point(2, 54);

            this.buttonDisableKeepAliveAndAdditionalData.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);

            this.buttonDisableKeepAliveAndAdditionalData.Name = "buttonDisableKeepAliveAndAdditionalData";
            this.buttonDisableKeepAliveAndAdditionalData.Size = new System.Drawing.Size(123, 31);
            this.buttonDisableKeepAliveAndAdditionalData.TabIndex = 12;
            this.buttonDisableKeepAliveAndAdditionalData.Text = "Disable keep alive";
            this.buttonDisableKeepAliveAndAdditionalData.Click += new System.EventHandler(this.ButtonDisableKeepAliveAndAdditionalData_Click);
            // 
            // labelControlTestControlsTitle
            // 
            this.labelControlTestControlsTitle.Appearance.Font =
                new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.labelControlTestControlsTitle.Appearance.Options.UseFont = true;
            this.labelControlTestControlsTitle.Appearance.Options.UseTextOptions = true;
            this.labelControlTestControlsTitle.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControlTestControlsTitle.AppearanceHovered.Options.UseTextOptions = true;
            this.labelControlTestControlsTitle.AppearanceHovered.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControlTestControlsTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControlTestControlsTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlTestControlsTitle.Location = new System.Drawing.Point(2, 2);
            this.labelControlTestControlsTitle.Name = "labelControlTestControlsTitle";
            this.labelControlTestControlsTitle.Padding = new System.Windows.Forms.Padding(3);
            this.labelControlTestControlsTitle.Size = new System.Drawing.Size(123, 52);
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
            this.panelControlDefaultSidePanelControls.Size = new System.Drawing.Size(127, 61);
            this.panelControlDefaultSidePanelControls.TabIndex = 16;
            this.panelControlDefaultSidePanelControls.Visible = false;
            // 
            // panelControlTimeGain
            // 
            this.panelControlTimeGain.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlTimeGain.Controls.Add(this.zoomTrackBarControlTimeGain);
            this.panelControlTimeGain.Controls.Add(this.labelControlTimeGain);
            this.panelControlTimeGain.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlTimeGain.Location = new System.Drawing.Point(0, 31);
            this.panelControlTimeGain.Name = "panelControlTimeGain";
            this.panelControlTimeGain.Size = new System.Drawing.Size(127, 27);
            this.panelControlTimeGain.TabIndex = 17;
            // 
            // zoomTrackBarControlTimeGain
            // 
            this.zoomTrackBarControlTimeGain.Dock = System.Windows.Forms.DockStyle.Top;

            this.zoomTrackBarControlTimeGain.EditValue = 1;
            this.zoomTrackBarControlTimeGain.Location = new System.Drawing.Point(0, 13);
            this.zoomTrackBarControlTimeGain.MenuManager = this.ribbonControlMain;
            this.zoomTrackBarControlTimeGain.Name = "zoomTrackBarControlTimeGain";
            this.zoomTrackBarControlTimeGain.Properties.Maximum = 255;
            this.zoomTrackBarControlTimeGain.Properties.ShowValueToolTip = true;
            this.zoomTrackBarControlTimeGain.Size = new System.Drawing.Size(127, 16);
            this.zoomTrackBarControlTimeGain.TabIndex = 15;
            this.zoomTrackBarControlTimeGain.Value = 1;
            this.zoomTrackBarControlTimeGain.EditValueChanged += new System.EventHandler(this.ZoomTrackBarControlTimeGain_EditValueChanged);
            // 
            // labelControlTimeGain
            // 
            this.labelControlTimeGain.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlTimeGain.Location = new System.Drawing.Point(0, 0);
            this.labelControlTimeGain.Name = "labelControlTimeGain";
            this.labelControlTimeGain.Size = new System.Drawing.Size(49, 13);
            this.labelControlTimeGain.TabIndex = 0;
            this.labelControlTimeGain.Text = "Time gain:";
            // 
            // panelControlContrast
            // 
            this.panelControlContrast.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlContrast.Controls.Add(this.zoomTrackBarControlContrast);
            this.panelControlContrast.Controls.Add(this.labelControlContrastTitle);
            this.panelControlContrast.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlContrast.Location = new System.Drawing.Point(0, 0);
            this.panelControlContrast.Name = "panelControlContrast";
            this.panelControlContrast.Size = new System.Drawing.Size(127, 31);
            this.panelControlContrast.TabIndex = 16;
            // 
            // zoomTrackBarControlContrast
            // 
            this.zoomTrackBarControlContrast.Dock = System.Windows.Forms.DockStyle.Top;
            this.zoomTrackBarControlContrast.EditValue = 1;
            this.zoomTrackBarControlContrast.Location = new System.Drawing.Point(0, 13);
            this.zoomTrackBarControlContrast.MenuManager = this.ribbonControlMain;
            this.zoomTrackBarControlContrast.Name = "zoomTrackBarControlContrast";
            this.zoomTrackBarControlContrast.Properties.Maximum = 255;
            this.zoomTrackBarControlContrast.Properties.Minimum = 1;
            this.zoomTrackBarControlContrast.Properties.ShowValueToolTip = true;
            this.zoomTrackBarControlContrast.Size = new System.Drawing.Size(127, 16);
            this.zoomTrackBarControlContrast.TabIndex = 15;
            this.zoomTrackBarControlContrast.Value = 1;
            this.zoomTrackBarControlContrast.EditValueChanged += new System.EventHandler(this.ZoomTrackBarControlContrast_EditValueChanged);
            // 
            // labelControlContrastTitle
            // 
            this.labelControlContrastTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlContrastTitle.Location = new System.Drawing.Point(0, 0);
            this.labelControlContrastTitle.Name = "labelControlContrastTitle";
            this.labelControlContrastTitle.Size = new System.Drawing.Size(42, 13);
            this.labelControlContrastTitle.TabIndex = 0;
            this.labelControlContrastTitle.Text = "Contrast";
            // 
            // dockPanel1
            // 
            this.dockPanel1.Controls.Add(this.dockPanel1_Container);
            this.dockPanel1.Dock = DevExpress.XtraBars.Docking.DockingStyle.Left;
            this.dockPanel1.ID = new System.Guid("4c9479b3-950f-431c-a2b3-80b650ecabbd");
            this.dockPanel1.Location = new System.Drawing.Point(0, 0);
            this.dockPanel1.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dockPanel1.Name = "dockPanel1";
            this.dockPanel1.OriginalSize = new System.Drawing.Size(339, 200);
            this.dockPanel1.SavedDock = DevExpress.XtraBars.Docking.DockingStyle.Left;
            this.dockPanel1.SavedIndex = 0;
            this.dockPanel1.Size = new System.Drawing.Size(203, 552);
            this.dockPanel1.Text = "dockPanel1";
            this.dockPanel1.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
            // 
            // dockPanel1_Container
            // 
            this.dockPanel1_Container.Location = new System.Drawing.Point(2, 28);
            this.dockPanel1_Container.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.dockPanel1_Container.Name = "dockPanel1_Container";
            this.dockPanel1_Container.Size = new System.Drawing.Size(199, 522);
            this.dockPanel1_Container.TabIndex = 0;
            // 
            // barEditItem1
            // 
            this.barEditItem1.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.barEditItem1.Caption = "barEditItem1";
            this.barEditItem1.Edit = null;
            this.barEditItem1.Id = 1;
            this.barEditItem1.Name = "barEditItem1";
            // 
            // imageCollection1
            // 
            this.imageCollection1.ImageSize = new System.Drawing.Size(32, 32);
            this.imageCollection1.ImageStream =
                ((DevExpress.Utils.ImageCollectionStreamer)
                (resources.GetObject("imageCollection1.ImageStream")));
            this.imageCollection1.Images.SetKeyName(0, "play_32x32.png");
            this.imageCollection1.Images.SetKeyName(1, "stop_32x32.png");
            // 
            // panelCenter
            // 
            this.panelCenter.Appearance.Options.UseImage = true;
            this.panelCenter.Controls.Add(this.popupControlContainerSwathList);
            this.panelCenter.Controls.Add(this.backstageViewControl1);
            this.panelCenter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelCenter.Location = new System.Drawing.Point(0, 182);
            this.panelCenter.Name = "panelCenter";
            this.panelCenter.Size = new System.Drawing.Size(816, 394);
            this.panelCenter.TabIndex = 16;
            this.panelCenter.Resize += new System.EventHandler(this.PanelCenter_Resize);
            // 
            // statusBarControl1
            // 
            this.statusBarControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.statusBarControl1.Location = new System.Drawing.Point(0, 158);
            this.statusBarControl1.Margin = new System.Windows.Forms.Padding(1);
            this.statusBarControl1.Name = "statusBarControl1";
            this.statusBarControl1.Size = new System.Drawing.Size(816, 24);
            this.statusBarControl1.TabIndex = 4;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorker1_RunWorkerCompleted);
            // 
            // MainFormRS
            // 
            this.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(248)))), ((int)(((byte)(248)))));
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(837, 621);
            base.Controls.Add(this.panelCenter);
            base.Controls.Add(this.statusBarControl1);
            base.Controls.Add(this.hideContainerBottom);
            base.Controls.Add(this.hideContainerRight);
            base.Controls.Add(this.ribbonStatusBar1);
            base.Controls.Add(this.ribbonControlMain);
            this.IconOptions.Icon = ((System.Drawing.Icon)
                (resources.GetObject("MainFormRS.IconOptions.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "MainFormRS";
            this.Ribbon = this.ribbonControlMain;
            this.StatusBar = this.ribbonStatusBar1;
            this.Text = "Talon-2";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.ResizeBegin += new System.EventHandler(this.MainForm_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.MainForm_ResizeEnd);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyUp);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.MainForm_Layout);

            ((System.ComponentModel.ISupportInitialize)(this.ribbonControlMain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.backstageViewControl1)).EndInit();
            this.backstageViewControl1.ResumeLayout(false);
            this.backstageViewClientControl3.ResumeLayout(false);
            this.backstageViewClientControl5.ResumeLayout(false);
            this.backstageViewClientControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.popupControlContainerSwathList)).EndInit();
            this.popupControlContainerSwathList.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControlSwath)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenuCombineSwaths)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureConnectionStatus)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popUpFilters)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemLookUpEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPopupContainerEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemPictureEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dockManager1)).EndInit();
            this.hideContainerBottom.ResumeLayout(false);
            this.dockPanelLogView.ResumeLayout(false);
            this.dockPanel2_Container.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControlLogMessages)).EndInit();
            this.hideContainerRight.ResumeLayout(false);
            this.dockPanel2.ResumeLayout(false);
            this.controlContainer1.ResumeLayout(false);
            this.controlContainer1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlDebugInfo)).EndInit();
            this.panelControlDebugInfo.ResumeLayout(false);
            this.panelControlDebugInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTestTools)).EndInit();
            this.panelControlTestTools.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlDefaultSidePanelControls)).EndInit();
            this.panelControlDefaultSidePanelControls.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTimeGain)).EndInit();
            this.panelControlTimeGain.ResumeLayout(false);
            this.panelControlTimeGain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zoomTrackBarControlTimeGain.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.zoomTrackBarControlTimeGain)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlContrast)).EndInit();
            this.panelControlContrast.ResumeLayout(false);
            this.panelControlContrast.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.zoomTrackBarControlContrast.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.zoomTrackBarControlContrast)).EndInit();
            this.dockPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelCenter)).EndInit();
            this.panelCenter.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
