namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// The settings of a data source.
/// </summary>
public class DataSourceSettings
{
    public RiskyEvents RiskyEvents { get; set; }
}
