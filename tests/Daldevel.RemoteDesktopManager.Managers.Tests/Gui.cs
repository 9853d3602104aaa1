using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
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
        // The library maps GtkSharp's native library names when its module starts.
        RuntimeHelpers.RunModuleConstructor(typeof(UIService).Module.ModuleHandle);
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
    /// The label texts of the next popup window.
    /// </summary>
    public static Task<string> NextPopup()
    {
        return Poll(() =>
        {
            Window popup = Window.ListToplevels().FirstOrDefault(w => w.Type == WindowType.Popup && w.Visible);
            return popup == null ? null : string.Join("\n", Widgets(popup).OfType<Label>().Select(l => l.Text));
        });
    }

    public static T Run<T>(Func<T> func)
    {
        var done = new TaskCompletionSource<T>();
        GLib.Timeout.Add(0, () =>
        {
            done.SetResult(func());
            return false;
        });
        return done.Task.WaitAsync(Patience).Result;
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
