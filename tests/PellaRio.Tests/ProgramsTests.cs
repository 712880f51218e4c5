/*
 * Tests the Admin page's program list and file manager against files placed under
 * App_Data/Programs. It checks that only .itbx and .itbz files are offered, that adding a program
 * twice lists it once, that deleting a program removes the row but keeps the file, and that
 * uploads overwrite files of the same name. It also checks that the file manager cannot leave its
 * root folder.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace PellaRio.Tests
{
    public class ProgramsTests
    {
        [Fact]
        public void UploadedProgramIsListedAddedOnceAndDeletedFromTheListOnly()
        {
            string folder = SiteClient.DataPath("Programs", "jobs");
            Directory.CreateDirectory(folder);
            // Two files have program extensions and one does not, so the list must show exactly
            // the first two.
            foreach (string name in new[] { "route.itbx", "stock.itbz", "other.itbq" })
                File.WriteAllText(Path.Combine(folder, name), "<Program />");

            SiteClient client = SiteClient.AtAdmin();
            // Posting the combo back with an empty argument makes the page fill it with the
            // uploaded programs.
            client.PostBack(SiteClient.Main + "cbUploadedPrograms", "");
            // Captures the option's value, the path that the add callback and the delete command
            // take; an empty match means route.itbx was not offered.
            string route = Regex.Match(client.Html, "<option value=\"([^\"]*route\\.itbx)\">jobs/route\\.itbx</option>").Groups[1].Value;
            Assert.NotEqual("", route);
            Assert.Contains(">jobs/stock.itbz</option>", client.Html);
            Assert.DoesNotContain("other.itbq", client.Html);

            // The same program is added twice; the grid must still show a single row for it.
            client.Callback(SiteClient.Main + "callbackAddProgram", route);
            client.Callback(SiteClient.Main + "callbackAddProgram", route);
            client.Get("Admin/Admin.aspx");
            Assert.Single(Regex.Matches(client.Html, "<td>jobs/route.itbx</td>"));
            // Once a program is added it must drop out of the combo of programs still available to
            // add.
            client.PostBack(SiteClient.Main + "cbUploadedPrograms", "");
            Assert.DoesNotContain(">jobs/route.itbx</option>", client.Html);

            // The delete command carries the program's path; the row goes away but the file on
            // disk must stay, which the next assertion checks.
            client.PostBack(SiteClient.Main + "gvPrograms", "Delete|" + route);
            Assert.DoesNotContain("<td>jobs/route.itbx</td>", client.Html);
            Assert.True(File.Exists(route));
        }

        [Fact]
        public void FileManagerShowsTheProgramFolderAndAnUploadReplacesAFileOfTheSameName()
        {
            Directory.CreateDirectory(SiteClient.DataPath("Programs", "folder"));
            SiteClient client = SiteClient.AtAdmin();
            Assert.Contains(">folder</a>]", client.Html);

            // The second upload with the same name must replace the first file's content and must
            // not show the overwrite error.
            client.Upload(SiteClient.Main + "fileManager", "upload.itbx", "first");
            client.Upload(SiteClient.Main + "fileManager", "upload.itbx", "second");

            Assert.Equal("second", File.ReadAllText(SiteClient.DataPath("Programs", "upload.itbx")));
            Assert.Contains(">upload.itbx</a>", client.Html);
            Assert.DoesNotContain("could not be overwritten", client.Html);
        }

        [Fact]
        public void FileManagerStaysInsideItsRootFolder()
        {
            SiteClient client = SiteClient.AtAdmin();
            // Asking for the parent folder from the root must leave the view at
            // ~/App_Data/Programs/, so the Config folder next to it is not listed.
            client.PostBack(SiteClient.Main + "fileManager", "folder:..");
            Assert.Contains(">~/App_Data/Programs/</div>", client.Html);
            Assert.DoesNotContain(">Config</a>]", client.Html);
        }
    }
}
