/*
 * Wraps a SurfaceFeaturesControl in a window with a bottom Close button, forwarding map object
 * definitions and objects straight to that control and exposing it so callers can read it back.
 * The control is added after InitializeComponent and fills the space above the button panel; the
 * Close button's DialogResult of OK ends the form when it is shown modally.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuadaLor.Core;
using Talon.Controls;

namespace Talon.DialogBoxes
{
    public class SurfaceFeaturesForm : DevExpress.XtraEditors.XtraForm
    {
        SurfaceFeaturesControl surfaceFeaturesControl;

        private IContainer components;
        private DevExpress.XtraEditors.PanelControl panelControlButtons;
        private DevExpress.XtraEditors.SimpleButton simpleButtonClose;

        public SurfaceFeaturesForm()
        {

            InitializeComponent();

            this.surfaceFeaturesControl = new SurfaceFeaturesControl();
            this.surfaceFeaturesControl.Dock = DockStyle.Fill;

            this.Controls.Add(this.surfaceFeaturesControl);
            // The fill-docked control must be in front of the bottom panel so it is laid out last
            // and takes only the remaining space.
            this.surfaceFeaturesControl.BringToFront();
            this.Icon = CommonControls.Helper.HostIcon;

        }

        public void LoadData(List<MapObjectDefinition> definedMapObjects,
            MapObjectList mapObjects)
        {
            // Both lists pass through unchanged; the control always exists here because the
            // constructor creates it.
            this.surfaceFeaturesControl.LoadData(definedMapObjects, mapObjects);
        }

        private void SurfaceFeaturesForm_FormClosing(object sender, FormClosingEventArgs e)
        {

        }

        public SurfaceFeaturesControl SurfaceFeaturesControl
        {
            get
            {

                return this.surfaceFeaturesControl;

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
            this.panelControlButtons = new DevExpress.XtraEditors.PanelControl();
            this.simpleButtonClose = new DevExpress.XtraEditors.SimpleButton();
            ((ISupportInitialize)(this.panelControlButtons)).BeginInit();
            this.panelControlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlButtons
            // 
            this.panelControlButtons.Controls.Add(this.simpleButtonClose);
            this.panelControlButtons.Dock = DockStyle.Bottom;
            this.panelControlButtons.Location = new Point(0, 229);
            this.panelControlButtons.Name = "panelControlButtons";
            this.panelControlButtons.Size = new Size(298, 39);
            this.panelControlButtons.TabIndex = 0;
            // 
            // simpleButtonClose
            // 
            this.simpleButtonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.simpleButtonClose.DialogResult = DialogResult.OK;
            this.simpleButtonClose.ImageOptions.Image = Talon.Properties.Resources.close_32x321;
            this.simpleButtonClose.Location = new Point(203, 5);
            this.simpleButtonClose.Margin = new Padding(2);
            this.simpleButtonClose.Name = "simpleButtonClose";
            this.simpleButtonClose.Size = new Size(84, 30);
            this.simpleButtonClose.TabIndex = 1;
            this.simpleButtonClose.Text = "Close";
            // 
            // SurfaceFeaturesForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(298, 268);
            this.Controls.Add(this.panelControlButtons);
            this.Name = "SurfaceFeaturesForm";
            this.Text = "Surface Features";
            this.FormClosing += new FormClosingEventHandler(this.SurfaceFeaturesForm_FormClosing);
            ((ISupportInitialize)(this.panelControlButtons)).EndInit();
            this.panelControlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
