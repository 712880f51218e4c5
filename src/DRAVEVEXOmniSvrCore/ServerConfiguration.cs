/*
 * The settings are this class's own public instance properties, found by reflection. The
 * constructor applies each Name=Value line to the property of that name and collects Program lines
 * into a list. SaveConfiguration writes every property back, then one Program line per list entry.
 * Paths starting with "~" are mapped into the application folder. An instance reads the file once
 * when it is built, and nothing is written until SaveConfiguration is called.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Web;

using DRAVEVEXGlobalCore;
using PellaRio;

namespace DRAVEVEXOmniSvrCore
{
    /// <summary>
    /// The server's settings and its list of published programs, kept as "Name=Value" lines in
    /// ServerConfiguration.txt in the ConfigPath folder. A new instance reads the file; a fresh
    /// site gets the defaults below.
    /// </summary>
    public class ServerConfiguration
    {
        #region ******************** Members ********************

        const String ConfigurationFileName = "ServerConfiguration.txt";
        const String ProgramName = "Program";

        /// <summary>
        /// Fixed in the constructor so that SaveConfiguration writes to the same file that was
        /// read.
        /// </summary>
        String _ConfigurationFile;
        /// <summary>
        /// Kept in file order. Duplicates are kept, because neither the constructor nor
        /// AddProgramToList checks for them.
        /// </summary>
        List<String> _Programs = new List<String>();

        #endregion


        #region ******************** Settings ********************

        public String WebsiteTheme { get; set; } = "";

        public String WebsiteEndpoint { get; set; } = "";

        public String TempUploadPath { get; set; } = "~/App_Data/TempUpload";

        public String WebsiteClientEndpoint { get; set; } = "";

        public Boolean ArchiveDownloadedData { get; set; } = false;

        public String ArchivePath { get; set; } = "~/App_Data/Archive";

        /// <summary>Days that archive files are kept; 0 keeps them.</summary>
        public Int32 KeepArchiveDataFor { get; set; } = 0;

        /// <summary>0 logs everything, 1 warnings and errors, 2 errors only.</summary>
        public Int32 LogLevel { get; set; } = 0;

        public String LogFilePath { get; set; } = "~/App_Data/Logs";

        public Boolean CleanUpLogFiles { get; set; } = false;

        #endregion


        #region ******************** Constructors and Destructors ********************

        public ServerConfiguration()
        {
            _ConfigurationFile = Path.Combine(ConfigFolder, ConfigurationFileName);

            // Any failure, such as a value that does not convert to the property's type, is logged
            // and stops reading. The remaining lines are then not applied and keep their defaults.
            try
            {
                if (File.Exists(_ConfigurationFile))
                {
                    foreach (String strLine in File.ReadAllLines(_ConfigurationFile))
                    {
                        int n = strLine.IndexOf('=');
                        // n > 0 skips lines that have no "=" or start with one. The value keeps
                        // everything after the first "=", so "A=b=c" sets A to "b=c".
                        if (n > 0)
                            SetSetting(strLine.Substring(0, n), strLine.Substring(n + 1));
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        #endregion


        #region ******************** Private Routines ********************

        static IEnumerable<PropertyInfo> Settings()
        {
            // DeclaredOnly limits the list to this class's own properties. Any public instance
            // property added here becomes a saved and logged setting.
            return typeof(ServerConfiguration).GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        }

        void SetSetting(String strName, String strValue)
        {
            if (strName == ProgramName)
            {
                _Programs.Add(strValue);
                return;
            }

            // Names match case-sensitively. An unknown name is ignored, so such a line is dropped
            // at the next save.
            PropertyInfo pi = typeof(ServerConfiguration).GetProperty(strName);
            if (null != pi)
                pi.SetValue(this, Convert.ChangeType(strValue, pi.PropertyType, CultureInfo.InvariantCulture), null);
        }

        List<String> GetSettingLines()
        {
            List<String> lstLines = new List<String>();
            foreach (PropertyInfo pi in Settings())
                lstLines.Add(pi.Name + "=" + Convert.ToString(pi.GetValue(this, null), CultureInfo.InvariantCulture));

            return lstLines;
        }

        #endregion


        #region ******************** Public Routines ********************

        public void SaveConfiguration()
        {
            List<String> lstLines = GetSettingLines();
            foreach (String strProgram in _Programs)
                lstLines.Add(ProgramName + "=" + strProgram);

            // The folder is created first because WriteAllLines does not create missing folders.
            Directory.CreateDirectory(Path.GetDirectoryName(_ConfigurationFile));
            File.WriteAllLines(_ConfigurationFile, lstLines);
        }

        /// <summary>The published programs, as full physical paths.</summary>
        public List<String> GetProgramFileList()
        {
            return new List<String>(_Programs);
        }

        public Boolean IsProgramInList(String strProgram)
        {
            // An exact, case-sensitive match against the stored text.
            return _Programs.Contains(strProgram);
        }

        public void AddProgramToList(String strProgram)
        {
            _Programs.Add(strProgram);
        }

        public void RemoveProgramFromList(String strProgram)
        {
            // Removes only the first of any duplicate entries.
            _Programs.Remove(strProgram);
        }

        public void InitializeTempUploadPath()
        {
            try
            {
                Directory.CreateDirectory(ConvertURLPathToPhysicalPath(TempUploadPath));
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        /// <summary>Writes the settings to the activity log, one line of the detail each.</summary>
        public void LogConfiguration()
        {
            // An empty DeviceAuthentication marks this as the server's own entry. As an
            // Information entry, it is skipped when LogLevel is above 0.
            LogActivity.LogEvent(new DeviceAuthentication(), this, LogActivity.LogEntryType.Information,
                LogEntryID.LogEntryIDs.ServerConfiguration, "Server Configuration;" + String.Join(";", GetSettingLines()));
        }

        /// <summary>Maps a "~/" path into the site's folder; any other path is already physical.</summary>
        public String ConvertURLPathToPhysicalPath(String strPath)
        {
            return MapURLPath(strPath);
        }

        /// <summary>The physical folder that the ConfigPath setting names.</summary>
        internal static String ConfigFolder
        {
            // Read from the application settings on every access, so a changed ConfigPath takes
            // effect without a restart of this class.
            get { return MapURLPath(GlobalHelpers.SafeString(ConfigurationManager.AppSettings["ConfigPath"])); }
        }

        /// <summary>
        /// The mapping of ConvertURLPathToPhysicalPath. It uses the application's folder rather than
        /// HostingEnvironment.MapPath, which gives null while the application ends.
        /// </summary>
        internal static String MapURLPath(String strPath)
        {
            // TrimStart removes every leading "~" and "/", so "~/App_Data/Logs" lands under the
            // application folder. Otherwise Path.Combine would return the rooted "/App_Data/Logs"
            // alone.
            if (strPath.StartsWith("~"))
                return Path.Combine(HttpRuntime.AppDomainAppPath, strPath.TrimStart('~', '/'));

            return strPath;
        }

        #endregion
    }
}
