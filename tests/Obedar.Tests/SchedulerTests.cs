/*
 * Runs the scheduler program from start to finish. The test puts one main meal on today's menu,
 * orders it for three employees and cancels one order. It then writes a config that points the
 * scheduler's SMTP settings at a listener on a loopback port chosen by the system, starts the
 * program as a child process and captures the one mail it sends. ReceiveMail acts as a minimal
 * SMTP server on a background task, and QuotedPrintable decodes encoded subject words and bodies,
 * so the assertions compare plain text. The listener must be started before the config is written,
 * because only then is its port known.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Obedar.Model;
using Xunit;

namespace Obedar.Tests
{
    [Collection("database")]
    public class SchedulerTests
    {
        /// <summary>
        /// Takes one mail over SMTP on the listener and returns its subject and body, decoded.
        /// </summary>
        private static string[] ReceiveMail(TcpListener listener)
        {
            // Accepts one connection, greets it with 220 and answers every command with 250 until
            // QUIT. Only one mail is read per call.
            using (var client = listener.AcceptTcpClient())
            using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
            using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
            {
                var data = new StringBuilder();
                writer.WriteLine("220 test");
                for (string line = reader.ReadLine(); line != null && !line.StartsWith("QUIT"); line = reader.ReadLine())
                {
                    if (line.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 go on");
                        // Message lines are collected until a line holding only a dot, each ending
                        // in a bare newline.
                        for (line = reader.ReadLine(); line != "."; line = reader.ReadLine())
                        {
                            data.Append(line).Append("\n");
                        }
                    }
                    writer.WriteLine("250 OK");
                }
                writer.WriteLine("221 bye");
                string mail = data.ToString();
                // The first empty line ends the headers. Folded headers (a line break followed by
                // spaces or tabs) are joined onto one line before the Subject is matched.
                int split = mail.IndexOf("\n\n");
                string headers = Regex.Replace(mail.Substring(0, split), "\n[ \t]+", " ");
                string subject = Regex.Match(headers, "^Subject: (.*)$", RegexOptions.Multiline).Groups[1].Value;
                // Decodes MIME encoded words of the form =?charset?B-or-Q?text?=. B is base64, and
                // Q is quoted-printable with underscores for spaces. The charset is ignored and
                // UTF-8 is assumed. Trailing whitespace is removed, so adjacent words join into
                // one subject.
                subject = Regex.Replace(subject, @"=\?[^?]+\?([BQ])\?([^?]*)\?=\s*", m => m.Groups[1].Value == "B"
                    ? Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[2].Value)) : QuotedPrintable(m.Groups[2].Value.Replace('_', ' ')));
                string body = mail.Substring(split + 2);
                // The body is decoded according to Content-Transfer-Encoding. For
                // quoted-printable, soft line breaks (= at the end of a line) are removed first,
                // so escapes split across lines join again.
                if (headers.Contains("Content-Transfer-Encoding: base64"))
                {
                    body = Encoding.UTF8.GetString(Convert.FromBase64String(body.Replace("\n", "")));
                }
                else if (headers.Contains("Content-Transfer-Encoding: quoted-printable"))
                {
                    body = QuotedPrintable(body.Replace("=\n", ""));
                }
                return new[] { subject, body };
            }
        }

        /// <summary>
        /// Turns each =XX hex escape into one byte and copies every other character as one byte,
        /// then reads all bytes as UTF-8, so a pair of escapes can form one accented letter. Every
        /// = must be followed by two hex digits.
        /// </summary>
        private static string QuotedPrintable(string text)
        {
            var bytes = new System.Collections.Generic.List<byte>();
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '=')
                {
                    bytes.Add(Convert.ToByte(text.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                {
                    bytes.Add((byte)text[i]);
                }
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        [Fact]
        public void SchedulerMailsTodaysActiveOrdersPerMeal()
        {
            DateTime today = DateTime.Today;
            // ids[0] is the meal the later lookup uses to find the order to cancel.
            var ids = DatabaseTests.AddMealsToMenu(today, new MainMeal { Name = "Kurací rezeň", Description = "so šalátom", Price = 4 });
            using (var manager = new Managers.OrderManager())
            {
                foreach (var user in new[] { "zamestnanec0", "zamestnanec1", "zamestnanec2" })
                {
                    // The test expects an empty result for each of the three users.
                    Assert.Empty(manager.CreateOrders(ids, today, user));
                }
                // Cancelling one of the three orders leaves two active ones, which is the count of
                // 2 the mail must show.
                manager.GetOrders(today, "zamestnanec2").Single(o => o.MenuItem.Meal.MealId == ids[0]).State = (int)Order.OrderState.Canceled;
                manager.Save();
            }

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // Starts from the test host's own configuration file and replaces only appSettings, so
            // the other sections stay as they are.
            var config = XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            var settings = new System.Collections.Generic.Dictionary<string, string>
            {
                { "SupplierCompanyEmail", "dodavatel@example.sk" }, { "SendingEmailAddress", "obedar@example.sk" },
                { "SMTPServerAddress", "127.0.0.1" }, { "SMTPServerPort", ((IPEndPoint)listener.LocalEndpoint).Port.ToString() },
                { "SMTPLogin", "obedar" }, { "SMTPPassword", "obedar" }
            };
            config.Root.Element("appSettings").ReplaceNodes(settings.Select(
                setting => new XElement("add", new XAttribute("key", setting.Key), new XAttribute("value", setting.Value))));
            config.Save(Path.Combine(folder, "ObedarScheduler.exe.config"));

            // The receiver task starts before the process, so the scheduler's connection is
            // accepted as soon as it comes.
            Task<string[]> mail = Task.Run(() => ReceiveMail(listener));
            using (var scheduler = Process.Start(new ProcessStartInfo("mono", "ObedarScheduler.exe") { WorkingDirectory = folder, UseShellExecute = false }))
            {
                // Gives the scheduler up to three minutes to finish with exit code 0, then gives
                // the mail task ten seconds.
                Assert.True(scheduler.WaitForExit(180000));
                Assert.Equal(0, scheduler.ExitCode);
            }
            Assert.True(mail.Wait(10000));
            listener.Stop();

            Assert.Equal("Objednávky " + today.ToString("d.M.yyyy") + "; Example s.r.o.", mail.Result[0]);
            Assert.Contains(today.ToString("d.M.yyyy") + " | Kurací rezeň | so šalátom | Hlavné jedlo | POČET: 2", mail.Result[1]);
        }
    }
}
