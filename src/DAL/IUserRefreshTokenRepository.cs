/*
 * Contract RefreshTokenService uses to store, find and remove refresh-token records.
 */
using Sellerix.Authorization.Web.DAL.Models.Core;

namespace Sellerix.Authorization.Web.DAL.Repository.Core;

public interface IUserRefreshTokenRepository
{
    void Create(string token, string userId);
    Task<UserRefreshToken?> FindAsync(string token);
    UserRefreshToken? GetSingleOrDefault(string token, string userId);
    void Remove(UserRefreshToken userRefreshToken);
}
