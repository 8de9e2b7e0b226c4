/*
 * Stores invitation records keyed by a random token, then finds and removes them by that token so
 * an invitation can be redeemed.
 */
using Sellerix.Authorization.Web.DAL.Models.Core;
using Sellerix.Authorization.Web.DAL.Repository.Core;

namespace Sellerix.Authorization.Web.Logic.Core.Services;

public class InvitationService
{
    private readonly IUserInviteRepository _userInviteRepository;

    public InvitationService(IUserInviteRepository userInviteRepository)
    {
        _userInviteRepository = userInviteRepository;
    }

    public string RegistrationInviteCreate(string email, IEnumerable<string> roles)
    {
        // Format N gives 32 hex digits with no hyphens.
        var token = Guid.NewGuid().ToString("N");
        // Roles are stored as one comma-joined string, so Admin and User become Admin,User.
        _userInviteRepository.Add(new UserInvite(token, email, string.Join(',', roles)));

        return token;
    }

    public async Task<UserInvite?> RegistrationInviteGet(string token)
    {
        return await _userInviteRepository.FindAsync(token);
    }

    public async Task<UserInvite?> RegistrationInviteRemove(string token)
    {
        return await _userInviteRepository.RemoveAsync(token);
    }
}
