namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Which credentials the proxy is given.
/// </summary>
public enum ProxyCredentialSettingType
{
    Default,
    SpecificCredential,
    NoAuthentication,
}
