/*
 * Round-trips the Admin page's settings form through SiteClient.SaveSettings and reads them back
 * from a fresh page load. It checks the default service addresses, and that a saved theme applies
 * to pages with the master page while the login page keeps Aqua. Tests that change settings
 * restore them in a finally block, because the settings are saved on the site and seen by every
 * other test.
 */
using System.Collections.Generic;
using Xunit;

namespace PellaRio.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Builds a change set covering every setting field on the Admin form, so one save sets
        /// them all at once.
        /// </summary>
        static Dictionary<string, string> Settings(bool archive, string archivePath, string keepFor, string logLevel, string logPath, bool cleanUp,
            string theme, string endpoint, string tempPath, string clientUrl)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>
            {
                { SiteClient.Main + "tbArchivePath", archivePath }, { SiteClient.Main + "cbArchiveKeepFor", keepFor },
                { SiteClient.Main + "cbLogLevel", logLevel }, { SiteClient.Main + "tbLogPath", logPath }, { SiteClient.Main + "cbTheme", theme },
                { SiteClient.Main + "tbEndpointURL", endpoint }, { SiteClient.Main + "tbTempUploadPath", tempPath },
                { SiteClient.Main + "tbClientDownloadURL", clientUrl }
            };
            // A null value makes Submit drop the field, which posts the check box as unchecked, as
            // a browser does.
            fields[SiteClient.Main + "chkArchiveEnabled"] = archive ? "on" : null;
            fields[SiteClient.Main + "chkLogCleanUp"] = cleanUp ? "on" : null;
            return fields;
        }

        [Fact]
        public void SavedSettingsComeBackAfterAReload()
        {
            // Every value differs from the one restored at the end, so each assertion proves the
            // save took effect.
            SiteClient.SaveSettings(Settings(true, "~/App_Data/Archive2", "7", "1", "~/App_Data/Logs", true,
                "Glass", "http://server/Server.svc", "~/App_Data/Temp2", "http://server/ClientList.aspx"));
            try
            {
                // A new signed-in client loads the page from scratch, so the values come from what
                // the site saved and not from the posted form.
                string html = SiteClient.AtAdmin().Html;

                Assert.Contains("id=\"ctl00_MainContent_chkArchiveEnabled\" type=\"checkbox\" name=\"ctl00$MainContent$chkArchiveEnabled\" checked=\"checked\"", html);
                Assert.Contains("value=\"~/App_Data/Archive2\"", html);
                // The posted keep-for value 7 must come back as the selected option, shown as One
                // Week; level 1 likewise shows as Warnings and Errors.
                Assert.Contains("<option value=\"7\" selected=\"selected\">One Week</option>", html);
                Assert.Contains("<option value=\"1\" selected=\"selected\">Warnings and Errors</option>", html);
                Assert.Contains("name=\"ctl00$MainContent$chkLogCleanUp\" checked=\"checked\"", html);
                Assert.Contains("<option value=\"Glass\" selected=\"selected\">Glass</option>", html);
                Assert.Contains("value=\"http://server/Server.svc\"", html);
                Assert.Contains("value=\"~/App_Data/Temp2\"", html);
                Assert.Contains("value=\"http://server/ClientList.aspx\"", html);
            }
            finally
            {
                // Writes back the values the other tests expect, such as the empty theme and
                // LogLevel 0, which StartTests looks for in the log.
                SiteClient.SaveSettings(Settings(false, "~/App_Data/Archive", "0", "0", "~/App_Data/Logs", false, "", "", "~/App_Data/TempUpload", ""));
            }
        }

        [Fact]
        public void DefaultAddressesHaveNoAdminFolder()
        {
            // With the endpoint and client addresses left empty, the page is expected to show
            // defaults built from the site's base URL with no Admin folder in them.
            string html = SiteClient.AtAdmin().Html;

            Assert.Contains(">http://127.0.0.1:8080/Server.svc</span>", html);
            Assert.Contains(">http://127.0.0.1:8080/ClientList.aspx</span>", html);
        }

        [Fact]
        public void SavedThemeShowsOnPagesWithTheMasterAndAquaOnLogin()
        {
            // Before the change the Admin page shows Aqua.
            Assert.Contains("class=\"dx-Aqua\"", SiteClient.AtAdmin().Html);
            // Only the theme is changed; every other field keeps the value the page shows, because
            // Submit starts from the form's current fields.
            SiteClient.SaveSettings(new Dictionary<string, string> { { SiteClient.Main + "cbTheme", "RedWine" } });
            try
            {
                Assert.Contains("class=\"dx-RedWine\"", SiteClient.AtAdmin().Html);
                Assert.Contains("class=\"dx-RedWine\"", SiteClient.SignedIn().Html);

                // A client with no cookies reaches the login page without the master page, which
                // must stay Aqua whatever theme is saved.
                SiteClient anonymous = new SiteClient();
                anonymous.Get("Login.aspx");
                Assert.Contains("class=\"dx-Aqua\"", anonymous.Html);
                Assert.DoesNotContain("RedWine", anonymous.Html);
            }
            finally
            {
                // Clears the saved theme again, so later tests see Aqua as the first assertion
                // expects.
                SiteClient.SaveSettings(new Dictionary<string, string> { { SiteClient.Main + "cbTheme", "" } });
            }
        }
    }
}
