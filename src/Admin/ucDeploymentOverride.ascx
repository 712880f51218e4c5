<%@ Control Language="C#" Inherits="PellaRio.Admin.ucDeploymentOverride" %>
<script type="text/javascript">
    function refreshPrograms() { __doPostBack('<%= cbProgram.UniqueID %>', ''); }
    function programChanged() { __doPostBack('<%= treeSettings.UniqueID %>', 'CustomCallback|'); }
</script>
<dx:ASPxFormLayout ID="layoutDeployment" runat="server">
    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer6" runat="server" Caption="Program">
        <dx:ASPxComboBox ID="cbProgram" runat="server" OnCallback="cbProgram_Callback" onchange="programChanged()" />
        <input type="button" value="Refresh" onclick="refreshPrograms()" />
    </dx:LayoutItemNestedControlContainer>
    <dx:LayoutItemNestedControlContainer ID="LayoutItemNestedControlContainer1" runat="server" Caption="Settings">
        <dx:ASPxTreeList ID="treeSettings" runat="server" KeyFieldName="KeyField" ParentFieldName="ParentField"
            OnCellEditorInitialize="treeSettings_CellEditorInitialize" OnCommandColumnButtonInitialize="treeSettings_CommandColumnButtonInitialize"
            OnHtmlDataCellPrepared="treeSettings_HtmlDataCellPrepared" OnNodeUpdating="treeSettings_NodeUpdating" OnCustomCallback="treeSettings_CustomCallback">
            <Columns>
                <dx:TreeListTextColumn FieldName="ValueKeyField" Caption="Key" />
                <dx:TreeListTextColumn FieldName="ValueField" Caption="Value" />
                <dx:TreeListCommandColumn />
            </Columns>
        </dx:ASPxTreeList>
    </dx:LayoutItemNestedControlContainer>
</dx:ASPxFormLayout>
