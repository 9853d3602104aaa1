namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// The protocol port knocks are sent with.
/// </summary>
public enum PortKnockProtocol
{
    Tcp,
    Udp,
}
