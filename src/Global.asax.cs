/*
 * Wires up the ASP.NET application lifecycle. Startup prepares the configured folders and starts
 * two background workers held in static fields. Each request from an authenticated forms user gets
 * a principal with the Admin role. Every Page gets its DevExpress theme chosen at PreInit.
 * Shutdown tells both workers to stop and then logs the server-stopping event.
 */
using System;
using System.Configuration;
using System.IO;

using System.Security.Principal;
using System.Web;
using System.Web.Security;
using System.Web.UI;

using DevExpress.Web;

using DRAVEVEXOmni_SharedRegistration;
using DRAVEVEXOmniServerCore;
using DRAVEVEXOmniSvrCore;
using DRAVEVEXGlobalCore;

namespace PellaRio
{
	public class Global : System.Web.HttpApplication
	{
		/// <summary>
		/// Static fields are shared by every HttpApplication instance in the app domain, so each
		/// worker has exactly one owner that Application_End can signal.
		/// </summary>
		static LogCleanUp _lcu = null;
		static CentralizedSerialSupport _css = null;

		protected void Application_Start(Object sender, EventArgs e)
		{
			// DevExpress callback errors are routed to the Application_Error handler below.
			ASPxWebControl.CallbackError += new EventHandler(Application_Error);

			ServerConfiguration sc = new ServerConfiguration();
			
			sc.InitializeTempUploadPath();
			sc.LogConfiguration();
			
			try
			{
				// Create an ITB path if it does not exist.
				String strITBPath = GlobalHelpers.SafeString(ConfigurationManager.AppSettings["ITBPath"]);
				String strITBFolder = sc.ConvertURLPathToPhysicalPath(strITBPath);
				if (false == Directory.Exists(strITBFolder))
				{
					// Errors while reading the setting, mapping the path or creating the folder
					// are swallowed, so startup continues either way.
					try
					{
						Directory.CreateDirectory(strITBFolder);
					}
					catch { }
				}
			}
			catch {}
			
			// The null checks start each worker thread at most once per app domain.
			if(null == _lcu)
			{
				_lcu = new LogCleanUp();
				_lcu.StartLogCleanUpThread();
			}
			
			if (null == _css)
			{
				_css = new CentralizedSerialSupport();
				_css.StartCentralizedSerialSupportThread();
			}
		}

		protected void Session_Start(Object sender, EventArgs e)
		{

		}

		protected void Application_BeginRequest(Object sender, EventArgs e)
		{

		}

		protected void Application_AuthenticateRequest(object sender, EventArgs e)
		{
			HttpApplication app = (HttpApplication)sender;

			// Check if the user is authenticated
			if (app.Request.IsAuthenticated == true && app.User.Identity is FormsIdentity)
			{
				FormsIdentity identity = (FormsIdentity)app.User.Identity;
				// Every forms-authenticated user gets the single role Admin, whatever their name.
				String[] roles = {"Admin"};

				if (roles != null) 
					app.Context.User = new GenericPrincipal(identity, roles);
			}
		}

		protected void Application_PreRequestHandlerExecute(Object sender, EventArgs e)
		{
			Page page = HttpContext.Current.Handler as Page;
			if (page != null)
			{
				// The theme must be set at PreInit, so the handler is attached here, before the
				// page runs its lifecycle.
				page.PreInit += new EventHandler(p_PreInit);
			}
		}

		void p_PreInit(object sender, EventArgs e)
		{
			Page page = HttpContext.Current.Handler as Page;
			if (page != null)
			{
				String theme = "Aqua";
				// Only pages under the _Server master use the configured WebsiteTheme. For
				// example, a blank or whitespace setting keeps Aqua, and all other pages always
				// get Aqua.
				if(page.Master != null && page.Master is _Server)
				{
					ServerConfiguration sc = new ServerConfiguration();
					String strTheme = sc.WebsiteTheme;

					if(false == string.IsNullOrWhiteSpace(strTheme))
						theme = strTheme;
				}
				
				ASPxWebControl.GlobalTheme = theme;			
			}
		}
		
		protected void Application_Error(Object sender, EventArgs e)
		{
		}

		protected void Session_End(Object sender, EventArgs e)
		{

		}

		protected void Application_End(Object sender, EventArgs e)
		{
            // Workers are signalled before the final log entry is written.
            if (null != _lcu)
                _lcu.SignalShutdown();

            if (null != _css)
                _css.SignalShutdown();

			LogActivity.LogEvent(new DeviceAuthentication(),//
			                     new ServerConfiguration(),//
			                     LogActivity.LogEntryType.Information,//
			                     LogEntryID.LogEntryIDs.ServerShutsDown,//
			                     "Server Stopping");
                        
		}
	}
}
