namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// The comment a user gives when opening a session.
/// </summary>
public class OpenSessionComment
{
}
