/*
 * Keeps user accounts in a Users.xml file inside the folder named by the ConfigPath setting, using
 * an in-memory DataTable with Username and PasswordHash columns. Every public method reloads the
 * whole file through LoadUsers. Each change then writes the whole table back. When the file is
 * missing, a default admin row exists in memory only, until a create, change or remove call writes
 * the table out. Passwords are never stored, only a salted SHA-256 hex digest built by
 * CreatePasswordHash.
 */
using System;
using System.Data;
using System.IO;
using System.Configuration;
using System.Web;

using System.Security.Cryptography;
using System.Text;


using DRAVEVEXGlobalCore;

namespace PellaRio
{
	public class UserAccounts
    {
        #region ******************** Members ********************

        /// <summary>
        /// The table is reused across calls, and LoadUsers refills it before every operation.
        /// </summary>
        DataTable _dtUsers = null;
        String _DatabaseFile;

        #endregion


        #region ******************** Constructors and Destructors ********************

        public UserAccounts() 
        {
            _dtUsers = new DataTable("Users");

            _dtUsers.Columns.Add("Username", typeof(System.String));
            _dtUsers.Columns.Add("PasswordHash", typeof(System.String));

            // ConfigPath is a virtual path mapped to a folder. For example, "~/Config" becomes
            // that physical folder plus "\Users.xml". MapPath needs HttpContext.Current, so the
            // constructor works only during a request.
            _DatabaseFile = GlobalHelpers.SafeString(ConfigurationManager.AppSettings["ConfigPath"]);

            HttpContext context = HttpContext.Current;

            string strItemPath = context.Server.MapPath(_DatabaseFile);

            _DatabaseFile = Path.Combine(strItemPath, "Users.xml");
        }

        #endregion


        #region ******************** Private Routines ********************

        void LoadUsers()
        {
            try
            {
                // ReadXml appends rows, so clearing first keeps repeated loads from duplicating
                // users.
                _dtUsers.Rows.Clear();
                if (true == File.Exists(_DatabaseFile))
                {
                    // A file that cannot be read is an error for the caller, not a fresh install
                    _dtUsers.ReadXml(_DatabaseFile);
                }
                else
                {
                    // There is no user file, create admin with password admin
                    String username = "admin";
                    String password = "Admin";

                    DataRow dr = _dtUsers.NewRow();
                    dr["Username"] = username;

                    // The default row is hashed the same way as real accounts, so CheckUser treats
                    // it like any other user.
                    dr["PasswordHash"] = CreatePasswordHash(password, username);

                    _dtUsers.Rows.Add(dr);
                }
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, so each public caller's catch decides the
                // outcome.
                ErrorLogging.ErrorReport("", ex);
                throw;
            }
        }

        void SaveUsers()
        {
            try
            {
                _dtUsers.WriteXml(_DatabaseFile);
            }
            catch (Exception ex)
            {
                // Write errors are logged and not rethrown.
                ErrorLogging.ErrorReport("", ex);
            }
        }

        /// <summary>
        /// Doubling single quotes keeps the value inside the quoted filter literal, so O'Brien
        /// becomes O''Brien. A null value becomes an empty string and matches only a row whose
        /// Username is empty.
        /// </summary>
        static String EscapeFilterValue(String strValue)
        {
            if (null == strValue)
                return "";

            return strValue.Replace("'", "''");
        }

        #endregion


        #region ******************** Public Routines ********************

