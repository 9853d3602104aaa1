using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class TemporaryAccessManager
{
    /// <summary>
    /// Temporary access is granted by a server data source; the open engine has none to grant, so
    /// the answer is always NotGranted.
    /// </summary>
    public static TemporaryAccessResult ValidateTemporaryAccess(Connection connection, SecurityRoleRight right, bool askReason, bool showMessage, bool forceRefresh, ConnectionEngine engine)
    {
        return TemporaryAccessResult.NotGranted;
    }
}
