/*
 * Builds one mail message from the caller's addresses, text and in-memory attachments, and sends
 * it through an SMTP client made for the given server and port. Both the message and the client
 * are disposed when the send returns or throws.
 */
using System.IO;
using System.Net;
using System.Net.Mail;

namespace Claim_Management.Library
{
    /// <summary>
    /// Sends e-mail over SMTP.
    /// </summary>
    public static class EmailUtility
    {
        /// <summary>
        /// Sends the message with each attachment from its bytes. A failure throws, for the caller
        /// to report.
        /// </summary>
        public static void Email(string to, string message, string subject, string fromAddress, string fromName, string smtpServer, int port, bool enableSsl, string userName, string password, MailAttachment[] attachments)
        {
            using (MailMessage mail = new MailMessage())
            using (SmtpClient client = new SmtpClient(smtpServer, port))
            {
                mail.From = new MailAddress(fromAddress, fromName);
                mail.To.Add(to);
                mail.Subject = subject;
                mail.Body = message;
                // Each attachment is read from a MemoryStream over its bytes, so a report held
                // only in memory is sent the same way as a photo read from disk. A null array
                // throws here, before anything is sent.
                foreach (MailAttachment attachment in attachments)
                {
                    mail.Attachments.Add(new Attachment(new MemoryStream(attachment.DataByte), attachment.Filename));
                }
                client.EnableSsl = enableSsl;
                // With no user name, the client keeps its default credentials and sends without
                // this login.
                if (!string.IsNullOrEmpty(userName))
                {
                    client.Credentials = new NetworkCredential(userName, password);
                }
                client.Send(mail);
            }
        }
    }
}
