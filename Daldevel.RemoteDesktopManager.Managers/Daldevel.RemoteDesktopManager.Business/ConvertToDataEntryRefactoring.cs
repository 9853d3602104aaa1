namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Carries no data of its own; the type alone names the action.
/// </summary>
public class ConvertToDataEntryRefactoring : RefactoringAction
{
}
