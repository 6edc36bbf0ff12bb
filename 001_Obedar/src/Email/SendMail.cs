/*
 * Sends mail through SMTP using server, port and credentials from appSettings. When
 * SendingEmailAddress is the literal text "NULL", it instead writes the message body to a text
 * file in the application root.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Web.Hosting;

namespace Obedar.Email
{
    public static class SendMail
    {
        public static void Send(String to, String subject, String body)
        {
            // This compares with the string "NULL". A missing key yields null, which falls through
            // to SMTP.
            if (ConfigurationManager.AppSettings["SendingEmailAddress"] == "NULL")
            {
                SendEmailToFile(to, subject, body);
                return;
            }

            using (MailMessage mail = new MailMessage(ConfigurationManager.AppSettings["SendingEmailAddress"], to, subject, body))
            using (SmtpClient client = new SmtpClient(ConfigurationManager.AppSettings["SMTPServerAddress"], Int32.Parse(ConfigurationManager.AppSettings["SMTPServerPort"])))
            {
                client.Credentials = new NetworkCredential(ConfigurationManager.AppSettings["SMTPLogin"], ConfigurationManager.AppSettings["SMTPPassword"]);

                client.Send(mail);
            }
        }

        private static void SendEmailToFile(String to, String subject, String body)
        {
            // The file name is the recipient plus a new GUID, so repeated mails never overwrite
            // each other. Only the body is written.
            using (StreamWriter sw = new StreamWriter(HostingEnvironment.ApplicationPhysicalPath + "\\" + to + " " + Guid.NewGuid().ToString() + ".txt", false, Encoding.UTF8))
            {
                sw.Write(body);
            }
        }
    }
}
