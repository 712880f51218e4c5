/*
 * One shared instance holds the terminal table in memory. LoadTerminalList replaces it from the
 * XML file, GetAsDataTable hands out copies, and RemoveDeviceID edits the table and writes it
 * back. All three lock on the instance, so no caller sees a half-changed table.
 */
using System;
using System.Data;
using System.IO;

using DRAVEVEXGlobalCore;
using PellaRio;

namespace DRAVEVEXOmniSvrCore
{
    /// <summary>
    /// The terminals registered with the server, kept in Terminals.xml in the licence folder
    /// (License under ConfigPath), keyed by DeviceID.
    /// </summary>
    public class ServerCheckRegistration
    {
        const String TerminalFileName = "Terminals.xml";

        /// <summary>
        /// Starts empty with the full schema, so GetAsDataTable works before any load.
        /// </summary>
        DataTable _dtTerminals = CreateTerminalTable();

        public static ServerCheckRegistration Instance { get; } = new ServerCheckRegistration();

        static DataTable CreateTerminalTable()
        {
            DataTable dt = new DataTable("Terminals");
            dt.Columns.Add("DeviceID", typeof(Int32));
            dt.Columns.Add("Alias", typeof(String));
            dt.Columns.Add("TerminalType", typeof(Int32));
            dt.Columns.Add("ClientVersion", typeof(String));
            dt.PrimaryKey = new DataColumn[] { dt.Columns["DeviceID"] };
            return dt;
        }

        String TerminalFile
        {
            get { return Path.Combine(GetLicenseFolder(), TerminalFileName); }
        }

        public String GetLicenseFolder()
        {
            String strFolder = Path.Combine(ServerConfiguration.ConfigFolder, "License");
            // Created on every call so callers can write straight into the folder.
            Directory.CreateDirectory(strFolder);
            return strFolder;
        }

        public void LoadTerminalList()
        {
            // The file is read into a fresh table that is swapped in only afterwards. A read that
            // throws leaves the current list in place, and the lock is not held during file I/O.
            DataTable dt = CreateTerminalTable();
            String strTerminalFile = TerminalFile;
            if (File.Exists(strTerminalFile))
                dt.ReadXml(strTerminalFile);

            lock (this)
                _dtTerminals = dt;
        }

        public DataTable GetAsDataTable()
        {
            // Callers get a copy, so their changes never reach the shared table.
            lock (this)
                return _dtTerminals.Copy();
        }

        /// <summary>Removes the terminal and saves the file at once.</summary>
        public void RemoveDeviceID(String strDeviceID)
        {
            lock (this)
            {
                // The text is converted to Int32 to match the key column. Text that does not parse
                // becomes 0, which finds a row only if a terminal has DeviceID 0.
                DataRow dr = _dtTerminals.Rows.Find(GlobalHelpers.SafeInt(strDeviceID));
                if (null != dr)
                {
                    _dtTerminals.Rows.Remove(dr);
                    _dtTerminals.WriteXml(TerminalFile);
                }
            }
        }
    }
}
