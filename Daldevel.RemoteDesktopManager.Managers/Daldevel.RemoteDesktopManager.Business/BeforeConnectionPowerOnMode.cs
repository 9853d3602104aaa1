namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// How the host is powered on before connecting.
/// </summary>
public enum BeforeConnectionPowerOnMode
{
    None,
    Wol,
}
