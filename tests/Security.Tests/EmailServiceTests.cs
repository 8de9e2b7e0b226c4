/*
 * The tests run an in-process SMTP server on a random loopback port and point EmailService's
 * static host, port and sender settings at it. xUnit builds a new instance for each test, so the
 * constructor resets those settings and starts a fresh server every time. Sending returns before
 * delivery ends, so each check polls until the server has a message or the fake logger holds a
 * record. Then it checks the addresses, the subject, the HTML content type and that nothing was
 * logged.
 */
using System.Net;
using System.Net.Sockets;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Testing;
using netDumbster.smtp;
using Sellerix.Authorization.Web.Logic.Core.Services;

namespace Security.Tests;

// EmailService's settings are static, so every e-mail test stays in this one class.
public class EmailServiceTests : IDisposable
{
    private readonly SimpleSmtpServer _server =
        Configuration.Configure().WithAddress(IPAddress.Loopback).WithRandomPort().Build();
    private readonly FakeLogger _logger = new();

    public EmailServiceTests()
    {
        EmailService.SmtpHost = "localhost";
        EmailService.SmtpPort = _server.Configuration.Port;
        EmailService.SenderAddress = "sender@example.org";
    }

    [Fact]
    public void Send_DeliversOneHtmlMessage()
    {
        EmailService.Send("ann@example.org", "Hi", "<b>Hello</b>", _logger);

        AssertDelivered("ann@example.org", "Hi", "<b>Hello</b>");
    }

    [Fact]
    public async Task SendAsync_DeliversOneHtmlMessage()
    {
        await EmailService.SendAsync("bob@example.org", "Hey", "<i>Hello</i>", _logger);

        AssertDelivered("bob@example.org", "Hey", "<i>Hello</i>");
    }

    [Fact]
    public void Send_ToAnInvalidAddressThrowsBeforeSending()
    {
        Assert.Throws<FormatException>(() => EmailService.Send("not an address", "Hi", "<b>Hello</b>", _logger));
    }

    [Fact]
    public void Send_WithNoServerListeningOnlyLogsAnError()
    {
        // The listener takes a free port and is stopped straight away, so a connection to that
        // port is refused.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        EmailService.SmtpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        EmailService.Send("ann@example.org", "Hi", "<b>Hello</b>", _logger);

        // The failure is logged in the background, so the test waits for a record instead of
        // expecting Send to throw.
        WaitFor(() => _logger.Collector.Count > 0);
        Assert.Equal(LogLevel.Error, _logger.Collector.LatestRecord.Level);
    }

    private void AssertDelivered(string address, string subject, string body)
    {
        WaitFor(() => _server.ReceivedEmailCount > 0);
        var message = Assert.Single(_server.ReceivedEmail);
        Assert.Equal(address, Assert.Single(message.ToAddresses).Address);
        // The reply-to address is expected to be the recipient's own.
        Assert.Equal(address, Assert.Single(message.ReplyToAddresses).Address);
        Assert.Equal("sender@example.org", message.FromAddress.Address);
        Assert.Equal(subject, message.Subject);
        Assert.Contains("Content-Type: text/html", message.Data);
        // The body is trimmed because the message data carries line breaks around it.
        Assert.Equal(body, message.MessageParts[0].BodyData.Trim());
        Assert.Equal(0, _logger.Collector.Count);
    }

    private static void WaitFor(Func<bool> condition)
    {
        // The loop polls at most 100 times, 100 ms apart, so it gives up after about ten seconds.
        for (var i = 0; i < 100 && !condition(); i++)
        {
            Thread.Sleep(100);
        }

        // The final check makes a timeout fail the test instead of passing silently.
        Assert.True(condition());
    }

    public void Dispose()
    {
        _server.Dispose();
    }
}
