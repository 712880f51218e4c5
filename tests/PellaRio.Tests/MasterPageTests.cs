/*
 * Drives the signed-in site through SiteClient and checks the master page: the server name and
 * version line, the profile menu's navigation, and sign-out. Each test starts from its own
 * signed-in client, so cookies are not shared between tests.
 */
using System;
using Xunit;

namespace PellaRio.Tests
{
    public class MasterPageTests
    {
        /// <summary>
        /// Unique id of the profile menu control; each test posts it back as the __EVENTTARGET with
        /// the item name as the argument.
        /// </summary>
        const string Menu = "ctl00$HeadLoginView$menuProfile";

        [Fact]
        public void ShowsTheServerNameAndTheVersionLine()
        {
            SiteClient client = SiteClient.SignedIn();

            Assert.Contains(">PellaRio Server</span>", client.Html);
            // The expected line is built from the web assembly's version and the current year, so
            // it follows a version change without editing the test.
            Assert.Contains("V" + typeof(Global).Assembly.GetName().Version + " \u00a9 " + DateTime.Now.Year + " PellaRio", client.Html);
        }

        [Theory]
        [InlineData("Administration", "/Admin/Admin.aspx")]
        [InlineData("LogViewer", "/LogViewer/LogViewer.aspx")]
        [InlineData("Home", "/")]
        public void MenuItemsGoWhereTheySay(string item, string path)
        {
            SiteClient client = SiteClient.SignedIn();
            // Loads the Admin page first, so the menu postback is sent from that page's form and a
            // move to Home proves the menu navigated rather than stayed.
            client.Get("Admin/Admin.aspx");

            client.PostBack(Menu, item);

            Assert.Equal(path, client.Url.AbsolutePath);
            Assert.Contains("Logout", client.Html);
        }

        [Fact]
        public void LogoutSignsOut()
        {
            SiteClient client = SiteClient.SignedIn();

            client.PostBack(Menu, "Logout");
            // After sign-out a protected page must redirect; the client follows redirects, so Url
            // is the address of the page it ended on.
            client.Get("Admin/Admin.aspx");

            Assert.EndsWith("/Login.aspx", client.Url.AbsolutePath);
        }
    }
}
