namespace Daldevel.RemoteDesktopManager.Business.Options;

/// <summary>
/// The settings an administrator enforces over the user's options.
/// </summary>
public class ApplicationPolicy
{
    public bool ForceDisableAllSessionEvents { get; set; }
}
