/*
 * Registers a product serial number for this server from an admin form. On the first load, the
 * state and country combo boxes are filled from static tables. Registration itself runs in a
 * DevExpress callback that receives the form fields as one tab-separated string. The callback
 * checks the local license file and derives a registration number. It sends that number and the
 * contact details to a SOAP registration service. On a matching reply, it writes the registration
 * and the serial's licensed quantity into the license file. The outcome goes back to the browser
 * as e.Result: empty on success, otherwise a message for the user.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DRAVEVEXOmniSvrCore;
using DevExpress.Web.ASPxTreeList;
using DRAVEVEXGlobalCore;
using System.ServiceModel;
using DevExpress.Web;
using System.Configuration;
using register.prirovo.com.DRAVEVEXRegistration;
using System.IO;
using System.Reflection;
using DRAVEVEXOmni_SharedRegistration;



namespace PellaRio.Admin
{
    public partial class ucRegister : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The combo boxes are filled only on the initial request; postbacks and callbacks skip
            // this step.
            if (!IsPostBack)
            {
                LoadStateCountry();
            }
        }


        /// <summary>
        /// Each table is a two-dimensional array read row by row. Column 1 becomes the shown text
        /// and column 0 the stored value, because ListEditItem takes text first and value second.
        /// </summary>
        private void LoadStateCountry()
        {
            //Load States and Countries
            for (int i = 0; i < clsStatesCountries.saStates.GetLength(0); i++)
            {
                cbRegState.Items.Add(new DevExpress.Web.ListEditItem(clsStatesCountries.saStates[i, 1], clsStatesCountries.saStates[i, 0]));
            }
            for (int i = 0; i < clsStatesCountries.saCountries.GetLength(0); i++)
            {
                cbRegCountry.Items.Add(new DevExpress.Web.ListEditItem(clsStatesCountries.saCountries[i, 1], clsStatesCountries.saCountries[i, 0]));
            }
        }





        /// <summary>
        /// Expects e.Parameter as tab-separated fields in the order serial, email, company, name,
        /// state, country, reseller. Fewer than seven fields gives the generic error, and extra
        /// fields are ignored. Any exception anywhere in the process, including a failed service
        /// call, is caught and reported as that same generic error.
        /// </summary>
        protected void callbackApplyLicense_Callback(object source, CallbackEventArgs e)
        {
            // An empty result is what the client treats as success, so every failure path below
            // overwrites it with a message.
            e.Result = "";
            try
            {
                string[] sParams = e.Parameter.Split(new char[] { '\t' });
                if (sParams.Length >= 7)
                {
                    string sSerial = sParams[0];
                    string sEmail = sParams[1];
                    string sReseller = sParams[6];
                    string sName = sParams[3];

                 

                    string sCompanyName = sParams[2];
                    string sState = sParams[4];
                    string sCountry = sParams[5];
                    // The version of the assembly running this control is sent to the service with
                    // the registration.
                    string sVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
               
                    // Builds the positional record the service expects. With name N, company C,
                    // state S and country K, splitting on tabs gives N, C, three empty fields, S,
                    // one empty field, K and two trailing empty fields, which is ten positions.
                    string sRegInfo = sName + "\t" + sCompanyName + "\t\t\t\t" + sState + "\t\t" + sCountry + "\t\t";
                   
                    // This form collects no upgrade serial, so "0" is always sent in that slot.
                    string sUpgradeSerial = "0";   

                    clsRegistration oReg = new clsRegistration();
                                      
                    // The same license file path is used for the already-registered check, the
                    // registration write and the quantity update.
                    string sPath = Path.Combine(ServerCheckRegistration.Instance.GetLicenseFolder(), clsRegistrationType.LicenseFileName);

                    // Only a serial not yet in the license file goes on to the service. Otherwise
                    // the user is told it is already registered on this server.
                    if (!oReg.IsSerialRegisteredFileBased(sSerial, sPath))
                    {
                        // The registration number is produced locally from the serial. It is sent
                        // to the service and later used to compute the reply code expected back.
                        string sRegNo = oReg.CreateRegNumberFileBased(sSerial);

                        // The LicenseURL app setting overrides the endpoint. A missing or blank
                        // value falls back to the built-in address.
                        string sURL = GlobalHelpers.SafeString(ConfigurationManager.AppSettings["LicenseURL"]);
                        if (sURL.Trim().Length == 0)
                        {
                            sURL = "http://license.example/Registration/register.asmx";
                        }
                        BasicHttpBinding basicHttpBinding = new BasicHttpBinding();

                        // An https address switches the binding to transport security. Any other
                        // scheme keeps the binding's default mode.
                        if (sURL.ToLower().StartsWith("https"))
                        {
                            basicHttpBinding.Security.Mode = BasicHttpSecurityMode.Transport;                   
                        }

                        EndpointAddress addr = new EndpointAddress(new Uri(sURL));

                       RegisterSoapClient reg = new RegisterSoapClient(basicHttpBinding,addr);

                        //Try 2 more times (this is taking out the annoying error messages if it times out on this call, keep trying.
                        reg.TestConnection();
                        reg.TestConnection();


                        // The empty-string arguments fill service parameters this form has no
                        // value for.
                        string sResponse = reg.RegisterDRAVEVEX(sSerial, "", "", sEmail, sRegNo, sRegInfo, "", sUpgradeSerial, sReseller, sVersion, "");

                        //Serial number registered result
                        //0 = error and return the error above
                        //1 = wrong Serial number
                        //2 = wrong format on Serial number
                        //4 = Upgrade serial number is incorrect
                        //5 = Serial number already registered with a different PC
                        //6 = Original serial number not registered but PC indicates it is registered
                        //7 = Original serial number not registered on this PC - Unistall and reregister
                        //8 = Original serial number already upgraded to new serial number


                        if (sResponse.Length == 0)
                        {
                            // An empty reply means no usable answer came back from the service.
                            e.Result = "There was a problem connecting to the Registration Server to complete the automated registration process.  Please try your registration again!";
                        }

                        else if (sResponse.Length < 7)
                        {
                            // A reply shorter than seven characters is read as a status code from
                            // its first character only, so "5" and "52" both give the
                            // already-registered message. Code 3 reports missing contact details,
                            // and any other first character gives the generic error.
                            if (sResponse[0] == '1')
                            {
                                e.Result = "There was a problem with the serial number you entered.  Please try your registration again.";
                            }
                            else if (sResponse[0] == '2')
                            {
                                e.Result = "There was a problem with the serial number you entered.  Please try your registration again.";
                            }
                            else if (sResponse[0] == '3')
                            {
                                e.Result = "You must enter your Name, Company Name, State and Country.  Please try your registration again.";
                            }
                            else if (sResponse[0] == '4')
                            {
                                e.Result = "There was a problem with the Upgrade Serial Number you entered.  Please try your registration again.";
                            }
                            else if (sResponse[0] == '5')
                            {
                                e.Result = "The serial number you entered is already registered.  Please try your registration again.";
                            }
                            else if (sResponse[0] == '6')
                            {
                                e.Result = "Our records show that your original serial number is not registered, but your PC indicates that it is.  Check your serial numbers and try your registration again.";
                            }
                            else if (sResponse[0] == '7')
                            {
                                e.Result = "Our records show that your original serial number is not registered to this PC.  You must unregister the original serial number from the other PC before you can upgrade.  Check your serial numbers and try your registration again.";
                            }
                            else if (sResponse[0] == '8')
                            {
                                e.Result = "Your original serial number has already been upgraded.  Check your serial numbers and try your registration again.";
                            }
                            else
                            {
                                e.Result = "There was an error in the automatic registration process.  Please try your registration again.";
                            }
                        }
                       

                        else
                        {
                            // A longer reply must equal the code computed locally from the same
                            // registration number, compared ignoring case. Anything else is
                            // rejected as invalid and nothing is written to the license file.
                            string sRegCode = oReg.CreateRegCodeFromRegNumber(sRegNo);

                            if (String.Compare(sResponse, sRegCode, true) == 0)
                            {
                              // The registration type comes from the serial and is needed for the
                              // quantity update below.
                              clsRegistrationType.RegistrationTypes enumRegistrationType=  clsRegistrationType.GetTypeFromSerial(sSerial);

                              // The registration is stored together with this server's machine
                              // name.
                              bool bRegistered = oReg.RegisterSerialNumberFileBased(sSerial, sRegNo, sRegCode, sPath,
                                  System.Environment.MachineName);

                              if(bRegistered)
                              {
                                 // After a successful write, the service is asked for the serial's
                                 // licensed quantity. If it reports the serial invalid, no
                                 // quantity is written. If the serial is inactive, zero is stored
                                 // in place of the reported quantity.
                                 CheckCentralizedSerialQuantityStatusResult oResult=   reg.CheckCentralizedSerialQuantityStatus(sSerial);
                                 if(oResult.SerialValid)
                                 {
                                     int iQuantity = oResult.SerialQuantity;
                                     if(oResult.SerialInactive)
                                     {
                                         iQuantity = 0;
                                     }
                                     oReg.UpdateQuantityCodeFileBased(enumRegistrationType, sSerial, iQuantity, sPath);
                                 }
                              }

                              // The user-facing result depends only on the file write, not on the
                              // quantity lookup.
                              if (bRegistered)
                              { 
                                  e.Result = "";
                              }
                              else
                              {
                                  e.Result = "There was a problem registering your serial number.  Your serial number can not be registered automatically.";
                              }
                            }
                            else
                            {
                                e.Result = "The response from the Automatic registration process was invalid.  Your serial number can not be registered automatically.";
                            }
                        }
                    }
                    else
                    {
                        e.Result = "This Serial Number is already registered on this Server.";
                    }

                }
                else
                {
                    e.Result = "Error registering the serial number!";
                }

            }

            catch
            {
                e.Result = "Error registering the serial number!";
            }

        }
      
    }
}
