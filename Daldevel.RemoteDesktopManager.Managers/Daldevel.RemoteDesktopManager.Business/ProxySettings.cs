namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// The proxy chosen in options.
/// </summary>
public class ProxySettings
{
    public ProxySettingType ProxySettingType { get; set; }

    public string Address { get; set; }

    public int Port { get; set; }

    /// <summary>
    /// Host names that go direct, separated by ';'.
    /// </summary>
    public string BypassList { get; set; }

    public bool BypassOnLocal { get; set; }

    public bool UseSpecificCredential { get; set; }

    public ProxyCredentialSettingType ProxyCredentialSettingType { get; set; }

    public string Domain { get; set; }

    public string UserName { get; set; }

    public string Password { get; set; }
}
