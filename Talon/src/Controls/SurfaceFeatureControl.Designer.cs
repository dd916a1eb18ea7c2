namespace Talon.Controls
{
    partial class SurfaceFeatureControl
    {
        private System.ComponentModel.IContainer components = null;

        private DevExpress.Utils.Layout.TablePanel tablePanel1;
        private CommonControls.UltraflatButton simpleButtonMarker;
        private CommonControls.UltraflatButton simpleButtonSurfaceFeature;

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

        private void InitializeComponent()
        {
            this.tablePanel1 = new DevExpress.Utils.Layout.TablePanel();
            this.simpleButtonMarker = new CommonControls.UltraflatButton();
            this.simpleButtonSurfaceFeature = new CommonControls.UltraflatButton();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel1)).BeginInit();
            this.tablePanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tablePanel1
            // 
            this.tablePanel1.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F)});
            this.tablePanel1.Controls.Add(this.simpleButtonMarker);
            this.tablePanel1.Controls.Add(this.simpleButtonSurfaceFeature);
            this.tablePanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablePanel1.Location = new System.Drawing.Point(0, 0);
            this.tablePanel1.Name = "tablePanel1";
            this.tablePanel1.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F)});
            this.tablePanel1.Size = new System.Drawing.Size(182, 43);
            this.tablePanel1.TabIndex = 0;
            // 
            // simpleButtonMarker
            // 
            this.tablePanel1.SetColumn(this.simpleButtonMarker, 0);
            this.simpleButtonMarker.Dock = System.Windows.Forms.DockStyle.Fill;
            this.simpleButtonMarker.Enabled = false;
            this.simpleButtonMarker.Location = new System.Drawing.Point(0, 0);
            this.simpleButtonMarker.Margin = new System.Windows.Forms.Padding(0, 0, 2, 0);
            this.simpleButtonMarker.Name = "simpleButtonMarker";
            this.tablePanel1.SetRow(this.simpleButtonMarker, 0);
            this.simpleButtonMarker.Size = new System.Drawing.Size(89, 43);
            this.simpleButtonMarker.TabIndex = 0;
            this.simpleButtonMarker.Text = "Set marker";
            this.simpleButtonMarker.Click += new System.EventHandler(this.SimpleButtonMarker_Click);
            // 
            // simpleButtonSurfaceFeature
            // 
            this.tablePanel1.SetColumn(this.simpleButtonSurfaceFeature, 1);
            this.simpleButtonSurfaceFeature.Dock = System.Windows.Forms.DockStyle.Fill;
            this.simpleButtonSurfaceFeature.Location = new System.Drawing.Point(91, 0);
            this.simpleButtonSurfaceFeature.Margin = new System.Windows.Forms.Padding(2, 0, 0, 0);
            this.simpleButtonSurfaceFeature.Name = "simpleButtonSurfaceFeature";
            this.tablePanel1.SetRow(this.simpleButtonSurfaceFeature, 0);
            this.simpleButtonSurfaceFeature.Size = new System.Drawing.Size(91, 43);
            this.simpleButtonSurfaceFeature.TabIndex = 1;
            this.simpleButtonSurfaceFeature.Text = "Surface features";
            this.simpleButtonSurfaceFeature.Click += new System.EventHandler(this.SimpleButtonSurfaceFeature_Click);
            // 
            // SurfaceFeatureControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tablePanel1);
            this.Name = "SurfaceFeatureControl";
            this.Size = new System.Drawing.Size(182, 43);
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel1)).EndInit();
            this.tablePanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
