/*
 * Keeps the stored roles matching a given list of names, and adds named roles to users, through
 * Identity's RoleManager and UserManager.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Sellerix.Authorization.Web.DAL.Models.Core;

namespace Sellerix.Authorization.Web.Logic.Core.Services;

public class RoleService : IRoleService
{
    private readonly RoleManager<Role> _roleManager;
    private readonly UserManager<ApplicationUser> _userManager;

    public RoleService(
        RoleManager<Role> roleManager,
        UserManager<ApplicationUser> userManager)
    {
        _userManager = userManager;
        _roleManager = roleManager;
    }

    public async Task UpdateRolesAsync(IEnumerable<string> roleNames)
    {
        // Example: stored Admin and User, requested User and Editor: Admin is deleted here and
        // Editor is created below; an empty list deletes every role.
        var oldRoles = await _roleManager.Roles.Where(x => !roleNames.Contains(x.Name)).ToListAsync();
        if (oldRoles.Any())
        {
            foreach (var role in oldRoles)
            {
                await _roleManager.DeleteAsync(role);
            }
        }

        // Except yields distinct names, so a name repeated in roleNames creates one role; the role
        // query runs during enumeration, after the deletions.
        var newRoles = roleNames.Except(_roleManager.Roles.Select(r => r.Name));
        foreach (var newRole in newRoles)
        {
            await CreateRoleAsync(newRole);
        }
    }

    public async Task CreateRoleAsync(string roleName)
    {
        var role = new Role(roleName);
        await _roleManager.CreateAsync(role);
    }

    public List<string> GetRoles()
    {
        return _roleManager.Roles.Select(x => x.Name).ToList()!;
    }

    public async Task UpdateUserRoles(ApplicationUser user, IEnumerable<string> roleNames)
    {
        var userRoles = await _userManager.GetRolesAsync(user);

        // Only adds: names with no matching role are skipped, roles already held are not added
        // again, and roles the user has but roleNames omits are kept.
        foreach (var roleName in roleNames)
        {
            var role = _roleManager.Roles.FirstOrDefault(x => x.Name == roleName);
            
            if (role != null && !userRoles.Contains(role.Name!))
            {
                await _userManager.AddToRoleAsync(user, roleName);
            }
        }
    }

    public async Task<List<string>> GetUserRoles(ApplicationUser user)
    {
        return (await _userManager.GetRolesAsync(user)).ToList();
    }
}
