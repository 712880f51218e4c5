/*
 * Checks sign-in: the default admin credentials land on Default.aspx, a wrong password keeps the
 * visitor on Login.aspx with a message, and an anonymous request for a protected page is
 * redirected to the login page.
 */
using Xunit;

namespace PellaRio.Tests
{
    public class SignInTests
    {
        [Fact]
        public void FreshSiteAcceptsAdminAndLandsInTheSite()
        {
            SiteClient client = SiteClient.SignedIn();

            Assert.EndsWith("/Default.aspx", client.Url.AbsolutePath);
            Assert.Contains("Logout", client.Html);
        }

        [Fact]
        public void WrongPasswordShowsTheMessage()
        {
            // SignedIn still returns a client when the login fails; it is simply left on the login
            // page showing the response.
            SiteClient client = SiteClient.SignedIn("admin", "wrong");

            Assert.Contains("Unknown Username or Password. Please try again!", client.Html);
            Assert.EndsWith("/Login.aspx", client.Url.AbsolutePath);
        }

        [Fact]
        public void AnonymousVisitorIsSentToLogin()
        {
            // A new client has an empty cookie container, so it has no sign-in.
            SiteClient client = new SiteClient();
            client.Get("Admin/Admin.aspx");

            Assert.EndsWith("/Login.aspx", client.Url.AbsolutePath);
            Assert.Contains("txtPassword", client.Html);
        }
    }
}
