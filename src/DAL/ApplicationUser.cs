/*
 * The Identity user that the services load and change through UserManager.
 */
using Microsoft.AspNetCore.Identity;

namespace Sellerix.Authorization.Web.DAL.Models.Core;

public class ApplicationUser : IdentityUser
{
}
