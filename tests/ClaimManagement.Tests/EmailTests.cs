/*
 * Tests EmailUtility.Email against a loopback port that the system picks. In the first test a
 * background task plays a one-session SMTP server and returns the transcript. That transcript is
 * then searched for the recipient, the subject, the attachment name and the attachment's Base64
 * body. The listener is started before Email is called, so the connection has something to accept.
 * The second test frees its port before sending, so the connect finds nothing listening.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Claim_Management.Library;
using Xunit;

namespace ClaimManagement.Tests
{
    public class EmailTests
    {
        [Fact]
        public void EmailDeliversTheMessageWithItsAttachment()
        {
            // Port 0 lets the system choose a free port, which is read back from LocalEndpoint
            // once Start has bound it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // The receiver runs on another thread because the test thread makes the client side of
            // the session through Email.
            Task<string> received = Task.Run(() => ReceiveOne(listener));

            EmailUtility.Email("insurer@localhost", "Please find the report", "Survey MH-101", "surveyor@localhost", "Surveyor",
                "127.0.0.1", port, false, "", "", new[] { new MailAttachment(Encoding.ASCII.GetBytes("%PDF-1.4"), "Report.pdf", "") });

            // The transcript is read only after Wait reports that the session ended within ten
            // seconds.
            Assert.True(received.Wait(TimeSpan.FromSeconds(10)));
            listener.Stop();
            Assert.Contains("RCPT TO:<insurer@localhost>", received.Result);
            Assert.Contains("Subject: Survey MH-101", received.Result);
            Assert.Contains("Report.pdf", received.Result);
            // The attachment bytes travel Base64 encoded in the message, so the expected text is
            // the same encoding of the same bytes.
            Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("%PDF-1.4")), received.Result);
        }

        [Fact]
        public void EmailThrowsWhenNothingListens()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener at once leaves a port that was just free but has nothing
            // listening, so Email's connect fails.
            listener.Stop();
            Assert.ThrowsAny<Exception>(() => EmailUtility.Email("insurer@localhost", "m", "s", "surveyor@localhost", "Surveyor",
                "127.0.0.1", port, false, "", "", new MailAttachment[0]));
        }

        /// <summary>
        /// A minimal SMTP receiver: takes one session and returns all that the client sent.
        /// </summary>
        private static string ReceiveOne(TcpListener listener)
        {
            var session = new StringBuilder();
            using (var client = listener.AcceptTcpClient())
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                writer.WriteLine("220 localhost");
                string line;
                // Each command line goes into the transcript and is answered with 250, unless it
                // opens the data block or quits.
                while ((line = reader.ReadLine()) != null)
                {
                    session.AppendLine(line);
                    if (line.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        // Message lines are collected up to the lone dot that ends the data. The
                        // dot is not recorded, and it falls through to the 250 below, which
                        // acknowledges the message.
                        while ((line = reader.ReadLine()) != ".")
                            session.AppendLine(line);
                    }
                    if (line.StartsWith("QUIT"))
                    {
                        writer.WriteLine("221 Bye");
                        break;
                    }
                    writer.WriteLine("250 OK");
                }
            }
            return session.ToString();
        }
    }
}
