using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities;

/// <summary>
/// A security role and the rights it grants on entries.
/// </summary>
public class RoleEntity
{
    public SecurityRoleRight[] Rights { get; set; } = { SecurityRoleRight.Execute };

    public bool CanExecute(Connection connection)
    {
        return Array.IndexOf(Rights, SecurityRoleRight.Execute) >= 0;
    }
}
