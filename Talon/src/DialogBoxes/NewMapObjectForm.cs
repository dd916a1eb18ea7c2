/*
 * Lets the user set the name of a map object. A caller hands the object to LoadData, which keeps
 * the reference and shows its current name in the text box. The OK button carries DialogResult.OK,
 * so clicking it closes the dialog unless the handler finds the name empty, shows an error and
 * resets DialogResult to None. A non-empty name is written straight into the object's ObjectName.
 * Cancel has no handler and leaves the object untouched. LoadData must run before OK is clicked,
 * because the handler writes through the stored reference.
 */
using DevExpress.XtraEditors;
using QuadaLor.Core;
using QuadaLor.Language;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Talon.DialogBoxes
{
    /// <summary>
    /// Form for specifying name of new map object (POI, region, route)
    /// </summary>
    public class NewMapObjectForm : XtraForm
    {
        /// <summary>
        /// Object passed to LoadData; the OK handler edits this same instance, so the new name
        /// reaches the caller without a return value.
        /// </summary>
        private MapObject _mapObject;

        private System.ComponentModel.IContainer components;

        private LabelControl labelControlNewName;
        private TextEdit textEditMapObjectName;
        private SimpleButton simpleButtonOk;
        private SimpleButton simpleButtonCancel;

        /// <summary>
        /// Constructor
        /// </summary>
        public NewMapObjectForm()
        {
            InitializeComponent();
            InitLanguage();
        }

        /// <summary>
        /// Load Data
        /// </summary>
        /// <param name="mapObject"></param>
        public void LoadData(MapObject mapObject)
        {
            _mapObject = mapObject;
            textEditMapObjectName.Text = mapObject.ObjectName;
        }

        /// <summary>
        /// Handle user pressing ok button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void simpleButtonOk_Click(object sender, EventArgs e)
        {
            // Check that they actually filled in a name
            if (string.IsNullOrEmpty(textEditMapObjectName.Text))
            {
                MessageBox.Show(Resources.NameNeedToBeSet_Text, Resources.NameError_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Resetting DialogResult cancels the close that the OK button's own DialogResult
                // would cause, so the user stays in the dialog to enter a name.
                DialogResult = DialogResult.None;
                return;
            }
            _mapObject.ObjectName = textEditMapObjectName.Text;
        }

        /// <summary>
        /// Initialize language
        /// </summary>
        private void InitLanguage()
        {
            Text = Resources.NewMapObject_Text;
            labelControlNewName.Text = Resources.NewMapObjectSpecifyName_Text;
            simpleButtonCancel.Text = Resources.Cancel_Text;
            simpleButtonOk.Text = Resources.Ok_Text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.labelControlNewName = new DevExpress.XtraEditors.LabelControl();
            this.textEditMapObjectName = new DevExpress.XtraEditors.TextEdit();
            this.simpleButtonOk = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.textEditMapObjectName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControlNewName
            // 
            this.labelControlNewName.Appearance.Font = new System.Drawing.Font("Tahoma", 15F);
            this.labelControlNewName.Appearance.Options.UseFont = true;
            this.labelControlNewName.Location = new System.Drawing.Point(10, 2);
            this.labelControlNewName.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.labelControlNewName.Name = "labelControlNewName";
            this.labelControlNewName.Size = new System.Drawing.Size(317, 30);
            this.labelControlNewName.TabIndex = 0;
            this.labelControlNewName.Text = "Specify name of new object:";
            // 
            // textEditMapObjectName
            // 
            this.textEditMapObjectName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textEditMapObjectName.Location = new System.Drawing.Point(10, 31);
            this.textEditMapObjectName.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.textEditMapObjectName.Name = "textEditMapObjectName";
            this.textEditMapObjectName.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 15F);
            this.textEditMapObjectName.Properties.Appearance.Options.UseFont = true;
            this.textEditMapObjectName.Size = new System.Drawing.Size(317, 36);
            this.textEditMapObjectName.TabIndex = 1;
            // 
            // simpleButtonOk
            // 
            this.simpleButtonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.simpleButtonOk.Appearance.Font = new System.Drawing.Font("Tahoma", 15F);
            this.simpleButtonOk.Appearance.Options.UseFont = true;
            this.simpleButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButtonOk.Location = new System.Drawing.Point(12, 71);
            this.simpleButtonOk.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.simpleButtonOk.Name = "simpleButtonOk";
            this.simpleButtonOk.Size = new System.Drawing.Size(129, 43);
            this.simpleButtonOk.TabIndex = 2;
            this.simpleButtonOk.Text = "OK";
            this.simpleButtonOk.Click += new System.EventHandler(this.simpleButtonOk_Click);
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonCancel.Appearance.Font = new System.Drawing.Font("Tahoma", 15F);
            this.simpleButtonCancel.Appearance.Options.UseFont = true;
            this.simpleButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonCancel.Location = new System.Drawing.Point(198, 71);
            this.simpleButtonCancel.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Size = new System.Drawing.Size(129, 43);
            this.simpleButtonCancel.TabIndex = 3;
            this.simpleButtonCancel.Text = "Cancel";
            // 
            // NewMapObjectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(348, 119);
            this.Controls.Add(this.simpleButtonCancel);
            this.Controls.Add(this.simpleButtonOk);
            this.Controls.Add(this.textEditMapObjectName);
            this.Controls.Add(this.labelControlNewName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.Name = "NewMapObjectForm";
            this.Text = "New map object";
            ((System.ComponentModel.ISupportInitialize)(this.textEditMapObjectName.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
