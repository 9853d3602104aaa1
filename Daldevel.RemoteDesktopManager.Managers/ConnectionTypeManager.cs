using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class ConnectionTypeManager
{
    /// <summary>
    /// The port a session of the entry's type listens on when the entry sets none.
    /// </summary>
    public static int GetDefaultPort(Connection connection)
    {
        switch (connection.ConnectionType)
        {
            case ConnectionType.RDPConfigured:
                return 3389;
            case ConnectionType.SSHShell:
                return 22;
            case ConnectionType.VNC:
                return 5900;
            case ConnectionType.Telnet:
                return 23;
            default:
                return 80;
        }
    }
}
