/*
 * Shows three sliders in a small tool window: contrast, exponential time gain and linear time
 * gain. Each slider change is reported through LevelChanged as the adjustment type plus the
 * slider's integer value. Each time the window becomes visible, the current levels are read from
 * the owner and loaded into the sliders with events muted. If there is no owner, EnableEvents is
 * never set to true, so LevelChanged never fires.
 */
using QuadaLor.Language;
using Talon.Controls;
using Talon.Properties;
using System;
using System.Windows.Forms;

namespace Talon.DialogBoxes {

	public partial class RadargramFilterForm : DevExpress.XtraEditors.XtraForm {

		#region Constructors

		public RadargramFilterForm(ILevelAdjustmentOwner owner = null) {
			InitializeComponent();
			this.levelAdjustmentOwner = owner;
		}

		#endregion

		#region Events and Delegates

		public event Action<LevelAdjustmentTypeEnum, int> LevelChanged;

		#endregion

		#region private methods

		/// <summary>
		/// Starts false and turns true only after the owner's levels have been loaded on becoming
		/// visible; all three slider handlers check it, so values written in code are not reported
		/// back.
		/// </summary>
		private bool EnableEvents;
		private readonly ILevelAdjustmentOwner levelAdjustmentOwner;

		private void SliderContrast_EditValueChanged(object sender, EventArgs e) {
			// Copying the delegate to a local first means a subscriber removed between the null
			// check and the call cannot cause a null invocation.
			var temp = this.LevelChanged;
			if ((this.EnableEvents) && (temp != null)) {
				// The cast expects EditValue to hold a boxed int; any other boxed type throws
				// InvalidCastException.
				temp(LevelAdjustmentTypeEnum.Contrast, (int)this.sliderContrast.EditValue);
			}
		}

		private void SliderTimeGainExponential_EditValueChanged(object sender, EventArgs e) {
			var temp = this.LevelChanged;
			if ((this.EnableEvents) && (temp != null)) {
				var slider = (Slider)sender;
				temp(LevelAdjustmentTypeEnum.TimeGainExponential, (int)slider.EditValue);
			}
		}

		private void RadargramFilterForm_Load(object sender, EventArgs e) {
			// Contrast and exponential gain can go down to 0, while linear gain stops at 1.
			this.sliderContrast.Properties.Minimum = 0;
			this.sliderTimeGainExponential.Properties.Minimum = 0;
			this.sliderTimeGainLinear.Properties.Minimum = 1;
		}

		private void sliderTimeGainLinear_EditValueChanged(object sender, EventArgs e) {
			var temp = this.LevelChanged;
			if ((this.EnableEvents) && (temp != null)) {
				var slider = (Slider)sender;
				temp(LevelAdjustmentTypeEnum.TimeGainLinear, (int)slider.EditValue);
			}
		}

		/// <summary>
		/// Update from current GainSettings when we comes visible
		/// </summary>
		private void RadargramFilterForm_VisibleChanged(object sender, EventArgs e) {
			if ((this.Visible) && (this.levelAdjustmentOwner != null)) {
				// Events are muted while the three values are written, so the owner is not sent
				// back the levels it just supplied.
				this.EnableEvents = false;
				this.sliderContrast.Value = this.levelAdjustmentOwner.GetCurrentLevel(LevelAdjustmentTypeEnum.Contrast);
				this.sliderTimeGainExponential.Value = this.levelAdjustmentOwner.GetCurrentLevel(LevelAdjustmentTypeEnum.TimeGainExponential);
				this.sliderTimeGainLinear.Value = this.levelAdjustmentOwner.GetCurrentLevel(LevelAdjustmentTypeEnum.TimeGainLinear);
				this.EnableEvents = true;
			}
		}

		#endregion

	}

}
