/*
 * Issues opaque refresh tokens, maps a token back to its owning user id, and rotates a token by
 * deleting the old record and storing a new one. Unknown tokens raise an exception instead of
 * returning null.
 */
using Sellerix.Authorization.Web.DAL.Repository.Core;
using System.Security.Cryptography;

namespace Sellerix.Authorization.Web.Logic.Core.Services;

public class RefreshTokenService
{
    private readonly IUserRefreshTokenRepository _userRefreshTokenRepository;

    public RefreshTokenService(IUserRefreshTokenRepository userRefreshTokenRepository)
    {
        _userRefreshTokenRepository = userRefreshTokenRepository;
    }

    public string RefreshTokenCreate(string userId)
    {
        var refreshToken = GenerateRefreshToken();
        _userRefreshTokenRepository.Create(refreshToken, userId);

        return refreshToken;
    }

    public async Task<string> RefreshTokenValidate(string token)
    {
        var refreshToken = await _userRefreshTokenRepository.FindAsync(token);
        if (refreshToken == null)
        {
            throw new Exception($"Refresh token {token} does not exist");
        }

        return refreshToken.UserId;
    }

    public string RefreshTokenRefresh(string token, string userId)
    {
        // Both token and userId must match, so a token cannot be rotated for another user;
        // removing it before creating the replacement makes the old value stop working.
        var refreshTokenOld = _userRefreshTokenRepository.GetSingleOrDefault(token, userId);
        if (refreshTokenOld == null)
        {
            throw new Exception($"Refresh token {token} for user {userId} does not exist");
        }

        _userRefreshTokenRepository.Remove(refreshTokenOld);

        var refreshTokenNew = GenerateRefreshToken();
        _userRefreshTokenRepository.Create(refreshTokenNew, userId);

        return refreshTokenNew;
    }

    private string GenerateRefreshToken()
    {
        var randomBytes = new byte[32];
        using var rand = RandomNumberGenerator.Create();
        rand.GetBytes(randomBytes);
        // 32 bytes encode to 44 Base64 characters ending in one '=', and the text may contain '+'
        // and '/'.
        return Convert.ToBase64String(randomBytes);
    }
}
