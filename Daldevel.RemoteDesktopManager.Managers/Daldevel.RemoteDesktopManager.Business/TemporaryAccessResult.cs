namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// The answer to a request for temporary access.
/// </summary>
public enum TemporaryAccessResult
{
    NotGranted,
    SetTempAccess,
}
