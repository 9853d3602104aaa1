namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// One port-knock sequence to send.
/// </summary>
public class PortKnockInfo
{
    public string Host { get; set; }

    public int[] Knocks { get; set; }

    /// <summary>
    /// Above 0, each knock is logged.
    /// </summary>
    public int VerboseLevel { get; set; }

    /// <summary>
    /// Milliseconds between two knocks.
    /// </summary>
    public int Interval { get; set; }

    public PortKnockProtocol Protocol { get; set; }
}
