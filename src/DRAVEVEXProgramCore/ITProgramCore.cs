using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml.Linq;

using PellaRio;

namespace DRAVEVEXProgramCore
{
    /// <summary>
    /// A terminal program: an .itbx file holds its XML, an .itbz file the same XML compressed with
    /// GZip. The root element's ID attribute is the program's identity; each ValidationFile element
    /// names one validation file in its FileName attribute.
    /// </summary>
    public class ITProgramCore
    {
        public String ProgramID = "";

        public List<ValidationFiles.ITValidationFile> listValFiles = new List<ValidationFiles.ITValidationFile>();

        /// <summary>
        /// Reads the program; false when the file cannot be read. Only the design values are kept,
        /// so bRuntime changes nothing here.
        /// </summary>
        public Boolean Load(String strPath, Boolean bRuntime)
        {
            try
            {
                XDocument doc;
                using (Stream str = File.OpenRead(strPath))
                {
                    if (0 == String.Compare(Path.GetExtension(strPath), ".itbz", true))
                        doc = XDocument.Load(new GZipStream(str, CompressionMode.Decompress));
                    else
                        doc = XDocument.Load(str);
                }

                ProgramID = (String)doc.Root.Attribute("ID") ?? "";
                listValFiles.Clear();
                foreach (XElement el in doc.Root.Descendants("ValidationFile"))
                {
                    ValidationFiles.ITValidationFile objValFile = new ValidationFiles.ITValidationFile();
                    objValFile.FileName.DesignValue = (String)el.Attribute("FileName") ?? "";
                    listValFiles.Add(objValFile);
                }

                return true;
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
                return false;
            }
        }
    }
}

namespace DRAVEVEXProgramCore.ValidationFiles
{
    /// <summary>A property of a program item; DesignValue is the value given in the program.</summary>
    public class ITProperty
    {
        public String DesignValue = "";
    }

    public class ITValidationFile
    {
        public ITProperty FileName = new ITProperty();
    }
}
