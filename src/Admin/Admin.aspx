<%@ Page Language="C#" MasterPageFile="~/_Server.Master" Inherits="PellaRio.Admin.Admin" Title="Administration" %>
<%@ Register Src="~/Admin/ucDeploymentOverride.ascx" TagPrefix="uc" TagName="ucDeploymentOverride" %>
<%@ Register Src="~/Admin/ucRegister.ascx" TagPrefix="uc" TagName="ucRegister" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <script type="text/javascript">
        function refreshPage() { __doPostBack('', ''); }
        function refreshUploadedPrograms() { __doPostBack('<%= cbUploadedPrograms.UniqueID %>', ''); }
        function addProgram() { callbackAddProgram.PerformCallback(document.getElementById('<%= cbUploadedPrograms.ClientID %>').value); }
        function addUser() { __doPostBack('<%= gvUsers.UniqueID %>', 'New'); }
        function showAddDevicePack() { dxPopup('<%= popupAddDevicePack.ClientID %>', true); }
        function showResultAndRefresh(s, e) { if (e.result) alert(e.result); refreshPage(); }
        function showSerialCount(s, e) { document.getElementById('<%= lbSerialCount.ClientID %>').innerHTML = e.result; }
        window.addEventListener('load', function () { callbackGetSerialCount.PerformCallback(''); });
    </script>
    <dx:ASPxRoundPanel ID="ASPxRoundPanel1" runat="server" HeaderText="Administration">
        <dx:ASPxPageControl ID="pcPage" runat="server">
            <dx:ContentControl ID="ContentControl3" runat="server" Text="Programs">
                <dx:ASPxLabel ID="ASPxLabel3" runat="server" Text="Published programs" />
                <dx:ASPxGridView ID="gvPrograms" runat="server" KeyFieldName="FullPath" OnDataBinding="gvPrograms_DataBinding" OnRowDeleting="gvPrograms_RowDeleting">
                    <Columns>
                        <dx:GridViewDataTextColumn FieldName="Program" Caption="Program" />
                        <dx:GridViewCommandColumn ShowDeleteButton="true" />
                    </Columns>
                </dx:ASPxGridView>
                <dx:ASPxLabel ID="ASPxLabel4" runat="server" Text="Uploaded programs" />
                <dx:ASPxComboBox ID="cbUploadedPrograms" runat="server" OnCallback="cbUploadedPrograms_Callback" />
                <input type="button" value="Refresh" onclick="refreshUploadedPrograms()" />
                <dx:ASPxButton ID="btnAddProgram" runat="server" Text="Add" OnClientClick="addProgram(); return false;" />
            </dx:ContentControl>
            <dx:ContentControl ID="ContentControl4" runat="server" Text="Program Files">
                <dx:ASPxFileManager ID="fileManager" runat="server" OnFileUploading="fileManager_FileUploading" />
            </dx:ContentControl>
            <dx:ContentControl ID="ContentControl1" runat="server" Text="Settings">
                <dx:ASPxFormLayout ID="ASPxFormLayout1" runat="server">
                    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer3" runat="server" Caption="Archive downloaded data">
                        <dx:ASPxCheckBox ID="chkArchiveEnabled" runat="server" />
                    </dx:LayoutItemNestedControlContainer>
                    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer4" runat="server" Caption="Archive path">
                        <dx:ASPxTextBox ID="tbArchivePath" runat="server" Width="400px" />
                    </dx:LayoutItemNestedControlContainer>
                    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer5" runat="server" Caption="Keep archive data for">
                        <dx:ASPxComboBox ID="cbArchiveKeepFor" runat="server" />
                    </dx:LayoutItemNestedControlContainer>
                    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer6" runat="server" Caption="Log level">
                        <dx:ASPxComboBox ID="cbLogLevel" runat="server" />
                    </dx:LayoutItemNestedControlContainer>
                    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer7" runat="server" Caption="Log path">
                        <dx:ASPxTextBox ID="tbLogPath" runat="server" Width="400px" />
                    </dx:LayoutItemNestedControlContainer>
                    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer8" runat="server" Caption="Clean up log files">
                        <dx:ASPxCheckBox ID="chkLogCleanUp" runat="server" />
                    </dx:LayoutItemNestedControlContainer>
                </dx:ASPxFormLayout>
                <dx:ASPxButton ID="btnSaveArchive" runat="server" Text="Save" OnClick="btnSave_Click" />
            </dx:ContentControl>
            <dx:ContentControl ID="ContentControl8" runat="server" Text="Deployment Override">
                <uc:ucDeploymentOverride ID="ucDeploymentOverride" runat="server" />
            </dx:ContentControl>
            <dx:ContentControl ID="ContentControl2" runat="server" Text="Advanced">
                <dx:ASPxFormLayout ID="formLayoutBadge" runat="server">
                    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer1" runat="server" Caption="Theme">
                        <dx:ASPxComboBox ID="cbTheme" runat="server" />
                    </dx:LayoutItemNestedControlContainer>
                    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer2" runat="server" Caption="Endpoint URL">
                        <dx:ASPxTextBox ID="tbEndpointURL" runat="server" Width="400px" />
                        <dx:ASPxLabel ID="ASPxLabel1" runat="server" Text="Default:" />
                        <dx:ASPxLabel ID="lblDefaultEndpoint" runat="server" />
                    </dx:LayoutItemNestedControlContainer>
                    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer9" runat="server" Caption="Temp upload path">
                        <dx:ASPxTextBox ID="tbTempUploadPath" runat="server" Width="400px" />
                    </dx:LayoutItemNestedControlContainer>
                    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer10" runat="server" Caption="Client download URL">
                        <dx:ASPxTextBox ID="tbClientDownloadURL" runat="server" Width="400px" />
                        <dx:ASPxLabel ID="ASPxLabel2" runat="server" Text="Default:" />
                        <dx:ASPxLabel ID="lblClientDownloadURL" runat="server" />
                    </dx:LayoutItemNestedControlContainer>
                </dx:ASPxFormLayout>
                <dx:ASPxButton ID="btnSaveAdvanced" runat="server" Text="Save" OnClick="btnSave_Click" />
            </dx:ContentControl>
            <dx:ContentControl ID="ContentControl5" runat="server" Text="Users">
                <dx:ASPxButton ID="btnAddUser" runat="server" Text="New user" OnClientClick="addUser(); return false;" />
                <dx:ASPxGridView ID="gvUsers" runat="server" KeyFieldName="Username" OnDataBinding="gvUsers_DataBinding"
                    OnRowDeleting="gvUsers_RowDeleting" OnRowInserting="gvUsers_RowInserting" OnRowUpdating="gvUsers_RowUpdating"
                    OnRowValidating="gvUsers_RowValidating" OnCellEditorInitialize="gvUsers_CellEditorInitialize">
                    <Columns>
                        <dx:GridViewDataTextColumn FieldName="Username" Name="Username" Caption="User Name" />
                        <dx:GridViewCommandColumn ShowNewButtonInHeader="true" ShowEditButton="true" ShowDeleteButton="true" />
                    </Columns>
                    <Templates>
                        <EditForm>
                            <dx:ASPxLabel ID="lblEdit_Password" runat="server" Text="Password" AssociatedControlID="tbEdit_Password" />
                            <dx:ASPxTextBox ID="tbEdit_Password" runat="server" TextMode="Password" />
                        </EditForm>
                    </Templates>
                </dx:ASPxGridView>
            </dx:ContentControl>
            <dx:ContentControl ID="ContentControl6" runat="server" Text="Devices">
                <dx:ASPxButton ID="btnRefreshDevices" runat="server" Text="Refresh" />
                <dx:ASPxGridView ID="gvDevices" runat="server" KeyFieldName="DeviceID" OnDataBinding="gvDevices_DataBinding" OnRowDeleting="gvDevices_RowDeleting">
                    <Columns>
                        <dx:GridViewDataTextColumn FieldName="DeviceID" Caption="Device ID" />
                        <dx:GridViewDataTextColumn FieldName="Alias" Caption="Alias" />
                        <dx:GridViewDataTextColumn FieldName="TerminalType" Caption="Terminal Type" />
                        <dx:GridViewDataTextColumn FieldName="ClientVersion" Caption="Client Version" />
                        <dx:GridViewCommandColumn ShowDeleteButton="true" />
                    </Columns>
                </dx:ASPxGridView>
            </dx:ContentControl>
            <dx:ContentControl ID="ContentControl7" runat="server" Text="Device Packs">
                <dx:ASPxButton ID="btnAddDevicePack" runat="server" Text="Add Device Pack" OnClientClick="showAddDevicePack(); return false;" />
                <dx:ASPxButton ID="btnRefreshDevicePacks" runat="server" Text="Refresh licences" OnClientClick="callbackRefreshLicenses.PerformCallback(''); return false;" />
                <dx:ASPxLabel ID="lbSerialCount" runat="server" />
                <dx:ASPxGridView ID="gvSerials" runat="server" KeyFieldName="Serial" OnDataBinding="gvSerials_DataBinding"
                    ClientSideEvents-CustomButtonClick="function (s, e) { callbackUnregister.PerformCallback(e.key); }">
                    <Columns>
                        <dx:GridViewDataTextColumn FieldName="Serial" Caption="Serial Number" />
                        <dx:GridViewDataTextColumn FieldName="Count" Caption="Devices" />
                        <dx:GridViewCommandColumn>
                            <CustomButtons>
                                <dx:GridViewCommandColumnCustomButton ID="btnUnregister" Text="Unregister" />
                            </CustomButtons>
                        </dx:GridViewCommandColumn>
                    </Columns>
                </dx:ASPxGridView>
            </dx:ContentControl>
        </dx:ASPxPageControl>
    </dx:ASPxRoundPanel>
    <dx:ASPxCallback ID="callbackAddProgram" runat="server" OnCallback="callbackAddProgram_Callback" ClientSideEvents-CallbackComplete="showResultAndRefresh" />
    <dx:ASPxCallback ID="callbackUnregister" runat="server" OnCallback="callbackUnregister_Callback" ClientSideEvents-CallbackComplete="showResultAndRefresh" />
    <dx:ASPxCallback ID="callbackGetSerialCount" runat="server" OnCallback="callbackGetSerialCount_Callback" ClientSideEvents-CallbackComplete="showSerialCount" />
    <dx:ASPxCallback ID="callbackRefreshLicenses" runat="server" OnCallback="callbackRefreshLicenses_Callback" ClientSideEvents-CallbackComplete="showResultAndRefresh" />
    <dx:ASPxPopupControl ID="popupAddDevicePack" runat="server" HeaderText="Add Device Pack">
        <uc:ucRegister ID="ucRegister1" runat="server" />
    </dx:ASPxPopupControl>
    <dx:ASPxLoadingPanel ID="loadingWait" runat="server" />
</asp:Content>
