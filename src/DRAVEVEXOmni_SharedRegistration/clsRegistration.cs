using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using DRAVEVEXGlobalCore;

namespace DRAVEVEXOmni_SharedRegistration
{
    public class clsRegistrationType
    {
        public const String LicenseFileName = "License.xml";

        /// <summary>The device count that a site licence is stored with.</summary>
        public const Int32 SiteLicenseQty = 9999;

        public enum RegistrationTypes
        {
            DevicePack,
            SiteLicense
        }

        /// <summary>A serial that starts with "S" is a site licence; any other a device pack.</summary>
        public static RegistrationTypes GetTypeFromSerial(String strSerial)
        {
            return GlobalHelpers.SafeString(strSerial).StartsWith("S", StringComparison.OrdinalIgnoreCase) ? RegistrationTypes.SiteLicense : RegistrationTypes.DevicePack;
        }
    }

    /// <summary>
    /// The licence file: a row a registered serial with its registration number, the code that the
    /// licence server answered, the machine and the device count (Count) that the server granted.
    /// </summary>
    public class clsRegistration
    {
        static DataTable CreateSerialTable()
        {
            DataTable dt = new DataTable("Licenses");
            dt.Columns.Add("Serial", typeof(String));
            dt.Columns.Add("RegNumber", typeof(String));
            dt.Columns.Add("RegCode", typeof(String));
            dt.Columns.Add("MachineName", typeof(String));
            dt.Columns.Add("Count", typeof(Int32));
            dt.PrimaryKey = new DataColumn[] { dt.Columns["Serial"] };
            return dt;
        }

        static String HashText(String strText)
        {
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(strText))).Replace("-", "").Substring(0, 20);
        }

        /// <summary>The serials in the licence file; an empty table when there is none.</summary>
        public DataTable GetSerialTableFileBased(String strPath)
        {
            DataTable dt = CreateSerialTable();
            if (File.Exists(strPath))
                dt.ReadXml(strPath);

            return dt;
        }

        public Boolean IsSerialRegisteredFileBased(String strSerial, String strPath)
        {
            return null != GetSerialTableFileBased(strPath).Rows.Find(strSerial);
        }

        /// <summary>The registration number of the serial on this machine.</summary>
        public String CreateRegNumberFileBased(String strSerial)
        {
            return HashText(strSerial + "|" + Environment.MachineName);
        }

        /// <summary>The code that the licence server must answer for a registration number.</summary>
        public String CreateRegCodeFromRegNumber(String strRegNumber)
        {
            return HashText(strRegNumber);
        }

        public Boolean RegisterSerialNumberFileBased(String strSerial, String strRegNumber, String strRegCode, String strPath, String strMachineName)
        {
            try
            {
                DataTable dt = GetSerialTableFileBased(strPath);
                if (null != dt.Rows.Find(strSerial))
                    return false;

                dt.Rows.Add(strSerial, strRegNumber, strRegCode, strMachineName, 0);
                dt.WriteXml(strPath);
                return true;
            }
            catch (Exception ex)
            {
                PellaRio.ErrorLogging.ErrorReport("", ex);
                return false;
            }
        }

        /// <summary>Stores the granted device count; a site licence is stored as SiteLicenseQty.</summary>
        public void UpdateQuantityCodeFileBased(clsRegistrationType.RegistrationTypes enumType, String strSerial, Int32 iQuantity, String strPath)
        {
            DataTable dt = GetSerialTableFileBased(strPath);
            DataRow dr = dt.Rows.Find(strSerial);
            if (null != dr)
            {
                dr["Count"] = clsRegistrationType.RegistrationTypes.SiteLicense == enumType ? clsRegistrationType.SiteLicenseQty : iQuantity;
                dt.WriteXml(strPath);
            }
        }

        public Boolean UnregisterSerialNumberFileBased(String strSerial, String strPath)
        {
            try
            {
                DataTable dt = GetSerialTableFileBased(strPath);
                DataRow dr = dt.Rows.Find(strSerial);
                if (null == dr)
                    return false;

                dt.Rows.Remove(dr);
                dt.WriteXml(strPath);
                return true;
            }
            catch (Exception ex)
            {
                PellaRio.ErrorLogging.ErrorReport("", ex);
                return false;
            }
        }
    }
}
