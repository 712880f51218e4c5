using System;
using System.IO;
using System.Reflection;
using System.Threading;

using PellaRio;

namespace DRAVEVEXOmniSvrCore
{
    /// <summary>The terminal that an entry is about; empty for the server's own entries.</summary>
    public class DeviceAuthentication
    {
        public Int32 DeviceID { get; set; }

        public String Alias { get; set; } = "";

        public Int32 TerminalType { get; set; }

        public String ClientVersion { get; set; } = "";
    }

    public class LogEntryID
    {
        public enum LogEntryIDs
        {
            ServerConfiguration = 1,
            ServerShutsDown = 2
        }
    }

    /// <summary>
    /// The activity log: a file a day under LogFilePath, a line an entry in the form
    /// DateTime,DeviceID,Alias,TerminalType,ClientVersion,ServerVersion,ThreadID,EntryType,EntryID,Detail.
    /// </summary>
    public class LogActivity
    {
        public enum LogEntryType
        {
            Information = 0,
            Warning = 1,
            Error = 2
        }

        static readonly Object _Lock = new Object();

        /// <summary>Writes the entry when its type is at or above the configured LogLevel.</summary>
        public static void LogEvent(DeviceAuthentication da, ServerConfiguration sc, LogEntryType entryType, LogEntryID.LogEntryIDs entryID, String strDetail)
        {
            if ((Int32)entryType < sc.LogLevel)
                return;

            try
            {
                String strFolder = sc.ConvertURLPathToPhysicalPath(sc.LogFilePath);
                Directory.CreateDirectory(strFolder);

                String strLine = String.Join(",", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), da.DeviceID, da.Alias, da.TerminalType, da.ClientVersion,
                    Assembly.GetExecutingAssembly().GetName().Version, Thread.CurrentThread.ManagedThreadId, (Int32)entryType, (Int32)entryID, strDetail);

                lock (_Lock)
                {
                    File.AppendAllText(Path.Combine(strFolder, DateTime.Now.ToString("yyyyMMdd") + ".log"), strLine + Environment.NewLine);
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }
    }
}
