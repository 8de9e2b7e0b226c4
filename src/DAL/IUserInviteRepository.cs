/*
 * Contract InvitationService uses to store, find and remove invitations by token.
 */
using Sellerix.Authorization.Web.DAL.Models.Core;

namespace Sellerix.Authorization.Web.DAL.Repository.Core;

public interface IUserInviteRepository
{
    void Add(UserInvite userInvite);
    Task<UserInvite?> FindAsync(string token);
    Task<UserInvite?> RemoveAsync(string token);
}
