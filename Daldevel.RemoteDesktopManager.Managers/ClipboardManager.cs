using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class ClipboardManager
{
    public static void Copy(string text)
    {
        // The clipboard is set on the GTK thread, and null is stored as empty text.
        UIService.Invoke(() => Clipboard.Get(Gdk.Atom.Intern("CLIPBOARD", false)).Text = text ?? string.Empty);
    }
}
