using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers;

/// <summary>
/// Holds the engine of the data source the caller opened.
/// </summary>
public static class EngineCurrencyManager
{
    public static ConnectionEngine DataSourceEngine { get; set; } = new();

    /// <summary>
    /// The engine that holds the entry; every entry comes from the open data source, so it is that
    /// source's engine.
    /// </summary>
    public static ConnectionEngine EngineOrDefault(Connection connection)
    {
        return DataSourceEngine;
    }
}
