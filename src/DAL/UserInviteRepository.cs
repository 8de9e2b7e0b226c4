/*
 * Stores invitations through EF Core; each write saves before it returns.
 */
using Sellerix.Authorization.Web.DAL.Models.Core;

namespace Sellerix.Authorization.Web.DAL.Repository.Core;

/// <summary>
/// Each write calls SaveChanges at once, so a caller never needs to save separately.
/// </summary>
public class UserInviteRepository : IUserInviteRepository
{
    private readonly ApplicationDbContext _context;

    public UserInviteRepository(ApplicationDbContext context)
    {
        _context = context;
    }

    public void Add(UserInvite userInvite)
    {
        _context.UserInvites.Add(userInvite);
        _context.SaveChanges();
    }

    public async Task<UserInvite?> FindAsync(string token)
    {
        // DbSet.FindAsync first looks among the entities this context already tracks and queries
        // the database only when none matches.
        return await _context.UserInvites.FindAsync(token);
    }

    public async Task<UserInvite?> RemoveAsync(string token)
    {
        var userInvite = await FindAsync(token);
        // When the token is missing, nothing is removed or saved and null is returned.
        if (userInvite != null)
        {
            _context.UserInvites.Remove(userInvite);
            await _context.SaveChangesAsync();
        }

        return userInvite;
    }
}
