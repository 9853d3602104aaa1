namespace Daldevel.RemoteDesktopManager.Business.DataSources;

/// <summary>
/// A data source on a server.
/// </summary>
public class RDMSConnectionDataSource : DataSource
{
    public string ServerVersion { get; set; }
}
