/*
 * The tests use PasswordService through the test's scope and check the stored password through
 * UserManager in a new scope, which reads the saved hash rather than the tracked user.
 */
using Microsoft.AspNetCore.Identity;
using Sellerix.Authorization.Web.DAL.Models.Core;
using Sellerix.Authorization.Web.Logic.Core.Services;

namespace Security.Tests;

public class PasswordServiceTests : ServiceTestBase
{
    [Fact]
    public async Task PasswordValidate_PoolsEveryBrokenRule()
    {
        var result = await Get<PasswordService>().PasswordValidate("abc");

        // Under Identity's default rules, "abc" fails four of them: it is shorter than six
        // characters and lacks a symbol, a digit and an upper-case letter; its lower-case letters
        // satisfy the fifth rule.
        Assert.Equal(
            ["PasswordTooShort", "PasswordRequiresNonAlphanumeric", "PasswordRequiresDigit", "PasswordRequiresUpper"],
            result.Errors.Select(e => e.Code));
    }

    [Fact]
    public async Task PasswordReset_WithAValidatedTokenSetsTheNewPassword()
    {
        var user = await CreateUser("ann");
        var passwords = Get<PasswordService>();
        var token = await passwords.PasswordResetTokenCreate(user.Email!);

        Assert.True(await passwords.PasswordResetTokenValidate(user.Email!, token));
        // An unknown token is expected to return false rather than throw.
        Assert.False(await passwords.PasswordResetTokenValidate(user.Email!, "made-up"));
        Assert.True((await passwords.PasswordReset(user.Email!, token, "N3w-Passw0rd")).Succeeded);
        Assert.True(await CheckPassword(user.Id, "N3w-Passw0rd"));
    }

    [Fact]
    public async Task PasswordSet_KeepsTheOldPasswordOnABrokenRuleAndVoidsOldTokens()
    {
        var user = await CreateUser("ann");
        var passwords = Get<PasswordService>();
        var token = await passwords.PasswordResetTokenCreate(user.Email!);

        Assert.False((await passwords.PasswordSet(user.Id, "weak")).Succeeded);
        // A rejected new password must leave "Passw0rd!" in place.
        Assert.True(await CheckPassword(user.Id, "Passw0rd!"));
        Assert.True((await passwords.PasswordSet(user.Id, "N3w-Passw0rd")).Succeeded);
        Assert.True(await CheckPassword(user.Id, "N3w-Passw0rd"));
        // A token issued under the old password no longer works.
        Assert.False(await Fresh<PasswordService>().PasswordResetTokenValidate(user.Email!, token));
    }

    [Fact]
    public async Task PasswordChange_NeedsTheRightOldPassword()
    {
        var user = await CreateUser("ann");
        var passwords = Get<PasswordService>();

        // A wrong current password must fail the change.
        Assert.False((await passwords.PasswordChange(user.Id, "Wr0ng-Passw0rd", "N3w-Passw0rd")).Succeeded);
        Assert.True((await passwords.PasswordChange(user.Id, "Passw0rd!", "N3w-Passw0rd")).Succeeded);
        Assert.True(await CheckPassword(user.Id, "N3w-Passw0rd"));
    }

    private async Task<bool> CheckPassword(string userId, string password)
    {
        var users = Fresh<UserManager<ApplicationUser>>();
        return await users.CheckPasswordAsync((await users.FindByIdAsync(userId))!, password);
    }
}
