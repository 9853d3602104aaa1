using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel;

public static class ActionService
{
    /// <summary>
    /// Checks in an entry that is checked out with automatic check-in; null does nothing.
    /// </summary>
    public static void CheckInAutomatically(Connection connection)
    {
        if (connection != null && connection.IsCheckedOut && connection.AutomaticCheckIn)
        {
            connection.IsCheckedOut = false;
        }
    }

    /// <summary>
    /// Runs the macro entry's command line for the session entry, with the session entry's and the
    /// environment's variables expanded.
    /// </summary>
    public static void ExecuteMacroScriptTool(Connection connection, Connection macroEntry, ExecuteMacroScriptMode mode, bool waitForExit)
    {
        BusinessHelper.RunCommandLine(VariableManager.ExpandVariables(macroEntry.MacroScript, connection), true, null, waitForExit, 0, false, false, false, 0);
    }

    /// <summary>
    /// Types the macro entry's keys with its own delays; a missing entry types nothing.
    /// </summary>
    public static void ExecuteTypingMacro(Connection macroEntry, ExecuteMacroScriptMode mode, ConnectionEngine engine)
    {
        if (macroEntry == null)
        {
            return;
        }

        SendKeyManager.Send(macroEntry.MacroScript, macroEntry.Events.AfterConnectionTypingMacroDelayValue, macroEntry.Events.AfterConnectionTypingMacroCommandDelayValue,
            macroEntry, macroEntry.AllowPasswordVariable && engine.Context.AllowSendKeyPassword);
    }
}
