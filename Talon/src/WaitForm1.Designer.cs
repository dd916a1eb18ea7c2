namespace Talon;

partial class WaitForm1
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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        progressPanel1 = new DevExpress.XtraWaitForm.ProgressPanel();
        tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        tableLayoutPanel1.SuspendLayout();
        SuspendLayout();
        // 
        // progressPanel1
        // 
        progressPanel1.Appearance.BackColor = System.Drawing.Color.Transparent;
        progressPanel1.Appearance.Options.UseBackColor = true;
        progressPanel1.AppearanceCaption.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F);
        progressPanel1.AppearanceCaption.Options.UseFont = true;
        progressPanel1.AppearanceDescription.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
        progressPanel1.AppearanceDescription.Options.UseFont = true;
        progressPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
        progressPanel1.ImageHorzOffset = 20;
        progressPanel1.Location = new System.Drawing.Point(0, 17);
        progressPanel1.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
        progressPanel1.Name = "progressPanel1";
        progressPanel1.Size = new System.Drawing.Size(246, 39);
        progressPanel1.TabIndex = 0;
        progressPanel1.Text = "progressPanel1";
        // 
        // tableLayoutPanel1
        // 
        tableLayoutPanel1.AutoSize = true;
        tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
        tableLayoutPanel1.ColumnCount = 1;
        tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
        tableLayoutPanel1.Controls.Add(progressPanel1, 0, 0);
        tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
        tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
        tableLayoutPanel1.Name = "tableLayoutPanel1";
        tableLayoutPanel1.Padding = new System.Windows.Forms.Padding(0, 14, 0, 14);
        tableLayoutPanel1.RowCount = 1;
        tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
        tableLayoutPanel1.Size = new System.Drawing.Size(246, 73);
        tableLayoutPanel1.TabIndex = 1;
        // 
        // Form1
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        AutoSize = true;
        AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
        ClientSize = new System.Drawing.Size(246, 73);
        Controls.Add(tableLayoutPanel1);
        DoubleBuffered = true;
        Name = "Form1";
        StartPosition = System.Windows.Forms.FormStartPosition.Manual;
        Text = "Form1";
        tableLayoutPanel1.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion

    private DevExpress.XtraWaitForm.ProgressPanel progressPanel1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
}
