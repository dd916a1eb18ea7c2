// Stand-in for WPF's System.Windows.MessageBox (PresentationFramework, which Mono does not ship),
// as far as Talon uses it: Show(text). It shows the text in a Windows Forms message box.
namespace System.Windows
{
    /// <summary>
    /// Which button closed the message box.
    /// </summary>
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7
    }

    /// <summary>
    /// Shows a message box.
    /// </summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return (MessageBoxResult)System.Windows.Forms.MessageBox.Show(messageBoxText);
        }
    }
}
