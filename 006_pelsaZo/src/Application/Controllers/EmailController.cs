/*
 * Sends one HTML e-mail with optional single Bcc and Cc addresses and an optional file attachment,
 * using an SmtpClient built with its default, configuration-driven settings. Any failure from
 * address parsing, reading the file or sending propagates to the caller.
 */
using pelsaZo.Framework;
using System.Net.Mail;
namespace pelsaZo.Application.Controllers
{
    public class EmailController : Controller
    {
        public static void SendEmail(
          string from,
          string to,
          string bcc,
          string cc,
          string subject,
          string body, string mAttachment)
        {
            MailMessage message = new MailMessage();
            // The sender address is also used as its display name.
            message.From = new MailAddress(from, from);
            message.To.Add(new MailAddress(to));
            if (!string.IsNullOrEmpty(bcc))
                message.Bcc.Add(new MailAddress(bcc));
            if (!string.IsNullOrEmpty(cc))
                message.CC.Add(new MailAddress(cc));
            message.Subject = subject;
            message.Body = body;
            if (!string.IsNullOrEmpty(mAttachment))
            {
                // The attachment argument is treated as a file path and read from disk.
                Attachment attachment = new Attachment(mAttachment);
                message.Attachments.Add(attachment);
            }
            message.IsBodyHtml = true;
            message.Priority = MailPriority.Normal;
            new SmtpClient().Send(message);
        }
    }
}
