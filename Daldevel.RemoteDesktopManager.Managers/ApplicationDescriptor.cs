namespace Daldevel.RemoteDesktopManager.Managers;

/// <summary>
/// Describes the application the managers run in.
/// </summary>
public class ApplicationDescriptor
{
    public string ApplicationName { get; set; } = "Daldevel Remote Desktop Manager";
}
