namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// The kind of session an entry opens.
/// </summary>
public enum ConnectionType
{
    RDPConfigured,
    SSHShell,
    VNC,
    Telnet,
    Browser,
}
