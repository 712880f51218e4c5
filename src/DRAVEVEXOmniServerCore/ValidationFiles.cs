using System;
using System.Security.Cryptography;
using System.Text;

using DRAVEVEXProgramCore;

namespace DRAVEVEXOmniServerCore
{
    /// <summary>
    /// The encryption of the connection strings in a program's override file: AES with a key made
    /// from the program's ID (a fixed default for a program that is not loaded), written as the
    /// prefix below and the base64 of the IV and the cipher text.
    /// </summary>
    public class ValidationFiles
    {
        const String EncryptedPrefix = "ENC:";
        const String DefaultKeyMaterial = "DRAVEVEXOmniServer";

        static Aes CreateAes(ITProgramCore objProgram)
        {
            String strKeyMaterial = (null == objProgram || String.IsNullOrEmpty(objProgram.ProgramID)) ? DefaultKeyMaterial : objProgram.ProgramID;

            Aes aes = Aes.Create();
            using (SHA256 sha = SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(strKeyMaterial));

            return aes;
        }

        public static String EncryptConnectionString(ITProgramCore objProgram, String strValue)
        {
            using (Aes aes = CreateAes(objProgram))
            {
                aes.GenerateIV();
                byte[] baPlain = Encoding.UTF8.GetBytes(strValue ?? "");
                byte[] baCipher = aes.CreateEncryptor().TransformFinalBlock(baPlain, 0, baPlain.Length);

                byte[] baData = new byte[aes.IV.Length + baCipher.Length];
                aes.IV.CopyTo(baData, 0);
                baCipher.CopyTo(baData, aes.IV.Length);

                return EncryptedPrefix + Convert.ToBase64String(baData);
            }
        }

        /// <summary>Gives back the plain text of an encrypted value; any other value as it is.</summary>
        public static String DecryptDecodeConnectionString(ITProgramCore objProgram, String strValue)
        {
            if (null == strValue || false == strValue.StartsWith(EncryptedPrefix))
                return strValue;

            try
            {
                byte[] baData = Convert.FromBase64String(strValue.Substring(EncryptedPrefix.Length));
                using (Aes aes = CreateAes(objProgram))
                {
                    byte[] baIV = new byte[aes.BlockSize / 8];
                    Array.Copy(baData, baIV, baIV.Length);
                    aes.IV = baIV;

                    return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(baData, baIV.Length, baData.Length - baIV.Length));
                }
            }
            catch (Exception)
            {
                return strValue;
            }
        }
    }
}
