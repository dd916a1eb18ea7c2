/*
 * Hosts the receivers list control with a Close button and a help button that starts hidden. The
 * window size is restored from settings when the form is built, saved when the user finishes
 * resizing, and its width is kept within the current screen. SetArrayStatusAndHandler shows the
 * help button only when the status list has a NoReceivers or ConnectionLeftRightBroken entry.
 * Clicking that button passes the entry's status to the handler and closes the form. On closing,
 * the list control's CleanUp runs.
 */
using CommonControls;
using QuadaLor.Core;
using QuadaLor.Language;
using Talon.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Resources = QuadaLor.Language.Resources;

namespace Talon.DialogBoxes {

	public partial class ReceiverListForm : DevExpress.XtraEditors.XtraForm {

		#region Constructors

		/// <summary>
		/// Default Constructor
		/// </summary>
		public ReceiverListForm() {
			InitializeComponent();
			InitLanguage();
			this.Icon = CommonControls.Helper.HostIcon;
			var outerSize = Settings.Default.ReceiverListWindowSize;
			// A saved size of 200 or less on either side, including an unset default, is ignored
			// and the designer size is kept.
			if (outerSize.Width > 200 && outerSize.Height > 200) {
				this.Size = outerSize;
			}
		}

		#endregion

		#region Public methods

		public CommonControls.ReceiversListVerticalControl ReceiverListControl {
			get {
				// If the field is null, the first child control of this type is found and cached
				// in the field.
				if (this.receiversListVerticalControl1 == null) {
					foreach (Control control in Controls) {
						if (control is CommonControls.ReceiversListVerticalControl receiversListVertical) {
							this.receiversListVerticalControl1 = receiversListVertical;
							break;
						}
					}
				}
				return receiversListVerticalControl1;
			}
		}

		public void SetArrayStatusAndHandler(List<ArrayStatusAndMessageInfo> status, Action<ArrayStatusEnum> handler) {
			// A null list gives null, so the button stays hidden.
			this.simpleButtonHelpResolveError.Visible = status?.FirstOrDefault(o =>
				o.ArrayStatus == ArrayStatusEnum.NoReceivers
				|| o.ArrayStatus == ArrayStatusEnum.ConnectionLeftRightBroken) != null;
			// The first matching entry is kept in Tag, where the click handler reads it back.
			this.simpleButtonHelpResolveError.Tag = status?.FirstOrDefault(o =>
				o.ArrayStatus == ArrayStatusEnum.NoReceivers
				|| o.ArrayStatus == ArrayStatusEnum.ConnectionLeftRightBroken);
			// The handler may be null; clicking then only closes the form.
			HelpHandler = handler;
		}

		#endregion

		#region Language

		private void InitLanguage() {
			this.Text = Resources.Receivers_Text;
			this.simpleButtonClose.Text = Resources.Close_text;
			this.simpleButtonHelpResolveError.Text = Resources.HelpResolveError_Text;
		}

		#endregion

		#region Eventhandlers

		private void SimpleButtonClose_Click(object sender, EventArgs e) {
			Close();
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Stays false until Load runs, and is cleared during Resize so the Width change made there
		/// does not run the handler again.
		/// </summary>
		private bool EnableEvents;
		private Action<ArrayStatusEnum> HelpHandler;
		private bool loadComplete;

		private void ReceiverListForm_Load(object sender, EventArgs e) {
			this.loadComplete = true;
			this.EnableEvents = true;
		}

		/// <summary>
		/// Saves window size if changes and user has finished
		/// </summary>
		private void ReceiverListForm_ResizeEnd(object sender, EventArgs e) {
			// Sizes from before Load, or while maximized or minimized, are not saved.
			if (this.loadComplete && this.WindowState == FormWindowState.Normal) {
				Settings.Default.ReceiverListWindowSize = this.Size;
				Settings.Default.Save();
			}
		}

		private void ReceiverListForm_Resize(object sender, EventArgs e ) {
			if (!this.IsDisposed && EnableEvents) {
				EnableEvents = false;
				var screen = Screen.FromControl(this);
				// For example, on a screen 1920 wide, a form 2000 wide is cut to 1920.
				if(screen.Bounds.Width < this.Width) {
					this.Width = screen.Bounds.Width;
				}
				EnableEvents = true;
			}
		}

		private void ReceiverListForm_FormClosing(object sender, FormClosingEventArgs e) {
			this.receiversListVerticalControl1.CleanUp();
        }

        private void simpleButtonHelpResolveError_Click(object sender, EventArgs e) {
			// The button is shown only when Tag holds a matching entry, so the cast works on a
			// visible button.
			var info = (ArrayStatusAndMessageInfo)((Control)sender).Tag;
			this.HelpHandler?.Invoke(info.ArrayStatus);
			Close();
		}

        private void ReceiverListForm_FormClosing_1(object sender, FormClosingEventArgs e) {
			// Going through the property means CleanUp still reaches the control if the field is
			// null.
			this.ReceiverListControl.CleanUp();
        }

        #endregion

    }

}
