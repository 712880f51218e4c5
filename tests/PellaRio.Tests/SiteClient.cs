/*
 * Acts as a browser against the running site for the tests. One HttpClient with its own cookie
 * container keeps the sign-in between calls. Each Get or Submit stores the final Url and Html, and
 * later calls read the form fields out of that Html, so a page must be loaded before Submit,
 * PostBack, Callback or Upload is used. SignedIn, AtAdmin and SaveSettings build on each other to
 * reach the Admin page, and RestartSite touches Web.config to make the site start again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace PellaRio.Tests
{
    /// <summary>
    /// A browser's part against the started site: keeps the cookies, follows redirects and posts a
    /// page's form back with the values it shows, as a browser does.
    /// </summary>
    public class SiteClient
    {
        /// <summary>
        /// Every Get and post address is built from this base, so the site must be listening here
        /// while the tests run.
        /// </summary>
        public const string BaseUrl = "http://127.0.0.1:8080/";

        /// <summary>The prefix of the unique ids of the controls of a page with the master page.</summary>
        public const string Main = "ctl00$MainContent$";

        /// <summary>
        /// The handler's cookie container keeps the sign-in cookie across requests; the handler
        /// also follows redirects, so responses come from the final page.
        /// </summary>
        readonly HttpClient _Client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });

        /// <summary>The physical folder of the site that the tests run against.</summary>
        public static string Root
        {
            // PELLARIO_SITE overrides the folder; otherwise the path is taken relative to the
            // current working directory.
            get { return Environment.GetEnvironmentVariable("PELLARIO_SITE") ?? Path.GetFullPath("../../../../../.run/site"); }
        }

        public static string DataPath(params string[] parts)
        {
            // For example DataPath("Programs", "jobs") gives Root/App_Data/Programs/jobs.
            return Path.Combine(new[] { Root, "App_Data" }.Concat(parts).ToArray());
        }

        public string Html { get; private set; }

        public Uri Url { get; private set; }

        public static SiteClient SignedIn(string userName = "admin", string password = "Admin")
        {
            SiteClient client = new SiteClient();
            client.Get("Login.aspx");
            // Submit merges these values into the login page's own form fields, so the hidden
            // state fields are posted along with them.
            client.Submit(new Dictionary<string, string> { { "txtUsername", userName }, { "txtPassword", password }, { "btnLogin", "Login" } });
            return client;
        }

        public static SiteClient AtAdmin()
        {
            SiteClient client = SignedIn();
            client.Get("Admin/Admin.aspx");
            return client;
        }

        /// <summary>Saves the settings of the Admin page with the changed values.</summary>
        public static void SaveSettings(Dictionary<string, string> changes)
        {
            SiteClient client = AtAdmin();
            // Adds the save button's name to the caller's dictionary so the server raises its
            // click; other fields keep the values the page shows.
            changes[Main + "btnSaveArchive"] = "Save";
            client.Submit(changes);
        }

        string Read(HttpResponseMessage response)
        {
            // After redirects, the response's RequestMessage is the last request sent, so Url is
            // the page actually shown.
            Url = response.RequestMessage.RequestUri;
            Html = response.Content.ReadAsStringAsync().Result;
            return Html;
        }

        public string Get(string path)
        {
            // Blocks on the async call with Result.
            return Read(_Client.GetAsync(BaseUrl + path).Result);
        }

        /// <summary>The fields of the page's form with the values that it shows.</summary>
        public Dictionary<string, string> FormFields()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Follows what a browser posts: buttons, file inputs and disabled inputs are left out,
            // and so are unchecked check boxes. A checked box is sent as "on"; an input with no
            // type counts as text, and one with no value sends an empty string.
            foreach (Match input in Regex.Matches(Html, "<input [^>]*>"))
            {
                string name = Attribute(input.Value, "name"), type = Attribute(input.Value, "type") ?? "text";
                if (name != null && type != "submit" && type != "button" && type != "file" && !input.Value.Contains("disabled") &&
                    (type != "checkbox" || input.Value.Contains("checked")))
                    fields[name] = type == "checkbox" ? "on" : Attribute(input.Value, "value") ?? "";
            }
            // Only selects whose tag starts with name are found; the selected option wins, else
            // the first option, as a browser picks, and a select with no options is left out.
            foreach (Match select in Regex.Matches(Html, "<select name=\"([^\"]+)\".*?</select>", RegexOptions.Singleline))
            {
                Match option = Regex.Match(select.Value, "<option value=\"([^\"]*)\" selected");
                if (!option.Success)
                    option = Regex.Match(select.Value, "<option value=\"([^\"]*)\"");
                if (option.Success)
                    fields[select.Groups[1].Value] = HttpUtility.HtmlDecode(option.Groups[1].Value);
            }
            // The leading line break after the opening tag is trimmed, as a browser ignores it.
            foreach (Match area in Regex.Matches(Html, "<textarea name=\"([^\"]+)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                fields[area.Groups[1].Value] = HttpUtility.HtmlDecode(area.Groups[2].Value).TrimStart('\r', '\n');
            return fields;
        }

        static string Attribute(string tag, string name)
        {
            // The whitespace before the name stops a search for "name" from matching the end of a
            // longer attribute name.
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        string FormAction()
        {
            // The action is resolved against the current page's address, so a relative action
            // posts back to the right folder.
            return new Uri(Url, Attribute(Regex.Match(Html, "<form [^>]*>").Value, "action")).ToString();
        }

        /// <summary>Posts the form with the changed values (null unchecks a check box), as a browser does.</summary>
        public string Submit(Dictionary<string, string> changes)
        {
            Dictionary<string, string> fields = FormFields();
            foreach (KeyValuePair<string, string> change in changes)
            {
                // A null change removes the field, so the post carries no value for it at all.
                if (change.Value == null)
                    fields.Remove(change.Key);
                else
                    fields[change.Key] = change.Value;
            }
            return Read(_Client.PostAsync(FormAction(), new FormUrlEncodedContent(fields)).Result);
        }

        /// <summary>What __doPostBack(target, argument) does.</summary>
        public string PostBack(string target, string argument, Dictionary<string, string> changes = null)
        {
            // Copies the changes so the caller's dictionary is left without the two event fields.
            Dictionary<string, string> all = new Dictionary<string, string>(changes ?? new Dictionary<string, string>());
            all["__EVENTTARGET"] = target;
            all["__EVENTARGUMENT"] = argument;
            return Submit(all);
        }

        /// <summary>An ASPxCallback's PerformCallback(parameter); gives its result.</summary>
        public string Callback(string target, string parameter)
        {
            Dictionary<string, string> fields = FormFields();
            fields["__CALLBACKID"] = target;
            fields["__CALLBACKPARAM"] = parameter;
            // The callback reply does not replace Html or Url, so the client stays on the same
            // page.
            string response = _Client.PostAsync(FormAction(), new FormUrlEncodedContent(fields)).Result.Content.ReadAsStringAsync().Result;
            int bar = response.IndexOf('|');
            // The reply starts with a number and a bar; that many characters after the bar are
            // skipped. For example "3|abcxyz" gives bar 1, skips "abc" and returns "xyz".
            return response.Substring(bar + 1 + int.Parse(response.Substring(0, bar)));
        }

        /// <summary>Chooses a file in a file manager and runs its Upload button.</summary>
        public string Upload(string fileManager, string fileName, string content)
        {
            MultipartFormDataContent form = new MultipartFormDataContent();
            Dictionary<string, string> fields = FormFields();
            // The event fields make the post run as the file manager's upload command.
            fields["__EVENTTARGET"] = fileManager;
            fields["__EVENTARGUMENT"] = "upload";
            foreach (KeyValuePair<string, string> field in fields)
                form.Add(new StringContent(field.Value), field.Key);
            // The file part is named after the file manager with "$file" and carries the given
            // file name and text content.
            form.Add(new StringContent(content), fileManager + "$file", fileName);
            return Read(_Client.PostAsync(FormAction(), form).Result);
        }

        /// <summary>Touches Web.config, so that the application ends and starts again.</summary>
        public static void RestartSite()
        {
            File.SetLastWriteTime(Path.Combine(Root, "Web.config"), DateTime.Now);
            // The 3 s wait gives the application time to end before the next request starts it
            // again; that request returns only once the site is up.
            Thread.Sleep(3000);
            new SiteClient().Get("Login.aspx");
        }
    }
}
