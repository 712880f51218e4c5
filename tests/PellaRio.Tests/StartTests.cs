/*
 * Checks the site's start and end work through today's log file under App_Data/Logs. The first
 * test triggers a start, checks the folders it creates, then restarts the site and counts the
 * stopping lines before and after. The second test saves log level 2, restarts, and expects the
 * log to stay unchanged, then restores level 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace PellaRio.Tests
{
    public class StartTests
    {
        static string TodaysLog()
        {
            // The file name is today's local date as eight digits, yyyyMMdd; a missing file reads
            // as empty, so the counts start at zero.
            string path = SiteClient.DataPath("Logs", DateTime.Now.ToString("yyyyMMdd") + ".log");
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        static int Count(string text, string part)
        {
            // The part is escaped so its text is matched literally; the result is the count of
            // separate occurrences.
            return Regex.Matches(text, Regex.Escape(part)).Count;
        }

        [Fact]
        public void StartMakesTheFoldersAndLogsTheSettingsAndTheEndLogsStopping()
        {
            // The first request makes sure the application has started before the folders it
            // creates are checked.
            new SiteClient().Get("Login.aspx");
            Assert.True(Directory.Exists(SiteClient.DataPath("TempUpload")));
            Assert.True(Directory.Exists(SiteClient.DataPath("Programs")));

            // Stopping lines from earlier runs are counted first, so the check holds however many
            // runs the day's log already holds.
            int stopping = Count(TodaysLog(), ",0,2,Server Stopping");
            SiteClient.RestartSite();

            string log = TodaysLog();
            Assert.Equal(stopping + 1, Count(log, ",0,2,Server Stopping"));
            // Only the text after the last stopping line is searched, so the configuration line
            // must come from the start that followed the restart.
            Assert.Contains(",0,1,Server Configuration;", log.Substring(log.LastIndexOf("Server Stopping")));
            Assert.Contains(";LogLevel=0;", log);
        }

        [Fact]
        public void ErrorsOnlyLevelWritesNoInformation()
        {
            // Saves log level 2 before the restart, so that level is in force for the stop and the
            // start.
            SiteClient.SaveSettings(new Dictionary<string, string> { { SiteClient.Main + "cbLogLevel", "2" } });
            try
            {
                string before = TodaysLog();
                SiteClient.RestartSite();

                // The whole log must be unchanged, so neither the stop nor the start wrote a line
                // at this level.
                Assert.Equal(before, TodaysLog());
            }
            finally
            {
                // Puts level 0 back, which the first test expects to find in the logged
                // configuration.
                SiteClient.SaveSettings(new Dictionary<string, string> { { SiteClient.Main + "cbLogLevel", "0" } });
            }
        }
    }
}
