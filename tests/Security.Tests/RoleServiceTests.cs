/*
 * The tests check role-list syncing and per-user role assignment, reading back through a new scope
 * where it matters.
 */
using Sellerix.Authorization.Web.Logic.Core.Services;

namespace Security.Tests;

public class RoleServiceTests : ServiceTestBase
{
    [Fact]
    public async Task UpdateRolesAsync_DeletesUnlistedRolesAndCreatesEachNewNameOnce()
    {
        var roles = Get<IRoleService>();
        await roles.UpdateRolesAsync(["Admin", "User"]);

        // Starting from Admin and User, this list deletes Admin, keeps User and creates Editor
        // once despite the duplicate, giving Editor and User.
        await roles.UpdateRolesAsync(["User", "Editor", "Editor"]);

        // The result is sorted because the order in which roles are stored is not fixed.
        Assert.Equal(["Editor", "User"], Fresh<IRoleService>().GetRoles().Order());
    }

    [Fact]
    public async Task CreateRoleAsync_IsListedByGetRoles()
    {
        await Get<IRoleService>().CreateRoleAsync("Admin");

        Assert.Equal(["Admin"], Fresh<IRoleService>().GetRoles());
    }

    [Fact]
    public async Task UpdateUserRoles_AddsKnownRolesOnlyAndKeepsHeldOnes()
    {
        var roles = Get<IRoleService>();
        var user = await CreateUser("ann");
        await roles.UpdateRolesAsync(["Admin", "User"]);
        await roles.UpdateUserRoles(user, ["User"]);

        // "Ghost" is not a known role, so it is expected to be skipped.
        await roles.UpdateUserRoles(user, ["Admin", "User", "Ghost"]);
        // Listing only Admin must not take away the User role that ann already holds.
        await roles.UpdateUserRoles(user, ["Admin"]);

        Assert.Equal(["Admin", "User"], (await roles.GetUserRoles(user)).Order());
    }
}
