/*
 * Checks device pack registration on the admin page against a licence server that refuses every
 * request. Registering and unregistering a serial each come back with the page's serial-number
 * message. A callback with too few fields gives the generic error. With no serials, the grid holds
 * only its header and the count and refresh callbacks answer with an empty string. Each test
 * except the short-field one also asserts that no License.xml exists under the data path
 * afterwards.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace PellaRio.Tests
{
    public class DevicePacksTests
    {
        const string Register = SiteClient.Main + "ucRegister1$callbackApplyLicense";

        static readonly string LicenseFile = SiteClient.DataPath("Config", "License", "License.xml");

        [Fact]
        public void RegisteringAPackIsRefusedByTheLicenceServer()
        {
            SiteClient client = SiteClient.AtAdmin();
            Assert.Contains("<option value=\"NY\">New York</option>", client.Html);
            Assert.Contains("<option value=\"US\">United States</option>", client.Html);

            // The argument is seven tab-separated fields. The next test sends only two and gets
            // the generic error instead of the licence server's refusal.
            string result = client.Callback(Register, "SER-1234\tme@example.com\tCompany\tName\tNY\tUS\tReseller");

            Assert.Equal("There was a problem with the serial number you entered.  Please try your registration again.", result);
            Assert.False(File.Exists(LicenseFile));
        }

        [Fact]
        public void FewerThanSevenFieldsIsAnError()
        {
            Assert.Equal("Error registering the serial number!", SiteClient.AtAdmin().Callback(Register, "SER-1234\tme@example.com"));
        }

        [Fact]
        public void UnregisterIsRefusedByTheLicenceServer()
        {
            string result = SiteClient.AtAdmin().Callback(SiteClient.Main + "callbackUnregister", "SER-1234");

            Assert.Equal("There was a problem with the serial number you entered!", result);
            Assert.False(File.Exists(LicenseFile));
        }

        [Fact]
        public void WithNoSerialsTheGridIsEmptyAndTheCountShowsNothing()
        {
            SiteClient client = SiteClient.AtAdmin();

            // Lazily cuts the markup from the grid's id to its first closing table tag, so the
            // asserts look only inside this grid. Singleline lets the dot run across line breaks.
            string grid = Regex.Match(client.Html, "id=\"ctl00_MainContent_gvSerials\".*?</table>", RegexOptions.Singleline).Value;
            Assert.Contains("<th>Serial Number</th>", grid);
            Assert.DoesNotContain("<td", grid);
            Assert.Equal("", client.Callback(SiteClient.Main + "callbackGetSerialCount", ""));
            Assert.Equal("", client.Callback(SiteClient.Main + "callbackRefreshLicenses", ""));
            Assert.False(File.Exists(LicenseFile));
        }
    }
}
