// Stand-in for WinForms' System.Windows.Forms.DialogResult, which .NET does not ship on Linux.
// Only this enum is used: UIManager answers with it and EventManager reads it.
namespace System.Windows.Forms
{
    public enum DialogResult
    {
        None,
        OK,
        Cancel,
        Abort,
        Retry,
        Ignore,
        Yes,
        No,
    }
}
