/*
 * The tests create tokens for plain user-id strings and check the owner through a new scope, so
 * the record must really be stored.
 */
using Sellerix.Authorization.Web.Logic.Core.Services;

namespace Security.Tests;

public class RefreshTokenServiceTests : ServiceTestBase
{
    [Fact]
    public async Task RefreshTokenValidate_GivesTheOwnerAndThrowsForUnknownTokens()
    {
        var token = Get<RefreshTokenService>().RefreshTokenCreate("user-1");

        Assert.Equal("user-1", await Fresh<RefreshTokenService>().RefreshTokenValidate(token));
        // Assert.ThrowsAsync<Exception> passes only for that exact type, not for a subclass.
        await Assert.ThrowsAsync<Exception>(() => Get<RefreshTokenService>().RefreshTokenValidate("unknown"));
    }

    [Fact]
    public async Task RefreshTokenRefresh_ReplacesTheTokenForItsOwnerOnly()
    {
        var tokens = Get<RefreshTokenService>();
        var token = tokens.RefreshTokenCreate("user-1");
        // Refreshing with the wrong owner must throw before anything is rotated.
        Assert.Throws<Exception>(() => tokens.RefreshTokenRefresh(token, "user-2"));

        var rotated = tokens.RefreshTokenRefresh(token, "user-1");

        Assert.NotEqual(token, rotated);
        Assert.Equal("user-1", await Fresh<RefreshTokenService>().RefreshTokenValidate(rotated));
        // After rotation, the old token no longer validates.
        await Assert.ThrowsAsync<Exception>(() => Fresh<RefreshTokenService>().RefreshTokenValidate(token));
    }
}
