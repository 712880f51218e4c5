namespace PellaRio.LogViewer
{
    public partial class LogViewer
    {
        protected global::DevExpress.Web.ASPxSplitter splitterLogViewer;

        protected global::DevExpress.Web.ASPxFileManager fileManager;

        protected global::DevExpress.Web.ASPxGridView gvFileData;

        protected global::DevExpress.Web.ASPxGlobalEvents ge;
    }
}
