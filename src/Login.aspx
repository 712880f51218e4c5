<%@ Page Language="C#" Inherits="PellaRio.Login" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Login</title>
</head>
<body>
    <form id="form1" runat="server">
        <dx:ASPxRoundPanel ID="ASPxRoundPanel1" runat="server" HeaderText="Login" Width="360px">
            <dx:PanelContent ID="PanelContent1" runat="server">
                <dx:ASPxLabel ID="lblError" runat="server" ForeColor="Red" /><br />
                <dx:ASPxLabel ID="Label1" runat="server" Text="Username:" AssociatedControlID="txtUsername" />
                <dx:ASPxTextBox ID="txtUsername" runat="server" /><br />
                <dx:ASPxLabel ID="Label2" runat="server" Text="Password:" AssociatedControlID="txtPassword" />
                <dx:ASPxTextBox ID="txtPassword" runat="server" TextMode="Password" /><br />
                <dx:ASPxButton ID="btnLogin" runat="server" Text="Login" OnClick="btnLogin_Click" />
            </dx:PanelContent>
        </dx:ASPxRoundPanel>
    </form>
</body>
</html>
