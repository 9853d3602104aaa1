using System.Windows.Forms;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;
using Image = Daldevel.Drawing.Image;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class UIManager
{
    /// <summary>
    /// A warning with three buttons of the given texts; closing the window answers Cancel.
    /// </summary>
    public static DialogResult ShowYesNoCancelMessage(Image image, string text, string yes, string no, string cancel)
    {
        // ButtonsType.None leaves only the three buttons added below, in that order; each carries
        // the response that the switch maps back.
        ResponseType response = UIService.RunMessageDialog(MessageType.Warning, ButtonsType.None, text, false, dialog =>
        {
            dialog.AddButton(yes, ResponseType.Yes);
            dialog.AddButton(no, ResponseType.No);
            dialog.AddButton(cancel, ResponseType.Cancel);
        });

        // Only Yes and No are matched; every other response, including one from no button, becomes
        // Cancel.
        switch (response)
        {
            case ResponseType.Yes:
                return DialogResult.Yes;
            case ResponseType.No:
                return DialogResult.No;
            default:
                return DialogResult.Cancel;
        }
    }
}
