using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// The entries of an open data source, with its settings, the user's role and context.
/// </summary>
public class ConnectionEngine
{
    public List<Connection> Connections { get; } = new();

    /// <summary>
    /// The entry that holds the settings for the whole data source, such as risky events under Global.
    /// </summary>
    public Connection RootConnection { get; set; }

    public bool HasRootConnection => RootConnection != null;

    public DataSourceSettings DataSourceSettings { get; set; } = new();

    public RoleEntity Role { get; set; } = new();

    public ConnectionEngineContext Context { get; set; } = new();

    /// <summary>
    /// Null when no entry has that ID.
    /// </summary>
    public Connection FindConnection(string id)
    {
        return Connections.Find(connection => connection.ID == id);
    }
}
