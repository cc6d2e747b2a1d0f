<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Chat.aspx.cs" Inherits="Chat_V2_Cliente.Chat" %>

<!DOCTYPE html>
<html xmlns="http://www.w3.org/1999/xhtml">
<head runat="server">
    <title>Chat</title>
    <script type="text/javascript">
        // Enter en el mensaje lo envía por ASPxCallback1 (el envío que avisa del sonido).
        function txtMensaje_KeyDown(evento) {
            if (evento.keyCode == 13 && !evento.shiftKey) {
                evento.preventDefault();
                ASPxCallback1.PerformCallback('');
                document.getElementById('txtMensaje').value = '';
            }
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="scriptManager1" runat="server" />
        <img id="Img1" runat="server" alt="" src="data:image/gif;base64,R0lGODlhAQABAAAAACH5BAEKAAEALAAAAAABAAEAAAICTAEAOw==" />
        <img id="Img2" runat="server" alt="" src="data:image/gif;base64,R0lGODlhAQABAAAAACH5BAEKAAEALAAAAAABAAEAAAICTAEAOw==" />
        <asp:UpdatePanel ID="UpdatePanel1" runat="server">
            <ContentTemplate>
                <asp:Panel ID="Panel2" runat="server">
                    <asp:UpdatePanel ID="updateChat" runat="server" UpdateMode="Conditional">
                        <ContentTemplate>
                            <iframe id="Iframe2" runat="server" src="Conversacion.aspx" style="width: 100%; height: 300px;"></iframe>
                        </ContentTemplate>
                    </asp:UpdatePanel>
                    <asp:UpdatePanel ID="updateEnviar" runat="server" UpdateMode="Conditional">
                        <ContentTemplate>
                            <dx:ASPxMemo ID="txtMensaje" runat="server" Rows="3" Columns="60" onkeydown="txtMensaje_KeyDown(event)" />
                            <dx:ASPxButton ID="btnEnviar" runat="server" Text="Enviar" OnClick="btnEnviar_Click" />
                        </ContentTemplate>
                    </asp:UpdatePanel>
                </asp:Panel>
            </ContentTemplate>
        </asp:UpdatePanel>
        <asp:UpdatePanel ID="UpdatePanel2" runat="server">
            <ContentTemplate>
                <asp:Panel ID="Panel1" runat="server">
                    Nombre:
                    <dx:ASPxTextBox ID="txtNombre" runat="server" />
                    <dx:ASPxButton ID="btnRegistrar" runat="server" Text="Entrar" OnClick="btnRegistrar_Click" />
                </asp:Panel>
            </ContentTemplate>
        </asp:UpdatePanel>
        <dx:ASPxCallback ID="ASPxCallback1" runat="server" OnCallback="ASPxCallback1_Callback" />
    </form>
</body>
</html>
