using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Kernel;

public static class ApplicationService
{
    public static string ApplicationName => ApplicationManager.Descriptor.ApplicationName;

    /// <summary>
    /// False when another application hosts the managers; set by that host before first use.
    /// </summary>
    public static bool IsRemoteDesktopManager { get; set; } = true;
}
