using DevExpress.XtraEditors;

namespace Talon.Controls {
    partial class TotalStationStatusControl {

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.tablePanelGpsCoordinates = new DevExpress.Utils.Layout.TablePanel();
            this.labelControlCoordinates = new DevExpress.XtraEditors.LabelControl();
            this.labelControlZValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlYValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlXCaption = new DevExpress.XtraEditors.LabelControl();
            this.labelControlYCaption = new DevExpress.XtraEditors.LabelControl();
            this.labelControlXValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlZCaption = new DevExpress.XtraEditors.LabelControl();
            this.listBoxControlReceivedStrings = new DevExpress.XtraEditors.ListBoxControl();
            this.labelControlReceivedStrings = new DevExpress.XtraEditors.LabelControl();
            this.labelControlTitle = new DevExpress.XtraEditors.LabelControl();
            this.labelControlStatus = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanelGpsCoordinates)).BeginInit();
            this.tablePanelGpsCoordinates.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControlReceivedStrings)).BeginInit();
            this.SuspendLayout();
            // 
            // tablePanelGpsCoordinates
            // 
            this.tablePanelGpsCoordinates.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tablePanelGpsCoordinates.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 5F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F)});
            this.tablePanelGpsCoordinates.Controls.Add(this.labelControlCoordinates);
            this.tablePanelGpsCoordinates.Controls.Add(this.labelControlZValue);
            this.tablePanelGpsCoordinates.Controls.Add(this.labelControlYValue);
            this.tablePanelGpsCoordinates.Controls.Add(this.labelControlXCaption);
            this.tablePanelGpsCoordinates.Controls.Add(this.labelControlYCaption);
            this.tablePanelGpsCoordinates.Controls.Add(this.labelControlXValue);
            this.tablePanelGpsCoordinates.Controls.Add(this.labelControlZCaption);
            this.tablePanelGpsCoordinates.Location = new System.Drawing.Point(127, 5);
            this.tablePanelGpsCoordinates.Name = "tablePanelGpsCoordinates";
            this.tablePanelGpsCoordinates.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F)});
            this.tablePanelGpsCoordinates.Size = new System.Drawing.Size(246, 39);
            this.tablePanelGpsCoordinates.TabIndex = 14;
            // 
            // labelControlCoordinates
            // 
            this.tablePanelGpsCoordinates.SetColumn(this.labelControlCoordinates, 0);
            this.labelControlCoordinates.Location = new System.Drawing.Point(3, 22);
            this.labelControlCoordinates.Name = "labelControlCoordinates";
            this.tablePanelGpsCoordinates.SetRow(this.labelControlCoordinates, 1);
            this.labelControlCoordinates.Size = new System.Drawing.Size(62, 13);
            this.labelControlCoordinates.TabIndex = 4;
            this.labelControlCoordinates.Text = "Coordinates:";
            // 
            // labelControlZValue
            // 
            this.labelControlZValue.Appearance.FontSizeDelta = 1;
            this.labelControlZValue.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlZValue.Appearance.Options.UseFont = true;
            this.tablePanelGpsCoordinates.SetColumn(this.labelControlZValue, 3);
            this.labelControlZValue.Location = new System.Drawing.Point(190, 22);
            this.labelControlZValue.Name = "labelControlZValue";
            this.tablePanelGpsCoordinates.SetRow(this.labelControlZValue, 1);
            this.labelControlZValue.Size = new System.Drawing.Size(10, 14);
            this.labelControlZValue.TabIndex = 5;
            this.labelControlZValue.Text = "--";
            // 
            // labelControlYValue
            // 
            this.labelControlYValue.Appearance.FontSizeDelta = 1;
            this.labelControlYValue.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlYValue.Appearance.Options.UseFont = true;
            this.tablePanelGpsCoordinates.SetColumn(this.labelControlYValue, 2);
            this.labelControlYValue.Location = new System.Drawing.Point(130, 22);
            this.labelControlYValue.Name = "labelControlYValue";
            this.tablePanelGpsCoordinates.SetRow(this.labelControlYValue, 1);
            this.labelControlYValue.Size = new System.Drawing.Size(10, 14);
            this.labelControlYValue.TabIndex = 6;
            this.labelControlYValue.Text = "--";
            // 
            // labelControlXCaption
            // 
            this.tablePanelGpsCoordinates.SetColumn(this.labelControlXCaption, 1);
            this.labelControlXCaption.Location = new System.Drawing.Point(71, 3);
            this.labelControlXCaption.Name = "labelControlXCaption";
            this.tablePanelGpsCoordinates.SetRow(this.labelControlXCaption, 0);
            this.labelControlXCaption.Size = new System.Drawing.Size(6, 13);
            this.labelControlXCaption.TabIndex = 3;
            this.labelControlXCaption.Text = "X";
            // 
            // labelControlYCaption
            // 
            this.tablePanelGpsCoordinates.SetColumn(this.labelControlYCaption, 2);
            this.labelControlYCaption.Location = new System.Drawing.Point(130, 3);
            this.labelControlYCaption.Name = "labelControlYCaption";
            this.tablePanelGpsCoordinates.SetRow(this.labelControlYCaption, 0);
            this.labelControlYCaption.Size = new System.Drawing.Size(6, 13);
            this.labelControlYCaption.TabIndex = 3;
            this.labelControlYCaption.Text = "Y";
            // 
            // labelControlXValue
            // 
            this.labelControlXValue.Appearance.FontSizeDelta = 1;
            this.labelControlXValue.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlXValue.Appearance.Options.UseFont = true;
            this.tablePanelGpsCoordinates.SetColumn(this.labelControlXValue, 1);
            this.labelControlXValue.Location = new System.Drawing.Point(71, 22);
            this.labelControlXValue.Name = "labelControlXValue";
            this.tablePanelGpsCoordinates.SetRow(this.labelControlXValue, 1);
            this.labelControlXValue.Size = new System.Drawing.Size(10, 14);
            this.labelControlXValue.TabIndex = 5;
            this.labelControlXValue.Text = "--";
            // 
            // labelControlZCaption
            // 
            this.tablePanelGpsCoordinates.SetColumn(this.labelControlZCaption, 3);
            this.labelControlZCaption.Location = new System.Drawing.Point(190, 3);
            this.labelControlZCaption.Name = "labelControlZCaption";
            this.tablePanelGpsCoordinates.SetRow(this.labelControlZCaption, 0);
            this.labelControlZCaption.Size = new System.Drawing.Size(6, 13);
            this.labelControlZCaption.TabIndex = 3;
            this.labelControlZCaption.Text = "Z";
            // 
            // listBoxControlReceivedStrings
            // 
            this.listBoxControlReceivedStrings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.listBoxControlReceivedStrings.Location = new System.Drawing.Point(3, 73);
            this.listBoxControlReceivedStrings.Name = "listBoxControlReceivedStrings";
            this.listBoxControlReceivedStrings.Size = new System.Drawing.Size(370, 189);
            this.listBoxControlReceivedStrings.TabIndex = 13;
            // 
            // labelControlReceivedStrings
            // 
            this.labelControlReceivedStrings.Location = new System.Drawing.Point(3, 54);
            this.labelControlReceivedStrings.Name = "labelControlReceivedStrings";
            this.labelControlReceivedStrings.Size = new System.Drawing.Size(83, 13);
            this.labelControlReceivedStrings.TabIndex = 12;
            this.labelControlReceivedStrings.Text = "Received strings:";
            // 
            // labelControlTitle
            // 
            this.labelControlTitle.Appearance.FontSizeDelta = 1;
            this.labelControlTitle.Appearance.Options.UseFont = true;
            this.labelControlTitle.AppearanceDisabled.FontSizeDelta = 1;
            this.labelControlTitle.AppearanceDisabled.Options.UseFont = true;
            this.labelControlTitle.AppearanceHovered.FontSizeDelta = 1;
            this.labelControlTitle.AppearanceHovered.Options.UseFont = true;
            this.labelControlTitle.AppearancePressed.FontSizeDelta = 1;
            this.labelControlTitle.AppearancePressed.Options.UseFont = true;
            this.labelControlTitle.Location = new System.Drawing.Point(3, 7);
            this.labelControlTitle.Name = "labelControlTitle";
            this.labelControlTitle.Size = new System.Drawing.Size(69, 14);
            this.labelControlTitle.TabIndex = 17;
            this.labelControlTitle.Text = "Total station";
            // 
            // labelControlStatus
            // 
            this.labelControlStatus.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlStatus.Appearance.Options.UseFont = true;
            this.labelControlStatus.Appearance.Options.UseTextOptions = true;
            this.labelControlStatus.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControlStatus.AppearanceHovered.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlStatus.AppearanceHovered.Options.UseFont = true;
            this.labelControlStatus.AppearanceHovered.Options.UseTextOptions = true;
            this.labelControlStatus.AppearanceHovered.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControlStatus.AppearancePressed.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlStatus.AppearancePressed.Options.UseFont = true;
            this.labelControlStatus.AppearancePressed.Options.UseTextOptions = true;
            this.labelControlStatus.AppearancePressed.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControlStatus.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControlStatus.Location = new System.Drawing.Point(150, 49);
            this.labelControlStatus.Margin = new System.Windows.Forms.Padding(2);
            this.labelControlStatus.Name = "labelControlStatus";
            this.labelControlStatus.Size = new System.Drawing.Size(224, 21);
            this.labelControlStatus.TabIndex = 19;
            this.labelControlStatus.Text = "Status";
            // 
            // TotalStationStatusControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelControlStatus);
            this.Controls.Add(this.labelControlTitle);
            this.Controls.Add(this.tablePanelGpsCoordinates);
            this.Controls.Add(this.listBoxControlReceivedStrings);
            this.Controls.Add(this.labelControlReceivedStrings);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "TotalStationStatusControl";
            this.Size = new System.Drawing.Size(376, 265);
            this.Load += new System.EventHandler(this.TotalStationStatusControl_Load);
            this.Resize += new System.EventHandler(this.TotalStationStatusControl_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.tablePanelGpsCoordinates)).EndInit();
            this.tablePanelGpsCoordinates.ResumeLayout(false);
            this.tablePanelGpsCoordinates.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControlReceivedStrings)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.Utils.Layout.TablePanel tablePanelGpsCoordinates;
        private DevExpress.XtraEditors.LabelControl labelControlCoordinates;
        private DevExpress.XtraEditors.LabelControl labelControlZValue;
        private DevExpress.XtraEditors.LabelControl labelControlYValue;
        private DevExpress.XtraEditors.LabelControl labelControlXCaption;
        private DevExpress.XtraEditors.LabelControl labelControlYCaption;
        private DevExpress.XtraEditors.LabelControl labelControlXValue;
        private DevExpress.XtraEditors.LabelControl labelControlZCaption;
        private DevExpress.XtraEditors.ListBoxControl listBoxControlReceivedStrings;
        private DevExpress.XtraEditors.LabelControl labelControlReceivedStrings;
        private LabelControl labelControlTitle;
        private LabelControl labelControlStatus;
    }
}
