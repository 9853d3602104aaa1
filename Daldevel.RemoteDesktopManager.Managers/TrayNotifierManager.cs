using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;
using Image = Daldevel.Drawing.Image;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class TrayNotifierManager
{
    /// <summary>
    /// Milliseconds the popup stays.
    /// </summary>
    private const uint DisplayTime = 5000;

    /// <summary>
    /// A popup with the title and text that closes by itself.
    /// </summary>
    public static void ShowStatusToolTip(string title, string text, Image image, bool isError)
    {
        UIService.Invoke(() =>
        {
            var box = new VBox(false, 6) { BorderWidth = 12 };
            box.PackStart(new Label(title), false, false, 0);
            box.PackStart(new Label(text), false, false, 0);

            var popup = new Window(WindowType.Popup);
            popup.Add(box);
            popup.ShowAll();

            GLib.Timeout.Add(DisplayTime, () =>
            {
                popup.Destroy();
                return false;
            });
        });
    }
}
