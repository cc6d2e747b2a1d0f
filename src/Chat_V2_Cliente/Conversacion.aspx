<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Conversacion.aspx.cs" Inherits="Chat_V2_Cliente.Conversacion" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>Conversación</title>
</head>
<body onload="ASPxCallback1.PerformCallback('');">
    <form id="form1" runat="server">
        <asp:ScriptManager ID="scriptManager1" runat="server" />
        <asp:UpdatePanel ID="UpdatePanelArticle" runat="server">
            <ContentTemplate>
                <dx:ASPxTimer ID="timerGvChat" runat="server" Interval="10000" OnTick="timerGvChat_Tick" />
                <dx:ASPxCallback ID="ASPxCallback1" runat="server" OnCallback="ASPxCallback1_Callback" />
                <asp:Timer ID="Timer1" runat="server" Interval="2000" OnTick="Timer1_Tick" />
                <div id="Articulos" runat="server"></div>
                <dx:ASPxLabel ID="load" runat="server" Text="" />
            </ContentTemplate>
        </asp:UpdatePanel>
    </form>
</body>
</html>
