/*
 * Drives the site over HTTP the way a browser without scripts would. Get and Post both go through
 * Send, which follows redirects with one shared cookie container and stores the final Url and
 * Html. Set, Check and Press queue field values in a dictionary. The next Post lays those values
 * over the fields it scrapes from the current page's inputs, textareas and selects, then empties
 * the dictionary. Set, Click and Row read Html, so a Get must come before them and they always see
 * the last page loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Obedar.Tests
{
    /// <summary>The site (appSettings SiteUrl) as a browser without scripts: a postback sends the form's fields
    /// (__VIEWSTATE, __EVENTVALIDATION, ...) with those set; redirects are followed, cookies kept.</summary>
    public sealed class Browser
    {
        // Read from the file: Mono's ConfigurationManager may answer null while another thread loads it.
        private static readonly Uri Site = new Uri(XDocument.Load(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)
            .Descendants("add").First(a => (string)a.Attribute("key") == "SiteUrl").Attribute("value").Value);
        /// <summary>
        /// Singleline lets "." cross line breaks, so script blocks, table rows and link bodies that
        /// span lines are matched whole.
        /// </summary>
        private const RegexOptions All = RegexOptions.Singleline;
        private readonly CookieContainer cookies = new CookieContainer();
        /// <summary>
        /// Values queued for the next Post, keyed by full form name; they override the scraped
        /// values and are cleared once posted.
        /// </summary>
        private readonly Dictionary<string, string> set = new Dictionary<string, string>();

        /// <summary>
        /// The address after all redirects; Post resolves the form's action against it.
        /// </summary>
        public Uri Url { get; private set; }

        public string Html { get; private set; }

        /// <summary>What the user reads: no tags or scripts, entities decoded, white space collapsed.</summary>
        public string Text => Flatten(Html);

        /// <summary>
        /// Scripts and tags become a space rather than nothing, so
        /// "&lt;td&gt;a&lt;/td&gt;&lt;td&gt;b&lt;/td&gt;" flattens to "a b" and not "ab". Entities
        /// are decoded only after tags are gone, so a decoded "&amp;lt;" is not stripped as a tag.
        /// </summary>
        public static string Flatten(string html) =>
            Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(html, "<script.*?</script>|<[^>]*>", " ", All)), @"\s+", " ").Trim();

        /// <summary>
        /// A path starting with "/" replaces the site's path; a relative one resolves against the
        /// site's last directory segment.
        /// </summary>
        public Browser Get(string path) => Send(new Uri(Site, path), null);

        /// <summary>Fills fields for the next postback: pairs of a name's end ("UserName") and a value.</summary>
        public Browser Set(params string[] fields)
        {
            // Arguments are read in name/value pairs, so an odd count throws
            // IndexOutOfRangeException at fields[i + 1].
            for (int i = 0; i < fields.Length; i += 2)
            {
                // The first name attribute on the page that equals the short name or ends with "$"
                // plus it becomes the key; "UserName" maps to "ctl00$Main$UserName" if the page
                // has that. When nothing matches, the short name is used as given.
                set[Regex.Matches(Html, "name=\"([^\"]+)\"").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value))
                    .FirstOrDefault(n => n == fields[i] || n.EndsWith("$" + fields[i])) ?? fields[i]] = fields[i + 1];
            }
            return this;
        }

        /// <summary>Ticks every check box in a piece of the page (a row, say) whose name holds the text.</summary>
        public Browser Check(string html, string name = "")
        {
            // The default empty name matches every check box in the piece, since any string
            // contains "".
            foreach (string box in Tags(html, "input").Where(i => Attr(i, "type") == "checkbox" && Attr(i, "name").Contains(name)))
            {
                // "on" is what a browser sends for a ticked box without a value; this only ticks,
                // never unticks.
                set[Attr(box, "name")] = "on";
            }
            return this;
        }

        /// <summary>Presses the submit button with this caption.</summary>
        public Browser Press(string caption)
        {
            // A browser sends the pressed button's name with its caption as value; First throws
            // when no submit button has this caption.
            set[Attr(Tags(Html, "input").First(i => Attr(i, "type") == "submit" && Attr(i, "value") == caption), "name")] = caption;
            return Post("", "");
        }

        /// <summary>Clicks the first postback link with this text, in the Row of the row texts if given.</summary>
        public Browser Click(string text, params string[] rowTexts)
        {
            // With row texts, only the Row holding them and the link text is searched. The link's
            // inner HTML must flatten to exactly the text, else Missing is thrown with the page
            // text.
            Match link = Regex.Matches(rowTexts.Length == 0 ? Html : Row(rowTexts.Concat(new[] { text }).ToArray()),
                @"<a[^>]*__doPostBack\(([^,]*),([^)]*)\)[^>]*>(.*?)</a>", All).Cast<Match>().FirstOrDefault(a => Flatten(a.Groups[3].Value) == text)
                ?? throw Missing("link " + text);
            // The raw arguments are decoded first, since "&#39;" must become a quote before Trim
            // can strip it.
            return Post(WebUtility.HtmlDecode(link.Groups[1].Value).Trim('\''), WebUtility.HtmlDecode(link.Groups[2].Value).Trim('\''));
        }

        /// <summary>The first table header cell, else the first innermost row, holding all the texts.</summary>
        public string Row(params string[] texts) =>
            Regex.Matches(Html, "<th\\b.*?</th>", All).Cast<Match>().Concat(Regex.Matches(Html, @"<tr\b(?:(?!<tr\b).)*?</tr>", All).Cast<Match>())
                .Select(m => m.Value).FirstOrDefault(r => texts.All(Flatten(r).Contains))
            ?? throw Missing("row with " + string.Join(", ", texts));

        /// <summary>Posts the form back as __doPostBack(target, argument) does.</summary>
        public Browser Post(string target, string argument)
        {
            var form = new Dictionary<string, string>();
            foreach (string input in Tags(Html, "input"))
            {
                // An input without a type attribute counts as a text box.
                string type = Attr(input, "type") ?? "text", name = Attr(input, "name");
                bool box = type == "checkbox" || type == "radio";
                // Submit, button and image inputs are skipped so only the pressed button, queued
                // by Press, is sent. Unticked boxes and radios are left out, as browsers do.
                if (name != null && type != "submit" && type != "button" && type != "image" && (!box || Attr(input, "checked") != null))
                {
                    // A ticked box without a value sends "on"; a text input without a value sends
                    // an empty string.
                    form[name] = Attr(input, "value") ?? (box ? "on" : "");
                }
            }
            // One newline right after the opening tag is dropped, as HTML parsing ignores it in a
            // textarea.
            foreach (Match area in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]+)\"[^>]*>\r?\n?(.*?)</textarea>", All))
            {
                form[WebUtility.HtmlDecode(area.Groups[1].Value)] = WebUtility.HtmlDecode(area.Groups[2].Value);
            }
            foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", All))
            {
                var options = Tags(select.Groups[2].Value, "option").ToList();
                // With no option marked selected, the first option's value is sent, as a
                // single-choice select does.
                form[WebUtility.HtmlDecode(select.Groups[1].Value)] = Attr(options.FirstOrDefault(o => Attr(o, "selected") != null) ?? options[0], "value");
            }
            // Set after scraping, so they replace the page's own hidden __EVENTTARGET and
            // __EVENTARGUMENT inputs.
            form["__EVENTTARGET"] = target;
            form["__EVENTARGUMENT"] = argument;
            // Queued values go in last so they win over everything scraped.
            foreach (var field in set)
            {
                form[field.Key] = field.Value;
            }
            // Emptied here so queued values never carry into a later postback.
            set.Clear();
            // Only the page's first form is used; the body is URL-encoded key=value pairs joined
            // by "&".
            return Send(new Uri(Url, Attr(Tags(Html, "form").First(), "action")),
                string.Join("&", form.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
        }

        /// <summary>
        /// The message carries the address and the page's text, so a failed lookup shows what was
        /// on screen.
        /// </summary>
        private Exception Missing(string what) => new InvalidOperationException("No " + what + " on " + Url + ": " + Text);

        /// <summary>
        /// "\b" stops "input" from matching a longer tag name; only the opening tag is returned.
        /// </summary>
        private static IEnumerable<string> Tags(string html, string tag) =>
            Regex.Matches(html, "<" + tag + "\\b[^>]*>").Cast<Match>().Select(m => m.Value);

        private static string Attr(string tag, string name)
        {
            // The leading white space keeps "name" from matching inside an attribute like
            // "data-name"; only double-quoted values are found.
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        private Browser Send(Uri url, string form)
        {
            for (int redirects = 0; ; redirects++)
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.CookieContainer = cookies;
                // Redirects are followed by the loop below, so the final Url is known, the POST
                // body can be dropped and the count bounded.
                request.AllowAutoRedirect = false;
                // 300000 ms is five minutes, for both the response and reading it.
                request.Timeout = request.ReadWriteTimeout = 300000;
                if (form != null)
                {
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    using (var writer = new StreamWriter(request.GetRequestStream()))
                    {
                        writer.Write(form);
                    }
                }
                try
                {
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        string location = response.Headers["Location"];
                        // A non-3xx status, a 3xx without Location, or the response after ten
                        // followed redirects is kept as the page. After redirects reaches 10, even
                        // a redirect is returned.
                        if ((int)response.StatusCode / 100 != 3 || location == null || redirects == 10)
                        {
                            Url = url;
                            Html = new StreamReader(response.GetResponseStream()).ReadToEnd();
                            return this;
                        }
                        // Location may be relative, so it resolves against the current address.
                        // The form is dropped so the next request is a GET, as a browser does
                        // after a redirect from a POST.
                        url = new Uri(url, location);
                        form = null;
                    }
                }
                catch (WebException e) when (e.Response != null)
                {
                    // Error statuses come with a body, which is flattened into the message.
                    // Failures without a response, such as timeouts, pass through unchanged.
                    throw new WebException(url + ": " + e.Message + " " + Flatten(new StreamReader(e.Response.GetResponseStream()).ReadToEnd()), e);
                }
            }
        }
    }
}
