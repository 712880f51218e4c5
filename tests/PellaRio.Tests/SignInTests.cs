using System.Collections.Generic;
using System.IO;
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
            SiteClient client = SiteClient.SignedIn("admin", "wrong");

            Assert.Contains("Unknown Username or Password. Please try again!", client.Html);
            Assert.EndsWith("/Login.aspx", client.Url.AbsolutePath);
        }

        [Fact]
        public void DamagedOrEmptyUsersFileGivesNoBuiltInAdminAndIsNotOverwritten()
        {
            string file = SiteClient.DataPath("Config", "Users.xml");
            string saved = File.Exists(file) ? File.ReadAllText(file) : null;
            SiteClient admin = SiteClient.AtAdmin();
            string damaged = "<?xml version=\"1.0\" standalone=\"yes\"?>\n<DocumentElement>\n  <Users>\n    <Username>ops";
            File.WriteAllText(file, damaged);
            try
            {
                Assert.Contains("Unknown Username or Password. Please try again!", SiteClient.SignedIn().Html);

                admin.PostBack(SiteClient.Main + "gvUsers", "New");
                admin.PostBack(SiteClient.Main + "gvUsers", "Update", new Dictionary<string, string> { { SiteClient.Main + "gvUsers$editor0", "dave" }, { SiteClient.Main + "gvUsers$editForm$tbEdit_Password", "pw" } });
                Assert.Equal(damaged, File.ReadAllText(file));

                File.WriteAllText(file, "<?xml version=\"1.0\" standalone=\"yes\"?>\n<DocumentElement />");
                Assert.Contains("Unknown Username or Password. Please try again!", SiteClient.SignedIn().Html);
            }
            finally
            {
                if (saved == null)
                    File.Delete(file);
                else
                    File.WriteAllText(file, saved);
            }
        }

        [Fact]
        public void AnonymousVisitorIsSentToLogin()
        {
            SiteClient client = new SiteClient();
            client.Get("Admin/Admin.aspx");

            Assert.EndsWith("/Login.aspx", client.Url.AbsolutePath);
            Assert.Contains("txtPassword", client.Html);
        }
    }
}
