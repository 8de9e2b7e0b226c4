using Microsoft.AspNetCore.Identity;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Sellerix.Authorization.Web.DAL;
using Sellerix.Authorization.Web.DAL.Models.Core;

namespace Security.Tests;

// The example's registrations over an in-memory SQLite database that lives as long as the test.
public abstract class ServiceTestBase : IDisposable
{
    private readonly SqliteConnection _connection = new("Data Source=:memory:");
    private readonly ServiceProvider _services;
    private readonly IServiceScope _scope;

    protected ServiceTestBase()
    {
        _connection.Open();
        _services = Program.BuildServices(options => options.UseSqlite(_connection));
        _scope = _services.CreateScope();
        Get<ApplicationDbContext>().Database.EnsureCreated();
    }

    // Resolved in the test's one scope, as one web request would.
    protected T Get<T>() where T : notnull
    {
        return _scope.ServiceProvider.GetRequiredService<T>();
    }

    // Resolved in a new scope with its own DbContext, so reads go to the database.
    protected T Fresh<T>() where T : notnull
    {
        return _services.CreateScope().ServiceProvider.GetRequiredService<T>();
    }

    protected async Task<ApplicationUser> CreateUser(string name)
    {
        var user = new ApplicationUser {UserName = name, Email = $"{name}@example.org"};
        Assert.True((await Get<UserManager<ApplicationUser>>().CreateAsync(user, "Passw0rd!")).Succeeded);
        return user;
    }

    public void Dispose()
    {
        _scope.Dispose();
        _services.Dispose();
        _connection.Dispose();
    }
}
