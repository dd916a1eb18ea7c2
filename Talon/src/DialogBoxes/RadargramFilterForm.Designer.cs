namespace Talon.DialogBoxes {

	partial class RadargramFilterForm {

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent() {
			this.sliderTimeGainExponential = new Talon.Controls.Slider();
			this.sliderContrast = new Talon.Controls.Slider();
			this.sliderTimeGainLinear = new Talon.Controls.Slider();
			((System.ComponentModel.ISupportInitialize)(this.sliderTimeGainExponential)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sliderTimeGainExponential.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sliderContrast)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sliderContrast.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sliderTimeGainLinear)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sliderTimeGainLinear.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// sliderTimeGainExponential
			// 
			this.sliderTimeGainExponential.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.sliderTimeGainExponential.Location = new System.Drawing.Point(7, 53);
			this.sliderTimeGainExponential.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.sliderTimeGainExponential.Name = "sliderTimeGainExponential";
			this.sliderTimeGainExponential.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.sliderTimeGainExponential.Properties.Appearance.Options.UseBackColor = true;
			this.sliderTimeGainExponential.Properties.AutoSize = false;
			this.sliderTimeGainExponential.Properties.Increment = 10;
			this.sliderTimeGainExponential.Properties.LabelAppearance.Options.UseTextOptions = true;
			this.sliderTimeGainExponential.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.sliderTimeGainExponential.Properties.LargeChange = 20;
			this.sliderTimeGainExponential.Properties.Maximum = 255;
			this.sliderTimeGainExponential.Properties.Range = 255;
			this.sliderTimeGainExponential.Properties.ShowPercentage = true;
			this.sliderTimeGainExponential.Properties.ThumbImage = Talon.Properties.Resources.exponetial_gain;
			this.sliderTimeGainExponential.Size = new System.Drawing.Size(164, 40);
			this.sliderTimeGainExponential.TabIndex = 5;
			this.sliderTimeGainExponential.EditValueChanged += new System.EventHandler(this.SliderTimeGainExponential_EditValueChanged);
			// 
			// sliderContrast
			// 
			this.sliderContrast.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.sliderContrast.Location = new System.Drawing.Point(7, 7);
			this.sliderContrast.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.sliderContrast.Name = "sliderContrast";
			this.sliderContrast.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.sliderContrast.Properties.Appearance.Options.UseBackColor = true;
			this.sliderContrast.Properties.AutoSize = false;
			this.sliderContrast.Properties.Increment = 10;
			this.sliderContrast.Properties.LabelAppearance.Options.UseTextOptions = true;
			this.sliderContrast.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.sliderContrast.Properties.LargeChange = 20;
			this.sliderContrast.Properties.Maximum = 255;
			this.sliderContrast.Properties.Range = 255;
			this.sliderContrast.Properties.ShowPercentage = true;
			this.sliderContrast.Properties.ThumbImage = Talon.Properties.Resources.contrast;
			this.sliderContrast.Size = new System.Drawing.Size(164, 40);
			this.sliderContrast.TabIndex = 2;
			this.sliderContrast.EditValueChanged += new System.EventHandler(this.SliderContrast_EditValueChanged);
			// 
			// sliderTimeGainLinear
			// 
			this.sliderTimeGainLinear.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.sliderTimeGainLinear.Location = new System.Drawing.Point(7, 101);
			this.sliderTimeGainLinear.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.sliderTimeGainLinear.Name = "sliderTimeGainLinear";
			this.sliderTimeGainLinear.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.sliderTimeGainLinear.Properties.Appearance.Options.UseBackColor = true;
			this.sliderTimeGainLinear.Properties.AutoSize = false;
			this.sliderTimeGainLinear.Properties.Increment = 10;
			this.sliderTimeGainLinear.Properties.LabelAppearance.Options.UseTextOptions = true;
			this.sliderTimeGainLinear.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.sliderTimeGainLinear.Properties.LargeChange = 20;
			this.sliderTimeGainLinear.Properties.Maximum = 255;
			this.sliderTimeGainLinear.Properties.Minimum = 1;
			this.sliderTimeGainLinear.Properties.Range = 255;
			this.sliderTimeGainLinear.Properties.ShowPercentage = true;
			this.sliderTimeGainLinear.Properties.ThumbImage = Talon.Properties.Resources.linear_gain;
			this.sliderTimeGainLinear.Size = new System.Drawing.Size(164, 40);
			this.sliderTimeGainLinear.TabIndex = 6;
			this.sliderTimeGainLinear.EditValueChanged += new System.EventHandler(this.sliderTimeGainLinear_EditValueChanged);
			// 
			// RadargramFilterForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(179, 151);
			this.Controls.Add(this.sliderContrast);
			this.Controls.Add(this.sliderTimeGainExponential);
			this.Controls.Add(this.sliderTimeGainLinear);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.KeyPreview = true;
			this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
			this.Name = "RadargramFilterForm";
			this.Text = "Contrast and gain";
			this.Load += new System.EventHandler(this.RadargramFilterForm_Load);
			this.VisibleChanged += new System.EventHandler(this.RadargramFilterForm_VisibleChanged);
			((System.ComponentModel.ISupportInitialize)(this.sliderTimeGainExponential.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sliderTimeGainExponential)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sliderContrast.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sliderContrast)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sliderTimeGainLinear.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sliderTimeGainLinear)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private Talon.Controls.Slider sliderContrast;
		private Talon.Controls.Slider sliderTimeGainExponential;
		private Talon.Controls.Slider sliderTimeGainLinear;
	}

}
