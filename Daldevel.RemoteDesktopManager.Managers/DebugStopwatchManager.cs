namespace Daldevel.RemoteDesktopManager.Managers;

public static class DebugStopwatchManager
{
    /// <summary>
    /// Turns profiler logging off unless a caller forces it.
    /// </summary>
    public static bool IsDisabled { get; set; }

    public static string IndentMessage(string text)
    {
        return "    " + text;
    }
}
