/*
 * Shows the machine's total CPU utilization as a small status item that redraws once a second.
 * Initialize sizes the control from the current title text, creates a performance counter for
 * total processor utility and starts a one-second timer. Each timer tick samples the counter,
 * rebuilds the title, may raise the threshold event and invalidates the control. OnPaint then
 * draws a warning circle and the text from those shared fields. Initialize must run before any
 * sample is taken, because the timer and counter are created only there.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using QuadaLor.Core;

using Talon.Properties;
using DevExpress.XtraEditors;

namespace Talon.StatusControls
{
    public partial class ComputerUtilizationControl : XtraUserControl, IStatusControl
    {
        /// <summary>
        /// Latest sample, clamped to at most 100; OnPaint compares it with 70 and 85 to pick the
        /// warning colour.
        /// </summary>
        float _currentCpuUtilization = 0;

        public bool Enable { get; set; } = true;

        /// <summary>
        /// Percent above which CpuUtilizationThresholdReached is raised. The tick handler sets it
        /// to 0 after firing, which turns the check off, so the event fires once unless a caller
        /// sets a new positive value.
        /// </summary>
        public int CpuUtilizationThreshold = 80;

        /// <summary>
        /// Initial text, measured by CalculateInitialData during Initialize to size the control
        /// before any sample exists.
        /// </summary>
        string _title = "100%";

        Point _titlePosition;

        System.Timers.Timer timer;
        System.Diagnostics.PerformanceCounter? cpuCounter;

        /// <summary>
        /// To be used to indicate and act when the cpu utilization has crossed a threshold for the first time. The utilized value is returned by the event
        /// </summary>
        public event EventHandler<int>? CpuUtilizationThresholdReached;

        public ComputerUtilizationControl()
        {
            InitializeComponent();
        }

        public string TooltipText { get { return ""; } }

        public void CloseOpenedControls()
        {
            
        }

        public void Initialize(IProject project, IReceiverManager receiverManager)
        {
            // Any exception here, such as the counter being unavailable, is caught and ignored,
            // and in that case no timer is started.
            try
            { 
                CalculateInitialData();
                cpuCounter = new System.Diagnostics.PerformanceCounter("Processor Information", "% Processor Utility", "_Total");
                this.timer = new System.Timers.Timer(1000);
                this.timer.Elapsed += Timer_Elapsed;
                this.timer.Start();
            }
            catch
            {}
        }

        private void Timer_Elapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            try
            { 
                _currentCpuUtilization = this.cpuCounter.NextValue();

                // Readings above 100 are clamped so the title and the colour checks stay within 0
                // to 100.
                if (_currentCpuUtilization > 100)
                { 
                    _currentCpuUtilization = 100;
                }

                // N0 rounds to a whole number, e.g. a sample of 42.6 gives a title of CPU: over
                // 43%.
                _title = $"CPU:\n{_currentCpuUtilization:N0}%";

                // Fires only with a positive threshold, at least one subscriber and a strictly
                // greater reading. For example, threshold 80 and a sample of 83.4 set the
                // threshold to 0 first and then pass 83.
                if (this.CpuUtilizationThreshold > 0 && this.CpuUtilizationThresholdReached != null && _currentCpuUtilization > CpuUtilizationThreshold)
                {
                    CpuUtilizationThreshold = 0;
                    this.CpuUtilizationThresholdReached(this, (int)_currentCpuUtilization);
                }

                Invalidate();
            }
            catch
            { }
        }
        
        public void NewData()
        {
            CalculateInitialData();
        }


        public void RefreshData()
        {
            
        }

        private void CalculateInitialData()
        {
            if (!string.IsNullOrEmpty(_title))
            {
                // Width is the measured text width plus 2 pixels, e.g. 40.3 becomes 42. The title
                // is centred vertically, e.g. height 18 and text height 13 give y = (int)(9 - 6.5)
                // = 2.
                var fontSize = this.CreateGraphics().MeasureString(_title, this.Font);
                int width = (int)(fontSize.Width + 2);

                if (Width != width)
                {
                    Width = width;
                }

                _titlePosition = new Point(1, (int)((Height / 2) - (fontSize.Height / 2)));
            }
            else
            {
                _titlePosition = Point.Empty;

                int width = 2;

                if (Width != width)
                {
                    Width = width;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // When Enable is false nothing is drawn.
            if(this.Enable)
            { 

                // Above 70 percent a yellow ellipse is filled, and above 85 a red one, inside the
                // client area shrunk by 4 pixels per side; for example, 19 by 18 becomes 11 by 10.
                // The text is drawn over it.
                if (_currentCpuUtilization > 70f)
                {
                    var indicationBrush = Brushes.Yellow;

                    if (_currentCpuUtilization > 85f)
                    {
                        indicationBrush = Brushes.Red;
                    }

                    var rectangle = ClientRectangle;
                    rectangle.Inflate(-4, -4);

                    e.Graphics.FillEllipse(indicationBrush, rectangle);
                }

                using (var brush = new SolidBrush(this.ForeColor))
                {
                    if (!string.IsNullOrEmpty(_title))
                    {
                        e.Graphics.DrawString(_title, this.Font, brush, _titlePosition);
                    }
                }
            }
        }

        private void DirectionIndicatorControl_Click(object sender, EventArgs e)
        {
        }
    }
}
