namespace Daldevel.RemoteDesktopManager.Business.Options;

/// <summary>
/// The hash of an entry's events that the user approved with "continue and remember".
/// </summary>
public class EventHash
{
    public string ConnectionGuid { get; set; }

    public string Hash { get; set; }
}
