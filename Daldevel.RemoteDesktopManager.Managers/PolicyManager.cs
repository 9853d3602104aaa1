using Daldevel.RemoteDesktopManager.Business.Options;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class PolicyManager
{
    /// <summary>
    /// Process-wide; assigning a new instance affects every later reader.
    /// </summary>
    public static ApplicationPolicy Policy { get; set; } = new();
}
