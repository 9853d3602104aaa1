using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Action = System.Action;

namespace Daldevel.RemoteDesktopManager.Kernel;

/// <summary>
/// The library's dialogs, shown with GTK. GTK starts on first use on a thread of its own; a call
/// from any other thread, a timer's among them, runs there and waits for the answer.
/// </summary>
public static class UIService
{
    private static readonly object gtkLock = new();
    private static Thread gtkThread;

    public static void ShowMessage(string text)
    {
        RunMessageDialog(MessageType.Info, ButtonsType.Ok, text);
    }

    public static void ShowErrorMessage(string text)
    {
        RunMessageDialog(MessageType.Error, ButtonsType.Ok, text);
    }

    /// <summary>
    /// With useMarkup the text is Pango markup.
    /// </summary>
    public static void ShowWarningMessage(string text, bool useMarkup)
    {
        RunMessageDialog(MessageType.Warning, ButtonsType.Ok, text, useMarkup);
    }

    /// <summary>
    /// Shows the text in a wait window while the action runs on the calling thread, and returns when
    /// the action has ended.
    /// </summary>
    public static void ShowWaitProgress(string text, Action action)
    {
        Window window = Invoke(() =>
        {
            var waitWindow = new Window(WindowType.Toplevel) { Title = ApplicationService.ApplicationName, Modal = true, BorderWidth = 24 };
            waitWindow.Add(new Label(text));
            waitWindow.ShowAll();
            return waitWindow;
        });

        try
        {
            action();
        }
        finally
        {
            Invoke(() => window.Destroy());
        }
    }

    public static void ShowWaitingForPortKnock()
    {
        ShowWaitProgress(MsgResources.WaitingForPortKnock, PortKnockManager.WaitForKnocks);
    }

    /// <summary>
    /// Shows the prompt message; when a pass code is set it asks for it, and only the right one
    /// answers true. Cancel answers false.
    /// </summary>
    public static bool PromptBeforeConnectionMessage(ConnectionEvents events)
    {
        bool hasPassCode = !string.IsNullOrEmpty(events.BeforeConnectionPassCode);
        string answer = Prompt(events.BeforeConnectionPromptMessage, hasPassCode, false);

        return answer != null && (!hasPassCode || answer == events.BeforeConnectionPassCode);
    }

    /// <summary>
    /// Shows the prompt message with a text field under the input-dialog mode; OK gives the typed
    /// value, Cancel a canceled result.
    /// </summary>
    public static IBeforeConnectionPromptResult PromptBeforeConnectionMessageWithVariable(ConnectionEvents events, EventMessagePromptMode mode)
    {
        string answer = Prompt(events.BeforeConnectionPromptMessage, mode == EventMessagePromptMode.InputDialog, true);

        return new BeforeConnectionPromptResult { Canceled = answer == null, Variable = answer };
    }

    /// <summary>
    /// Runs a modal message dialog and answers its response; closing the window answers
    /// DeleteEvent. prepare adds buttons or fields before it shows.
    /// </summary>
    internal static ResponseType RunMessageDialog(MessageType type, ButtonsType buttons, string text, bool useMarkup = false, Action<MessageDialog> prepare = null)
    {
        return Invoke(() =>
        {
            var dialog = new MessageDialog(null, DialogFlags.Modal, type, buttons, useMarkup, "{0}", text ?? string.Empty) { Title = ApplicationService.ApplicationName };
            prepare?.Invoke(dialog);

            var response = (ResponseType)dialog.Run();
            dialog.Destroy();
            return response;
        });
    }

    internal static void Invoke(Action action)
    {
        Invoke(() =>
        {
            action();
            return true;
        });
    }

    internal static T Invoke<T>(Func<T> func)
    {
        StartGtk();

        if (Thread.CurrentThread == gtkThread)
        {
            return func();
        }

        T result = default;
        ExceptionDispatchInfo error = null;
        using var done = new ManualResetEventSlim();

        Application.Invoke((sender, args) =>
        {
            try
            {
                result = func();
            }
            catch (Exception ex)
            {
                error = ExceptionDispatchInfo.Capture(ex);
            }
            finally
            {
                done.Set();
            }
        });

        done.Wait();
        error?.Throw();
        return result;
    }

    /// <summary>
    /// Asks with OK and Cancel, and a text field when withEntry, hidden unless visible. Null when
    /// canceled, else the typed text.
    /// </summary>
    private static string Prompt(string message, bool withEntry, bool visible)
    {
        string typed = string.Empty;

        ResponseType response = RunMessageDialog(MessageType.Question, ButtonsType.OkCancel, message, false, dialog =>
        {
            if (!withEntry)
            {
                return;
            }

            var entry = new Entry { Visibility = visible, ActivatesDefault = true };
            dialog.ContentArea.PackEnd(entry, false, false, 0);
            entry.Show();
            dialog.DefaultResponse = ResponseType.Ok;
            dialog.Response += (sender, args) => typed = entry.Text;
        });

        return response == ResponseType.Ok ? typed : null;
    }

    private static void StartGtk()
    {
        lock (gtkLock)
        {
            if (gtkThread != null)
            {
                return;
            }

            bool initialized = false;
            var started = new ManualResetEventSlim();

            gtkThread = new Thread(() =>
            {
                string[] args = Array.Empty<string>();
                initialized = Application.InitCheck(ApplicationService.ApplicationName, ref args);
                started.Set();

                if (initialized)
                {
                    Application.Run();
                }
            }) { IsBackground = true, Name = "GTK" };

            gtkThread.Start();
            started.Wait();

            if (!initialized)
            {
                gtkThread = null;
                throw new InvalidOperationException("GTK could not open the display.");
            }
        }
    }
}
