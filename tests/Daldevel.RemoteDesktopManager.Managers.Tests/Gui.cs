using Daldevel.RemoteDesktopManager.Kernel;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers.Tests;

/// <summary>
/// Answers the library's GTK windows from the GTK thread, as a user would.
/// </summary>
internal static class Gui
{
    private const int PollInterval = 50;
    private static readonly TimeSpan Patience = TimeSpan.FromSeconds(10);

    static Gui()
    {
        // Starts the library's GTK thread, which runs what is scheduled here.
        UIService.Invoke(() => { });
    }

    /// <summary>
    /// Answers the next dialog with the response, typing text into its field first, and gives the
    /// dialog's message; faults when no dialog shows in time.
    /// </summary>
    public static Task<string> Answer(ResponseType response, string text = null)
    {
        return Poll(() =>
        {
            var dialog = Window.ListToplevels().OfType<MessageDialog>().FirstOrDefault(d => d.Visible);
            if (dialog == null)
            {
                return null;
            }

            if (text != null)
            {
                Widgets(dialog).OfType<Entry>().Single().Text = text;
            }

            string message = dialog.Text;
            dialog.Respond(response);
            return message;
        });
    }

    /// <summary>
    /// The label texts of the popup windows showing now.
    /// </summary>
    public static string[] Popups()
    {
        return Run(() => PopupTexts().ToArray());
    }

    /// <summary>
    /// The label texts of the first popup window whose text holds the given text.
    /// </summary>
    public static Task<string> Popup(string text)
    {
        return Poll(() => PopupTexts().FirstOrDefault(t => t.Contains(text)));
    }

    public static T Run<T>(Func<T> func)
    {
        return UIService.Invoke(func);
    }

    /// <summary>
    /// Runs the call that must show no dialog, failing instead of waiting for ever when it does.
    /// </summary>
    public static T WithoutDialog<T>(Func<T> call)
    {
        Task<T> task = Task.Run(call);
        if (!task.Wait(TimeSpan.FromSeconds(5)))
        {
            throw new TimeoutException("The call is waiting for a dialog.");
        }

        return task.Result;
    }

    private static Task<string> Poll(Func<string> find)
    {
        var found = new TaskCompletionSource<string>();
        DateTime deadline = DateTime.Now + Patience;

        GLib.Timeout.Add(PollInterval, () =>
        {
            string result = find();
            if (result != null)
            {
                found.SetResult(result);
                return false;
            }

            if (DateTime.Now < deadline)
            {
                return true;
            }

            found.SetException(new TimeoutException("No window showed."));
            return false;
        });

        return found.Task;
    }

    private static IEnumerable<string> PopupTexts()
    {
        return Window.ListToplevels().Where(w => w.Type == WindowType.Popup && w.Visible)
            .Select(w => string.Join("\n", Widgets(w).OfType<Label>().Select(l => l.Text)));
    }

    private static IEnumerable<Widget> Widgets(Container container)
    {
        foreach (Widget child in container.Children)
        {
            yield return child;

            if (child is Container inner)
            {
                foreach (Widget widget in Widgets(inner))
                {
                    yield return widget;
                }
            }
        }
    }
}
