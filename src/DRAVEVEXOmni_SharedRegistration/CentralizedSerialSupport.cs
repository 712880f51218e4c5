/*
 * Each pass reads the serials from the licence file and asks the licence service about each one in
 * turn. For each serial the service reports valid, that serial's Count is rewritten in the file: 0
 * when it is inactive, otherwise the reported quantity. UpdateQuantityCodeFileBased still stores a
 * site licence at its fixed count.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.ServiceModel;

using DRAVEVEXGlobalCore;
using DRAVEVEXOmniSvrCore;
using register.prirovo.com.DRAVEVEXRegistration;

namespace DRAVEVEXOmni_SharedRegistration
{
    /// <summary>
    /// Re-checks the registered serials with the licence server at start and then once a day, and
    /// stores the device count that the server reports for each valid serial.
    /// </summary>
    public class CentralizedSerialSupport : BackgroundWorkThread
    {
        protected override TimeSpan Interval
        {
            get { return TimeSpan.FromDays(1); }
        }

        public void StartCentralizedSerialSupportThread()
        {
            StartThread();
        }

        protected override void DoWork()
        {
            VerifyCentralizedSerials();
        }

        public static void VerifyCentralizedSerials()
        {
            clsRegistration oReg = new clsRegistration();
            String sPath = Path.Combine(ServerCheckRegistration.Instance.GetLicenseFolder(), clsRegistrationType.LicenseFileName);
            DataTable dt = oReg.GetSerialTableFileBased(sPath);
            // With no serials registered, the service is not contacted at all.
            if (0 == dt.Rows.Count)
                return;

            String sURL = GlobalHelpers.SafeString(ConfigurationManager.AppSettings["LicenseURL"]);
            // An empty or blank LicenseURL setting falls back to the built-in address.
            if (sURL.Trim().Length == 0)
                sURL = "http://license.example/Registration/register.asmx";

            BasicHttpBinding basicHttpBinding = new BasicHttpBinding();
            // BasicHttpBinding rejects an https address unless transport security is on, so the
            // mode follows the scheme.
            if (sURL.ToLower().StartsWith("https"))
                basicHttpBinding.Security.Mode = BasicHttpSecurityMode.Transport;

            RegisterSoapClient reg = new RegisterSoapClient(basicHttpBinding, new EndpointAddress(new Uri(sURL)));
            foreach (DataRow dr in dt.Rows)
            {
                String sSerial = GlobalHelpers.SafeString(dr["Serial"]);
                // A failed call throws out of the loop. The remaining serials wait for the next
                // pass, and the base thread logs the error.
                CheckCentralizedSerialQuantityStatusResult oResult = reg.CheckCentralizedSerialQuantityStatus(sSerial);
                // A serial the service reports invalid keeps its stored count.
                if (oResult.SerialValid)
                {
                    oReg.UpdateQuantityCodeFileBased(clsRegistrationType.GetTypeFromSerial(sSerial), sSerial,
                        oResult.SerialInactive ? 0 : oResult.SerialQuantity, sPath);
                }
            }
        }
    }
}
