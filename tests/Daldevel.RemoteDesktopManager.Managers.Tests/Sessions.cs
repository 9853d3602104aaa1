using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Options;
using Xunit;

// Options, the open engine, the default proxies and GTK are process-wide: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Daldevel.RemoteDesktopManager.Managers.Tests;

internal static class Sessions
{
    /// <summary>
    /// Fresh options, policy and data source, and an open engine that holds the entries.
    /// </summary>
    public static ConnectionEngine Open(params Connection[] entries)
    {
        OptionManager.Options = new ApplicationOptions();
        OptionManager.OptionExtension = new OptionExtension();
        PolicyManager.Policy = new ApplicationPolicy();
        DataSourceManager.CurrentUIDataSource = new DataSource();

        var engine = new ConnectionEngine();
        engine.Connections.AddRange(entries);
        EngineCurrencyManager.DataSourceEngine = engine;
        return engine;
    }
}
