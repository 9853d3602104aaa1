namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// A third-party component of the catalogue shown to users.
/// </summary>
public class OpenSourceLicense
{
    public string Name { get; set; }

    public string Version { get; set; }

    public string LicenseName { get; set; }

    public string Website { get; set; }

    public string SourceLink { get; set; }

    public string DownloadLink { get; set; }

    public string LicenseFileName { get; set; }

    public string Usages { get; set; }
}
