/*
 * Builds an HTML message for one address and hands it to an SmtpClient that sends in the
 * background; every public entry point ends in SendSmtpAsync. Failures are only logged and never
 * reach the caller, and the client and message are disposed in the completion handler once sending
 * ends, or in the catch when the send cannot start.
 */
using System.Net.Mail;
using Microsoft.Extensions.Logging;

namespace Sellerix.Authorization.Web.Logic.Core.Services;

public class EmailService
{
    // Set once by the application at start; by default mail goes to an SMTP server on this machine.
    public static string SmtpHost { get; set; } = "localhost";
    public static int SmtpPort { get; set; } = 25;
    public static string SenderAddress { get; set; } = "noreply@localhost";

    public static async Task SendAsync(string address, string subject, string body, ILogger logger)
    {
        await SendAsync(InitMailMessage(address, subject, body), logger);
    }

    public static void Send(string address, string subject, string body, ILogger logger)
    {
        Send(InitMailMessage(address, subject, body), logger);
    }

    /// <summary>
    /// The same address is both recipient and reply-to; an invalid address throws from the
    /// MailAddress constructor before any send starts and outside the logging try block.
    /// </summary>
    private static MailMessage InitMailMessage(string address, string subject, string body)
    {
        return new MailMessage
        {
            Subject = subject,
            Body = body,
            IsBodyHtml = true,
            From = new MailAddress(SenderAddress),
            To = {new MailAddress(address)},
            ReplyToList = {new MailAddress(address)}
        };
    }

    public static void Send(MailMessage mailMessage, ILogger logger)
    {
        SendSmtpAsync(mailMessage, logger);
    }

    private static async Task SendAsync(MailMessage mailMessage, ILogger logger)
    {
        // The returned task finishes once the send has been started, not when the mail is
        // delivered.
        await Task.Run(() =>
        {
            SendSmtpAsync(mailMessage, logger);
        });
    }

    private static void SendSmtpAsync(MailMessage mailMessage, ILogger logger)
    {
        SmtpClient? smtp = null;
        try
        {
            smtp = new SmtpClient(SmtpHost, SmtpPort);
            // Errors after the send starts reach only this handler, while exceptions thrown
            // synchronously by SmtpClient land in the catch below.
            smtp.SendCompleted += (s, e) =>
            {
                var src = (string?)e.UserState;
                if (e.Cancelled)
                    logger.LogError("Smtp canceled: [{0}] Send canceled.", src);

                if (e.Error != null) 
                    logger.LogError("Smtp error: [{0}] {1}", src, e.Error.ToString());

                smtp.Dispose();
                mailMessage.Dispose();
            };
            smtp.SendAsync(mailMessage, null);
        }
        catch (Exception err)
        {
            logger.LogError(err.ToString());
            smtp?.Dispose();
            mailMessage.Dispose();
        }
    }
}
