/*
 * Checks the posted username and password against the user store and, on a match, issues a
 * non-persistent forms-authentication cookie and redirects back.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using DRAVEVEXGlobalCore;
using System.Security.Cryptography;

namespace PellaRio
{
	public partial class Login : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{

		}

		protected void btnLogin_Click(object sender, EventArgs e)
		{
			UserAccounts ua = new UserAccounts();
			try
			{
				if (true == ua.CheckUser(txtUsername.Text, txtPassword.Text))
				{
					// Login passed
					FormsAuthentication.RedirectFromLoginPage(txtUsername.Text, false);
				}
				else
				{
					// Failed
					lblError.Text = "Unknown Username or Password. Please try again!";
				}
			}
			catch (Exception)
			{
				// CheckUser already returns false on its own errors, so this branch catches
				// failures outside it, such as constructing UserAccounts with no mapped path.
				lblError.Text = "Unable to login.  Please try again!";
			}
		}
	}
}
