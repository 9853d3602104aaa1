namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// One session event: what it does and how a command it runs is started.
/// </summary>
public class ConnectionEventInfo
{
    public ConnectionEventType EventType { get; set; }

    public string CommandLine { get; set; }

    public string ScriptFileName { get; set; }

    public bool UseDefaultWorkingDirectory { get; set; }

    public bool WaitForExit { get; set; }

    /// <summary>
    /// Seconds to wait for the command when WaitForExit is set; 0 waits without limit.
    /// </summary>
    public int Timeout { get; set; }

    public bool RunAsAdmin { get; set; }

    public bool Pause { get; set; }

    /// <summary>
    /// Seconds to wait before the command starts.
    /// </summary>
    public int WaitBeforeStart { get; set; }

    public string PromptMessage { get; set; }

    public string MacroScriptConnectionID { get; set; }

    public string CopyToClipboard { get; set; }
}
