/*
 * Runs an administration page built from DevExpress controls. On the first request it fills the
 * combo boxes, copies ServerConfiguration values into the editors, binds four grids and roots the
 * file manager at the ITBPath app setting. Saving copies the editors back into a new
 * ServerConfiguration and redirects to the same page. For the program, user and device grids, the
 * event handlers make each change against the underlying store, cancel the grid's own edit and
 * rebind. Callback handlers serve client requests: list uploaded programs not yet configured, add
 * one, verify centralized serials, count licensed devices, and unregister a serial through a SOAP
 * service.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using DRAVEVEXOmniSvrCore;
using DRAVEVEXGlobalCore;
using System.Configuration;
using System.Data;
using DRAVEVEXOmni_SharedRegistration;
using System.ServiceModel;
using register.prirovo.com.DRAVEVEXRegistration;

namespace PellaRio.Admin
{
    public class Admin : System.Web.UI.Page
    {
        /// <summary>
        /// Each protected control field is filled by ASP.NET from the control with the same ID in
        /// the page markup, so renaming one here or there breaks the link.
        /// </summary>
        protected DevExpress.Web.ASPxRoundPanel ASPxRoundPanel1;
        protected DevExpress.Web.ASPxPageControl pcPage;
        protected DevExpress.Web.ContentControl ContentControl3;
        protected DevExpress.Web.ASPxLabel ASPxLabel3;
        protected DevExpress.Web.ASPxGridView gvPrograms;
        protected DevExpress.Web.ASPxLabel ASPxLabel4;
        protected DevExpress.Web.ASPxComboBox cbUploadedPrograms;
        protected DevExpress.Web.ASPxButton btnAddProgram;
        protected DevExpress.Web.ContentControl ContentControl4;
        protected DevExpress.Web.ASPxFileManager fileManager;
        protected DevExpress.Web.ContentControl ContentControl1;
        protected DevExpress.Web.ASPxFormLayout ASPxFormLayout1;
        protected DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer3;
        protected DevExpress.Web.ASPxCheckBox chkArchiveEnabled;
        protected DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer4;
        protected DevExpress.Web.ASPxTextBox tbArchivePath;
        protected DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer5;
        protected DevExpress.Web.ASPxComboBox cbArchiveKeepFor;
        protected DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer6;
        protected DevExpress.Web.ASPxComboBox cbLogLevel;
        protected DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer7;
        protected DevExpress.Web.ASPxTextBox tbLogPath;
        protected DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer8;
        protected DevExpress.Web.ASPxCheckBox chkLogCleanUp;
        protected DevExpress.Web.ASPxButton btnSaveArchive;
        protected DevExpress.Web.ContentControl ContentControl8;
        protected ucDeploymentOverride ucDeploymentOverride;
        protected DevExpress.Web.ContentControl ContentControl2;
        protected DevExpress.Web.ASPxFormLayout formLayoutBadge;
        protected DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer1;
        protected DevExpress.Web.ASPxComboBox cbTheme;
        protected DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer2;
        protected DevExpress.Web.ASPxTextBox tbEndpointURL;
        protected DevExpress.Web.ASPxLabel ASPxLabel1;
        protected DevExpress.Web.ASPxLabel lblDefaultEndpoint;
        protected DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer9;
        protected DevExpress.Web.ASPxTextBox tbTempUploadPath;
        protected DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer10;
        protected DevExpress.Web.ASPxTextBox tbClientDownloadURL;
        protected DevExpress.Web.ASPxLabel ASPxLabel2;
        protected DevExpress.Web.ASPxLabel lblClientDownloadURL;
        protected DevExpress.Web.ASPxButton btnSaveAdvanced;
        protected DevExpress.Web.ContentControl ContentControl5;
        protected DevExpress.Web.ASPxButton btnAddUser;
        protected DevExpress.Web.ASPxGridView gvUsers;
        protected DevExpress.Web.ContentControl ContentControl6;
        protected DevExpress.Web.ASPxButton btnRefreshDevices;
        protected DevExpress.Web.ASPxGridView gvDevices;
        protected DevExpress.Web.ContentControl ContentControl7;
        protected DevExpress.Web.ASPxButton btnAddDevicePack;
        protected DevExpress.Web.ASPxButton btnRefreshDevicePacks;
        protected DevExpress.Web.ASPxLabel lbSerialCount;
        protected DevExpress.Web.ASPxGridView gvSerials;
        protected DevExpress.Web.GridViewCommandColumnCustomButton btnUnregister;
        protected DevExpress.Web.ASPxCallback callbackAddProgram;
        protected DevExpress.Web.ASPxCallback callbackUnregister;
        protected DevExpress.Web.ASPxCallback callbackGetSerialCount;
        protected DevExpress.Web.ASPxPopupControl popupAddDevicePack;
        protected ucRegister ucRegister1;
        protected DevExpress.Web.ASPxCallback callbackRefreshLicenses;
        protected DevExpress.Web.ASPxLoadingPanel loadingWait;

        protected void Page_Load(object sender, EventArgs e)
        {
            // LoadThemeCombobox and LoadControls append items on every call, so running them on a
            // postback would duplicate every combo entry; view state keeps the items and values
            // between requests instead.
            if (!this.IsPostBack)
            {
                LoadThemeCombobox();

                LoadControls();

                // DataBind raises each grid's DataBinding event, and the handlers below build the
                // data source there, so the grids have no source until these calls run.
                gvPrograms.DataBind();
                gvUsers.DataBind();
                gvDevices.DataBind();
                gvSerials.DataBind();

                fileManager.Settings.RootFolder = GlobalHelpers.SafeString(ConfigurationManager.AppSettings["ITBPath"]);
            }
        }

        /// <summary>
        /// The theme list must be filled before LoadControls assigns cbTheme.Value, which selects
        /// among the items present at that moment.
        /// </summary>
        protected void LoadThemeCombobox()
        {
            cbTheme.Items.Add("Aqua");
            cbTheme.Items.Add("BlackGlass");
            cbTheme.Items.Add("DevEx");
            cbTheme.Items.Add("Glass");
            cbTheme.Items.Add("iOS");
            cbTheme.Items.Add("Material");
            cbTheme.Items.Add("Metropolis");
            cbTheme.Items.Add("MetropolisBlue");
            cbTheme.Items.Add("Moderno");
            cbTheme.Items.Add("Mulberry");
            cbTheme.Items.Add("Office2003Blue");
            cbTheme.Items.Add("Office2003Olive");
            cbTheme.Items.Add("Office2003Silver");
            cbTheme.Items.Add("Office2010Black");
            cbTheme.Items.Add("Office2010Blue");
            cbTheme.Items.Add("Office2010Silver");
            cbTheme.Items.Add("PlasticBlue");
            cbTheme.Items.Add("RedWine");
            cbTheme.Items.Add("SoftOrange");
            cbTheme.Items.Add("XafTheme");
            cbTheme.Items.Add("Youthful");
        }

        private void LoadControls()
        {
            try
            {
                ServerConfiguration svrConfig = new ServerConfiguration();

                // The suggested URLs are shown in labels beside the editable text boxes. Because
                // this page sits in the Admin folder, the "/admin/" segment is swapped for "/" in
                // any letter case, so a path such as /app/Admin/svc becomes /app/svc.
                string defaultURL = WebAppHelpers.CreateDefaultEndpointURL(this.Request);
                defaultURL = GlobalHelpers.ReplaceStringCaseInsensitive(defaultURL, "/admin/", "/");
                this.lblDefaultEndpoint.Text = defaultURL;
                defaultURL = WebAppHelpers.CreateDefaultClientDownloadURL(this.Request);
                defaultURL = GlobalHelpers.ReplaceStringCaseInsensitive(defaultURL, "/admin/", "/");
                this.lblClientDownloadURL.Text = defaultURL;

                this.cbTheme.Value = svrConfig.WebsiteTheme;
                this.tbEndpointURL.Text = svrConfig.WebsiteEndpoint;
                this.tbTempUploadPath.Text = svrConfig.TempUploadPath;
                this.tbClientDownloadURL.Text = svrConfig.WebsiteClientEndpoint;

                // The keep-for values are day counts, and 0 is labelled as never deleting.
                // SaveSettings reads the selected value back through SafeInt.
                this.cbArchiveKeepFor.Items.Add(new DevExpress.Web.ListEditItem("Do not delete", 0));
                this.cbArchiveKeepFor.Items.Add(new DevExpress.Web.ListEditItem("One Day", 1));
                this.cbArchiveKeepFor.Items.Add(new DevExpress.Web.ListEditItem("Two Days", 2));
                this.cbArchiveKeepFor.Items.Add(new DevExpress.Web.ListEditItem("Three Days", 3));
                this.cbArchiveKeepFor.Items.Add(new DevExpress.Web.ListEditItem("One Week", 7));
                this.cbArchiveKeepFor.Items.Add(new DevExpress.Web.ListEditItem("30 Days", 30));

                // The log level numbers run opposite to detail: 2 logs errors only, 1 adds
                // warnings and 0 logs the most.
                this.cbLogLevel.Items.Add(new DevExpress.Web.ListEditItem("Errors Only", 2));
                this.cbLogLevel.Items.Add(new DevExpress.Web.ListEditItem("Warnings and Errors", 1));
                this.cbLogLevel.Items.Add(new DevExpress.Web.ListEditItem("Maximum Logging", 0));

                // The archive and log combos already hold their items at this point, so assigning
                // Value selects the item whose value matches the stored setting.
                this.chkArchiveEnabled.Checked = svrConfig.ArchiveDownloadedData;
                this.tbArchivePath.Text = svrConfig.ArchivePath;
                this.cbArchiveKeepFor.Value = svrConfig.KeepArchiveDataFor;
                this.cbLogLevel.Value = svrConfig.LogLevel;
                this.tbLogPath.Text = svrConfig.LogFilePath;
                this.chkLogCleanUp.Checked = svrConfig.CleanUpLogFiles;
            }
            catch (Exception ex)
            {
                // A failure part way through leaves the remaining editors at their markup
                // defaults. It is reported and the page still renders.
                ErrorLogging.ErrorReport("", ex);
            }
        }

        /// <summary>
        /// All ten settings are taken from the editors before SaveConfiguration, so whatever the
        /// editors hold, including empty text, replaces the stored values. Exceptions are not
        /// caught here.
        /// </summary>
        private void SaveSettings()
        {
            ServerConfiguration svrConfig = new ServerConfiguration();

            svrConfig.WebsiteTheme = GlobalHelpers.SafeString(this.cbTheme.Value);
            svrConfig.WebsiteEndpoint = this.tbEndpointURL.Text;
            svrConfig.TempUploadPath = this.tbTempUploadPath.Text;
            svrConfig.WebsiteClientEndpoint = this.tbClientDownloadURL.Text;
            svrConfig.ArchiveDownloadedData = this.chkArchiveEnabled.Checked;
            svrConfig.ArchivePath = tbArchivePath.Text;
            // Combo values come back as objects, so SafeInt converts them to the integer day count
            // and log level the configuration stores.
            svrConfig.KeepArchiveDataFor = GlobalHelpers.SafeInt(this.cbArchiveKeepFor.Value);
            svrConfig.LogLevel = GlobalHelpers.SafeInt(this.cbLogLevel.Value);
            svrConfig.LogFilePath = this.tbLogPath.Text;
            svrConfig.CleanUpLogFiles = this.chkLogCleanUp.Checked;

            svrConfig.SaveConfiguration();
        }

        protected void btnSave_Click(object sender, EventArgs e)
        {
            SaveSettings();

            // Passing false means the current response is not ended. The browser then makes a
            // fresh GET, so IsPostBack is false and Page_Load reloads every editor and grid from
            // the saved configuration.
            Response.Redirect("~/Admin/Admin.aspx", false);
        }

        /// <summary>
        /// Builds the table the programs grid shows. FullPath is the key RowDeleting reads back,
        /// and Program is the path relative to the mapped ITB folder.
        /// </summary>
        protected void gvPrograms_DataBinding(object sender, EventArgs e)
        {
            try
            {
                DataTable dt = new DataTable("Programs");
                dt.Columns.Add("FullPath", typeof(string));
                dt.Columns.Add("Program", typeof(string));

                string itbPath = GlobalHelpers.SafeString(ConfigurationManager.AppSettings["ITBPath"]);
                string serverPath = Server.MapPath(itbPath);

                ServerConfiguration svrConfig = new ServerConfiguration();
                foreach (string fileName in svrConfig.GetProgramFileList())
                {
                    // The display name starts as the folder path so that, if the cut below throws,
                    // the row still shows something.
                    string programName = serverPath;
                    try
                    {
                        // The mapped folder and one separator are cut by length. For example,
                        // folder C:\site\itb and file C:\site\itb\sub\a.itbx give sub\a.itbx. A
                        // path shorter than the folder plus one character throws, and the catch
                        // keeps the folder path as the name.
                        programName = fileName.Substring(serverPath.Length + 1);
                    }
                    catch { }

                    DataRow newRow = dt.NewRow();

                    newRow["FullPath"] = fileName;
                    newRow["Program"] = programName;

                    dt.Rows.Add(newRow);
                }

                this.gvPrograms.DataSource = dt;
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        /// <summary>
        /// Removes the program from the configured list and saves it. Cancelling stops the grid
        /// from deleting from its DataTable source itself, and the rebind re-reads the list so the
        /// row disappears.
        /// </summary>
        protected void gvPrograms_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
        {
            try
            {
                string programPath = GlobalHelpers.SafeString(e.Keys["FullPath"]);
                ServerConfiguration svrConfig = new ServerConfiguration();
                svrConfig.RemoveProgramFromList(programPath);
                svrConfig.SaveConfiguration();

                e.Cancel = true;

                this.gvPrograms.DataBind();
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        /// <summary>
        /// Refills the combo on each callback with program files found anywhere under the ITB
        /// folder that are not yet in the configured list.
        /// </summary>
        protected void cbUploadedPrograms_Callback(object sender, DevExpress.Web.CallbackEventArgsBase e)
        {
            try
            {
                cbUploadedPrograms.Items.Clear();

                string itbPath = GlobalHelpers.SafeString(ConfigurationManager.AppSettings["ITBPath"]);
                string serverPath = Server.MapPath(itbPath);
                ServerConfiguration svrConfig = new ServerConfiguration();

                // The pattern lets "?" match zero or one character, so plain .itb files and other
                // four-letter extensions can also come back. The check below narrows the list.
                foreach (string programPath in Directory.GetFiles(serverPath, "*.itb?", SearchOption.AllDirectories))
                {
                    // string.Compare is case-sensitive here, so only the lower-case extensions
                    // .itbx and .itbz pass. For example, a file ending in .ITBX is skipped.
                    if ((string.Compare(Path.GetExtension(programPath), ".itbx") == 0) || (string.Compare(Path.GetExtension(programPath), ".itbz") == 0))
                    {
                        if (!svrConfig.IsProgramInList(programPath))
                        {
                            string programName = programPath.Substring(serverPath.Length + 1);
                            // The item shows the relative name but carries the full path as its
                            // value, the same form IsProgramInList and AddProgramToList take.
                            cbUploadedPrograms.Items.Add(new DevExpress.Web.ListEditItem(programName, programPath));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        /// <summary>
        /// The callback parameter is taken as a full program path. The list is saved only when the
        /// path is not already present, so repeating a request adds no duplicate. No result is
        /// returned to the client.
        /// </summary>
        protected void callbackAddProgram_Callback(object source, DevExpress.Web.CallbackEventArgs e)
        {
            try
            {
                ServerConfiguration svrConfig = new ServerConfiguration();
                string newPath = e.Parameter;
                if (!svrConfig.IsProgramInList(newPath))
                {
                    svrConfig.AddProgramToList(newPath);
                    svrConfig.SaveConfiguration();
                }
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        /// <summary>
        /// The table from GetUserDataTable must hold a Username column, because RowDeleting and
        /// RowValidating read that key.
        /// </summary>
        protected void gvUsers_DataBinding(object sender, EventArgs e)
        {
            try
            {
                UserAccounts ua = new UserAccounts();

                this.gvUsers.DataSource = ua.GetUserDataTable();
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        /// <summary>
        /// Removes the account directly, cancels the grid's own delete and rebinds, the same
        /// pattern the programs grid uses.
        /// </summary>
        protected void gvUsers_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
        {
            try
            {
                string userName = GlobalHelpers.SafeString(e.Keys["Username"]);
                UserAccounts ua = new UserAccounts();
                ua.RemoveUser(userName);

                e.Cancel = true;

                this.gvUsers.DataBind();
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        /// <summary>
        /// The password comes from the tbEdit_Password control in the edit-form template, not from
        /// NewValues. A user is created only when that box holds non-blank text.
        /// </summary>
        protected void gvUsers_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
        {
            DevExpress.Web.ASPxTextBox passwordBox = this.gvUsers.FindEditFormTemplateControl("tbEdit_Password") as DevExpress.Web.ASPxTextBox;
            if (passwordBox != null)
            {
                if (passwordBox.Text.Trim().Length > 0)
                {
                    UserAccounts ua = new UserAccounts();
                    ua.CreateUser(e.NewValues["Username"].ToString(), passwordBox.Text);
                }
            }

            // The insert is always cancelled and the form closed, so the grid never adds a row
            // itself; the rebind shows whatever CreateUser stored.
            e.Cancel = true;
            this.gvUsers.CancelEdit();
            this.gvUsers.DataBind();
        }

        /// <summary>
        /// Only the password can change here, because CellEditorInitialize disables the Username
        /// editor for existing rows. The first key value is the existing user name.
        /// </summary>
        protected void gvUsers_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
        {
            string orgName = GlobalHelpers.SafeString(e.Keys[0]);

            DevExpress.Web.ASPxTextBox passwordBox = this.gvUsers.FindEditFormTemplateControl("tbEdit_Password") as DevExpress.Web.ASPxTextBox;
            if (passwordBox != null)
            {
                if (passwordBox.Text.Trim().Length > 0)
                {
                    UserAccounts ua = new UserAccounts();
                    // A blank password box leaves the account unchanged, and the edit is still
                    // cancelled and closed below.
                    ua.ChangeUser(orgName, passwordBox.Text);
                }
            }

            e.Cancel = true;
            this.gvUsers.CancelEdit();
            this.gvUsers.DataBind();
        }

        /// <summary>
        /// Validation rules: a new row needs a non-empty user name that DoesUserExist rejects, and
        /// every row needs a non-blank password when the template box is found.
        /// </summary>
        protected void gvUsers_RowValidating(object sender, DevExpress.Web.Data.ASPxDataValidationEventArgs e)
        {
            // For a new row the original name is empty. Once the new name is non-empty the
            // comparison below is therefore always true, so the existence check always runs.
            string orgName = (e.IsNewRow ? "" : GlobalHelpers.SafeString(e.Keys[0]));
            string newUserName = GlobalHelpers.SafeString(e.NewValues["Username"]);

            if (e.IsNewRow)
            {
                if (newUserName == "")
                {
                    e.RowError = "You must enter a User Name!";
                }
                else if (orgName != newUserName)
                {
                    UserAccounts ua = new UserAccounts();
                    if (ua.DoesUserExist(newUserName))
                    {
                        e.RowError = "This User Name is already in use!";
                    }
                }
            }

            // The password check runs only when no name error was found, so at most one message is
            // shown per attempt.
            if (e.RowError == "")
            {
                DevExpress.Web.ASPxTextBox passwordBox = this.gvUsers.FindEditFormTemplateControl("tbEdit_Password") as DevExpress.Web.ASPxTextBox;
                if (passwordBox != null)
                {
                    if (passwordBox.Text.Trim().Length == 0)
                    {
                        e.RowError = "You must enter a password!";
                        return;
                    }
                }
            }
        }

        protected void gvUsers_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridViewEditorEventArgs e)
        {
            if (e.Column.Name == "Username")
            {
                //because the username will not be changed, turn off the editor
                if (this.gvUsers.IsEditing && (!this.gvUsers.IsNewRowEditing))
                {
                    e.Editor.Enabled = false;
                }
            }
        }

        /// <summary>
        /// LoadTerminalList is called first so GetAsDataTable returns a freshly loaded device list
        /// rather than what the shared Instance held before.
        /// </summary>
        protected void gvDevices_DataBinding(object sender, EventArgs e)
        {
            try
            {
                ServerCheckRegistration.Instance.LoadTerminalList();

                DataTable dt = ServerCheckRegistration.Instance.GetAsDataTable();
                this.gvDevices.DataSource = dt;
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        /// <summary>
        /// Removes the device through the shared registration instance; DeviceID must be the grid's
        /// key field. The grid's own delete is cancelled and the grid rebinds.
        /// </summary>
        protected void gvDevices_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
        {
            try
            {
                string deviceID = GlobalHelpers.SafeString(e.Keys["DeviceID"]);

                ServerCheckRegistration.Instance.RemoveDeviceID(deviceID);
                e.Cancel = true;

                this.gvDevices.DataBind();
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        /// <summary>
        /// Runs VerifyCentralizedSerials and returns no result. Failures are only logged, so the
        /// client gets the same empty reply either way.
        /// </summary>
        protected void callbackRefreshLicenses_Callback(object source, DevExpress.Web.CallbackEventArgs e)
        {
            try
            {
                DRAVEVEXOmni_SharedRegistration.CentralizedSerialSupport.VerifyCentralizedSerials();
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        /// <summary>
        /// Lists serials read from the license file, whose path is the license folder joined with
        /// LicenseFileName.
        /// </summary>
        protected void gvSerials_DataBinding(object sender, EventArgs e)
        {
            try
            {
                DRAVEVEXOmni_SharedRegistration.clsRegistration svrReg = new DRAVEVEXOmni_SharedRegistration.clsRegistration();

                string dummy = Path.Combine(ServerCheckRegistration.Instance.GetLicenseFolder(), DRAVEVEXOmni_SharedRegistration.clsRegistrationType.LicenseFileName);

                DataTable dt = svrReg.GetSerialTableFileBased(dummy);
                this.gvSerials.DataSource = dt;
            }
            catch (Exception ex)
            {
                ErrorLogging.ErrorReport("", ex);
            }
        }

        /// <summary>
        /// Returns an empty string when unregistering succeeds, otherwise a message for the user.
        /// It first asks the registration service for an unregister number, then derives a code
        /// from it, asks the service to unregister, and finally removes the serial from the local
        /// license file.
        /// </summary>
        protected void callbackUnregister_Callback(object source, DevExpress.Web.CallbackEventArgs e)
        {
            string errorMsg = "";

            e.Result = "";

            try
            {
                string tempSerialNumber = e.Parameter;

                DRAVEVEXOmni_SharedRegistration.clsRegistration svrReg = new DRAVEVEXOmni_SharedRegistration.clsRegistration();
                string licenseFile = Path.Combine(ServerCheckRegistration.Instance.GetLicenseFolder(), DRAVEVEXOmni_SharedRegistration.clsRegistrationType.LicenseFileName);

                string registrationServerPath = GlobalHelpers.SafeString(ConfigurationManager.AppSettings["LicenseURL"]);
                // A blank LicenseURL setting falls back to the built-in service address.
                if (registrationServerPath.Trim().Length == 0)
                    registrationServerPath = "http://register.example/Registration/register.asmx";

                BasicHttpBinding binding = new BasicHttpBinding();
                // Transport security is switched on only when the address starts with https,
                // ignoring letter case. Plain http uses the binding's default of no security.
                if (registrationServerPath.ToLower().StartsWith("https"))
                {
                    binding.Security.Mode = BasicHttpSecurityMode.Transport;
                }
                EndpointAddress endpoint = new EndpointAddress(new Uri(registrationServerPath));
                RegisterSoapClient svrClient = new RegisterSoapClient(binding, endpoint);

                svrClient.TestConnection();
                svrClient.TestConnection();

                string xmlResults = svrClient.GetUnregisterNumberDRAVEVEX(tempSerialNumber);
                // Replies are sorted by length. An empty reply means the lookup failed, and a
                // reply under 17 characters is a status code. For example, "0" reports a bad
                // serial and "1" a general registration error. Anything longer is used as the
                // registration number.
                if (xmlResults.Length == 0)
                {
                    errorMsg = "There was a problem connecting to the Unregistration Server to complete the automated unregistration process.  Please try your unregistration again!";
                }
                else if (xmlResults.Length < 17)
                {
                    if (xmlResults[0] == '0')
                    {
                        errorMsg = "There was a problem with the serial number you entered!";
                    }
                    else
                    {
                        errorMsg = "There was an error in the automatic registration process!";
                    }
                }
                else
                {
                    // The code derived from the returned number is sent back with the serial and
                    // number to confirm the unregistration.
                    string serialCodeStr = svrReg.CreateRegCodeFromRegNumber(xmlResults);
                    string retVal = svrClient.UnregisterDRAVEVEX(tempSerialNumber, xmlResults, serialCodeStr);

                    if (retVal.Length == 0)
                    {
                        errorMsg = "There was an error unregistering your serial number.  Please try again!";
                    }
                    else if (retVal == "OK")
                    {
                        if (svrReg.UnregisterSerialNumberFileBased(tempSerialNumber, licenseFile))
                        {
                            errorMsg = "";
                        }
                        else
                        {
                            errorMsg = "There was an error unregistering your serial number.  Please try again!";
                        }
                    }
                    else if (retVal == "9")
                    {
                        errorMsg = "This serial number has not been registered!";
                    }
                }
            }
            catch
            {
                // Any exception, including a malformed address or network failure, becomes this
                // generic message and is not logged.
                errorMsg = "There was a problem connecting to the Registration Server to complete the automated registration process!";
            }

            e.Result = errorMsg;
        }

        /// <summary>
        /// Adds up the Count column of the license table. For example, rows of 5 and 10 give
        /// "Devices: 15". The first row whose count equals SiteLicenseQty ends the loop with "Site
        /// License". With no rows, Result is never assigned.
        /// </summary>
        protected void callbackGetSerialCount_Callback(object source, DevExpress.Web.CallbackEventArgs e)
        {
            int iCount = 0;
            string licenseFile = Path.Combine(ServerCheckRegistration.Instance.GetLicenseFolder(), DRAVEVEXOmni_SharedRegistration.clsRegistrationType.LicenseFileName);

            DRAVEVEXOmni_SharedRegistration.clsRegistration svrReg = new DRAVEVEXOmni_SharedRegistration.clsRegistration();
            DataTable dt = svrReg.GetSerialTableFileBased(licenseFile);

            foreach (DataRow dr in dt.Rows)
            {
                int temp = GlobalHelpers.SafeInt(dr["Count"]);

                if (temp == DRAVEVEXOmni_SharedRegistration.clsRegistrationType.SiteLicenseQty)
                {
                    e.Result = "Site License";
                    return;
                }

                iCount = iCount + temp;
                e.Result = "Devices: " + iCount.ToString();
            }
        }

        /// <summary>
        /// Makes an upload replace an existing file of the same name by deleting it first. If the
        /// delete fails, the upload is cancelled and the file manager shows the error text.
        /// </summary>
        protected void fileManager_FileUploading(object source, DevExpress.Web.FileManagerFileUploadEventArgs e)
        {
            try
            {
                // The file manager gives a virtual path under its root folder, and MapPath turns
                // it into the physical path that File.Exists and File.Delete need.
                string physicalPath = this.MapPath(e.File.FullName);

                if (File.Exists(physicalPath))
                {
                    try
                    {
                        File.Delete(physicalPath);
                    }
                    catch
                    {
                        e.Cancel = true;
                        e.ErrorText = e.FileName + " could not be overwritten!";
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors outside the delete, such as from MapPath, are only logged, and the upload
                // goes ahead.
                ErrorLogging.ErrorReport("", ex);
            }
        }
    }
}
