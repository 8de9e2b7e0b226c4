/*
 * The tests create users through UserManager, act on them with UserService and read the results
 * back through a new scope, so each check sees stored data rather than a tracked object.
 */
using Microsoft.AspNetCore.Identity;
using Sellerix.Authorization.Web.DAL.Models.Core;
using Sellerix.Authorization.Web.Logic.Core.Services;

namespace Security.Tests;

public class UserServiceTests : ServiceTestBase
{
    [Fact]
    public async Task GetUserAndGetUsers_ReadStoredUsers()
    {
        var ann = await CreateUser("ann");
        await CreateUser("bob");

        Assert.Equal("ann@example.org", (await Fresh<UserService>().GetUser(ann.Id))!.Email);
        Assert.Equal(["ann", "bob"], Fresh<UserService>().GetUsers().Select(u => u.UserName).Order());
    }

    [Fact]
    public async Task UserUpdate_StoresAChangedField()
    {
        var user = await CreateUser("ann");
        // The user object is tracked by the test scope's context, so UserUpdate in that same scope
        // saves the changed phone number.
        user.PhoneNumber = "555-0100";

        Assert.True((await Get<UserService>().UserUpdate(user)).Succeeded);
        Assert.Equal("555-0100", (await Fresh<UserService>().GetUser(user.Id))!.PhoneNumber);
    }

    [Fact]
    public async Task UserBan_LocksTheUserOutUntilUserUnban()
    {
        var user = await CreateUser("ann");
        var users = Get<UserService>();

        await users.UserBan(user.Id);
        // The lockout is checked through a new UserManager so the stored end date is read.
        Assert.True(await IsLockedOut(user.Id));
        await users.UserUnban(user.Id);
        Assert.False(await IsLockedOut(user.Id));
        // Unbanning is expected both to end the lockout and to turn lockout off for the user.
        Assert.False((await Fresh<UserService>().GetUser(user.Id))!.LockoutEnabled);
    }

    [Fact]
    public async Task UserDelete_RemovesTheUser()
    {
        var user = await CreateUser("ann");

        Assert.True((await Get<UserService>().UserDelete(user.Id)).Succeeded);
        // After deletion, looking the id up must return null.
        Assert.Null(await Fresh<UserService>().GetUser(user.Id));
    }

    private async Task<bool> IsLockedOut(string userId)
    {
        var userManager = Fresh<UserManager<ApplicationUser>>();
        return await userManager.IsLockedOutAsync((await userManager.FindByIdAsync(userId))!);
    }
}
