namespace Daldevel.RemoteDesktopManager.Business.Options;

/// <summary>
/// The user's options.
/// </summary>
public class ApplicationOptions
{
    public bool DisableAllEvents { get; set; }

    /// <summary>
    /// Used for entries whose own prompt mode is neither popup nor input dialog.
    /// </summary>
    public EventMessagePromptMode BeforeConnectionEventMessagePromptMode { get; set; }

    public bool DisableExecuteTypingMacroBalloon { get; set; }

    public ProxySettings DefaultProxy { get; set; } = new();

    public ProfilerLevel ProfilerLevel { get; set; }

    public DebugLevel DebugLevel { get; set; }

    public bool IsProfilerLevel(ProfilerLevel level)
    {
        return (ProfilerLevel & level) == level;
    }

    public bool IsDebugLevel(DebugLevel level)
    {
        return (DebugLevel & level) == level;
    }
}