        public Boolean CheckUser(String strUsername, String strPassword)
        {
            Boolean bRet = false;
            try
            {
                LoadUsers();

                // Only the first matching row is checked. The hash is recomputed from the typed
                // password and username and compared as text.
                DataRow[] rows = _dtUsers.Select("Username = '" + EscapeFilterValue(strUsername) + "'");

                if (0 != rows.Length)
                {
                    String strHash = CreatePasswordHash(strPassword, strUsername);

                    if (GlobalHelpers.SafeString(rows[0]["PasswordHash"]) == strHash)
                    {
                        bRet = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as an unreadable file, is treated as a failed login.
                ErrorLogging.ErrorReport("", ex);
            }
            return bRet;
        }

        public Boolean DoesUserExist(String strUsername)
        {
            Boolean bRet = false;
            try
            {
                LoadUsers();

                DataRow[] rows = _dtUsers.Select("Username = '" + EscapeFilterValue(strUsername) + "'");

                if (0 != rows.Length)
                {
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }

            return bRet;
        }

        public void CreateUser(String strUsername, String strPassword)
        {
            try
            {
                LoadUsers();

                // Rows are appended without a duplicate check, and lookups by name read only
                // rows[0].
                String strHash = CreatePasswordHash(strPassword, strUsername);

                DataRow dr = _dtUsers.NewRow();
                dr["Username"] = strUsername;
                dr["PasswordHash"] = strHash;

                _dtUsers.Rows.Add(dr);
                _dtUsers.WriteXml(_DatabaseFile);
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        public void ChangeUser(String strUsername, String strPassword)
        {
            try
            {
                LoadUsers();

                DataRow[] rows = _dtUsers.Select("Username = '" + EscapeFilterValue(strUsername) + "'");

                if (0 != rows.Length)
                {
                    String strHash = CreatePasswordHash(strPassword, strUsername);

                    rows[0]["PasswordHash"] = strHash;

                    // Edits are committed to the row and the table before the whole table is
                    // written back.
                    rows[0].AcceptChanges();
                    _dtUsers.AcceptChanges();
                    _dtUsers.WriteXml(_DatabaseFile);
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        public void RemoveUser(String strUsername)
        {
            try
            {
                LoadUsers();

                DataRow[] rows = _dtUsers.Select("Username = '" + EscapeFilterValue(strUsername) + "'");

                if (0 != rows.Length)
                {
                    // Only the first row with that name is removed.
                    _dtUsers.Rows.Remove(rows[0]);
                    _dtUsers.AcceptChanges();
                    _dtUsers.WriteXml(_DatabaseFile);
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        public DataTable GetUserDataTable()
        {
            // This returns the live internal table. A caller's edits are lost on the next
            // LoadUsers unless a writing method runs first.
            LoadUsers();
            return _dtUsers;
        }


        #endregion


        #region ******************** Hash ********************

        /// <summary>
        /// Not tied to an instance, so other code can hash a password without loading the store.
        /// </summary>
        public static String CreatePasswordHash(String sPwd, String sUsername)
        {
            byte[] sbSeedHash;
            int i;
            int iArrSize;
            string sByteHex;
            string sHash;

            string sSeed;

            sByteHex = "";  // Hex text of a single hash byte
            sHash = "";  // Resulting hash text
            // The username is uppercased, so its letter case never changes the hash. The password
            // is used as typed.
            sSeed = sPwd + "Pick*569" + sUsername.ToUpper();  // Populate hash seed

            SHA256Managed sha256 = new SHA256Managed();

            // Encoding.ASCII replaces each non-ASCII character with '?', so such passwords can
            // hash alike.
            byte[] sbSeed = System.Text.Encoding.ASCII.GetBytes(sSeed); // Create binary (ASCII) version of seed

            sbSeedHash = sha256.ComputeHash(sbSeed);  // hash is built off a SHA256 hash of seed

            iArrSize = sbSeedHash.Length;

            for (i = 0; i < iArrSize; i++)
            {
                sByteHex = Conv2Hex(sbSeedHash[i]);

                sHash += sByteHex;
            }

            // SHA-256 gives 32 bytes, which is 64 hex characters. Only the first 50 are kept, and
            // stored hashes must have been built the same way to match.
            if (sHash.Length > 50)
                sHash = sHash.Substring(0, 50);

            return sHash;
        }

        /// <summary>
        /// Always returns two uppercase hex characters. For example, 175 splits into nibbles 10 and
        /// 15, giving "AF", and 5 gives "05".
        /// </summary>
        static string Conv2Hex(byte bSrc)
        {
            string tmpHex;
            int MSNibble = bSrc >> 4;
            int LSNibble = bSrc & 0xF;

            if (MSNibble < 10)
                tmpHex = MSNibble.ToString();
            else if (MSNibble == 10)
                tmpHex = "A";
            else if (MSNibble == 11)
                tmpHex = "B";
            else if (MSNibble == 12)
                tmpHex = "C";
            else if (MSNibble == 13)
                tmpHex = "D";
            else if (MSNibble == 14)
                tmpHex = "E";
            else
                tmpHex = "F";

            if (LSNibble < 10)
                tmpHex = tmpHex + LSNibble.ToString();
            else if (LSNibble == 10)
                tmpHex = tmpHex + "A";
            else if (LSNibble == 11)
                tmpHex = tmpHex + "B";
            else if (LSNibble == 12)
                tmpHex = tmpHex + "C";
            else if (LSNibble == 13)
                tmpHex = tmpHex + "D";
            else if (LSNibble == 14)
                tmpHex = tmpHex + "E";
            else
                tmpHex = tmpHex + "F";

            return tmpHex;
        }

        #endregion

    }
}
