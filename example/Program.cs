/*
 * Does the web app's part once: registers the library's classes over a SQLite file, makes a user
 * with UserManager, then calls a few services, sends one e-mail and prints what comes back.
 */
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Sellerix.Authorization.Web.DAL;
using Sellerix.Authorization.Web.DAL.Models.Core;
using Sellerix.Authorization.Web.DAL.Repository.Core;
using Sellerix.Authorization.Web.Logic.Core.Services;

// Services are resolved from the root provider rather than a scope, so each scoped registration
// acts as one instance for the whole run, and `using var` disposes the provider only when the
// program ends.
using var services = Program.BuildServices(options => options.UseSqlite("Data Source=example.db"));
var db = services.GetRequiredService<ApplicationDbContext>();
// Deleting and then recreating the database makes every run start from an empty schema, so the
// user and roles below are created anew each time.
db.Database.EnsureDeleted();
db.Database.EnsureCreated();

var user = new ApplicationUser {UserName = "ann", Email = "ann@example.org"};
// IdentityUser gives itself an Id when it is constructed, so user.Id is usable in the calls that
// follow.
await services.GetRequiredService<UserManager<ApplicationUser>>().CreateAsync(user, "Passw0rd!");

var roles = services.GetRequiredService<IRoleService>();
// The roles must exist before UpdateUserRoles can give one of them to the user.
await roles.UpdateRolesAsync(["Admin", "User"]);
await roles.UpdateUserRoles(user, ["User"]);
Console.WriteLine($"Roles: {string.Join(',', roles.GetRoles())}; ann has {string.Join(',', await roles.GetUserRoles(user))}");

var invitations = services.GetRequiredService<InvitationService>();
// Create returns only the token; the Get call loads the stored record by that token, which is why
// its nullable result needs the `!` below.
var invite = await invitations.RegistrationInviteGet(invitations.RegistrationInviteCreate("bob@example.org", ["User"]));
Console.WriteLine($"Invitation {invite!.Token} for {invite.Email} as {invite.Roles}");

var refreshTokens = services.GetRequiredService<RefreshTokenService>();
var token = refreshTokens.RefreshTokenCreate(user.Id);
// Refreshing for the owner swaps in a new token, and validating that new token gives back the
// owner's id.
var rotated = refreshTokens.RefreshTokenRefresh(token, user.Id);
Console.WriteLine($"Refresh token {token} rotated to {rotated}, owned by {await refreshTokens.RefreshTokenValidate(rotated)}");

// Mail goes to EmailService.SmtpHost:SmtpPort (localhost:25); sending runs in the background.
EmailService.Send(user.Email, "Welcome", "<b>Welcome, ann</b>", services.GetRequiredService<ILogger<Program>>());
Console.WriteLine($"Mail to {user.Email} handed to {EmailService.SmtpHost}:{EmailService.SmtpPort}");
// The wait keeps the process alive so the send running in the background can finish before the
// provider is disposed and the program exits.
await Task.Delay(2000);

public partial class Program
{
    // The caller's registrations, which the tests share: Identity over EF Core and the library's classes.
    public static ServiceProvider BuildServices(Action<DbContextOptionsBuilder> useDatabase)
    {
        var services = new ServiceCollection();
        // Only warnings and errors reach the console, such as an error logged by a failed mail
        // send.
        services.AddLogging(builder => builder.AddConsole().SetMinimumLevel(LogLevel.Warning));
        // Data protection backs the token providers added by AddDefaultTokenProviders, which issue
        // password reset tokens.
        services.AddDataProtection();
        services.AddDbContext<ApplicationDbContext>(useDatabase);
        // AddIdentityCore registers UserManager without sign-in or cookie handling; AddRoles adds
        // RoleManager over the Role type.
        services.AddIdentityCore<ApplicationUser>()
            .AddRoles<Role>()
            .AddEntityFrameworkStores<ApplicationDbContext>()
            .AddDefaultTokenProviders();
        // These are all scoped, so within one scope the repositories, the services and UserManager
        // share a single ApplicationDbContext.
        services.AddScoped<IUserInviteRepository, UserInviteRepository>();
        services.AddScoped<IUserRefreshTokenRepository, UserRefreshTokenRepository>();
        services.AddScoped<IRoleService, RoleService>();
        services.AddScoped<InvitationService>();
        services.AddScoped<PasswordService>();
        services.AddScoped<RefreshTokenService>();
        services.AddScoped<UserService>();
        return services.BuildServiceProvider();
    }
}
