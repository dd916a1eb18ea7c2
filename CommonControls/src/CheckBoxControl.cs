/*
 * A DevExpress check edit with a designer-style component container, which is created during
 * construction and disposed along with the control.
 */
namespace CommonControls
{
    public class CheckBoxControl : DevExpress.XtraEditors.CheckEdit
    {
        private System.ComponentModel.IContainer components;

        public CheckBoxControl() 
            => InitializeComponent();

        /// <summary>
        /// The container is disposed only on an explicit dispose, before the base edit releases its
        /// own resources.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();

        }
    }
}
