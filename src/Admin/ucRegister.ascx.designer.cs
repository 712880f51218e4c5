namespace PellaRio.Admin
{
    public partial class ucRegister
    {
        protected global::DevExpress.Web.ASPxFormLayout layoutRegister;

        protected global::DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer3;

        protected global::DevExpress.Web.ASPxTextBox tbRegSerialNumber;

        protected global::DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer1;

        protected global::DevExpress.Web.ASPxTextBox tbRegEmailAddress;

        protected global::DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer2;

        protected global::DevExpress.Web.ASPxTextBox tbRegName;

        protected global::DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer4;

        protected global::DevExpress.Web.ASPxTextBox tbRegCompanyName;

        protected global::DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer6;

        protected global::DevExpress.Web.ASPxComboBox cbRegState;

        protected global::DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer7;

        protected global::DevExpress.Web.ASPxComboBox cbRegCountry;

        protected global::DevExpress.Web.LayoutItemNestedControlContainer LayoutItemNestedControlContainer5;

        protected global::DevExpress.Web.ASPxTextBox tbRegReseller;

        protected global::DevExpress.Web.ASPxButton btnAddPack;

        protected global::DevExpress.Web.ASPxCallback callbackApplyLicense;

        protected global::DevExpress.Web.ASPxLoadingPanel loadingApplyLicense;
    }
}
