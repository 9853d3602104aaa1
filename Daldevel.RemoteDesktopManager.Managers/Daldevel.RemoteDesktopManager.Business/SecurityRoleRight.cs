namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// A right a role grants on entries.
/// </summary>
public enum SecurityRoleRight
{
    Execute,
}
