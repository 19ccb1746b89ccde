/*
 * Answers ASP.NET role queries for the portal from PortalEmpregadoHelper: only IsUserInRole and
 * GetRolesForUser work, every other member throws NotImplementedException, and the ApplicationName
 * getter returns a fixed name.
 */
using System;
using System.Web;
using System.Web.Security;
using RadarWebNetMVC.Areas.PortalEmpregado.Helpers;

namespace RadarWebNetMVC.Atributos
{
    public class FuncionarioRoleProvider : RoleProvider 
    {
        /// <summary>
        /// The username is ignored, so the answer depends only on what the helper resolves as the
        /// current employee.
        /// </summary>
        public override bool IsUserInRole(string username, string roleName)
        {
            return PortalEmpregadoHelper.FuncionarioPossuiRole(roleName);
        }

        /// <summary>
        /// This returns the helper's role list unchanged, so role names must match the names used
        /// in Authorize attributes exactly.
        /// </summary>
        public override string[] GetRolesForUser(string username)
        {
            return PortalEmpregadoHelper.RolesDoFuncionario();
        }
        
        /// <summary>
        /// Roles cannot be managed through this provider; every write method below throws.
        /// </summary>
        public override void CreateRole(string roleName)
        {
            throw new NotImplementedException();
        }

        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            throw new NotImplementedException();
        }

        public override bool RoleExists(string roleName)
        {
            throw new NotImplementedException();
        }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            throw new NotImplementedException();
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            throw new NotImplementedException();
        }

        public override string[] GetUsersInRole(string roleName)
        {
            throw new NotImplementedException();
        }

        public override string[] GetAllRoles()
        {
            throw new NotImplementedException();
        }

        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The name is fixed, and assigning to the property throws.
        /// </summary>
        public override string ApplicationName
        {
            get { return "RadarWebNet_PortalEmpregado"; }
            set { throw new NotImplementedException(); }
        }


    }
}
