namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// What a session event does.
/// </summary>
public enum ConnectionEventType
{
    None,
    CommandLine,
    Script,
    RestrictedEvent,
    ExecuteMacroScript,
    CopyInClipboard,
    OpenPostConnectActionDocument,
}
