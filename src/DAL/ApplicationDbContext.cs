/*
 * EF Core context holding Identity's users and roles beside the invitations and refresh tokens.
 */
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using Sellerix.Authorization.Web.DAL.Models.Core;

namespace Sellerix.Authorization.Web.DAL;

public class ApplicationDbContext : IdentityDbContext<ApplicationUser, Role, string>
{
    public ApplicationDbContext(DbContextOptions<ApplicationDbContext> options) : base(options)
    {
    }

    public DbSet<UserInvite> UserInvites => Set<UserInvite>();
    public DbSet<UserRefreshToken> UserRefreshTokens => Set<UserRefreshToken>();
}
