using System;
namespace Talon.Controls
{
    partial class MapViewControl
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
            _rotateHandler.RotationDegreeChanged -= RotationDegreeChanged;
            _rotateHandler.Dispose();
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
            DevExpress.XtraBars.Docking2010.WindowsUIButtonImageOptions windowsUIButtonImageOptions1 = new DevExpress.XtraBars.Docking2010.WindowsUIButtonImageOptions();
            DevExpress.XtraBars.Docking2010.WindowsUIButtonImageOptions windowsUIButtonImageOptions2 = new DevExpress.XtraBars.Docking2010.WindowsUIButtonImageOptions();
            DevExpress.XtraBars.Docking2010.WindowsUIButtonImageOptions windowsUIButtonImageOptions3 = new DevExpress.XtraBars.Docking2010.WindowsUIButtonImageOptions();
            DevExpress.XtraBars.Docking2010.WindowsUIButtonImageOptions windowsUIButtonImageOptions4 = new DevExpress.XtraBars.Docking2010.WindowsUIButtonImageOptions();
            this.mapControl = new DevExpress.XtraMap.MapControl();
            this.vectorItemsLayerSwaths = new DevExpress.XtraMap.VectorItemsLayer();
            this.mapItemStorageSwaths = new DevExpress.XtraMap.MapItemStorage();
            this.vectorItemsLayerPosition = new DevExpress.XtraMap.VectorItemsLayer();
            this.mapItemStoragePosition = new DevExpress.XtraMap.MapItemStorage();
            this.vectorItemsLayerMapObjects = new DevExpress.XtraMap.VectorItemsLayer();
            this.mapItemStorageMapObjects = new DevExpress.XtraMap.MapItemStorage();
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            this.panelControlControls = new DevExpress.XtraEditors.PanelControl();
            this.windowsUIButtonPanel1 = new DevExpress.XtraBars.Docking2010.WindowsUIButtonPanel();
            this.defaultToolTipController1 = new DevExpress.Utils.DefaultToolTipController(this.components);
            this.channelSelectorControl = new Talon.Controls.ChannelSelectorControl();
            this.labelControlZoomInfo = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.mapControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlControls)).BeginInit();
            this.panelControlControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // mapControl
            // 
            this.mapControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mapControl.EnableAnimation = false;
            this.mapControl.Layers.Add(this.vectorItemsLayerSwaths);
            this.mapControl.Layers.Add(this.vectorItemsLayerPosition);
            this.mapControl.Layers.Add(this.vectorItemsLayerMapObjects);
            this.mapControl.Location = new System.Drawing.Point(0, 23);
            this.mapControl.MouseWheelZoomingStep = 0.1D;
            this.mapControl.Name = "mapControl";
            this.mapControl.NavigationPanelOptions.Height = 40;
            this.mapControl.NavigationPanelOptions.ShowCoordinates = false;
            this.mapControl.NavigationPanelOptions.ShowScrollButtons = false;
            this.mapControl.NavigationPanelOptions.ShowZoomTrackbar = false;
            this.mapControl.NavigationPanelOptions.ZoomingStep = 0.2D;
            this.mapControl.SearchPanelOptions.Visible = false;
            this.mapControl.Size = new System.Drawing.Size(693, 483);
            this.mapControl.TabIndex = 0;
            this.mapControl.ToolTipController = this.toolTipController1;
            this.mapControl.MapItemClick += new DevExpress.XtraMap.MapItemClickEventHandler(this.MapControl_MapItemClick);
            this.mapControl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MapControl_KeyUp);
            this.mapControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MapControl_MouseDown);
            this.mapControl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MapControl_MouseUp);
   
            // 
            // vectorItemsLayerSwaths
            // 
            this.vectorItemsLayerSwaths.Data = this.mapItemStorageSwaths;
            this.vectorItemsLayerSwaths.ToolTipPattern = "Name";
            this.vectorItemsLayerSwaths.ViewportChanged += new DevExpress.XtraMap.ViewportChangedEventHandler(this.VectorItemsLayerSwaths_ViewportChanged);
            this.vectorItemsLayerSwaths.DataLoaded += new DevExpress.XtraMap.DataLoadedEventHandler(this.VectorItemsLayer_DataLoaded);
            // 
            // mapItemStorageSwaths
            // 
            this.mapItemStorageSwaths.DataChanged += new DevExpress.XtraMap.DataAdapterChangedEventHandler(this.MapItemStorageSwaths_DataChanged);
            // 
            // vectorItemsLayerPosition
            // 
            this.vectorItemsLayerPosition.Data = this.mapItemStoragePosition;
            this.vectorItemsLayerPosition.ZIndex = 40;
            this.vectorItemsLayerPosition.ViewportChanged += new DevExpress.XtraMap.ViewportChangedEventHandler(this.VectorItemsLayerSwaths_ViewportChanged);
          
            // 
            // vectorItemsLayerMapObjects
            // 
            this.vectorItemsLayerMapObjects.Data = this.mapItemStorageMapObjects;
            this.vectorItemsLayerMapObjects.ZIndex = 50;
            this.vectorItemsLayerMapObjects.DataLoaded += new DevExpress.XtraMap.DataLoadedEventHandler(this.VectorItemsLayer_DataLoaded);
            // 
            // toolTipController1
            // 
            this.toolTipController1.BeforeShow += new DevExpress.Utils.ToolTipControllerBeforeShowEventHandler(this.OnBeforeShowToolTip);
            // 
            // panelControlControls
            // 
            this.defaultToolTipController1.SetAllowHtmlText(this.panelControlControls, DevExpress.Utils.DefaultBoolean.True);
            this.panelControlControls.Controls.Add(this.windowsUIButtonPanel1);
            this.panelControlControls.Dock = System.Windows.Forms.DockStyle.Right;
            this.panelControlControls.Location = new System.Drawing.Point(693, 23);
            this.panelControlControls.Name = "panelControlControls";
            this.panelControlControls.Size = new System.Drawing.Size(98, 483);
            this.panelControlControls.TabIndex = 1;
            // 
            // windowsUIButtonPanel1
            // 
            this.windowsUIButtonPanel1.AllowGlyphSkinning = false;
            windowsUIButtonImageOptions1.Image = global::Talon.Properties.Resources.cross_32x32;
            windowsUIButtonImageOptions2.Image = global::Talon.Properties.Resources.zoom100percent_32x32;
            windowsUIButtonImageOptions3.Image = global::Talon.Properties.Resources.geopoint_32x321;
            windowsUIButtonImageOptions4.SvgImage = global::Talon.Properties.Resources.travel_map;
            this.windowsUIButtonPanel1.Buttons.AddRange(new DevExpress.XtraEditors.ButtonPanel.IBaseButton[] {
            new DevExpress.XtraBars.Docking2010.WindowsUIButton("Autorotate/track", true, windowsUIButtonImageOptions1, DevExpress.XtraBars.Docking2010.ButtonStyle.CheckBox, "", -1, true, null, true, false, true, "CurrentPosition", -1, false),
            new DevExpress.XtraBars.Docking2010.WindowsUIButton("Zoom Extent", true, windowsUIButtonImageOptions2, DevExpress.XtraBars.Docking2010.ButtonStyle.PushButton, "", -1, true, null, true, false, true, "ZoomExtent", -1, false),
            new DevExpress.XtraBars.Docking2010.WindowsUIButton("Hide markers", true, windowsUIButtonImageOptions3, DevExpress.XtraBars.Docking2010.ButtonStyle.CheckBox, "", -1, true, null, true, true, true, "ShowSurfaceFeatures", -1, false),
            new DevExpress.XtraBars.Docking2010.WindowsUIButton("Blank map", true, windowsUIButtonImageOptions4, DevExpress.XtraBars.Docking2010.ButtonStyle.CheckBox, "", -1, true, null, true, false, false, "BlankMap", -1, false)});
            this.windowsUIButtonPanel1.ContentAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.windowsUIButtonPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.windowsUIButtonPanel1.Location = new System.Drawing.Point(2, 2);
            this.windowsUIButtonPanel1.Name = "windowsUIButtonPanel1";
            this.windowsUIButtonPanel1.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.windowsUIButtonPanel1.Padding = new System.Windows.Forms.Padding(3);
            this.windowsUIButtonPanel1.Size = new System.Drawing.Size(94, 479);
            this.windowsUIButtonPanel1.TabIndex = 2;
            this.windowsUIButtonPanel1.Text = "windowsUIButtonPanel1";

            this.windowsUIButtonPanel1.ButtonClick += new DevExpress.XtraBars.Docking2010.ButtonEventHandler(this.WindowsUIButtonPanel1_ButtonClick);
            this.windowsUIButtonPanel1.ButtonUnchecked += new DevExpress.XtraBars.Docking2010.ButtonEventHandler(this.WindowsUIButtonPanel1_ButtonUnchecked);
            this.windowsUIButtonPanel1.ButtonChecked += new DevExpress.XtraBars.Docking2010.ButtonEventHandler(this.WindowsUIButtonPanel1_ButtonChecked);

            // 
            // defaultToolTipController1
            // 
            this.defaultToolTipController1.DefaultController.KeepWhileHovered = true;
            // 
            // channelSelectorControl
            // 
            this.channelSelectorControl.AllowSelection = false;
            this.defaultToolTipController1.SetAllowHtmlText(this.channelSelectorControl, DevExpress.Utils.DefaultBoolean.True);
            this.channelSelectorControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.channelSelectorControl.Location = new System.Drawing.Point(0, 0);
            this.channelSelectorControl.Margin = new System.Windows.Forms.Padding(5);
            this.channelSelectorControl.MaximumSize = new System.Drawing.Size(3000, 23);
            this.channelSelectorControl.Mode = Talon.Controls.ChannelSelectorControl.ModeEnum.OnlySymbol;
            this.channelSelectorControl.Name = "channelSelectorControl";
            this.channelSelectorControl.NumberOfChannelsToShow = 2;
            this.channelSelectorControl.Size = new System.Drawing.Size(791, 23);
            this.channelSelectorControl.TabIndex = 0;
            // 
            // labelControlZoomInfo
            // 
            this.labelControlZoomInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelControlZoomInfo.Location = new System.Drawing.Point(0, 491);
            this.labelControlZoomInfo.Margin = new System.Windows.Forms.Padding(2);
            this.labelControlZoomInfo.Name = "labelControlZoomInfo";
            this.labelControlZoomInfo.Size = new System.Drawing.Size(244, 13);
            this.labelControlZoomInfo.TabIndex = 2;
            this.labelControlZoomInfo.Text = "To enable greater zoom, switch to blank map mode";
            this.labelControlZoomInfo.Visible = false;

            // 
            // MapViewControl
            // 
            this.defaultToolTipController1.SetAllowHtmlText(this, DevExpress.Utils.DefaultBoolean.True);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelControlZoomInfo);
            this.Controls.Add(this.mapControl);
            this.Controls.Add(this.panelControlControls);
            this.Controls.Add(this.channelSelectorControl);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "MapViewControl";
            this.Size = new System.Drawing.Size(791, 506);
            this.Load += new System.EventHandler(this.MapViewControl_Load);
            this.Resize += new System.EventHandler(this.MapViewControl_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.mapControl)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlControls)).EndInit();
            this.panelControlControls.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraMap.MapControl mapControl;
        private DevExpress.XtraEditors.PanelControl panelControlControls;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private DevExpress.Utils.DefaultToolTipController defaultToolTipController1;
        private DevExpress.XtraMap.VectorItemsLayer vectorItemsLayerSwaths;
        private DevExpress.XtraMap.MapItemStorage mapItemStorageSwaths;
        private DevExpress.XtraMap.VectorItemsLayer vectorItemsLayerPosition;
        private DevExpress.XtraMap.MapItemStorage mapItemStoragePosition;
        private DevExpress.XtraBars.Docking2010.WindowsUIButtonPanel windowsUIButtonPanel1;
        private DevExpress.XtraMap.VectorItemsLayer vectorItemsLayerMapObjects;
        private DevExpress.XtraMap.MapItemStorage mapItemStorageMapObjects;
   
        private ChannelSelectorControl channelSelectorControl;      
        private DevExpress.XtraEditors.LabelControl labelControlZoomInfo;
    }
}
