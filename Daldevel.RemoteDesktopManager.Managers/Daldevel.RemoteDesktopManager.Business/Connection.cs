using System;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// An entry of a data source: a session to open, or a macro entry whose MacroScript other entries run.
/// </summary>
public class Connection
{
    public string ID { get; set; } = Guid.NewGuid().ToString();

    public string Name { get; set; }

    public string Host { get; set; }

    /// <summary>
    /// Below 1 when no port is set, so the connection type's default port applies.
    /// </summary>
    public int HostPort { get; set; }

    public ConnectionType ConnectionType { get; set; }

    public ConnectionEvents Events { get; set; } = new();

    public RiskyEvents RiskyEvents { get; set; }

    /// <summary>
    /// Lets a typing macro type the entry's password for $PASSWORD$.
    /// </summary>
    public bool AllowPasswordVariable { get; set; }

    public string UserName { get; set; }

    public string Password { get; set; }

    /// <summary>
    /// A macro entry's text: the command line it runs, or the keys it types.
    /// </summary>
    public string MacroScript { get; set; }

    public bool IsCheckedOut { get; set; }

    public bool AutomaticCheckIn { get; set; }

    /// <summary>
    /// The name shown to users.
    /// </summary>
    public string GetNameFormatted()
    {
        return Name;
    }
}
