namespace PellaRio
{
    public partial class _Server
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::DevExpress.Web.ASPxSplitter ASPxSplitter1;

        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl1;

        protected global::DevExpress.Web.ASPxLabel lbTitle;

        protected global::System.Web.UI.WebControls.LoginView HeadLoginView;

        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl3;

        protected global::System.Web.UI.WebControls.ContentPlaceHolder MainContent;

        protected global::DevExpress.Web.SplitterContentControl SplitterContentControl4;

        protected global::DevExpress.Web.ASPxLabel lblVersion;
    }
}
