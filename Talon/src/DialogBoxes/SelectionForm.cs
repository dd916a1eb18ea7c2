/*
 * Shows a borderless pop-up list of choices as full-width check buttons stacked top-down in a
 * scrollable panel, optionally under bold group headings, and reports the identifier picked.
 * Callers add options with AddOptions or AddOptionsWithGroups; both build the buttons and then fit
 * the form's height to their summed heights, capped by the owner's height. Each button carries its
 * identifier in Tag. Checking one stores that identifier, raises SelectedEvent and sets
 * DialogResult to OK, but only after Load has enabled event handling.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Talon.DialogBoxes
{
    public class SelectionForm : XtraForm
    {
        public SelectionForm(string identifier)
        {
            InitializeComponent();
            Identifier = identifier;
        }

        /// <summary>
        /// Applied to each button as it is created; the TextAlignment setter also pushes a change
        /// onto buttons already added.
        /// </summary>
        private HorzAlignment _textAlignment = HorzAlignment.Near;

        public event EventHandler<string> SelectedEvent;

        /// <summary>
        /// Largest best-fit width and height seen across all added buttons; it only ever grows, and
        /// SetHeightAutomatically widens the form to its width.
        /// </summary>
        private Size maximumButtonSize = Size.Empty;

        public HorzAlignment TextAlignment
        {
            get { return _textAlignment; }
            set
            {
                if (_textAlignment != value)
                {
                    _textAlignment = value;
                    foreach (var ctrl in this.xtraScrollableControl1.Controls)
                    {
                        if (ctrl is CheckButtonControl btn)
                            btn.TextAlignment = _textAlignment;
                    }
                }
            }
        }

        public string SelectedItemIdentity
        {
            get { return clickedButtonValue; }
            // The identifier is stored even when no button matches. The first button whose Tag
            // equals it is checked and focused; before Load this does not raise SelectedEvent or
            // close the form, because EnableEvents is still false.
            set
            {
                clickedButtonValue = value;
                foreach (var ctrl in this.xtraScrollableControl1.Controls)
                {
                    if ((ctrl as Control).Tag as string == value)
                    {
                        (ctrl as CheckButton).Checked = true;
                        this.ActiveControl = ctrl as Control;
                        break;
                    }
                }
            }
        }

        public Action<object, CloseWithObjectEventArgs> CallbackWhenClosed;

        public object HandledObject;

        public string Identifier { get; }

        private string clickedButtonValue;
        /// <summary>
        /// Stays false until Load, so OptionChecked ignores Checked changes made while the form is
        /// being filled or preset.
        /// </summary>
        private bool EnableEvents;

        private IContainer components;
        private XtraScrollableControl xtraScrollableControl1;

        /// <summary>
        /// Each array gives the identifier at index 0 and the display text at index 1; the height
        /// is refitted once after all buttons are added.
        /// </summary>
        public void AddOptions(List<string[]> options)
        {
            foreach (var option in options)
            {
                AddOption(option[0], option[1], false);
            }
            SetHeightAutomatically();
        }

        /// <summary>
        /// Each key becomes a bold heading followed by its options, in the order the dictionary
        /// enumerates them.
        /// </summary>
        public void AddOptionsWithGroups(Dictionary<string, List<string[]>> optionsWithGroups)
        {
            foreach (var item in optionsWithGroups)
            {
                AddGroup(item.Key);
                foreach (var val in item.Value)
                {
                    AddOption(val[0], val[1], false);
                }
            }
            SetHeightAutomatically();
        }

        /// <summary>
        /// A null control is ignored; otherwise its size caps the form so the refit that follows
        /// cannot exceed it.
        /// </summary>
        public void AdjustSizeBasedOnControl(Control ctrl)
        {
            if (ctrl != null)
            {
                this.MaximumSize = ctrl.Size;
                this.SetHeightAutomatically();
            }
        }

        private void AddOption(string identifier, string text, bool adjustSize = false)
        {
            RadioGroupItem item = new RadioGroupItem(identifier, text);
            CheckButtonControl btn = new CheckButtonControl() { Text = text, Tag = identifier }; // tag is the identity element
            btn.Appearance.FontSizeDelta = 6;
            btn.TextAlignment = _textAlignment;
            btn.Padding = new Padding(6);

            var btnSize = btn.CalcBestFit(this.CreateGraphics());

            if (btnSize.Width > maximumButtonSize.Width)
                maximumButtonSize.Width = btnSize.Width;
            if (btnSize.Height > maximumButtonSize.Height)
                maximumButtonSize.Height = btnSize.Height;

            // Height is best-fit height plus vertical padding: a best-fit height of 30 with
            // padding 6 on each side gives 42. Top docking then stretches the button to the panel
            // width.
            btn.Size = new Size(Width - Padding.Horizontal - btn.Margin.Horizontal, btnSize.Height + btn.Padding.Vertical);
            btn.Dock = DockStyle.Top;
            xtraScrollableControl1.Controls.Add(btn);
            // Both events route to OptionChecked, which is why it skips the second notification
            // for the same selection.
            btn.Click += OptionChecked;
            btn.CheckedChanged += OptionChecked;
            // Top-docked controls nearer the front are laid out later, so bringing each new
            // control forward places it below the earlier ones and keeps the list in the order
            // added.
            btn.BringToFront();

            if (adjustSize)
            {
                Height = btn.Bottom + btn.Margin.Bottom;
            }
        }

        private void AddGroup(string group)
        {
            LabelControl lbl = new LabelControl();
            lbl.Text = group;
            lbl.Padding = new Padding(10, 3, 3, 3);
            lbl.Dock = DockStyle.Top;
            lbl.Appearance.FontStyleDelta = FontStyle.Bold;
            xtraScrollableControl1.Controls.Add(lbl);
            // Same front-of-order step as for buttons, so the heading sits above the options added
            // after it.
            lbl.BringToFront();
        }

        private void SetHeightAutomatically()
        {
            int maximumAvailableHeight = this.Owner == null ? int.MaxValue : this.Owner.Height;
            
            // set the width to the maximum found so far
            if (Width < maximumButtonSize.Width)
                Width = maximumButtonSize.Width;

            // fit to contents
            var cntrls = xtraScrollableControl1.Controls.OfType<CheckButtonControl>();
            var cntrlsLabels = xtraScrollableControl1.Controls.OfType<LabelControl>();
            // Example: three buttons of 42 and one heading of 20 give 146; with an owner 120 tall
            // the form becomes 120 and the panel scrolls the rest.
            int desiredHeight = cntrls.Sum(o => o.Height) + cntrlsLabels.Sum(o => o.Height);
            Height = Math.Min(maximumAvailableHeight, desiredHeight);
        }

        private void OptionChecked(object sender, EventArgs e)
        {

            if (!EnableEvents)
                return;

            var button = sender as CheckButtonControl;

            // NB this does not operate on a radio group. So for now we only pass the value back if this is checked
            // Click and CheckedChanged both arrive for one selection, so the second is skipped.
            if (button.Checked && !(DialogResult == DialogResult.OK && clickedButtonValue == button.Tag as string))
            {
                clickedButtonValue = button.Tag as string;
                SelectedEvent?.Invoke(this, clickedButtonValue);
                DialogResult = DialogResult.OK;
            }
        }

        private void SelectionForm_Load(object sender, EventArgs e)
        {
            EnableEvents = true;
        }

        private void SelectionForm_Click(object sender, EventArgs e)
        {
            // Clicking the form itself reports the identifier currently stored, which is null if
            // none was chosen or preset, and sets DialogResult to OK.
            SelectedEvent?.Invoke(this, clickedButtonValue);
            DialogResult = DialogResult.OK;
        }

        private void SelectionForm_Resize(object sender, EventArgs e)
        {
            SetHeightAutomatically();
        }

        private void SelectionForm_Deactivate(object sender, EventArgs e)
        {
        }

        private void SelectionForm_ParentChanged(object sender, EventArgs e)
        {
            SetHeightAutomatically();
        }

        private void SelectionForm_Shown(object sender, EventArgs e)
        {

            // if the desired height is greater than the Owner height, set the layout
            if (this.Owner != null)
            {
                // Only acts when the form came out taller than its owner: the height is clamped
                // and the scroll area is centred on the midpoint of the owner's width and height,
                // e.g. an 800 by 600 owner and a 442 by 600 area give location 179, 0.
                if (this.Owner.Height < this.Height)
                {
                    this.Height = Math.Min(this.Owner.Height, this.Height);
                    this.Location = new Point(this.Owner.Width / 2 - this.xtraScrollableControl1.Width / 2, this.Owner.Height / 2 - this.xtraScrollableControl1.Height / 2);
                }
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
            this.xtraScrollableControl1 = new XtraScrollableControl();
            this.SuspendLayout();
            // 
            // xtraScrollableControl1
            // 
            this.xtraScrollableControl1.AllowTouchScroll = true;
            this.xtraScrollableControl1.Appearance.BackColor = SystemColors.Control;
            this.xtraScrollableControl1.Appearance.Options.UseBackColor = true;
            this.xtraScrollableControl1.Dock = DockStyle.Fill;
            this.xtraScrollableControl1.Font = new Font("Tahoma", 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.xtraScrollableControl1.Location = new Point(0, 0);
            this.xtraScrollableControl1.Margin = new Padding(7, 4, 7, 4);
            this.xtraScrollableControl1.Name = "xtraScrollableControl1";
            this.xtraScrollableControl1.Size = new Size(442, 158);
            this.xtraScrollableControl1.TabIndex = 7;
            // 
            // SelectionForm
            // 
            this.Appearance.BackColor = Color.Transparent;
            this.Appearance.FontSizeDelta = 3;
            this.Appearance.Options.UseBackColor = true;
            this.Appearance.Options.UseFont = true;
            this.AutoScaleDimensions = new SizeF(11F, 24F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(442, 158);
            this.Controls.Add(this.xtraScrollableControl1);
            this.Font = new Font("Tahoma", 15F, FontStyle.Regular, GraphicsUnit.Point);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Margin = new Padding(7, 4, 7, 4);
            this.Name = "SelectionForm";
            this.Text = "SelectionForm";
            this.Deactivate += new EventHandler(this.SelectionForm_Deactivate);
            this.Load += new EventHandler(this.SelectionForm_Load);
            this.Shown += new EventHandler(this.SelectionForm_Shown);
            this.Click += new EventHandler(this.SelectionForm_Click);
            this.Resize += new EventHandler(this.SelectionForm_Resize);
            this.ParentChanged += new EventHandler(this.SelectionForm_ParentChanged);
            this.ResumeLayout(false);
        }
    }
}
