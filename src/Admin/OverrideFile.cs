/*
 * Keeps a program's override settings in memory as named sections of key/value strings, stored in
 * an INI file at the program file's path with its extension changed to .ini. LoadOverrideFile
 * replaces the store with that file's contents and makes sure each validation file the program
 * lists has a section with five standard keys. GetValue and SetValue read and change the store,
 * WriteOverrideFile rebuilds the whole file from it, and CreateDataTable turns it into parent and
 * child rows for a tree editor. The store starts empty, so loading comes before the other calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using DRAVEVEXGlobalCore;
using DRAVEVEXOmniServerCore;

namespace PellaRio.Admin
{
    #region Class for File Access
    /// <summary>
    /// Every method that does work here catches its own exceptions and only logs them through
    /// ErrorLogging. Callers therefore see a failure only as missing or partial data, never as a
    /// thrown exception.
    /// </summary>
    internal class OverrideFile
    {
        #region Constructors
        public OverrideFile()
        {
        }
        #endregion
        #region Constants and Properties
        /// <summary>
        /// Section and key names as they appear in the INI file. Program and GPSTracking are the
        /// two fixed sections, and every other section name is treated as a validation file's
        /// section.
        /// </summary>
        public const string ProgramSection = "Program";
        public const string ProgramDownloadMode = "DownloadMode";
        public const string ProgramDownload = "Download";
        public const string ProgramDownloadTable = "DownloadTable";
        public const string ProgramMasterConnection = "MasterConnection";
        public const string GPSTrackingSection = "GPSTracking";
        public const string GPSTrackingConnection = "ConnectionString";
        public const string GPSTrackingTable = "DatabaseTable";
        public const string GPSTrackingMapLatitude = "MapLatitude";
        public const string GPSTrackingMapLongitude = "MapLongitude";
        public const string GPSTrackingMapSpeed = "MapSpeed";
        public const string GPSTrackingMapHeading = "MapHeading";
        public const string GPSTrackingMapAltitude = "MapAltitude";
        public const string GPSTrackingMapNumSatellites = "MapNumSatellites";
        public const string GPSTrackingMapAlias = "MapAlias";
        public const string GPSTrackingMapTimestamp = "MapTimestamp";
        public const string GPSTrackingMapUserField = "MapUserField";
        /// <summary>
        /// Column names of the table CreateDataTable returns. The deployment page reads the same
        /// names as literal strings, so renaming one here means changing the page as well.
        /// </summary>
        public const string KeyFieldString = "KeyField";
        public const string ParentFieldString = "ParentField";
        public const string EditableString = "Editable";
        public const string SectionFieldString = "SectionField";
        public const string ValueKeyFieldString = "ValueKeyField";
        public const string ValueFieldString = "ValueField";
        /// <summary>
        /// These are the five keys every validation-file section gets on load, and the only ones
        /// CreateDataTable shows for such a section. WriteOverrideFile, by contrast, writes any
        /// non-blank key a validation-file section holds.
        /// </summary>
        public const string ValFileFileTypeString = "FileType";
        public const string ValFileDataSourceString = "DataSource";
        public const string ValFileFilePathString = "FilePath";
        public const string ValFileAssemblyFileString = "AssemblyFile";
        public const string ValFileAssemblyMethodString = "AssemblyMethod";

        /// <summary>
        /// Maps each section name to its key/value store. It is emptied at the start of each
        /// LoadOverrideFile and is the only state the methods share.
        /// </summary>
        private SectionList _Sections = new SectionList();
        #endregion
        #region File Read
        /// <summary>
        /// Takes the program file's path, not the INI path, and derives the INI path with
        /// ChangeExtension; for example, C:\progs\a.itbx becomes C:\progs\a.ini. An empty path
        /// matches no file, so the store is left empty.
        /// </summary>
        public void LoadOverrideFile(string strITBXPath)
        {
            try
            {
                // Items met before any section header go under the section named by this empty
                // string.
                string strSectionName = "";

                // Clear before we load
                _Sections.Clear();

                // Load ini file overrides
                string strINIFilePath = Path.ChangeExtension(strITBXPath, "ini");

                // Without an INI file the store starts empty, and only the validation-file
                // sections below are added.
                if (File.Exists(strINIFilePath))
                {
                    using (StreamReader srdrFile = new StreamReader(strINIFilePath))
                    {
                        string strLine;

                        // Reads to the end of the file, skipping blank lines and lines that
                        // neither start with '[' nor contain '='.
                        do
                        {
                            // ReadLine returns null at the end of the file, which both the inner
                            // test and the loop condition check.
                            strLine = srdrFile.ReadLine();

                            // Trim removes any run of brackets at either end, so "[Program]" gives
                            // Program. A repeated header fails to add in SectionList.AddSection
                            // (only logged) and its lines merge into the existing section. A
                            // repeated key keeps its first value, because SectionItems.AddItem
                            // does not overwrite.
                            if (strLine != null)
                            {
                                // Remove leading and trailing white space
                                strLine = strLine.Trim();

                                // Ensure we have some length
                                if (strLine.Length > 0)
                                {
                                    // Look for the section header
                                    if (strLine[0] == '[')
                                    {
                                        // Get the section header name
                                        strSectionName = strLine.Trim(new char[] { '[', ']' });

                                        // Add the section to our list
                                        _Sections.AddSection(strSectionName);
                                    }
                                    else
                                    {
                                        // Split up the key and value
                                        int intSplitPos = strLine.IndexOf('=');
                                        // A line with no '=' is dropped. The split is at the first
                                        // '=', so a value may itself contain '='.
                                        if (intSplitPos >= 0)
                                        {
                                            // The key and value are trimmed around '=', so
                                            // "Key = v" matches the fixed names used for writing.
                                            string strKey = strLine.Substring(0, intSplitPos).Trim();
                                            string strValue = strLine.Substring(intSplitPos + 1).Trim();

                                            // Add the item to our list
                                            _Sections.AddItem(strSectionName, strKey, strValue);
                                        }
                                    }
                                }
                            }
                        }
                        while (strLine != null);
                    }
                }

                // Add sections for the program's validation files
                if (File.Exists(strITBXPath))
                {
                    // The program file is loaded only to list its validation files. If Load
                    // returns false, no validation-file sections are added.
                    DRAVEVEXProgramCore.ITProgramCore objITXCore = new DRAVEVEXProgramCore.ITProgramCore();

                    // Load the program parameters
                    if (objITXCore.Load(strITBXPath, false))
                    {
                        // Loop through and add validation files
                        foreach (DRAVEVEXProgramCore.ValidationFiles.ITValidationFile objValFile in objITXCore.listValFiles)
                        {
                            // The section is named by the validation file's file name alone,
                            // without its directory, so two validation files with the same name in
                            // different folders share one section.
                            string strValFileName = Path.GetFileName(objValFile.FileName.DesignValue);

                            // Get Val File section
                            SectionItems objSection = _Sections.GetSection(strValFileName);
                            if (objSection == null)
                            {
                                _Sections.AddSection(strValFileName);
                            }

                            // Fetched again after a possible add so that objSection refers to the
                            // instance held in the store.
                            objSection = _Sections.GetSection(strValFileName);
                            if (objSection != null)
                            {
                                // Keys read from the INI file are kept, and only missing standard
                                // keys are added with an empty value. WriteOverrideFile skips such
                                // blanks, so these placeholders never reach the file, but they
                                // make GetValue return "" instead of null for those keys.
                                string[] secKeys = objSection.GetSectionKeys();

                                // Check Val File standard keys
                                if (!secKeys.Contains(ValFileFileTypeString))
                                {
                                    objSection.AddItem(ValFileFileTypeString, "");
                                }
                                if (!secKeys.Contains(ValFileDataSourceString))
                                {
                                    objSection.AddItem(ValFileDataSourceString, "");
                                }
                                if (!secKeys.Contains(ValFileFilePathString))
                                {
                                    objSection.AddItem(ValFileFilePathString, "");
                                }
                                if (!secKeys.Contains(ValFileAssemblyFileString))
                                {
                                    objSection.AddItem(ValFileAssemblyFileString, "");
                                }
                                if (!secKeys.Contains(ValFileAssemblyMethodString))
                                {
                                    objSection.AddItem(ValFileAssemblyMethodString, "");
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception oException)
            {
                // An error here leaves whatever was read so far in the store.
                ErrorLogging.ErrorReport("", oException);
            }
        }
        #endregion
        #region File Write

        /// <summary>
        /// Rewrites the INI file entirely from the store, so call LoadOverrideFile first; otherwise
        /// the file holds only what the store contains. Program keeps only its four known keys and
        /// GPSTracking its ten, in fixed order, and other keys read into those two sections are not
        /// written. Both headers are written even when every value is blank.
        /// </summary>
        public void WriteOverrideFile(string strITBXPath)
        {
            try
            {
                string strValue = "";
                DRAVEVEXProgramCore.ITProgramCore objITXCore = new DRAVEVEXProgramCore.ITProgramCore();
                // The load result is not checked; the object is handed to the connection-string
                // calls either way.
                objITXCore.Load(strITBXPath, false);

                string strINIFilePath = Path.ChangeExtension(strITBXPath, "ini");

                // The text is built in memory and written at the end, so an exception part way
                // through leaves the existing file as it was; the error is only logged.
                using (StringWriter swrFile = new StringWriter())
                {
                    SectionItems objItems = _Sections.GetSection(ProgramSection);
                    swrFile.WriteLine("[Program]");
                    // objItems is null when the section is missing, and GetValue returns null for
                    // a missing key. IsNullOrWhiteSpace treats both like an empty value, so the
                    // key is left out of the file.
                    strValue = objItems?.GetValue(ProgramDownloadMode);
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(ProgramDownloadMode + "=" + strValue);
                    }
                    // The stored value first goes through DecryptDecodeConnectionString, and the
                    // blank test is made on that result; only a non-blank result is encrypted and
                    // written. MasterConnection, the GPS connection string and each validation
                    // file's DataSource use the same round trip.
                    strValue = ValidationFiles.DecryptDecodeConnectionString(objITXCore, objItems?.GetValue(ProgramDownload));
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(ProgramDownload + "=" + ValidationFiles.EncryptConnectionString(objITXCore, strValue));
                    }
                    strValue = objItems?.GetValue(ProgramDownloadTable);
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(ProgramDownloadTable + "=" + strValue);
                    }
                    strValue = ValidationFiles.DecryptDecodeConnectionString(objITXCore, objItems?.GetValue(ProgramMasterConnection));
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(ProgramMasterConnection + "=" + ValidationFiles.EncryptConnectionString(objITXCore, strValue));
                    }
                    // A blank line separates sections.
                    swrFile.WriteLine();
                    // GPSTracking is handled like Program: when the section is missing, only its
                    // header is written.
                    objItems = _Sections.GetSection(GPSTrackingSection);
                    swrFile.WriteLine("[GPSTracking]");
                    strValue = ValidationFiles.DecryptDecodeConnectionString(objITXCore, objItems?.GetValue(GPSTrackingConnection));
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(GPSTrackingConnection + "=" + ValidationFiles.EncryptConnectionString(objITXCore, strValue));
                    }
                    strValue = objItems?.GetValue(GPSTrackingTable);
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(GPSTrackingTable + "=" + strValue);
                    }
                    strValue = objItems?.GetValue(GPSTrackingMapLatitude);
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(GPSTrackingMapLatitude + "=" + strValue);
                    }
                    strValue = objItems?.GetValue(GPSTrackingMapLongitude);
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(GPSTrackingMapLongitude + "=" + strValue);
                    }
                    strValue = objItems?.GetValue(GPSTrackingMapSpeed);
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(GPSTrackingMapSpeed + "=" + strValue);
                    }
                    strValue = objItems?.GetValue(GPSTrackingMapHeading);
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(GPSTrackingMapHeading + "=" + strValue);
                    }
                    strValue = objItems?.GetValue(GPSTrackingMapAltitude);
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(GPSTrackingMapAltitude + "=" + strValue);
                    }
                    strValue = objItems?.GetValue(GPSTrackingMapNumSatellites);
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(GPSTrackingMapNumSatellites + "=" + strValue);
                    }
                    strValue = objItems?.GetValue(GPSTrackingMapAlias);
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(GPSTrackingMapAlias + "=" + strValue);
                    }
                    strValue = objItems?.GetValue(GPSTrackingMapTimestamp);
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(GPSTrackingMapTimestamp + "=" + strValue);
                    }
                    strValue = objItems?.GetValue(GPSTrackingMapUserField);
                    if (!String.IsNullOrWhiteSpace(strValue))
                    {
                        swrFile.WriteLine(GPSTrackingMapUserField + "=" + strValue);
                    }
                    swrFile.WriteLine();

                    // Write the validation file sections
                    foreach (string strSection in _Sections.GetValidationFileSectionList())
                    {
                        // Every section other than Program and GPSTracking is written here,
                        // including one read from the INI file that matches no validation file, so
                        // such sections survive a rewrite.
                        objItems = _Sections.GetSection(strSection);
                        if (objItems != null)
                        {
                            swrFile.WriteLine("[" + strSection + "]");
                            // All keys the section holds are written, in the order GetSectionKeys
                            // returns them, each skipped when blank. A section whose values are
                            // all blank still gets its header.
                            foreach (string strKey in objItems.GetSectionKeys())
                            {
                                strValue = objItems.GetValue(strKey);
                                if (strKey == ValFileDataSourceString)   // decrypt then encrypt the connection string
                                {
                                    strValue = ValidationFiles.DecryptDecodeConnectionString(objITXCore, strValue);
                                    // An empty value is not encrypted, so it is left out below
                                    strValue = String.IsNullOrWhiteSpace(strValue) ? strValue : ValidationFiles.EncryptConnectionString(objITXCore, strValue);
                                }
                                if (!String.IsNullOrWhiteSpace(strValue))
                                {
                                    swrFile.WriteLine(strKey + "=" + strValue);
                                }
                            }
                            swrFile.WriteLine();
                        }
                    }

                    // WriteAllText replaces the file as a whole. An empty path throws here and the
                    // exception is only logged, so nothing is written.
                    File.WriteAllText(strINIFilePath, swrFile.ToString());
                }
            }
            catch (System.Exception oException)
            {
                ErrorLogging.ErrorReport("", oException);
            }
        }
        #endregion

        #region Get/Set Value
        /// <summary>
        /// Returns "" when the section is missing but null when the section exists without the key,
        /// because SectionItems.GetValue passes on TryGetValue's default. Callers that need a
        /// string should check for both.
        /// </summary>
        public string GetValue(string strSectionName, string strKey)
        {
            string strValue = "";

            try
            {
                // A missing section leaves the "" start value in place.
                SectionItems objItems = _Sections.GetSection(strSectionName);
                if (objItems != null)
                {
                    strValue = objItems.GetValue(strKey);
                }
            }
            catch (System.Exception oException)
            {
                ErrorLogging.ErrorReport("", oException);
            }

            return strValue;
        }

        /// <summary>
        /// Creates the section when it is missing, then adds or overwrites the key, unlike the
        /// loader, which keeps the first value of a repeated key. Changes stay in memory until
        /// WriteOverrideFile runs.
        /// </summary>
        public void SetValue(string strSectionName, string strKey, string strValue)
        {
            try
            {
                SectionItems objItems = _Sections.GetSection(strSectionName);

                if (objItems == null)
                {
                    _Sections.AddSection(strSectionName);
                }

                // Fetched again so the value goes into the instance just added to the store.
                objItems = _Sections.GetSection(strSectionName);
                if (objItems != null)
                {
                    objItems.SetValue(strKey, strValue);
                }
            }
            catch (System.Exception oException)
            {
                ErrorLogging.ErrorReport("", oException);
            }
        }
        #endregion

        /// <summary>
        /// Builds a flat table for a tree editor. Each section gives one non-editable row with an
        /// empty ParentField, followed by one editable child row per shown key, whose KeyField is
        /// section + "_" + key; for example, a section named a.val gives a.val_FilePath. Rows come
        /// in fixed order: Program with 4 children, GPSTracking with 10, then each validation-file
        /// section with its five standard keys.
        /// </summary>
        public DataTable CreateDataTable(string strITBXPath)
        {
            DataTable dtbl = new DataTable();

            try
            {
                DRAVEVEXProgramCore.ITProgramCore objITXCore = new DRAVEVEXProgramCore.ITProgramCore();
                // When the program file is missing, an unloaded program object is still passed to
                // the decrypt calls.
                if (System.IO.File.Exists(strITBXPath))
                {
                    objITXCore.Load(strITBXPath, false);
                }

                DataRow drow;
                SectionItems objSection;

                // SectionField and ValueKeyField carry the INI section and key, so an edited row
                // can be mapped back to SetValue. ValueField holds the text shown and edited.
                dtbl.Columns.Add(KeyFieldString, typeof(System.String));
                dtbl.Columns.Add(ParentFieldString, typeof(System.String));
                dtbl.Columns.Add(EditableString, typeof(System.Boolean));
                dtbl.Columns.Add(SectionFieldString, typeof(System.String));
                dtbl.Columns.Add(ValueKeyFieldString, typeof(System.String));
                dtbl.Columns.Add(ValueFieldString, typeof(System.String));

                // Program Section
                objSection = _Sections.GetSection(ProgramSection);

                // Section rows carry the section name in ValueKeyField as well, giving them a
                // caption in that column; their ValueField is always empty.
                drow = dtbl.NewRow();
                drow[KeyFieldString] = ProgramSection;
                drow[ParentFieldString] = "";
                drow[EditableString] = false;
                drow[SectionFieldString] = ProgramSection;
                drow[ValueKeyFieldString] = ProgramSection;
                drow[ValueFieldString] = "";
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                // Joining section and key with an underscore keeps child KeyField values unique
                // across sections in one table.
                drow[KeyFieldString] = "Program_DownloadMode";
                drow[ParentFieldString] = ProgramSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = ProgramSection;
                drow[ValueKeyFieldString] = ProgramDownloadMode;
                // With no Program section the value cell keeps the new row's default, DBNull,
                // rather than an empty string.
                if (objSection != null)
                {
                    drow[ValueFieldString] = objSection.GetValue(ProgramDownloadMode);
                }
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                drow[KeyFieldString] = "Program_Download";
                drow[ParentFieldString] = ProgramSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = ProgramSection;
                drow[ValueKeyFieldString] = ProgramDownload;
                if (objSection != null)
                {
                    // Connection strings are shown in the form DecryptDecodeConnectionString
                    // returns. An edited value comes back through SetValue in that form for
                    // WriteOverrideFile to encrypt.
                    drow[ValueFieldString] =  ValidationFiles.DecryptDecodeConnectionString(objITXCore, objSection.GetValue(ProgramDownload));
                }
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                drow[KeyFieldString] = "Program_DownloadTable";
                drow[ParentFieldString] = ProgramSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = ProgramSection;
                drow[ValueKeyFieldString] = ProgramDownloadTable;
                if (objSection != null)
                {
                    drow[ValueFieldString] = objSection.GetValue(ProgramDownloadTable);
                }
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                drow[KeyFieldString] = "Program_MasterConnection";
                drow[ParentFieldString] = ProgramSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = ProgramSection;
                drow[ValueKeyFieldString] = ProgramMasterConnection;
                if (objSection != null)
                {
                    drow[ValueFieldString] =  ValidationFiles.DecryptDecodeConnectionString(objITXCore, objSection.GetValue(ProgramMasterConnection));
                }
                dtbl.Rows.Add(drow);

                // GPS Section
                objSection = _Sections.GetSection(GPSTrackingSection);

                drow = dtbl.NewRow();
                drow[KeyFieldString] = GPSTrackingSection;
                drow[ParentFieldString] = "";
                drow[EditableString] = false;
                drow[SectionFieldString] = GPSTrackingSection;
                drow[ValueKeyFieldString] = GPSTrackingSection;
                drow[ValueFieldString] = "";
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                drow[KeyFieldString] = "GPSTracking_ConnectionString";
                drow[ParentFieldString] = GPSTrackingSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = GPSTrackingSection;
                drow[ValueKeyFieldString] = GPSTrackingConnection;
                if (objSection != null)
                {
                    drow[ValueFieldString] =  ValidationFiles.DecryptDecodeConnectionString(objITXCore, objSection.GetValue(GPSTrackingConnection));
                }
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                drow[KeyFieldString] = "GPSTracking_DatabaseTable";
                drow[ParentFieldString] = GPSTrackingSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = GPSTrackingSection;
                drow[ValueKeyFieldString] = GPSTrackingTable;
                if (objSection != null)
                {
                    drow[ValueFieldString] = objSection.GetValue(GPSTrackingTable);
                }
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                drow[KeyFieldString] = "GPSTracking_MapLatitude";
                drow[ParentFieldString] = GPSTrackingSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = GPSTrackingSection;
                drow[ValueKeyFieldString] = GPSTrackingMapLatitude;
                if (objSection != null)
                {
                    drow[ValueFieldString] = objSection.GetValue(GPSTrackingMapLatitude);
                }
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                drow[KeyFieldString] = "GPSTracking_MapLongitude";
                drow[ParentFieldString] = GPSTrackingSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = GPSTrackingSection;
                drow[ValueKeyFieldString] = GPSTrackingMapLongitude;
                if (objSection != null)
                {
                    drow[ValueFieldString] = objSection.GetValue(GPSTrackingMapLongitude);
                }
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                drow[KeyFieldString] = "GPSTracking_MapSpeed";
                drow[ParentFieldString] = GPSTrackingSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = GPSTrackingSection;
                drow[ValueKeyFieldString] = GPSTrackingMapSpeed;
                if (objSection != null)
                {
                    drow[ValueFieldString] = objSection.GetValue(GPSTrackingMapSpeed);
                }
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                drow[KeyFieldString] = "GPSTracking_MapHeading";
                drow[ParentFieldString] = GPSTrackingSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = GPSTrackingSection;
                drow[ValueKeyFieldString] = GPSTrackingMapHeading;
                if (objSection != null)
                {
                    drow[ValueFieldString] = objSection.GetValue(GPSTrackingMapHeading);
                }
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                drow[KeyFieldString] = "GPSTracking_MapAltitude";
                drow[ParentFieldString] = GPSTrackingSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = GPSTrackingSection;
                drow[ValueKeyFieldString] = GPSTrackingMapAltitude;
                if (objSection != null)
                {
                    drow[ValueFieldString] = objSection.GetValue(GPSTrackingMapAltitude);
                }
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                drow[KeyFieldString] = "GPSTracking_MapNumSatellites";
                drow[ParentFieldString] = GPSTrackingSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = GPSTrackingSection;
                drow[ValueKeyFieldString] = GPSTrackingMapNumSatellites;
                if (objSection != null)
                {
                    drow[ValueFieldString] = objSection.GetValue(GPSTrackingMapNumSatellites);
                }
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                drow[KeyFieldString] = "GPSTracking_MapAlias";
                drow[ParentFieldString] = GPSTrackingSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = GPSTrackingSection;
                drow[ValueKeyFieldString] = GPSTrackingMapAlias;
                if (objSection != null)
                {
                    drow[ValueFieldString] = objSection.GetValue(GPSTrackingMapAlias);
                }
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                drow[KeyFieldString] = "GPSTracking_MapTimestamp";
                drow[ParentFieldString] = GPSTrackingSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = GPSTrackingSection;
                drow[ValueKeyFieldString] = GPSTrackingMapTimestamp;
                if (objSection != null)
                {
                    drow[ValueFieldString] = objSection.GetValue(GPSTrackingMapTimestamp);
                }
                dtbl.Rows.Add(drow);
                drow = dtbl.NewRow();
                drow[KeyFieldString] = "GPSTracking_MapUserField";
                drow[ParentFieldString] = GPSTrackingSection;
                drow[EditableString] = true;
                drow[SectionFieldString] = GPSTrackingSection;
                drow[ValueKeyFieldString] = GPSTrackingMapUserField;
                if (objSection != null)
                {
                    drow[ValueFieldString] = objSection.GetValue(GPSTrackingMapUserField);
                }
                dtbl.Rows.Add(drow);

                // Val Files
                foreach (string strSection in _Sections.GetValidationFileSectionList())
                {
                    // Listed sections exist in the store, and rows are made for all five standard
                    // keys whatever the section actually holds; other keys in the section are not
                    // shown.
                    objSection = _Sections.GetSection(strSection);

                    // A validation-file section row has the same shape as the Program and
                    // GPSTracking rows, with the file name as its caption.
                    drow = dtbl.NewRow();
                    drow[KeyFieldString] = strSection;
                    drow[ParentFieldString] = "";
                    drow[EditableString] = false;
                    drow[SectionFieldString] = strSection;
                    drow[ValueKeyFieldString] = strSection;
                    drow[ValueFieldString] = "";
                    dtbl.Rows.Add(drow);
                    drow = dtbl.NewRow();
                    drow[KeyFieldString] = strSection + "_FileType";
                    drow[ParentFieldString] = strSection;
                    drow[EditableString] = true;
                    drow[SectionFieldString] = strSection;
                    drow[ValueKeyFieldString] = ValFileFileTypeString;
                    if (objSection != null)
                    {
                        drow[ValueFieldString] = objSection.GetValue(ValFileFileTypeString);
                    }
                    dtbl.Rows.Add(drow);
                    drow = dtbl.NewRow();
                    drow[KeyFieldString] = strSection + "_DataSource";
                    drow[ParentFieldString] = strSection;
                    drow[EditableString] = true;
                    drow[SectionFieldString] = strSection;
                    drow[ValueKeyFieldString] = ValFileDataSourceString;
                    if (objSection != null)
                    {
                        // DataSource holds a connection string and is shown decrypted, like the
                        // Program connection keys.
                        drow[ValueFieldString] =  ValidationFiles.DecryptDecodeConnectionString(objITXCore, objSection.GetValue(ValFileDataSourceString));
                    }
                    dtbl.Rows.Add(drow);
                    drow = dtbl.NewRow();
                    drow[KeyFieldString] = strSection + "_FilePath";
                    drow[ParentFieldString] = strSection;
                    drow[EditableString] = true;
                    drow[SectionFieldString] = strSection;
                    drow[ValueKeyFieldString] = ValFileFilePathString;
                    if (objSection != null)
                    {
                        drow[ValueFieldString] = objSection.GetValue(ValFileFilePathString);
                    }
                    dtbl.Rows.Add(drow);
                    drow = dtbl.NewRow();
                    drow[KeyFieldString] = strSection + "_AssemblyFile";
                    drow[ParentFieldString] = strSection;
                    drow[EditableString] = true;
                    drow[SectionFieldString] = strSection;
                    drow[ValueKeyFieldString] = ValFileAssemblyFileString;
                    if (objSection != null)
                    {
                        drow[ValueFieldString] = objSection.GetValue(ValFileAssemblyFileString);
                    }
                    dtbl.Rows.Add(drow);
                    drow = dtbl.NewRow();
                    drow[KeyFieldString] = strSection + "_AssemblyMethod";
                    drow[ParentFieldString] = strSection;
                    drow[EditableString] = true;
                    drow[SectionFieldString] = strSection;
                    drow[ValueKeyFieldString] = ValFileAssemblyMethodString;
                    if (objSection != null)
                    {
                        drow[ValueFieldString] = objSection.GetValue(ValFileAssemblyMethodString);
                    }
                    dtbl.Rows.Add(drow);
                }
            }
            catch (System.Exception oException)
            {
                ErrorLogging.ErrorReport("", oException);
            }
                
            // On an exception the rows added so far are returned, and the error is only logged.
            return dtbl;
        }

        #region Section and key item storage
        /// <summary>
        /// Wraps a dictionary of sections whose names compare case-sensitively. "[program]" and
        /// "[Program]" are therefore different sections, and only the exact names Program and
        /// GPSTracking are kept out of the validation-file list.
        /// </summary>
        private class SectionList
        {
            #region Constructors
            public SectionList()
            {
            }
            #endregion
            #region Dictionary Methods
            private Dictionary<string, SectionItems> _Sections = new Dictionary<string, SectionItems>();

            public void Clear()
            {
                try
                {
                    _Sections.Clear();
                }
                catch (Exception oException)
                {
                    ErrorLogging.ErrorReport("", oException);
                }
            }

            /// <summary>
            /// Dictionary.Add throws for a name already present or for null. The exception is only
            /// logged, and an existing section keeps its items.
            /// </summary>
            public void AddSection(string strSectionName)
            {
                try
                {
                    _Sections.Add(strSectionName, new SectionItems());
                }
                catch (Exception oException)
                {
                    ErrorLogging.ErrorReport("", oException);
                }
            }

            /// <summary>
            /// Returns null for an unknown name; a null name throws inside TryGetValue and is
            /// logged, also giving null.
            /// </summary>
            public SectionItems GetSection(string strSectionName)
            {
                SectionItems itemResult = null;

                try
                {
                    _Sections.TryGetValue(strSectionName, out itemResult);
                }
                catch (Exception oException)
                {
                    ErrorLogging.ErrorReport("", oException);
                }

                return itemResult;
            }

            /// <summary>
            /// Creates the section when it is absent, so items need no prior AddSection.
            /// </summary>
            public void AddItem(string strSectionName, string strKey, string strValue)
            {
                SectionItems objSection = null;

                try
                {
                    if ((_Sections.TryGetValue(strSectionName, out objSection) == false) || (objSection == null))
                    {
                        objSection = new SectionItems();
                        _Sections.Add(strSectionName, objSection);
                    }

                    // Add item to section
                    objSection.AddItem(strKey, strValue);
                }
                catch (Exception oException)
                {
                    ErrorLogging.ErrorReport("", oException);
                }
            }

            /// <summary>
            /// Returns the names of all sections except Program and GPSTracking, compared exactly.
            /// This includes the empty-named section created by lines before the first header.
            /// </summary>
            public string[] GetValidationFileSectionList()
            {
                List<string> lstSections = new List<string>();

                try
                {
                    foreach (KeyValuePair<string, SectionItems> pair in _Sections)
                    {
                        if ((pair.Key != ProgramSection) && (pair.Key != GPSTrackingSection))
                        {
                            lstSections.Add(pair.Key);
                        }
                    }
                }
                catch (Exception oException)
                {
                    ErrorLogging.ErrorReport("", oException);
                }

                return lstSections.ToArray();
            }
            #endregion
        }

        /// <summary>
        /// Keys within a section compare case-sensitively. AddItem keeps the first value for a key,
        /// while SetValue replaces it.
        /// </summary>
        private class SectionItems
        {
            #region Constructors
            public SectionItems()
            {
            }
            #endregion
            #region Dictionary Methods
            private Dictionary<string, string> _Items = new Dictionary<string, string>();

            public void Clear()
            {
                try
                {
                    _Items.Clear();
                }
                catch (Exception oException)
                {
                    ErrorLogging.ErrorReport("", oException);
                }
            }

            /// <summary>
            /// A duplicate key throws in Dictionary.Add and is only logged, so the earlier value
            /// stays.
            /// </summary>
            public void AddItem(string strKey, string strValue)
            {
                try
                {
                    _Items.Add(strKey, strValue);
                }
                catch (Exception oException)
                {
                    ErrorLogging.ErrorReport("", oException);
                }
            }

            /// <summary>
            /// The indexer adds a missing key or replaces the existing value.
            /// </summary>
            public void SetValue(string strKey, string strValue)
            {
                try
                {
                    _Items[strKey] = strValue;
                }
                catch (Exception oException)
                {
                    ErrorLogging.ErrorReport("", oException);
                }
            }

            /// <summary>
            /// TryGetValue sets strResult to null when the key is missing, overriding the
            /// empty-string start value.
            /// </summary>
            public string GetValue(string strKey)
            {
                string strResult = "";

                try
                {
                    _Items.TryGetValue(strKey, out strResult);
                }
                catch (Exception oException)
                {
                    ErrorLogging.ErrorReport("", oException);
                }

                return strResult;
            }

            /// <summary>
            /// Returns a separate array of key names, so LoadOverrideFile can test it and then add
            /// keys to the section.
            /// </summary>
            public string[] GetSectionKeys()
            {
                List<string> lstKeys = new List<string>();

                try
                {
                    foreach (KeyValuePair<string, string> pair in _Items)
                    {
                        lstKeys.Add(pair.Key);
                    }
                }
                catch (Exception oException)
                {
                    ErrorLogging.ErrorReport("", oException);
                }

                return lstKeys.ToArray();
            }
            #endregion
        }
        #endregion
    }
    #endregion
}
