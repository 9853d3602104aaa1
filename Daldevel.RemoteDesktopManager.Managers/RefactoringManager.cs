/*
 * Builds one static list of refactoring actions on first use of the class, in a fixed order that
 * callers see. The two template and type conversions are added only when the running application
 * is Remote Desktop Manager.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;


namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class RefactoringManager
    {
        static readonly List<RefactoringAction> actions = new List<RefactoringAction>();

        static RefactoringManager()
        {
            RegisterActions();
        }

        public static RefactoringAction[] Actions
        {
            get
            {
                // Returns a new array on each call, so callers cannot change the registered list.
                return actions.ToArray();
            }
        }

        private static void RegisterActions()
        {
            actions.Add(new ExtractCredentialEntryRefactoring());
            actions.Add(new ExtractVPNRefactoring());
            actions.Add(new ExtractContactRefactoring());

            actions.Add(new ConvertToCredentialEntryRefactoring());
            actions.Add(new ConvertToDataEntryRefactoring());
            actions.Add(new ConvertToWebRefactoring());

            // This check runs once in the static constructor, so it reflects the application at
            // first access.
            if (Kernel.ApplicationService.IsRemoteDesktopManager)
            {
                actions.Add(new ConvertWithTemplateRefactoring());
                actions.Add(new ConvertWithTypeRefactoring());
            }

            actions.Add(new ParentConnectionRefactoring());
            actions.Add(new UnParentConnectionRefactoring());
        }
    }
}
