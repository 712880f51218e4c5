/*
 * Writes a comma-separated log, opens it through the log viewer's file manager, and checks both
 * the grid rows and one row's detail view.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace PellaRio.Tests
{
    public class LogViewerTests
    {
        [Fact]
        public void OpenedLogFileFillsTheGridAndARowShowsItsDetail()
        {
            // Most lines have ten fields. The third line has four and is expected to produce no
            // row, since only three Detail links are counted. The last line's message holds a
            // comma and a semicolon.
            File.WriteAllLines(SiteClient.DataPath("Logs", "viewer.log"), new[]
            {
                "2026-01-02 03:04:05,7,Van,2,5.1,1.0.0.0,12,0,1,first",
                "2026-01-02 03:04:06,7,Van,2,5.1,1.0.0.0,12,1,1,second",
                "short,line,of,fields",
                "2026-01-02 03:04:07,8,Truck,3,5.2,1.0.0.0,13,2,5,a, b;c"
            });
            SiteClient client = SiteClient.SignedIn();
            client.Get("LogViewer/LogViewer.aspx");
            Assert.Contains("~/App_Data/Logs/", client.Html);

            client.PostBack(SiteClient.Main + "fileManager", "file:viewer.log");
            Assert.Contains("<td>0</td>", client.Html);
            // The eighth field becomes a level name: 0 shows as Info, 1 as Warning and 2 as Error.
            Assert.Contains("<td>Van</td><td>2</td><td>5.1</td><td>1.0.0.0</td><td>12</td><td>Info</td><td>1</td>", client.Html);
            Assert.Contains("<td>Warning</td>", client.Html);
            Assert.Contains("<td>8</td><td>Truck</td><td>3</td><td>5.2</td><td>1.0.0.0</td><td>13</td><td>Error</td><td>5</td>", client.Html);
            Assert.Equal(3, Regex.Matches(client.Html, "'Detail\\|\\d+'").Count);

            client.PostBack(SiteClient.Main + "gvFileData", "Detail|2");
            // The detail shows the message from the tenth field on, keeping "a, b" with its comma
            // and showing the semicolon as a line break. CRLF is normalised before the compare.
            Assert.Contains(">a, b\nc</textarea>", client.Html.Replace("\r\n", "\n"));
        }
    }
}
