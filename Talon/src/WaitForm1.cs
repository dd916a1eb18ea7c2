/*
 * Wait form that passes caption and description updates both to the base form and to its progress
 * panel, whose height adapts to the text.
 */
using System;
using DevExpress.XtraWaitForm;

namespace Talon;

public partial class WaitForm1 : WaitForm
{
    public WaitForm1()
    {
        InitializeComponent();
        this.progressPanel1.AutoHeight = true;
    }

    public override void SetCaption(string caption)
    {
        base.SetCaption(caption);
        this.progressPanel1.Caption = caption;
    }

    public override void SetDescription(string description)
    {
        base.SetDescription(description);
        this.progressPanel1.Description = description;
    }

    public override void ProcessCommand(Enum cmd, object arg)
    {
        base.ProcessCommand(cmd, arg);
    }
}
