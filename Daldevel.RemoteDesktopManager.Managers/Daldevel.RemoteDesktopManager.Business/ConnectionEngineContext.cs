namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// What the data source lets the current user do.
/// </summary>
public class ConnectionEngineContext
{
    /// <summary>
    /// Lets typing macros type passwords.
    /// </summary>
    public bool AllowSendKeyPassword { get; set; }
}
