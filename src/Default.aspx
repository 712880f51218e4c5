<%@ Page Language="C#" MasterPageFile="~/_Server.Master" Title="Home" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <p>Welcome. Use Administration to publish programs and manage the server, and Log Viewer to read the activity log.</p>
</asp:Content>
