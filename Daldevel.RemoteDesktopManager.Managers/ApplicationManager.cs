namespace Daldevel.RemoteDesktopManager.Managers;

public static class ApplicationManager
{
    /// <summary>
    /// Read again on each use, so a replacement renames later dialogs.
    /// </summary>
    public static ApplicationDescriptor Descriptor { get; set; } = new();
}
