/*
 * Shows total processor utility as a small painted status item. Initialize sizes the control,
 * opens a processor counter and starts a one-second timer. Each tick reads the counter, clamps the
 * reading to 100, rewrites the caption, may raise a one-shot threshold event and requests a
 * repaint. OnPaint draws a yellow or red disc behind the caption when the last reading is high.
 * Width and caption position are computed only by Initialize and NewData, not on each tick.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Timer = System.Timers.Timer;

namespace Talon.StatusControls
{
    public partial class ComputerUtilizationControl : XtraUserControl, IStatusControl
    {
        /// <summary>
        /// Initial caption used for the first size measurement; each tick replaces it with a
        /// two-line CPU caption.
        /// </summary>
        private string Title = @"100%";
        private Point TitlePosition = Point.Empty;
        private Timer timer;
        private PerformanceCounter cpuCounter;

        public bool Enable { get; set; } = true;

        public event EventHandler<int> CpuUtilizationThresholdReached;

        /// <summary>
        /// A positive value arms the threshold event. The tick handler sets it to 0 after firing,
        /// so the event is raised at most once until a caller sets a positive value again.
        /// </summary>
        public int CpuUtilizationThreshold = 80;


        float _currentCpuUtilization;

        public ComputerUtilizationControl()
        {
            InitializeComponent();
        }

        #region IStatusControl

        public string TooltipText
        {
            get { return string.Empty; }
        }

        public void CloseOpenedControls()
        {
        }

        public void Initialize(QuadaLor.Core.IProject project, QuadaLor.Core.IReceiverManager receiverManager)
        {
            CalculateInitialData();
            
            cpuCounter = new PerformanceCounter("Processor Information", "% Processor Utility", "_Total");
            timer = new Timer(1000);
            timer.Elapsed += Timer_Elapsed;
            timer.Start();
        }

        #endregion

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // The first NextValue call on a new counter returns 0, so the first tick shows 0%.
            _currentCpuUtilization = cpuCounter.NextValue();
            if (_currentCpuUtilization > 100)
            {
                _currentCpuUtilization = 100;
            }

            // N0 rounds for display, so a reading of 92.7 shows as 93%. The event below is passed
            // the truncated value, 92.
            Title = string.Format("CPU:\n{0:N0}%", _currentCpuUtilization);
          
            if (CpuUtilizationThreshold > 0 && CpuUtilizationThresholdReached != null)
            {
                if (_currentCpuUtilization > CpuUtilizationThreshold)
                {
                    // The threshold is cleared before the event is raised. With a threshold of 80
                    // and a reading of 92.7, it drops to 0 and handlers receive 92.
                    CpuUtilizationThreshold = 0;
                    CpuUtilizationThresholdReached(this, (int) _currentCpuUtilization);
                }
            }

            Invalidate();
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
            if (!string.IsNullOrEmpty(Title))
            {
                var size = CreateGraphics().MeasureString(Title, Font);
                // The width is the measured caption width plus 2, truncated, so a measured 30.4
                // gives 32.
                var newWidth = (int) (size.Width + 2);
                if (Width != newWidth)
                {
                    Width = newWidth;
                }

                // Height / 2 is integer division. A height of 18 and a text height of 13 give 9 -
                // 6.5 = 2.5, which truncates to y = 2.
                TitlePosition = new Point(1, (int) (Height / 2 - size.Height / 2));
            }
            else
            {
                TitlePosition = Point.Empty;
                const int newWidth = 2;
                if (Width != newWidth)
                {
                    Width = newWidth;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (Enable == false)
            {
                return;
            }

            // Readings above 70 get a yellow disc and readings above 85 a red one. The disc is
            // inset 4 pixels on each side, so a 19x18 control gets an 11x10 ellipse.
            if (_currentCpuUtilization > 70)
            {
                Brush fill = Brushes.Yellow;
                if (_currentCpuUtilization > 85)
                {
                    fill = Brushes.Red;
                }

                Rectangle newRectangle = this.ClientRectangle;
                newRectangle.Inflate(-4, -4);
                e.Graphics.FillEllipse(fill, newRectangle);
            }


            using (var brush = new SolidBrush(ForeColor))
            {
                if (!string.IsNullOrEmpty(Title))
                {
                    e.Graphics.DrawString(Title, Font, brush, TitlePosition);
                }
            }
        }

        private void DirectionIndicatorControl_Click(object sender, EventArgs e)
        {
        }
    }
}
