/*
 * Button that appears only while the project is in developer mode and, when clicked, runs the
 * callback given to the constructor to switch back to default mode. It starts hidden. Initialize
 * subscribes to property-change events of the project and receiver manager, sets the text and
 * colour, sizes the width to fit and applies visibility. Those events later re-evaluate
 * visibility, and NewData resizes and re-checks it the same way.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using QuadaLor.Core;

using Talon.Properties;
using DevExpress.XtraEditors;

namespace Talon.StatusControls
{
    public partial class DefaultModeControl : DevExpress.XtraEditors.SimpleButton, IStatusControl
    {
        private IProject? _project;
        private IReceiverManager? _receiverManager;

        private readonly Action? _setDefaultModeCallback;
        private readonly bool _defaultModeActive = true;

        public DefaultModeControl(Action setDefaultMode)
        {
            InitializeComponent();

            // Stays hidden until Initialize or NewData can check the project's developer mode.
            Visible = false;

            _setDefaultModeCallback = setDefaultMode;
        }

        public string TooltipText { get { return "non default mode"; } }

        public void CloseOpenedControls()
        {

        }

        public void Initialize(IProject project, IReceiverManager receiverManager)
        {
            _project = project;
            _project.PropertyChangedEvent += Project_PropertyChangedEvent;
            _receiverManager = receiverManager;
            receiverManager.PropertyChangedEvent += ReceiverManager_PropertyChangedEvent;

            Text = "Switch to default mode";
            Appearance.BackColor = Color.Goldenrod;

            CalculateInitialData();

            SetVisibility();
        }

        

        public void NewData()
        {
            CalculateInitialData();

            SetVisibility();
        }

        public void RefreshData()
        {

        }

        private void SetVisibility()
        {
            // Depends only on the project's DeveloperMode. A ReceiverMode change re-runs this
            // check but does not by itself change the outcome.
            Visible = _project != null && _project.DeveloperMode;
        }

        private void CalculateInitialData()
        {
            // Width follows the best-fit size of the current text, so Initialize sets Text before
            // calling this.
            var size = CalcBestFit(CreateGraphics());
            Width = size.Width;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void OnClick(EventArgs e)
        {
            // Click subscribers run inside base.OnClick, before the callback.
            base.OnClick(e);

            if (_setDefaultModeCallback != null)
                _setDefaultModeCallback();
        }

        private void Project_PropertyChangedEvent(string obj)
        {
            if (obj == "DeveloperMode")
            {
                SetVisibility();
                this.Invalidate();
            }
        }

        private void ReceiverManager_PropertyChangedEvent(string obj)
        {
            if (obj == "ReceiverMode")
            {
                SetVisibility();
                this.Invalidate();
            }
        }
    }
}
