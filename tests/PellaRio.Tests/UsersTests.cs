/*
 * Integration tests for the user grid on the admin page. The tests add, edit and delete users
 * through grid postbacks, and they confirm each change by signing in with SiteClient.SignedIn and
 * checking for the Logout link. The tests also check the messages shown for invalid input and how
 * a damaged or empty users file is handled. That test restores the file afterwards.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace PellaRio.Tests
{
    public class UsersTests
    {
        const string Grid = SiteClient.Main + "gvUsers";

        /// <summary>
        /// Opens the grid's new-user row and submits it with the given name and password. It can
        /// reuse a client that is already signed in.
        /// </summary>
        static SiteClient SubmitNewUser(string userName, string password, SiteClient client = null)
        {
            client = client ?? SiteClient.AtAdmin();
            client.PostBack(Grid, "New");
            client.PostBack(Grid, "Update", new Dictionary<string, string> { { Grid + "$editor0", userName }, { Grid + "$editForm$tbEdit_Password", password } });
            return client;
        }

        [Fact]
        public void UserIsAddedSignsInChangesPasswordAndIsDeleted()
        {
            // A fresh setup must already list the built-in admin user.
            Assert.Contains("<td>admin</td>", SiteClient.AtAdmin().Html);

            SiteClient client = SubmitNewUser("bob", "first");
            Assert.Contains("<td>bob</td>", client.Html);
            Assert.Contains("Logout", SiteClient.SignedIn("bob", "first").Html);

            client.PostBack(Grid, "Edit|bob");
            // When editing, the user name field is disabled, so Update posts only the new
            // password.
            Assert.Contains("value=\"bob\" name=\"" + Grid + "$editor0\" disabled=\"disabled\"", client.Html);
            client.PostBack(Grid, "Update", new Dictionary<string, string> { { Grid + "$editForm$tbEdit_Password", "second" } });
            // After the change, the old password must fail and the new one must work.
            Assert.DoesNotContain("Logout", SiteClient.SignedIn("bob", "first").Html);
            Assert.Contains("Logout", SiteClient.SignedIn("bob", "second").Html);

            client.PostBack(Grid, "Delete|bob");
            Assert.DoesNotContain("<td>bob</td>", client.Html);
            // A deleted user can no longer sign in.
            Assert.DoesNotContain("Logout", SiteClient.SignedIn("bob", "second").Html);
        }

        [Theory]
        [InlineData("", "pw", "You must enter a User Name!")]
        [InlineData("admin", "pw", "This User Name is already in use!")]
        [InlineData("carol", "", "You must enter a password!")]
        public void InvalidNewUserShowsTheErrorInTheOpenForm(string userName, string password, string error)
        {
            SiteClient client = SubmitNewUser(userName, password);

            // The error must appear inside the grid's edit form, and no user may be added.
            Assert.Contains("<div class=\"dxgv-error\">" + error + "</div>", client.Html);
            Assert.DoesNotContain("<td>carol</td>", client.Html);
            Assert.DoesNotContain("Logout", SiteClient.SignedIn("carol", "").Html);
        }

        [Fact]
        public void DamagedOrEmptyUsersFileGivesNoBuiltInAdminAndIsNotOverwritten()
        {
            string file = SiteClient.DataPath("Config", "Users.xml");
            string saved = File.Exists(file) ? File.ReadAllText(file) : null;
            // The admin client signs in before the file is damaged, so it can still post after the
            // damage.
            SiteClient admin = SiteClient.AtAdmin();
            string damaged = "<?xml version=\"1.0\" standalone=\"yes\"?>\n<DocumentElement>\n  <Users>\n    <Username>ops";
            File.WriteAllText(file, damaged);
            try
            {
                // With a damaged file, sign-in with the default credentials is rejected, so no
                // built-in admin is available.
                Assert.Contains("Unknown Username or Password. Please try again!", SiteClient.SignedIn().Html);

                SubmitNewUser("dave", "pw", admin);
                // Adding a user must leave the damaged file byte for byte unchanged.
                Assert.Equal(damaged, File.ReadAllText(file));

                File.WriteAllText(file, "<?xml version=\"1.0\" standalone=\"yes\"?>\n<DocumentElement />");
                Assert.Contains("Unknown Username or Password. Please try again!", SiteClient.SignedIn().Html);
            }
            finally
            {
                // Restores the previous file, or removes the file if none existed.
                if (saved == null)
                    File.Delete(file);
                else
                    File.WriteAllText(file, saved);
            }
        }

        [Fact]
        public void EditWithoutAPasswordKeepsTheFormOpen()
        {
            SiteClient client = SiteClient.AtAdmin();
            client.PostBack(Grid, "Edit|admin");
            // Update is posted without a password field.
            client.PostBack(Grid, "Update");

            Assert.Contains("You must enter a password!", client.Html);
            // The failed update must leave the default admin credentials working.
            Assert.Contains("Logout", SiteClient.SignedIn().Html);
        }
    }
}
