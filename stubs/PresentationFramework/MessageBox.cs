// Stand-in for WPF's System.Windows.MessageBox (PresentationFramework, not available under Mono):
// shows the text in a Windows Forms message box with an OK button.
namespace System.Windows
{
    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return (MessageBoxResult)System.Windows.Forms.MessageBox.Show(messageBoxText);
        }
    }
}
