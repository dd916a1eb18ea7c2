/*
 * Shows a centred title above a serial data viewer and acts as a setting component. The receiver
 * manager is passed in at construction and kept. LoadData hands the project, cast to ProjectInfo,
 * and that manager to the viewer. The loadComplete flag lets LoadData or the Load event, whichever
 * comes first, mark the control as loaded. CleanUp forwards to the viewer.
 */
using DevExpress.LookAndFeel;
using DevExpress.Mvvm;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using QuadaLor.Core;
using System;
using System.Windows.Forms;
using System.Windows;
using Talon.Properties;
using RaptorData;
using CommonControls;
using Talon.ViewModels;
using QuadaLor.Language;

namespace Talon.Controls
{
    public partial class SettingWithSerialDataResultControl : XtraUserControl, ISettingComponent
    {
        public SettingWithSerialDataResultControl(IReceiverManager receiverManager)
        {
            InitializeComponent();
            // An alpha of 0 makes the viewer's background fully transparent, so the red channel is
            // never visible.
            serialDataViewer1.BackColor = System.Drawing.Color.FromArgb(0, System.Drawing.Color.Red);
            serialDataViewer1.UseSkins = false;
            ReceiverManager = receiverManager;
            Helper.SetLabelStyle(labelControlTitle, fontSizeDelta: 1, true, true);
        }
        bool loadComplete = false;
        private readonly IReceiverManager ReceiverManager;
        public void CleanUp()
        {
            serialDataViewer1.CleanUp();
        }

        public void InvalidateControl()
        {
        }

        public void LoadData(IProject project)
        {
            loadComplete = true;
            // The cast throws InvalidCastException when the project passed in is not a
            // ProjectInfo.
            serialDataViewer1.LoadData((ProjectInfo)project, ReceiverManager);
            RefreshData();
        }

        public void RefreshData()
        {
        }
        private void SettingWithSerialDataResultControl_Load(object sender, EventArgs e)
        {
            if (!loadComplete)
            {
                loadComplete = true;
                RefreshData();
            }
        }
        private class ReceiverTypeInfo
        {
            public ReceiverTypeInfo(uint id, string name)
            {
                ID = id;
                Name = name;
            }
            public string Name { get; private set; }
            public uint ID { get; private set; }
        }
    }
}
