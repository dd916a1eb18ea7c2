/*
 * Provides a button that returns the program to default mode by invoking a callback supplied at
 * construction. Initialize stores the project and receiver manager, subscribes to their property
 * changes, sets the caption and colour, fits the width and sets visibility. The button shows only
 * while a project exists and is in developer mode. DeveloperMode and ReceiverMode changes both
 * re-run that check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace Talon.StatusControls
{
    public partial class DefaultModeControl : SimpleButton, IStatusControl
    {
        private QuadaLor.Core.IProject _project;
        private QuadaLor.Core.IReceiverManager _receiverManager;
        /// <summary>
        /// This callback may be null, and OnClick then only performs the base click.
        /// </summary>
        private readonly Action _setDefaultModeCallback;
        private readonly bool _defaultModeActive = true;

        public DefaultModeControl(Action setDefaultMode)
        {
            InitializeComponent();
            // The button stays hidden until Initialize or NewData calls SetVisibility.
            Visible = false;
            _setDefaultModeCallback = setDefaultMode;
        }

        #region IStatusControl

        public string TooltipText
        {
            get { return "non default mode"; }
        }

        public void CloseOpenedControls()
        {
        }

        public void Initialize(QuadaLor.Core.IProject project, QuadaLor.Core.IReceiverManager receiverManager)
        {
            _project = project;
            _project.PropertyChangedEvent += Project_PropertyChangedEvent;
            _receiverManager = receiverManager;
            receiverManager.PropertyChangedEvent += ReceiverManager_PropertyChangedEvent;

            Text = @"Switch to default mode";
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

        #endregion

        private void SetVisibility()
        {
            // A null project, as before Initialize, keeps the button hidden.
            Visible = _project != null && _project.DeveloperMode;
        }

        private void CalculateInitialData()
        {
            // The width is the button's best fit for its current caption, so this must run after
            // Text is set.
            var size = CalcBestFit(CreateGraphics());
            Width = size.Width;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        protected override void OnClick(EventArgs e)
        {
            // The base click runs first, so Click handlers fire before the callback.
            base.OnClick(e);

            if (_setDefaultModeCallback != null)
            {
                _setDefaultModeCallback();
            }
        }

        private void Project_PropertyChangedEvent(string obj)
        {
            if (obj == nameof(QuadaLor.Core.IProject.DeveloperMode))
            {
                SetVisibility();
                Invalidate();
            }
        }

        private void ReceiverManager_PropertyChangedEvent(string obj)
        {
            // A ReceiverMode change re-runs the same DeveloperMode check, because visibility does
            // not depend on the receiver mode itself.
            if (obj == nameof(QuadaLor.Core.IReceiverManager.ReceiverMode))
            {
                SetVisibility();
                Invalidate();
            }
        }
    }
}
