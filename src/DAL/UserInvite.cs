/*
 * An invitation record keyed by its token: the invited e-mail and the comma-joined role names.
 */
using System.ComponentModel.DataAnnotations;

namespace Sellerix.Authorization.Web.DAL.Models.Core;

public class UserInvite
{
    public UserInvite(string token, string email, string roles)
    {
        Token = token;
        Email = email;
        Roles = roles;
    }

    [Key]
    public string Token { get; set; }
    public string Email { get; set; }
    public string Roles { get; set; }
}
