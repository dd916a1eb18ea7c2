/*
 * Hosts one caller-supplied control in a fill-docked center panel under a top caption bar that
 * holds a title label and accept and abort buttons. A caller adds content with AddControl, then
 * ShowInParent puts this container into the parent of an existing control, on top of it. Either
 * button raises OnClosing with the object stored in Tag and the button's DialogResult, and removes
 * the container from its parent unless a handler sets Cancel.
 */
using System;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;

namespace Talon.Controls
{
	public partial class ContainerControlWithConfirmCancel : DevExpress.XtraEditors.XtraUserControl
	{
		public enum BackOptionEnum
		{
			None,
			WithBackButton,
			OkCancel
		}

		public event Action<object, CloseWithObjectEventArgs>? OnClosing;

		/// <summary>
		/// Starts as WithBackButton, so the caption bar is visible until another option is set.
		/// </summary>
		private BackOptionEnum _backOption = BackOptionEnum.WithBackButton;

		public ContainerControlWithConfirmCancel()
		{
			this.InitializeComponent();
		}

		public BackOptionEnum BackOption
		{
			get
			{
				return _backOption;
			}
			set
			{
				// Visibility changes only when the value differs; None and OkCancel both hide the
				// caption panel, and the buttons with it.
				if (_backOption != value)
				{
					_backOption = value;
					switch (_backOption)
					{
						case BackOptionEnum.None:
							panelControlCaption.Visible = false;
							break;
						case BackOptionEnum.OkCancel:
							panelControlCaption.Visible = false;
							break;
						case BackOptionEnum.WithBackButton:
							panelControlCaption.Visible = true;
							break;
					}
				}
			}
		}

		public string Title
		{
			get
			{
				return labelControlSettingsCaption.Text;
			}
			set
			{
				labelControlSettingsCaption.Text = value;
			}
		}

		#region Public
		public void AddControl(Control ctrl, object? handledObject = null)
		{
			// Bringing the fill-docked control to the front makes it dock after the top caption,
			// so it takes only the space left below the caption instead of lying under it.
			ctrl.Dock = DockStyle.Fill;
			this.Tag = handledObject;
			panelControlCenter.Controls.Add(ctrl);
			ctrl.BringToFront();
		}

		public Control GetControl()
		{
			// Index 0 is the front-most child; with nothing added it is the caption panel.
			return panelControlCenter.Controls[0];
		}
		#endregion

		public void ShowInParent(Control childControl, string title, bool spanAllColumnsIfTable = true, int rowSpan = 1)
		{
			var parent = childControl.Parent;
			this.Dock = DockStyle.Fill;
			this.labelControlSettingsCaption.Text = title;

			Helper.SetLabelStyle(labelControlSettingsCaption, 2, true, true);

			if (parent != null)
			{
				// In a TablePanel the container takes the child's row from column 0 and by default
				// spans every column, covering the child; a row of -1 (child not placed) becomes
				// 0.
				if (parent is TablePanel table)
				{
					int column = 0;
					int row = table.GetRow(childControl);
					if(row < 0) 
					{
						row = 0;
					}
					table.SetColumn(this, column);
					table.SetRow(this, row);
					if(rowSpan > 1) 
					{
						table.SetRowSpan(this, rowSpan);
					}
					if(spanAllColumnsIfTable)
					{
						table.SetColumnSpan(this, table.Columns.Count - column);
					}
					parent.Controls.Add(this);
				}
				else
				{
					parent.Controls.Add(this);
				}
			}
			// Runs even when the child has no parent, in which case the container is never added.
			BringToFront();
		}

		#region Events
		private void SimpleButtonAbort_Click(object sender, EventArgs e)
		{
			if (Parent != null)
			{
				CloseWithObjectEventArgs eventArgs = new ()
				{
					HandledObject = this.Tag,
					Result = ((DevExpress.XtraEditors.SimpleButton)sender).DialogResult
				};

				OnClosing?.Invoke(this, eventArgs);
	
				// Parent is checked again because an OnClosing handler may already have removed
				// this container.
				if (!eventArgs.Cancel && Parent != null)
				{
					Parent.Controls.Remove(this);
				}
			}
		}

		private void SimpleButtonAccept_Click(object sender, EventArgs e)
		{
			if (Parent != null)
			{
				CloseWithObjectEventArgs eventArgs = new ()
				{
					HandledObject = this.Tag,
					Result = ((DevExpress.XtraEditors.SimpleButton)sender).DialogResult
				};

				OnClosing?.Invoke(this, eventArgs);

				if (!eventArgs.Cancel && Parent != null)
				{
					Parent.Controls.Remove(this);
				}
			}
		}
		#endregion
	}



}
