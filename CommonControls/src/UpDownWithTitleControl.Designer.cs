using System;
using DevExpress.XtraEditors;

namespace CommonControls
{
    public partial class UpDownWithTitleControl
    {
        private System.ComponentModel.IContainer components = null;
        public UpDownNumericEdit upDownNumericEdit1;
        private DevExpress.XtraEditors.LabelControl labelControlTitle;
        public DevExpress.XtraEditors.CheckEdit checkEdit;

        public void ShowTooltip(string message, int time)
        {
            _toolTipController = new DevExpress.Utils.ToolTipController();
            _toolTipController.Rounded = true;
            _toolTipController.AutoPopDelay = time;
            _toolTipController.ShowHint(message, PointToScreen(Location));
        }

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
            this.upDownNumericEdit1 = new CommonControls.UpDownNumericEdit();
            this.checkEdit = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownNumericEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControlTitle
            // 
            this.labelControlTitle.Appearance.Options.UseTextOptions = true;
            this.labelControlTitle.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.labelControlTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labelControlTitle.Dock = System.Windows.Forms.DockStyle.Left;
            this.labelControlTitle.Location = new System.Drawing.Point(0, 20);
            this.labelControlTitle.Name = "labelControlTitle";
            this.labelControlTitle.Padding = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelControlTitle.Size = new System.Drawing.Size(18, 25);
            this.labelControlTitle.TabIndex = 1;
            this.labelControlTitle.Text = "title";
            // 
            // upDownNumericEdit1
            // 
            this.upDownNumericEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.upDownNumericEdit1.Location = new System.Drawing.Point(18, 20);
            this.upDownNumericEdit1.MaxValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.upDownNumericEdit1.Name = "upDownNumericEdit1";
            this.upDownNumericEdit1.Properties.AutoHeight = false;
            this.upDownNumericEdit1.Properties.Padding = new System.Windows.Forms.Padding(2);
            this.upDownNumericEdit1.Properties.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            this.upDownNumericEdit1.Size = new System.Drawing.Size(110, 25);
            this.upDownNumericEdit1.TabIndex = 2;
            this.upDownNumericEdit1.TextEditEnabled = true;
            this.upDownNumericEdit1.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.upDownNumericEdit1.Load += new System.EventHandler(this.upDownNumericEdit1_Load);
            // 
            // checkEdit
            // 
            this.checkEdit.Dock = System.Windows.Forms.DockStyle.Top;
            this.checkEdit.Location = new System.Drawing.Point(0, 0);
            this.checkEdit.Name = "checkEdit";
            this.checkEdit.Properties.Caption = "CheckboxTitle";
            this.checkEdit.Size = new System.Drawing.Size(128, 20);
            this.checkEdit.TabIndex = 3;
            // 
            // UpDownWithTitleControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.upDownNumericEdit1);
            this.Controls.Add(this.labelControlTitle);
            this.Controls.Add(this.checkEdit);
            this.Name = "UpDownWithTitleControl";
            this.Size = new System.Drawing.Size(128, 45);
            this.Load += new System.EventHandler(this.UpDownWithTitleControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.upDownNumericEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
