/*
 * Returns an empty role list whatever checkWithDomain is, and its directory query setup does
 * nothing, so callers always get no roles.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class RDMSLocalManager
    {
        public RoleEntity[] GetAllRoles(bool checkWithDomain = false)
        {
            return Array.Empty<RoleEntity>();
        }

        public void InitializeDirectoryServicesQueryParameters()
        {
            
        }
    }
}
