/*
 * Gathers diagnostic files as soon as the form loads, into a TalonDebug folder under My Documents.
 * It then zips them to TalonDebug.zip beside that folder, puts the zip on the clipboard as a file
 * drop and reports the outcome. The work runs as a numbered step loop on a thread-pool task, and
 * the Close button stays disabled until it ends. Status text reaches the label through
 * SetControlText. The task returns a ResultStatus: its ReturnValue holds the zip path, and its
 * Error text and level drive the closing message box.
 */
using QuadaLor.Core;
using QuadaLor.Ethernet;
using ReceiverManager;
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Talon.DialogBoxes
{
    public partial class CollectDebugDataForm : Form
    {
        public CollectDebugDataForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Called from the collection task, where setting the label directly would be a
        /// cross-thread call. BeginInvoke queues the update without waiting, and the queued call
        /// then takes the else branch on the UI thread.
        /// </summary>
        private void SetControlText(Control ctrl, string text)
        {
            if (ctrl.InvokeRequired)
                ctrl.BeginInvoke((Action)(() => SetControlText(ctrl, text)));
            else
                ctrl.Text = text;
        }

        /// <summary>
        /// Returns false instead of throwing when the file can't be created or written. The step
        /// that calls it ignores the result, so a failed write doesn't stop collection.
        /// </summary>
        static bool WriteToFile(string fileName, string data)
        {
            try
            {
                StreamWriter sw = new StreamWriter(fileName);
                sw.WriteLine(data);
                sw.Close();
            }
            catch
            {
                return false;
            }
            return true;
        }

        private void SimpleButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// An exception thrown inside the task surfaces at the await and lands in the catch below.
        /// The finally re-enables Close on every path.
        /// </summary>
        private async void CollectDebugDataForm_Load(object sender, EventArgs e)
        {
            try
            {
                var statusText = labelControlCollectStatus;
                statusText.Text = "Collecting log data...";
                simpleButtonClose.Enabled = false;

                // The work folder and the zip sit at fixed places in My Documents, so each run
                // replaces the previous run's files.
                string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TalonDebug");
                string lastError = null;

                var collectTask = Task.Run(() =>
                {
                    string zipFileName = null;
                    var resultStatus = new ResultStatus<object>();
                    int state = 0;

                    // Each case is one step, and state advances by one after every case. Once
                    // lastError is set the steps left are skipped for the final one, which ends the
                    // loop by making state negative, so adding a step means renumbering the cases
                    // after it.
                    while (state >= 0)
                    {
                        switch (string.IsNullOrEmpty(lastError) ? state : -1)
                        {
                            // Empty and/or create folder to collect debug files in
                            case 0:
                                // Only top-level files are deleted. Subfolders left from an
                                // earlier run stay, and CreateFromDirectory zips the whole tree.
                                if (!Directory.Exists(folder))
                                    Directory.CreateDirectory(folder);
                                else
                                {
                                    DirectoryInfo di = new DirectoryInfo(folder);
                                    foreach (FileInfo file in di.EnumerateFiles())
                                        file.Delete();
                                }
                                break;

                            // Retrieve log file
                            case 1:
                                // A failure here is reported through lastError. That skips every
                                // later step, including log deletion, for the final one.
                                Logger.GetLastLogFile(folder, out lastError);
                                break;

                            // Retrieve logged GPS data
                            case 2:
                                SetControlText(statusText, "Collecting positioning data...");

                                // Get last GPS info
                                string posTextRover = GpsManager.GetLoggedIncomingNmea(true);
                                // The rover text comes first and the other log is appended to it.
                                // The file is written only when the combined text isn't empty.
                                string posTextRaptor = GpsManager.GetLoggedIncomingNmea(false);
                                posTextRover += posTextRaptor;
                                if (!string.IsNullOrEmpty(posTextRover))
                                    WriteToFile(Path.Combine(folder, "GpsLog.log"), posTextRover);

                                break;

                            // Retrieve wheels and channel configurations
                            case 3:
                                string path = Path.Combine(Constants.FolderForWheelConfigurations, "wheels.cnf");
                                string newFilePath;
                                if (File.Exists(path))
                                {
                                    newFilePath = Path.Combine(folder, Path.GetFileName(path));
                                    // File.Copy without overwrite relies on step 0 having emptied
                                    // the folder.
                                    File.Copy(path, newFilePath);
                                }

                                // Every top-level file in the channel configuration folder is
                                // copied under its own name. The folder is missing until a
                                // configuration is saved.
                                path = Path.Combine(Constants.FolderForChannelConfigurations);
                                DirectoryInfo di2 = new DirectoryInfo(path);
                                if (di2.Exists)
                                {
                                    foreach (FileInfo fileInfo in di2.EnumerateFiles())
                                    {
                                        newFilePath = Path.Combine(folder, fileInfo.Name);
                                        fileInfo.CopyTo(newFilePath);
                                    }
                                }
                                break;

                            // Create zip file with collected data
                            case 4:
                                SetControlText(statusText, "Creating file with collected data...");
                                // Any earlier zip is deleted first because CreateFromDirectory
                                // throws when the target file exists.
                                zipFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TalonDebug.zip");
                                if (File.Exists(zipFileName))
                                    File.Delete(zipFileName);

                                // If no log, NMEA or configuration file was found, the folder is
                                // empty and no zip is made. ReturnValue then stays null, which
                                // step 5 turns into an error.
                                if (Directory.GetFiles(folder).Length != 0)
                                {
                                    ZipFile.CreateFromDirectory(folder, zipFileName);
                                    resultStatus.ReturnValue = zipFileName;
                                }
                                break;

                            case 5:
                                // The success text also goes through SetError, but with the
                                // NoError code instead of GenericError.
                                if (resultStatus.ReturnValue == null)
                                    resultStatus.SetError(ErrorCodesCommonEnum.GenericError, "Debug data NOT collected. No files found to collect data for!");
                                else
                                    resultStatus.SetError(ErrorCodesCommonEnum.NoError, "Debug data collected successfully and saved in file " + zipFileName +
                                      ".\nThe zip file containing data is copied, so it can be pasted into a mail or onto a thumbdrive!");
                                break;

                            // All done, remove log files
                            case 6:
                                // Reached whenever lastError stayed empty, even if step 4 made no
                                // zip.
                                Logger.DeleteLogFiles();
                                break;

                            default:
                                // With steps 0 to 6, a clean run reaches this case at state 7. If
                                // step 1 fails, the loop arrives here at state 2 with lastError
                                // set, and that error replaces any earlier result message.
                                if (!string.IsNullOrEmpty(lastError))
                                    resultStatus.SetError(ErrorCodesCommonEnum.GenericError, "Debug data NOT collected. Error:" + lastError);
                                SetControlText(statusText, $"Finished{(string.IsNullOrEmpty(lastError) ? "" : $" with error {lastError}")}");
                                state = -1;
                                break;
                        }

                        if (state >= 0)    // Only increment if not set forced stop with < 0
                            state++;
                    }

                    return resultStatus;
                });

                // Awaiting in the Load handler resumes on the UI thread, which the clipboard and
                // message box calls below need.
                await collectTask;
                // ReturnValue is either the zip path or null, so the clipboard is set only when a
                // zip was written.
                var fileName = (string)collectTask.Result.ReturnValue;

                // Copy file name onto clipboard
                if (!string.IsNullOrEmpty(fileName))
                    Clipboard.SetFileDropList(new StringCollection { fileName });

                if (!string.IsNullOrEmpty(collectTask.Result.Error))
                {
                    // The icon is Information unless the result is flagged. IsError is checked
                    // last, so it wins when both flags are set.
                    var ico = MessageBoxIcon.Information;
                    if (collectTask.Result.IsWarning)
                        ico = MessageBoxIcon.Warning;
                    if (collectTask.Result.IsError)
                        ico = MessageBoxIcon.Error;

                    MessageBox.Show(collectTask.Result.Error, "Debug data collection", MessageBoxButtons.OK, ico);
                }

                simpleButtonClose.Enabled = true;

                return;
            }
            catch (Exception exception)
            {
                MessageBox.Show("Could not collect debug data!. Error:" + exception.Message, "Collection failed");
            }
            finally
            {
                simpleButtonClose.Enabled = true;
            }
        }
    }
}
