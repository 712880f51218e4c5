using System;
using System.IO;

namespace DRAVEVEXOmniSvrCore
{
    /// <summary>
    /// A background thread that, at start and then every hour, deletes log files older than
    /// LogFilesKeptFor days when CleanUpLogFiles is on, and archive files older than
    /// KeepArchiveDataFor days when that is not 0.
    /// </summary>
    public class LogCleanUp : BackgroundWorkThread
    {
        public const Int32 LogFilesKeptFor = 7;

        protected override TimeSpan Interval
        {
            get { return TimeSpan.FromHours(1); }
        }

        public void StartLogCleanUpThread()
        {
            StartThread();
        }

        protected override void DoWork()
        {
            ServerConfiguration sc = new ServerConfiguration();

            if (sc.CleanUpLogFiles)
                DeleteFilesOlderThan(sc.ConvertURLPathToPhysicalPath(sc.LogFilePath), LogFilesKeptFor);

            if (0 != sc.KeepArchiveDataFor)
                DeleteFilesOlderThan(sc.ConvertURLPathToPhysicalPath(sc.ArchivePath), sc.KeepArchiveDataFor);
        }

        static void DeleteFilesOlderThan(String strFolder, Int32 iDays)
        {
            if (false == Directory.Exists(strFolder))
                return;

            DateTime dtOldest = DateTime.Now.AddDays(-iDays);
            foreach (String strFile in Directory.GetFiles(strFolder, "*", SearchOption.AllDirectories))
            {
                if (File.GetLastWriteTime(strFile) < dtOldest)
                    File.Delete(strFile);
            }
        }
    }
}
