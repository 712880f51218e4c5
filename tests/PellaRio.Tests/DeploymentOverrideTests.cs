/*
 * Integration tests for the deployment override page. ChooseProgram writes a program file listing
 * two validation files plus a matching .ini, registers the program through the admin upload list
 * and selects it, and Edit drives the settings tree through its edit row. The tests then compare
 * the rendered grid with the .ini text that the edits produce.
 */
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace PellaRio.Tests
{
    public class DeploymentOverrideTests
    {
        /// <summary>
        /// Control name of the settings tree that every postback below targets; the editor field
        /// name is built by appending to it.
        /// </summary>
        const string Tree = SiteClient.Main + "ucDeploymentOverride$treeSettings";
        /// <summary>
        /// Control name of the program combo whose option value selects the program whose settings
        /// the tree shows.
        /// </summary>
        const string Programs = SiteClient.Main + "ucDeploymentOverride$cbProgram";

        /// <summary>Publishes a program with two validation files and an .ini, and chooses it.</summary>
        static SiteClient ChooseProgram(out string ini, string iniText = null)
        {
            // The .itbx lists Customers.csv and Items.xml, and the .ini has matching sections, so
            // those sections appear in the grid.
            string folder = SiteClient.DataPath("Programs", "override");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "route.itbx"),
                "<Program ID=\"route-1\"><ValidationFiles><ValidationFile FileName=\"/data/Customers.csv\" /><ValidationFile FileName=\"/data/Items.xml\" /></ValidationFiles></Program>");
            ini = Path.Combine(folder, "route.ini");
            File.WriteAllText(ini, iniText ?? "[Program]\nDownloadMode=1\n[GPSTracking]\nMapLongitude=Lon\n[Customers.csv]\nFileType=CSV\nDataSource=Server=db;User=u\n[Items.xml]\nFileType=XML\n");

            SiteClient client = SiteClient.AtAdmin();
            client.PostBack(SiteClient.Main + "cbUploadedPrograms", "");
            string uploaded = Regex.Match(client.Html, "<option value=\"([^\"]*override/route\\.itbx)\"").Groups[1].Value;
            // The program is added only when the upload list offers it; otherwise the match is
            // empty and the callback is skipped.
            if (uploaded != "")
                client.Callback(SiteClient.Main + "callbackAddProgram", uploaded);
            // The page is reloaded and the combo refreshed so the newly added program appears
            // among its options before it is selected.
            client.Get("Admin/Admin.aspx");
            client.PostBack(Programs, "");
            string program = Regex.Match(client.Html, "<option value=\"([^\"]*override/route\\.itbx)\">override/route.itbx</option>").Groups[1].Value;
            // The tree's custom callback carries the chosen program as a posted field, which loads
            // that program's .ini into the grid.
            client.PostBack(Tree, "CustomCallback|", new Dictionary<string, string> { { Programs, program } });
            return client;
        }

        /// <summary>
        /// Keys are named Section_Key. The edit row is opened first, and Update then posts the new
        /// value; the HTML after Update is returned.
        /// </summary>
        static string Edit(SiteClient client, string key, string value)
        {
            client.PostBack(Tree, "Edit|" + key);
            return client.PostBack(Tree, "Update", new Dictionary<string, string> { { Tree + "$editorValueField", value } });
        }

        [Fact]
        public void ChosenProgramShowsItsSettingsAndAnEditIsWrittenToTheIni()
        {
            string ini;
            SiteClient client = ChooseProgram(out ini);
            Assert.Contains("<td style=\"font-weight:bold;\">Program</td><td></td><td></td>", client.Html);
            Assert.Contains("<td>DownloadMode</td><td>1</td>", client.Html);
            Assert.Contains("<td style=\"font-weight:bold;\">GPSTracking</td>", client.Html);
            Assert.Contains("<td style=\"font-weight:bold;\">Customers.csv</td>", client.Html);
            Assert.Contains("<td>DataSource</td><td>Server=db;User=u</td>", client.Html);
            Assert.Contains("<td style=\"font-weight:bold;\">Items.xml</td>", client.Html);
            // The .ini has no AssemblyMethod key, yet the test expects it listed with an empty
            // value.
            Assert.Contains("<td>AssemblyMethod</td><td></td>", client.Html);

            Edit(client, "Program_Download", "Data Source=master");
            string file = File.ReadAllText(ini);
            // A new key is expected after the existing ones in its section, with its value stored
            // behind an ENC: prefix, while the grid still shows the plain text.
            Assert.Matches("\\[Program\\]\\s+DownloadMode=1\\s+Download=ENC:\\S+\\s+\\[GPSTracking\\]", file);
            Assert.DoesNotContain("Data Source=master", file);
            Assert.Contains("<td>Download</td><td>Data Source=master</td>", client.Html);
            Assert.DoesNotContain("DownloadTable=", file);
            // The section after the edited one must keep its exact text, including the blank line
            // after it.
            Assert.Contains("[Items.xml]\nFileType=XML\n\n", file);

            // The section is expanded before editing one of its keys.
            client.PostBack(Tree, "Toggle|GPSTracking");
            Edit(client, "GPSTracking_MapLatitude", "Lat");
            // MapLatitude is expected before the existing MapLongitude rather than appended after
            // it.
            Assert.Matches("MapLatitude=Lat\\s+MapLongitude=Lon", File.ReadAllText(ini));
            Assert.Contains("<td>MapLatitude</td><td>Lat</td>", client.Html);
            // Writing the file also leaves the Customers.csv DataSource value in ENC: form,
            // although it was plain text in the original .ini.
            Assert.Matches("DataSource=ENC:\\S+", File.ReadAllText(ini));
        }

        [Fact]
        public void KeyColumnIsReadOnlySectionsHaveNoEditButtonAndKeysBeforeAnyHeaderAreKept()
        {
            string ini;
            // The first line, Orphan=kept, comes before any section header.
            SiteClient client = ChooseProgram(out ini, "Orphan=kept\n[Program]\nDownloadMode=1\n");
            client.PostBack(Tree, "Toggle|GPSTracking");
            // Section rows must not carry an edit link.
            Assert.DoesNotMatch(">(Program|GPSTracking)</td><td></td><td><a", client.Html);
            Assert.DoesNotMatch("bold;\">\\w", client.Html);
            Assert.DoesNotContain("Edit|Program'", client.Html);
            Assert.Contains("Edit|Program_DownloadMode'", client.Html);

            client.PostBack(Tree, "Edit|Program_DownloadMode");
            // In the edit row the key is plain text; only the value is an input, and it is filled
            // with the current value.
            Assert.Contains(">DownloadMode</span></td><td><input", client.Html);
            Assert.DoesNotContain("editorValueKeyField", client.Html);
            Assert.Contains("value=\"1\" name=\"" + Tree + "$editorValueField\"", client.Html);

            client.PostBack(Tree, "Update", new Dictionary<string, string> { { Tree + "$editorValueField", "2" } });
            string file = File.ReadAllText(ini);
            Assert.Contains("DownloadMode=2", file);
            // Rewriting the file must keep the line that has no section.
            Assert.Contains("Orphan=kept", file);
        }
    }
}
