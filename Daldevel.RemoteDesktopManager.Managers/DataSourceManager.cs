using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class DataSourceManager
{
    /// <summary>
    /// It starts as a new DataSource, so readers never get null unless a caller assigns it.
    /// </summary>
    public static DataSource CurrentUIDataSource { get; set; } = new();
}
