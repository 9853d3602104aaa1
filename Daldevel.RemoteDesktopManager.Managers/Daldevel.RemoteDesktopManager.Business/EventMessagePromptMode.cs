namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// How the before-connection prompt message is shown.
/// </summary>
public enum EventMessagePromptMode
{
    None,
    MessagePopup,
    InputDialog,
}
