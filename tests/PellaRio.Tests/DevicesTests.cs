/*
 * Tests the admin page's device grid against a Terminals.xml written straight into the data path.
 * The grid lists the file's rows, and a Delete postback removes a row from both the page and the
 * file. The Refresh button rereads a file that changed after the page was loaded.
 */
using System.IO;
using Xunit;

namespace PellaRio.Tests
{
    public class DevicesTests
    {
        static readonly string TerminalFile = SiteClient.DataPath("Config", "License", "Terminals.xml");

        /// <summary>
        /// Overwrites the file with one Terminals element per alias, numbering device IDs from 101.
        /// For example, "Van One" and "Van Two" become 101 and 102. Type and client version are
        /// fixed at 2 and 5.1.
        /// </summary>
        static void WriteTerminals(params string[] aliases)
        {
            string xml = "<DocumentElement>";
            for (int i = 0; i < aliases.Length; i++)
                xml += "<Terminals><DeviceID>" + (101 + i) + "</DeviceID><Alias>" + aliases[i] + "</Alias><TerminalType>2</TerminalType><ClientVersion>5.1</ClientVersion></Terminals>";
            Directory.CreateDirectory(Path.GetDirectoryName(TerminalFile));
            File.WriteAllText(TerminalFile, xml + "</DocumentElement>");
        }

        [Fact]
        public void RegisteredTerminalsAreListedAndOneIsDeleted()
        {
            WriteTerminals("Van One", "Van Two");

            SiteClient client = SiteClient.AtAdmin();
            Assert.Contains("<td>101</td><td>Van One</td><td>2</td><td>5.1</td>", client.Html);
            Assert.Contains("<td>102</td><td>Van Two</td>", client.Html);

            client.PostBack(SiteClient.Main + "gvDevices", "Delete|101");
            Assert.DoesNotContain("Van One", client.Html);
            Assert.Contains("Van Two", client.Html);
            Assert.DoesNotContain("Van One", File.ReadAllText(TerminalFile));
            Assert.Contains("Van Two", File.ReadAllText(TerminalFile));
        }

        [Fact]
        public void RefreshReadsTheTerminalFileAgain()
        {
            WriteTerminals("Truck");
            SiteClient client = SiteClient.AtAdmin();
            WriteTerminals("Truck", "Forklift");

            // Posts only the button's name and value. The second terminal was written after the
            // page loaded, so it can show only if the handler reads the file again.
            client.Submit(new System.Collections.Generic.Dictionary<string, string> { { SiteClient.Main + "btnRefreshDevices", "Refresh" } });

            Assert.Contains("<td>Forklift</td>", client.Html);
        }
    }
}
