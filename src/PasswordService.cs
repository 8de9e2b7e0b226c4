/*
 * Wraps Identity's UserManager for password work: rule checks, reset tokens, resets,
 * administrative sets and user-driven changes. Every operation except PasswordValidate first loads
 * the user by e-mail or id, and PasswordSet reuses PasswordValidate before writing a new hash.
 */
using Microsoft.AspNetCore.Identity;
using Sellerix.Authorization.Web.DAL.Models.Core;

namespace Sellerix.Authorization.Web.Logic.Core.Services;

public class PasswordService
{
    private readonly UserManager<ApplicationUser> _userManager;

    public PasswordService(UserManager<ApplicationUser> userManager)
    {
        _userManager = userManager;
    }

    public async Task<IdentityResult> PasswordValidate(string password)
    {
        var passwordErrors = new List<IdentityError>();
        // Every validator runs and their errors are pooled, so the caller sees all broken rules at
        // once; validators get no user, so the check rests on the password alone.
        foreach (var passwordValidator in _userManager.PasswordValidators)
        {
            // ReSharper disable once PossibleNullReferenceException
            var result = await passwordValidator.ValidateAsync(_userManager, null, password);
            if (!result.Succeeded)
            {
                passwordErrors.AddRange(result.Errors);
            }
        }

        return passwordErrors.Any() ? IdentityResult.Failed(passwordErrors.ToArray()) : IdentityResult.Success;
    }

    public async Task<string> PasswordResetTokenCreate(string email)
    {
        var user = await _userManager.FindByEmailAsync(email);
        return await _userManager.GeneratePasswordResetTokenAsync(user);
    }

    public async Task<bool> PasswordResetTokenValidate(string email, string resetToken)
    {
        var user = await _userManager.FindByEmailAsync(email);
        return await _userManager.VerifyUserTokenAsync(
            user,
            _userManager.Options.Tokens.PasswordResetTokenProvider,
            UserManager<ApplicationUser>.ResetPasswordTokenPurpose,
            resetToken);
    }

    public async Task<IdentityResult> PasswordReset(string email, string token, string newPassword)
    {
        var user = await _userManager.FindByEmailAsync(email);
        return await _userManager.ResetPasswordAsync(user, token, newPassword);
    }

    public async Task<IdentityResult> PasswordSet(string userId, string newPassword)
    {
        var user = await _userManager.FindByIdAsync(userId);

        var validationResult = await PasswordValidate(newPassword);
        if (!validationResult.Succeeded)
        {
            return validationResult;
        }

        // Writing the hash directly needs neither the old password nor a reset token, which is why
        // the rules are checked first; UpdateSecurityStampAsync then renews the stamp, so sessions
        // and tokens issued under the old password stop working, and saves the user.
        user.PasswordHash = _userManager.PasswordHasher.HashPassword(user, newPassword);
        return await _userManager.UpdateSecurityStampAsync(user);
    }

    public async Task<IdentityResult> PasswordChange(string userId, string oldPassword, string newPassword)
    {
        var user = await _userManager.FindByIdAsync(userId);
        // ChangePasswordAsync checks oldPassword before applying the new one.
        return await _userManager.ChangePasswordAsync(user, oldPassword, newPassword);
    }
}
