using System;
using System.Configuration;
using System.Web;
using DevExpress.Web;
using System.Web.Security;
using System.Reflection;

using DRAVEVEXGlobalCore;

namespace PellaRio
{
    public partial class _Server : System.Web.UI.MasterPage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                lbTitle.Text = GlobalHelpers.SafeString(//
                    ConfigurationManager.AppSettings["ServerName"]);

                lblVersion.Text = Server.HtmlDecode("V") + Assembly.GetExecutingAssembly().GetName().Version.ToString() +//
                      Server.HtmlDecode(@" &copy; ") + DateTime.Now.Year.ToString() + @" " + //
                      Server.HtmlDecode(GlobalHelpers.SafeString(//
                      ConfigurationManager.AppSettings["CopyrightText"]));
            }
        }

        protected void menuProfile_ItemClick(object source, MenuItemEventArgs e)
        {
            if (e.Item.Name == "Home")
            {
                // Passing false leaves the response running, so the rest of the page lifecycle
                // still executes after the redirect is set.
                Response.Redirect("~/", false);
            }
            else if (e.Item.Name == "Administration")
            {
                Response.Redirect("~/Admin/Admin.aspx", false);
            }
            else if (e.Item.Name == "LogViewer")
            {
                Response.Redirect("~/LogViewer/LogViewer.aspx", false);
            }
            else if (e.Item.Name == "Logout")
            {
                // SignOut removes the forms cookie before the redirect. The default Redirect then
                // ends the response at once.
                FormsAuthentication.SignOut();
                Response.Redirect("~/");
            }
        }
    }
}
