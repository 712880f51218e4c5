<%@ Page Language="C#" MasterPageFile="~/_Server.Master" Inherits="PellaRio.LogViewer.LogViewer" Title="Log Viewer" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <dx:ASPxSplitter ID="splitterLogViewer" runat="server">
        <dx:SplitterContentControl runat="server">
            <dx:ASPxFileManager ID="fileManager" runat="server" OnSelectedFileOpened="fileManager_SelectedFileOpened" />
        </dx:SplitterContentControl>
        <dx:SplitterContentControl runat="server">
            <dx:ASPxGridView ID="gvFileData" runat="server" KeyFieldName="RowNum" OnDataBinding="gvFileData_DataBinding"
                OnDetailRowExpandedChanged="gvFileData_DetailRowExpandedChanged">
                <Columns>
                    <dx:GridViewDataTextColumn FieldName="RowNum" Caption="#" />
                    <dx:GridViewDataTextColumn FieldName="DateTime" Caption="Date" />
                    <dx:GridViewDataTextColumn FieldName="DeviceID" Caption="Device" />
                    <dx:GridViewDataTextColumn FieldName="Alias" Caption="Alias" />
                    <dx:GridViewDataTextColumn FieldName="TerminalType" Caption="Terminal Type" />
                    <dx:GridViewDataTextColumn FieldName="ClientVersion" Caption="Client Version" />
                    <dx:GridViewDataTextColumn FieldName="ServerVersion" Caption="Server Version" />
                    <dx:GridViewDataTextColumn FieldName="ThreadID" Caption="Thread" />
                    <dx:GridViewDataTextColumn FieldName="EntryType" Caption="Type" />
                    <dx:GridViewDataTextColumn FieldName="EntryID" Caption="Entry" />
                </Columns>
                <Templates>
                    <DetailRow>
                        <dx:ASPxMemo ID="memoDetails" runat="server" Width="100%" Rows="8" />
                    </DetailRow>
                </Templates>
            </dx:ASPxGridView>
        </dx:SplitterContentControl>
    </dx:ASPxSplitter>
    <dx:ASPxGlobalEvents ID="ge" runat="server" />
</asp:Content>
