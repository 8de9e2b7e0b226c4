/*
 * One invitation is created, read back through a new scope to show it was stored, removed, and
 * then looked up again to show it is gone.
 */
using Sellerix.Authorization.Web.Logic.Core.Services;

namespace Security.Tests;

public class InvitationServiceTests : ServiceTestBase
{
    [Fact]
    public async Task Invitation_IsCreatedFoundAndRedeemedOnce()
    {
        var token = Get<InvitationService>().RegistrationInviteCreate("bob@example.org", ["Admin", "User"]);
        // The token is expected to be 32 lowercase hex characters.
        Assert.Matches("^[0-9a-f]{32}$", token);

        var invite = await Fresh<InvitationService>().RegistrationInviteGet(token);
        // The role list is stored as one joined string, so ["Admin", "User"] comes back as
        // "Admin,User".
        Assert.Equal(("bob@example.org", "Admin,User"), (invite!.Email, invite.Roles));

        Assert.Equal(token, (await Get<InvitationService>().RegistrationInviteRemove(token))!.Token);
        Assert.Null(await Fresh<InvitationService>().RegistrationInviteGet(token));
    }
}
