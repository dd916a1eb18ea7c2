namespace Talon.Controls
{
    partial class NewMapObjectControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewMapObjectControl));
            this.labelControlTitle = new DevExpress.XtraEditors.LabelControl();
            this.simpleButtonAcquirePosition = new DevExpress.XtraEditors.SimpleButton();
            this.labelTotalStationInfo = new DevExpress.XtraEditors.LabelControl();
            this.simpleButtonRenameObject = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonRemoveLastObject = new DevExpress.XtraEditors.SimpleButton();
            this.panelControlTop = new DevExpress.XtraEditors.PanelControl();
            this.labelControlReceivedPosition = new DevExpress.XtraEditors.LabelControl();
            this.labelControlNameTitle = new DevExpress.XtraEditors.LabelControl();
            this.textEditObjectName = new DevExpress.XtraEditors.TextEdit();
            this.timerPositionReceived = new System.Windows.Forms.Timer(this.components);
            this.simpleButtonType = new DevExpress.XtraEditors.SimpleButton();
            this.labelControlObjectNameValue = new DevExpress.XtraEditors.LabelControl();
            this.simpleButtonHistory = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTop)).BeginInit();
            this.panelControlTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditObjectName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControlTitle
            // 
            this.labelControlTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelControlTitle.Appearance.Options.UseFont = true;
            this.labelControlTitle.Location = new System.Drawing.Point(5, 2);
            this.labelControlTitle.Name = "labelControlTitle";
            this.labelControlTitle.Size = new System.Drawing.Size(111, 14);
            this.labelControlTitle.TabIndex = 0;
            this.labelControlTitle.Text = "New surface object:";
            // 
            // simpleButtonAcquirePosition
            // 
            this.simpleButtonAcquirePosition.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonAcquirePosition.Appearance.FontSizeDelta = 2;
            this.simpleButtonAcquirePosition.Appearance.Options.UseFont = true;
            this.simpleButtonAcquirePosition.AppearanceHovered.FontSizeDelta = 2;
            this.simpleButtonAcquirePosition.AppearanceHovered.Options.UseFont = true;
            this.simpleButtonAcquirePosition.AppearancePressed.BackColor = System.Drawing.Color.Red;
            this.simpleButtonAcquirePosition.AppearancePressed.BackColor2 = System.Drawing.Color.Red;
            this.simpleButtonAcquirePosition.AppearancePressed.BorderColor = System.Drawing.Color.Yellow;
            this.simpleButtonAcquirePosition.AppearancePressed.FontSizeDelta = 2;
            this.simpleButtonAcquirePosition.AppearancePressed.Options.UseBackColor = true;
            this.simpleButtonAcquirePosition.AppearancePressed.Options.UseBorderColor = true;
            this.simpleButtonAcquirePosition.AppearancePressed.Options.UseFont = true;
            this.simpleButtonAcquirePosition.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("simpleButtonAcquirePosition.ImageOptions.Image")));
            this.simpleButtonAcquirePosition.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.simpleButtonAcquirePosition.Location = new System.Drawing.Point(340, 28);
            this.simpleButtonAcquirePosition.Name = "simpleButtonAcquirePosition";
            this.simpleButtonAcquirePosition.Size = new System.Drawing.Size(49, 42);
            this.simpleButtonAcquirePosition.TabIndex = 3;
            this.simpleButtonAcquirePosition.Click += new System.EventHandler(this.SimpleButtonAcquirePosition_Click);
            // 
            // labelTotalStationInfo
            // 
            this.labelTotalStationInfo.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelTotalStationInfo.Appearance.Options.UseFont = true;
            this.labelTotalStationInfo.Location = new System.Drawing.Point(142, 2);
            this.labelTotalStationInfo.Name = "labelTotalStationInfo";
            this.labelTotalStationInfo.Size = new System.Drawing.Size(93, 14);
            this.labelTotalStationInfo.TabIndex = 4;
            this.labelTotalStationInfo.Text = "Total station info";
            this.labelTotalStationInfo.Visible = false;
            // 
            // simpleButtonRenameObject
            // 
            this.simpleButtonRenameObject.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonRenameObject.Appearance.FontSizeDelta = 2;
            this.simpleButtonRenameObject.Appearance.Options.UseFont = true;
            this.simpleButtonRenameObject.AppearanceHovered.FontSizeDelta = 2;
            this.simpleButtonRenameObject.AppearanceHovered.Options.UseFont = true;
            this.simpleButtonRenameObject.AppearancePressed.FontSizeDelta = 2;
            this.simpleButtonRenameObject.AppearancePressed.Options.UseFont = true;
            this.simpleButtonRenameObject.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButtonRenameObject.Location = new System.Drawing.Point(340, 76);
            this.simpleButtonRenameObject.Name = "simpleButtonRenameObject";
            this.simpleButtonRenameObject.Size = new System.Drawing.Size(124, 25);
            this.simpleButtonRenameObject.TabIndex = 5;
            this.simpleButtonRenameObject.Text = "Set name";
            this.simpleButtonRenameObject.Visible = false;
            this.simpleButtonRenameObject.Click += new System.EventHandler(this.SimpleButtonRenameObject_Click);
            // 
            // simpleButtonRemoveLastObject
            // 
            this.simpleButtonRemoveLastObject.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonRemoveLastObject.Appearance.FontSizeDelta = 2;
            this.simpleButtonRemoveLastObject.Appearance.Options.UseFont = true;
            this.simpleButtonRemoveLastObject.AppearanceHovered.FontSizeDelta = 2;
            this.simpleButtonRemoveLastObject.AppearanceHovered.Options.UseFont = true;
            this.simpleButtonRemoveLastObject.AppearancePressed.FontSizeDelta = 2;
            this.simpleButtonRemoveLastObject.AppearancePressed.Options.UseFont = true;
            this.simpleButtonRemoveLastObject.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("simpleButtonRemoveLastObject.ImageOptions.Image")));
            this.simpleButtonRemoveLastObject.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.simpleButtonRemoveLastObject.Location = new System.Drawing.Point(413, 28);
            this.simpleButtonRemoveLastObject.Name = "simpleButtonRemoveLastObject";
            this.simpleButtonRemoveLastObject.Size = new System.Drawing.Size(51, 42);
            this.simpleButtonRemoveLastObject.TabIndex = 6;
            this.simpleButtonRemoveLastObject.Visible = false;
            this.simpleButtonRemoveLastObject.Click += new System.EventHandler(this.SimpleButtonRemoveLastObject_Click);
            // 
            // panelControlTop
            // 
            this.panelControlTop.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panelControlTop.Appearance.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.panelControlTop.Appearance.Options.UseBackColor = true;
            this.panelControlTop.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlTop.Controls.Add(this.labelControlTitle);
            this.panelControlTop.Controls.Add(this.labelTotalStationInfo);
            this.panelControlTop.Location = new System.Drawing.Point(3, 5);
            this.panelControlTop.Name = "panelControlTop";
            this.panelControlTop.Size = new System.Drawing.Size(461, 21);
            this.panelControlTop.TabIndex = 7;
            // 
            // labelControlReceivedPosition
            // 
            this.labelControlReceivedPosition.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelControlReceivedPosition.Appearance.Options.UseFont = true;
            this.labelControlReceivedPosition.Location = new System.Drawing.Point(8, 56);
            this.labelControlReceivedPosition.Name = "labelControlReceivedPosition";
            this.labelControlReceivedPosition.Size = new System.Drawing.Size(0, 14);
            this.labelControlReceivedPosition.TabIndex = 8;
            // 
            // labelControlNameTitle
            // 
            this.labelControlNameTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelControlNameTitle.Appearance.Options.UseFont = true;
            this.labelControlNameTitle.Location = new System.Drawing.Point(12, 79);
            this.labelControlNameTitle.Name = "labelControlNameTitle";
            this.labelControlNameTitle.Size = new System.Drawing.Size(44, 18);
            this.labelControlNameTitle.TabIndex = 9;
            this.labelControlNameTitle.Text = "Name:";
            this.labelControlNameTitle.Visible = false;
            // 
            // textEditObjectName
            // 
            this.textEditObjectName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.textEditObjectName.Location = new System.Drawing.Point(61, 77);
            this.textEditObjectName.Name = "textEditObjectName";
            this.textEditObjectName.Properties.Appearance.FontSizeDelta = 2;
            this.textEditObjectName.Properties.Appearance.Options.UseFont = true;
            this.textEditObjectName.Properties.AppearanceFocused.FontSizeDelta = 2;
            this.textEditObjectName.Properties.AppearanceFocused.Options.UseFont = true;
            this.textEditObjectName.Size = new System.Drawing.Size(263, 24);
            this.textEditObjectName.TabIndex = 10;
            this.textEditObjectName.Visible = false;
            this.textEditObjectName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TextEditObjectName_KeyUp);
            // 
            // timerPositionReceived
            // 
            this.timerPositionReceived.Tick += new System.EventHandler(this.TimerPositionReceived_Tick);
            // 
            // simpleButtonType
            // 
            this.simpleButtonType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonType.Appearance.FontSizeDelta = 2;
            this.simpleButtonType.Appearance.Options.UseFont = true;
            this.simpleButtonType.AppearanceHovered.FontSizeDelta = 2;
            this.simpleButtonType.AppearanceHovered.Options.UseFont = true;
            this.simpleButtonType.AppearancePressed.FontSizeDelta = 2;
            this.simpleButtonType.AppearancePressed.Options.UseFont = true;
            this.simpleButtonType.Location = new System.Drawing.Point(61, 29);
            this.simpleButtonType.Name = "simpleButtonType";
            this.simpleButtonType.Size = new System.Drawing.Size(263, 42);
            this.simpleButtonType.TabIndex = 12;
            this.simpleButtonType.Text = "Object type";
            this.simpleButtonType.Click += new System.EventHandler(this.SimpleButtonType_Click);
            // 
            // labelControlObjectNameValue
            // 
            this.labelControlObjectNameValue.Appearance.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelControlObjectNameValue.Appearance.Options.UseFont = true;
            this.labelControlObjectNameValue.Location = new System.Drawing.Point(64, 81);
            this.labelControlObjectNameValue.Name = "labelControlObjectNameValue";
            this.labelControlObjectNameValue.Size = new System.Drawing.Size(44, 18);
            this.labelControlObjectNameValue.TabIndex = 13;
            this.labelControlObjectNameValue.Text = "Name:";
            this.labelControlObjectNameValue.Visible = false;
            // 
            // simpleButtonHistory
            // 
            this.simpleButtonHistory.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonHistory.Appearance.FontSizeDelta = 2;
            this.simpleButtonHistory.Appearance.Options.UseFont = true;
            this.simpleButtonHistory.AppearanceHovered.FontSizeDelta = 2;
            this.simpleButtonHistory.AppearanceHovered.Options.UseFont = true;
            this.simpleButtonHistory.AppearancePressed.BackColor = System.Drawing.Color.Red;
            this.simpleButtonHistory.AppearancePressed.BackColor2 = System.Drawing.Color.Red;
            this.simpleButtonHistory.AppearancePressed.BorderColor = System.Drawing.Color.Yellow;
            this.simpleButtonHistory.AppearancePressed.FontSizeDelta = 2;
            this.simpleButtonHistory.AppearancePressed.Options.UseBackColor = true;
            this.simpleButtonHistory.AppearancePressed.Options.UseBorderColor = true;
            this.simpleButtonHistory.AppearancePressed.Options.UseFont = true;
            this.simpleButtonHistory.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("simpleButtonHistory.ImageOptions.Image")));
            this.simpleButtonHistory.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.simpleButtonHistory.Location = new System.Drawing.Point(6, 29);
            this.simpleButtonHistory.Name = "simpleButtonHistory";
            this.simpleButtonHistory.Size = new System.Drawing.Size(49, 42);
            this.simpleButtonHistory.TabIndex = 14;
            this.simpleButtonHistory.Visible = false;
            this.simpleButtonHistory.Click += new System.EventHandler(this.simpleButtonHistory_Click);
            // 
            // NewMapObjectControl
            // 
            this.Appearance.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.simpleButtonHistory);
            this.Controls.Add(this.labelControlObjectNameValue);
            this.Controls.Add(this.simpleButtonType);
            this.Controls.Add(this.textEditObjectName);
            this.Controls.Add(this.labelControlNameTitle);
            this.Controls.Add(this.labelControlReceivedPosition);
            this.Controls.Add(this.panelControlTop);
            this.Controls.Add(this.simpleButtonRemoveLastObject);
            this.Controls.Add(this.simpleButtonRenameObject);
            this.Controls.Add(this.simpleButtonAcquirePosition);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "NewMapObjectControl";
            this.Size = new System.Drawing.Size(492, 104);
            this.Load += new System.EventHandler(this.NewMapObjectControl_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.NewMapObjectControl_KeyUp);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.NewMapObjectControl_MouseClick);
            this.Resize += new System.EventHandler(this.NewMapObjectControl_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTop)).EndInit();
            this.panelControlTop.ResumeLayout(false);
            this.panelControlTop.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditObjectName.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DevExpress.XtraEditors.LabelControl labelControlTitle;
        private DevExpress.XtraEditors.SimpleButton simpleButtonAcquirePosition;
        private DevExpress.XtraEditors.LabelControl labelTotalStationInfo;
        private DevExpress.XtraEditors.SimpleButton simpleButtonRenameObject;
        private DevExpress.XtraEditors.SimpleButton simpleButtonRemoveLastObject;
        private DevExpress.XtraEditors.PanelControl panelControlTop;
        private DevExpress.XtraEditors.LabelControl labelControlReceivedPosition;
        private DevExpress.XtraEditors.LabelControl labelControlNameTitle;
        private DevExpress.XtraEditors.TextEdit textEditObjectName;
        private System.Windows.Forms.Timer timerPositionReceived;
        private DevExpress.XtraEditors.SimpleButton simpleButtonType;
        private DevExpress.XtraEditors.LabelControl labelControlObjectNameValue;
        private DevExpress.XtraEditors.SimpleButton simpleButtonHistory;
    }
}
