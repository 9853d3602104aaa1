namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Where the proxy comes from: the system, none, or the configured address.
/// </summary>
public enum ProxySettingType
{
    Default,
    NoProxy,
    Custom,
}
