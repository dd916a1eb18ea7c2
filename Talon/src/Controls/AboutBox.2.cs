/*
 * Shows the running program's version on the panel and opens the panel's link when it is clicked.
 * The version comes from the entry executable's file version resource, or else from the version of
 * MainForm's assembly, formatted as major.minor.build. CanClose always allows closing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Talon;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using Talon.Properties;

namespace Talon.Controls
{
	public partial class AboutBox : XtraUserControl, IApplicationMenuControl
	{
		public AboutBox()
		{
			InitializeComponent();

			var assemblyName = typeof(MainForm).Assembly.GetName();

			// Check the if the version string could be read from the file resource.
			string executablePath = Assembly.GetEntryAssembly().Location;

			FileVersionInfo versionInfo = null;
			// If the path does not exist, versionInfo stays null and the assembly version is used
			// instead.
			if (File.Exists(executablePath))
			{
				versionInfo = FileVersionInfo.GetVersionInfo(executablePath);
			}

			// For example, file version 3.4.7 gives "<Version_Text> 3.04.07"; D2 pads to two
			// digits but never truncates, so 12 stays 12.
			string aboutVersionText = versionInfo != null
				? (string.Format("{0} {1}.{2:D2}.{3:D2}", QuadaLor.Language.Resources.Version_Text, versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart))
				: (string.Format("{0} {1}.{2:D2}.{3:D2}", QuadaLor.Language.Resources.Version_Text, assemblyName.Version.Major, assemblyName.Version.Minor, assemblyName.Version.Build));
			labelControlVersion.Text = aboutVersionText;
		}

		private void HyperlinkLabelControlInternetPage_HyperlinkClick(object sender, HyperlinkClickEventArgs e)
		{
			// Any failure to launch the link is swallowed, so the click then does nothing.
			try
			{
				Process.Start(new ProcessStartInfo(e.Link) { UseShellExecute = true });
			}
			catch (Exception)
			{
			}
		}

		private void AboutBox_Load(object sender, EventArgs e)
		{
			
		}

		/// <summary>
		/// Returns true with a null message, so this panel never blocks closing.
		/// </summary>
		public bool CanClose(out string message)
		{
			message = null;
			return true;
		}
	}
}
