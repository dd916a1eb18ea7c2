/*
 * Prompts for one line of text under a title label, with OK and Cancel set as the accept and
 * cancel buttons so Enter and Escape close the dialog with the matching result. TextInputFormat
 * switches the editor between free text and numeric masks, and TextEntered and MaxLength pass
 * straight through to the editor. When the title wraps onto more lines, the label's size-change
 * handler pushes the editor down and lengthens the form by the same amount.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Talon.Controls;

namespace Talon.DialogBoxes
{
    public class TextInputForm : DevExpress.XtraEditors.XtraForm
    {

        public enum TextInputFormatEnum
        {
            String,
            NumbericWith2Decimals,
            Integer
        }

        private IContainer components;
        private DevExpress.XtraEditors.TextEdit textEditInput;
        private DevExpress.XtraEditors.LabelControl labelControlTitle;
        private DevExpress.XtraEditors.SimpleButton simpleButtonOk;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;

        public TextInputForm()
        {
            InitializeComponent();
        }

        public TextInputForm(string title)
        {
            InitializeComponent();
            this.labelControlTitle.Text = title;
        }

        public TextInputFormatEnum TextInputFormat
        {
            get
            {
                // The format is read back from the mask rather than stored: a numeric mask of
                // exactly N2 reads as two decimals, any other numeric mask as Integer, and any
                // other mask type as String.
                if (textEditInput.Properties.Mask.MaskType == DevExpress.XtraEditors.Mask.MaskType.Numeric)
                {
                    if (textEditInput.Properties.Mask.EditMask == "N2")
                        return TextInputFormatEnum.NumbericWith2Decimals;
                    else
                        return TextInputFormatEnum.Integer;
                }
                else
                    return TextInputFormatEnum.String;
            }
            set
            {
                switch (value)
                {
                    case TextInputFormatEnum.String:
                        // Only the mask type is reset, so an earlier numeric edit mask stays set;
                        // the getter still reports String because it checks the type first.
                        textEditInput.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.None;
                        break;
                    case TextInputFormatEnum.NumbericWith2Decimals:
                        textEditInput.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
                        textEditInput.Properties.Mask.EditMask = "N2";
                        // The mask also formats the value shown when the editor is not being
                        // edited.
                        textEditInput.Properties.Mask.UseMaskAsDisplayFormat = true;
                        break;
                    case TextInputFormatEnum.Integer:
                        textEditInput.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
                        textEditInput.Properties.Mask.EditMask = "N0";
                        textEditInput.Properties.Mask.UseMaskAsDisplayFormat = true;
                        break;
                    default:
                        break;
                }
            }
        }

        public string TextEntered
        {
            get { return this.textEditInput.Text; }
            set { this.textEditInput.Text = value; }
        }

        public int MaxLength
        {
            get { return this.textEditInput.Properties.MaxLength; }
            set { this.textEditInput.Properties.MaxLength = value; }
        }

        private void labelControlTitle_SizeChanged(object sender, EventArgs e)
        {
            // Overlap between the label's bottom and the editor's top. The label grows only
            // vertically, so a label at 8 that grows to 40 tall ends at 48; with the editor at 31
            // the overlap is 17. A shrinking label gives no overlap and nothing moves back up.
            int titleHeight = this.labelControlTitle.Bottom - this.textEditInput.Top;

            if (titleHeight > 0)
            {

                // The editor now starts exactly at the label's bottom, and the form grows by the
                // same amount; the bottom-anchored buttons move down with the form's lower edge.
                this.textEditInput.Top += titleHeight;

                this.Height += titleHeight;

            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.textEditInput = new DevExpress.XtraEditors.TextEdit();
            this.labelControlTitle = new DevExpress.XtraEditors.LabelControl();
            this.simpleButtonOk = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            ((ISupportInitialize)(this.textEditInput.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // textEditInput
            // 
            this.textEditInput.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textEditInput.Location = new Point(12, 31);
            this.textEditInput.Name = "textEditInput";
            this.textEditInput.Size = new Size(274, 20);
            this.textEditInput.TabIndex = 0;
            // 
            // labelControlTitle
            // 
            this.labelControlTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControlTitle.Location = new Point(12, 8);
            this.labelControlTitle.Name = "labelControlTitle";
            this.labelControlTitle.Size = new Size(274, 13);
            this.labelControlTitle.TabIndex = 1;
            this.labelControlTitle.Text = "Enter text";
            this.labelControlTitle.SizeChanged += new EventHandler(this.labelControlTitle_SizeChanged);
            // 
            // simpleButtonOk
            // 
            this.simpleButtonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.simpleButtonOk.DialogResult = DialogResult.OK;
            this.simpleButtonOk.Location = new Point(130, 57);
            this.simpleButtonOk.Name = "simpleButtonOk";
            this.simpleButtonOk.TabIndex = 2;
            this.simpleButtonOk.Text = "OK";
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
            this.simpleButtonCancel.Location = new Point(211, 57);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.TabIndex = 2;
            this.simpleButtonCancel.Text = "Cancel";
            // 
            // TextInputForm
            // 
            this.AcceptButton = this.simpleButtonOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new Size(298, 86);
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.Controls.Add(this.simpleButtonCancel);
            this.Controls.Add(this.simpleButtonOk);
            this.Controls.Add(this.labelControlTitle);
            this.Controls.Add(this.textEditInput);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "TextInputForm";
            this.Text = "TestInputForm";
            ((ISupportInitialize)(this.textEditInput.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
