using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers;

/// <summary>
/// Writes debug messages to the process's trace listeners.
/// </summary>
public static class LogManager
{
    /// <summary>
    /// Lines are written under the "Debug" category so listeners can filter them.
    /// </summary>
    public static void LogDebug(string text)
    {
        Trace.WriteLine(text, "Debug");
    }

    /// <summary>
    /// The error box shows only the message; the stack trace goes to the log only when
    /// includeStackTrace is set.
    /// </summary>
    public static void LogDebug(Exception exception, bool showMessage, bool includeStackTrace)
    {
        if (showMessage)
        {
            UIService.ShowErrorMessage(exception.Message);
        }

        LogDebug(includeStackTrace ? exception.ToString() : exception.Message);
    }
}
