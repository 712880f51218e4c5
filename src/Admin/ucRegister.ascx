<%@ Control Language="C#" Inherits="PellaRio.Admin.ucRegister" %>
<script type="text/javascript">
    function applyLicense() {
        var ids = ['<%= tbRegSerialNumber.ClientID %>', '<%= tbRegEmailAddress.ClientID %>', '<%= tbRegCompanyName.ClientID %>',
            '<%= tbRegName.ClientID %>', '<%= cbRegState.ClientID %>', '<%= cbRegCountry.ClientID %>', '<%= tbRegReseller.ClientID %>'];
        callbackApplyLicense.PerformCallback(ids.map(function (id) { return document.getElementById(id).value; }).join('\t'));
    }
    function licenseApplied(s, e) { alert(e.result ? e.result : 'The serial number is registered.'); if (!e.result) __doPostBack('', ''); }
</script>
<dx:ASPxFormLayout ID="layoutRegister" runat="server">
    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer3" runat="server" Caption="Serial number">
        <dx:ASPxTextBox ID="tbRegSerialNumber" runat="server" />
    </dx:LayoutItemNestedControlContainer>
    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer1" runat="server" Caption="Email address">
        <dx:ASPxTextBox ID="tbRegEmailAddress" runat="server" />
    </dx:LayoutItemNestedControlContainer>
    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer2" runat="server" Caption="Name">
        <dx:ASPxTextBox ID="tbRegName" runat="server" />
    </dx:LayoutItemNestedControlContainer>
    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer4" runat="server" Caption="Company name">
        <dx:ASPxTextBox ID="tbRegCompanyName" runat="server" />
    </dx:LayoutItemNestedControlContainer>
    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer6" runat="server" Caption="State">
        <dx:ASPxComboBox ID="cbRegState" runat="server" />
    </dx:LayoutItemNestedControlContainer>
    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer7" runat="server" Caption="Country">
        <dx:ASPxComboBox ID="cbRegCountry" runat="server" />
    </dx:LayoutItemNestedControlContainer>
    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer5" runat="server" Caption="Reseller">
        <dx:ASPxTextBox ID="tbRegReseller" runat="server" />
    </dx:LayoutItemNestedControlContainer>
</dx:ASPxFormLayout>
<dx:ASPxButton ID="btnAddPack" runat="server" Text="Register" OnClientClick="applyLicense(); return false;" />
<dx:ASPxCallback ID="callbackApplyLicense" runat="server" OnCallback="callbackApplyLicense_Callback" ClientSideEvents-CallbackComplete="licenseApplied" />
<dx:ASPxLoadingPanel ID="loadingApplyLicense" runat="server" />
