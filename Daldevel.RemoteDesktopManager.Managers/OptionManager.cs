using Daldevel.RemoteDesktopManager.Business.Options;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class OptionManager
{
    /// <summary>
    /// Process-wide; a new instance affects every later read by any manager.
    /// </summary>
    public static ApplicationOptions Options { get; set; } = new();

    public static OptionExtension OptionExtension { get; set; } = new();
}
