/*
 * A refresh-token record keyed by the token and naming the user that owns it.
 */
using System.ComponentModel.DataAnnotations;

namespace Sellerix.Authorization.Web.DAL.Models.Core;

public class UserRefreshToken
{
    [Key]
    public string Token { get; set; } = "";
    public string UserId { get; set; } = "";
}
