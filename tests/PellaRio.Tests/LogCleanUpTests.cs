/*
 * Checks that the log clean-up setting takes effect when the site starts. Each test back-dates
 * empty files under Logs and Archive, saves the clean-up settings, restarts the site, waits, and
 * then checks which files are still there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace PellaRio.Tests
{
    public class LogCleanUpTests
    {
        /// <summary>
        /// Creates an empty file and sets its last write time the given number of days in the past.
        /// That date is the age the clean-up is tested against.
        /// </summary>
        static string OldFile(string folder, string name, int days)
        {
            string path = SiteClient.DataPath(folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "");
            File.SetLastWriteTime(path, DateTime.Now.AddDays(-days));
            return path;
        }

        static void SaveCleanUp(bool cleanUp, string keepFor)
        {
            SiteClient.SaveSettings(new Dictionary<string, string>
            {
                { SiteClient.Main + "cbArchiveKeepFor", keepFor }, { SiteClient.Main + "chkLogCleanUp", cleanUp ? "on" : null }
            });
        }

        static void RestartAndWait()
        {
            SiteClient.RestartSite();
            // A fixed pause, not a signal: the asserts count on the clean-up being done within two
            // seconds of the restart.
            System.Threading.Thread.Sleep(2000);
        }

        [Fact]
        public void WithCleanUpOldLogsAndOldArchivesGo()
        {
            // With keep-for set to "3", the 30-day log and the 4-day archive are expected to go,
            // while the 1-day log and the 2-day archive stay.
            string oldLog = OldFile("Logs", "old.log", 30), newLog = OldFile("Logs", "new.log", 1);
            string oldArchive = OldFile("Archive", "old.dat", 4), newArchive = OldFile("Archive", "new.dat", 2);

            SaveCleanUp(true, "3");
            try
            {
                RestartAndWait();
            }
            finally
            {
                // Switches clean-up off again even when the restart throws, so later restarts in
                // other tests don't delete their files.
                SaveCleanUp(false, "0");
            }

            Assert.False(File.Exists(oldLog));
            Assert.True(File.Exists(newLog));
            Assert.False(File.Exists(oldArchive));
            Assert.True(File.Exists(newArchive));
        }

        [Fact]
        public void WithoutCleanUpNothingGoes()
        {
            string oldLog = OldFile("Logs", "kept.log", 30), oldArchive = OldFile("Archive", "kept.dat", 400);

            SaveCleanUp(false, "0");
            RestartAndWait();

            Assert.True(File.Exists(oldLog));
            Assert.True(File.Exists(oldArchive));
        }
    }
}
