namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// An action that reshapes entries, such as extracting or converting them.
/// </summary>
public abstract class RefactoringAction
{
}
