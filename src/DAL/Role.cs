/*
 * The Identity role that RoleService creates by name and RoleManager stores.
 */
using Microsoft.AspNetCore.Identity;

namespace Sellerix.Authorization.Web.DAL.Models.Core;

public class Role : IdentityRole
{
    public Role()
    {
    }

    public Role(string roleName) : base(roleName)
    {
    }
}
