/*
 * Shows a speed symbol recoloured green or yellow from a rolling average of recent stack-usage
 * values, drawn only while a measurement runs. Initialize subscribes to project events, builds a
 * black-to-colour remap and calls CalculateInitialData, which sizes the control and clears the
 * buffer; NewData repeats that reset. ProjectStatus_ValueChangedEvent fills the ring buffer under
 * a lock and updates sum and average, and OnPaint reads the average to pick the colour.
 */
using DevExpress.XtraEditors;
using QuadaLor.Core;
using Talon.Properties;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Talon.StatusControls
{
	public partial class SystemLoadControl : XtraUserControl, IStatusControl
	{
		/// <summary>
		/// Capacity of the ring buffer the average is taken over.
		/// </summary>
		private const int NumberOfStacksToCheck = 20;

		/// <summary>
		/// Colour currently in the remap table (true is green), so the table is rebuilt only when
		/// the threshold result changes.
		/// </summary>
		private bool lastStateOk = true;

		private Image Symbol;

		private Point SymbolPosition = Point.Empty;

		private readonly string Title;

		private Point TitlePosition;

		/// <summary>
		/// Ring buffer where head is the next slot to write, tail advances once the buffer is full,
		/// and stackSum holds the sum of its contents.
		/// </summary>
		private readonly int[] StackValuesReceived;
		private int stackIndexTail = 0;
		private int stackIndexHead = 0;
		private readonly object stacksLock = new object();
		private float stacksAverage = 0;
		private int stackSum = 0;

		private bool arrayStatusOk = false;

		private IProject Project;
		private ColorMap[] colorMap;
		private ImageAttributes bitmapAttributes;

		public SystemLoadControl()
		{
			InitializeComponent();
			StackValuesReceived = new int[NumberOfStacksToCheck];
		}

		#region IStatusControl Members

		public string TooltipText => "System utilization";

		public void CloseOpenedControls()
		{
		}

		public void Initialize(IProject project, IReceiverManager receiverManager)
		{
			Project = project;
			Project.ProjectStatus.ValueChangedEvent += ProjectStatus_ValueChangedEvent;
			Project.ArrayStatusChanged += Project_ArrayStatusChanged;

			Symbol = Resources.Speed;

			// Black pixels of Symbol are drawn in NewColor, which OnPaint switches between green
			// and yellow.
			colorMap = new ColorMap[1];

			colorMap[0] = new ColorMap();
			colorMap[0].OldColor = Color.Black;
			colorMap[0].NewColor = Color.Green;

			bitmapAttributes = new ImageAttributes();
			bitmapAttributes.SetRemapTable(colorMap);

			CalculateInitialData();
		}

		private void Project_ArrayStatusChanged(int arrayIndex, ArrayStatusEnum obj)
		{
			arrayStatusOk = obj == ArrayStatusEnum.AllOk;
			Invalidate();
		}

		public void NewData()
		{
			CalculateInitialData();
		}

		public void RefreshData()
		{
		}

		#endregion IStatusControl Members

		private void CalculateInitialData()
		{
			int width;
			if (!String.IsNullOrEmpty(this.Title))
			{
				SizeF mSize = CreateGraphics().MeasureString(this.Title, this.Font);
				width = (int)(mSize.Width + Symbol.Width + 2);
				if (Width != width)
				{
					Width = width;
				}
				this.TitlePosition = new Point(1, (int)(Height / 2 - mSize.Height / 2));
				this.SymbolPosition = new Point((int)(TitlePosition.X + mSize.Width + 1), Height / 2 - 16);
			}
			else
			{
				this.TitlePosition = Point.Empty;
				// Example: a 32-pixel-wide symbol gives a width of 34, with the symbol at x 1 and
				// centred vertically assuming 32 pixels height.
				width = Symbol.Width + 2;
				if (Width != width)
				{
					Width = width;
				}
				this.SymbolPosition = new Point(1, Height / 2 - 16);
			}

			// Clearing the buffer keeps values from before NewData out of the average.
			stackIndexHead = stackIndexTail = 0;
			stackSum = 0;
			stacksAverage = 0;
			for (int i = 0; i < NumberOfStacksToCheck; i++)
			{
				StackValuesReceived[i] = 0;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The control stays blank until an average above zero exists and a measurement is
			// ongoing.
			if (stacksAverage > 0)
			{
				using (SolidBrush brush = new SolidBrush(ForeColor))
				{
					if (Project.ProjectStatus.MeasureOngoing)
					{

						Graphics g = e.Graphics;

						// An average of 2 or more draws green, anything lower draws yellow.
						var newColorOk = stacksAverage >=  2;
						if (newColorOk != lastStateOk)
						{
							colorMap[0].NewColor = newColorOk ? Color.Green : Color.Yellow;
							bitmapAttributes.SetRemapTable(colorMap);
							lastStateOk = newColorOk;
						}

						Rectangle destRect = new Rectangle(SymbolPosition, Symbol.Size);
						g.DrawImage(Symbol, destRect, 0, 0, destRect.Width, destRect.Height, GraphicsUnit.Pixel,
							bitmapAttributes);

					}
				}
			}
		}

		private void ProjectStatus_ValueChangedEvent(StatusValueTypeEnum valueType, int e)
		{
			if (valueType == StatusValueTypeEnum.MeasureStarted)
			{
				this.Invalidate();
			}
			else if (valueType == StatusValueTypeEnum.StacksUsed)
			{
				lock (stacksLock)
				{
					// Removing the overwritten value first keeps stackSum equal to the buffer's
					// sum, e.g. twenty 3s (60) then a 1 gives 58.
					stackSum -= StackValuesReceived[stackIndexHead];
					StackValuesReceived[stackIndexHead++] = e;
					stackIndexHead %= NumberOfStacksToCheck;
					stackSum += e;
					// Head reaching tail means the buffer is full, so tail moves on and the
					// average divides by all 20 slots.
					if (stackIndexTail == stackIndexHead)
					{
						stackIndexTail++;
						stackIndexTail %= NumberOfStacksToCheck;
						stacksAverage = stackSum / NumberOfStacksToCheck;
					}
					else
					{
						// Before the buffer fills, head equals the number stored, e.g. three
						// values summing 5 give 5/3 = 1 in integer division.
						stacksAverage = stackSum / stackIndexHead;
					}
					Invalidate();
				}
			}
		}
	}
}
