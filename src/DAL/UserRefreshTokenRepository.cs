/*
 * Stores refresh-token records through EF Core; each write saves before it returns.
 */
using Sellerix.Authorization.Web.DAL.Models.Core;

namespace Sellerix.Authorization.Web.DAL.Repository.Core;

public class UserRefreshTokenRepository : IUserRefreshTokenRepository
{
    private readonly ApplicationDbContext _context;

    public UserRefreshTokenRepository(ApplicationDbContext context)
    {
        _context = context;
    }

    public void Create(string token, string userId)
    {
        // If a token with the same key is already stored, the add or the save throws.
        _context.UserRefreshTokens.Add(new UserRefreshToken {Token = token, UserId = userId});
        _context.SaveChanges();
    }

    public async Task<UserRefreshToken?> FindAsync(string token)
    {
        return await _context.UserRefreshTokens.FindAsync(token);
    }

    public UserRefreshToken? GetSingleOrDefault(string token, string userId)
    {
        // Because both the token and the owner must match, a real token given with the wrong user
        // id yields null; the token is the key, so at most one row can match.
        return _context.UserRefreshTokens.SingleOrDefault(x => x.Token == token && x.UserId == userId);
    }

    public void Remove(UserRefreshToken userRefreshToken)
    {
        // The record passed in comes from this context's FindAsync or GetSingleOrDefault, so it is
        // already tracked and the delete is saved at once.
        _context.UserRefreshTokens.Remove(userRefreshToken);
        _context.SaveChanges();
    }
}
