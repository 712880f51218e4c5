namespace PellaRio
{
	public partial class Login
	{
		protected global::DevExpress.Web.ASPxRoundPanel ASPxRoundPanel1;

		protected global::DevExpress.Web.PanelContent PanelContent1;

		protected global::DevExpress.Web.ASPxLabel lblError;

		protected global::DevExpress.Web.ASPxLabel Label1;

		protected global::DevExpress.Web.ASPxTextBox txtUsername;

		protected global::DevExpress.Web.ASPxLabel Label2;

		protected global::DevExpress.Web.ASPxTextBox txtPassword;

		protected global::DevExpress.Web.ASPxButton btnLogin;
	}
}
