using System.Net.Mail;

namespace Application
{
    public class SendEMail
    {
        /// <summary>
        /// Sends a plain mail through the SMTP server, sender, host and port of Web.config's mailSettings.
        /// </summary>
        public static void SendMail(string to, string subject, string body)
        {
            using (var client = new SmtpClient())
            using (var message = new MailMessage())
            {
                message.To.Add(to);
                message.Subject = subject;
                message.Body = body;
                client.Send(message);
            }
        }
    }
}
