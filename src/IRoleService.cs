/*
 * Contract RoleService implements for syncing the role list, creating and listing roles, and
 * adding or reading a user's roles.
 */
using Sellerix.Authorization.Web.DAL.Models.Core;

namespace Sellerix.Authorization.Web.Logic.Core.Services;

public interface IRoleService
{
    Task UpdateRolesAsync(IEnumerable<string> roleNames);
    Task CreateRoleAsync(string roleName);
    List<string> GetRoles();
    Task UpdateUserRoles(ApplicationUser user, IEnumerable<string> roleNames);
    Task<List<string>> GetUserRoles(ApplicationUser user);
}
