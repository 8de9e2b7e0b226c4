/*
 * Passes user reads, updates, deletions and lockout changes to UserManager, and each id-based
 * call first loads the user by id.
 */
using Microsoft.AspNetCore.Identity;
using Sellerix.Authorization.Web.DAL.Models.Core;

namespace Sellerix.Authorization.Web.Logic.Core.Services;

public class UserService
{
    private readonly UserManager<ApplicationUser> _userManager;

    public UserService(UserManager<ApplicationUser> userManager)
    {
        _userManager = userManager;
    }

    public async Task<ApplicationUser?> GetUser(string userId)
    {
        return await _userManager.FindByIdAsync(userId);
    }

    public List<ApplicationUser> GetUsers()
    {
        // Loads every user at once, with no paging.
        return _userManager.Users.ToList();
    }

    public async Task<IdentityResult> UserDelete(string userId)
    {
        var user = await _userManager.FindByIdAsync(userId);
        return await _userManager.DeleteAsync(user);
    }

    public async Task<IdentityResult> UserBan(string userId)
    {
        var user = await _userManager.FindByIdAsync(userId);
        // The LockoutEnabled flag is switched on and the lockout end set to the latest date, so the
        // user stays locked out; UserUnban clears the same flag, which lifts the lockout.
        await _userManager.SetLockoutEnabledAsync(user, true);
        return await _userManager.SetLockoutEndDateAsync(user, DateTimeOffset.MaxValue);
    }

    public async Task<IdentityResult> UserUnban(string userId)
    {
        var user = await _userManager.FindByIdAsync(userId);
        return await _userManager.SetLockoutEnabledAsync(user, false);
    }
    
    public async Task<IdentityResult> UserUpdate(ApplicationUser user)
    {
        return await _userManager.UpdateAsync(user);
    }
}
