using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

/// <summary>
/// A data source the entries come from.
/// </summary>
public class DataSource
{
    /// <summary>
    /// True for a data source that hands out the entries' sensitive values apart from the entries.
    /// </summary>
    public bool MustResolveSensitiveProperties { get; set; }

    /// <summary>
    /// The sensitive values handed out apart, by entry ID: password, pass code and prompt message.
    /// </summary>
    public Dictionary<string, Connection> SensitiveEntries { get; } = new();
}
