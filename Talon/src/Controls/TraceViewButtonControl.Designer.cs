namespace Talon.Controls
{
    partial class TraceViewButtonControl
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.simpleButtonTraceView = new CommonControls.UltraflatButton(); 
            this.SuspendLayout();
            // 
            // simpleButtonTraceView
            // 
            this.simpleButtonTraceView.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            this.simpleButtonTraceView.Appearance.Options.UseTextOptions = true;
            this.simpleButtonTraceView.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.simpleButtonTraceView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.simpleButtonTraceView.ImageOptions.Image = global::Talon.Properties.Resources.trace_blue_icon;
            this.simpleButtonTraceView.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.simpleButtonTraceView.Location = new System.Drawing.Point(0, 0);
            this.simpleButtonTraceView.Margin = new System.Windows.Forms.Padding(5);
            this.simpleButtonTraceView.Name = "simpleButtonTraceView";
            this.simpleButtonTraceView.Size = new System.Drawing.Size(250, 49);
            this.simpleButtonTraceView.TabIndex = 0;
            this.simpleButtonTraceView.Text = "Trace view"; 
            this.simpleButtonTraceView.Click += new System.EventHandler(this.SimpleButtonTraceView_Click);
            // 
            // TraceViewButtonControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.simpleButtonTraceView);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "TraceViewButtonControl";
            this.Size = new System.Drawing.Size(250, 49);
            this.Load += new System.EventHandler(this.Control_Load);
            this.ResumeLayout(false);

        } 
        #endregion  

        private CommonControls.UltraflatButton simpleButtonTraceView;
    }
}
