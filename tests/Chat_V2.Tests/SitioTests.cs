/*
 * Drives the site over HTTP with Navegador, which keeps the session cookie and resends the hidden
 * fields of the last page it loaded. Entrar registers a visitor on Chat.aspx. Conversacion fires
 * the timer postback on Conversacion.aspx to get the rendered conversation, and the tests match
 * that HTML with regular expressions.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Chat_V2.Tests
{
    /// <summary>
    /// El sitio servido por iniciar.sh, pedido como lo hace un navegador.
    /// </summary>
    public class SitioTests
    {
        // La sala del valor SalaChat de Web.config.
        const int Sala = 1;

        static Navegador Entrar(string nombre)
        {
            // A GET comes first so the POST that follows carries the page's hidden fields.
            Navegador navegador = new Navegador();
            navegador.Get("Chat.aspx");
            navegador.Post("Chat.aspx", "txtNombre", nombre, "btnRegistrar", "Entrar");
            return navegador;
        }

        /// <summary>
        /// Un tic de Timer1 en Conversacion.aspx, que vuelve a cargar la conversación.
        /// </summary>
        static string Conversacion(Navegador navegador)
        {
            navegador.Get("Conversacion.aspx");
            // Setting __EVENTTARGET to Timer1 is how the postback reports a timer tick.
            return navegador.Post("Conversacion.aspx", "__EVENTTARGET", "Timer1", "__EVENTARGUMENT", "");
        }

        [Fact]
        public void TestAspx_DevuelveLaPaginaYSuBoton()
        {
            string html = new Navegador().Get("Test.aspx");

            Assert.Contains("<form method=\"post\" action=\"Test.aspx\" id=\"form1\"", html);
            Assert.Contains("name=\"ASPxButton1\"", html);
        }

        [Fact]
        public void Registro_UnNombreMuestraElChatYSoloEspaciosNo()
        {
            // This name has outer spaces and an inner tab. The header checked later reads "Ana
            // Ruiz", so the name is trimmed and its whitespace collapsed.
            Navegador ana = Entrar("  Ana \t Ruiz ");
            Assert.Contains("name=\"txtMensaje\"", ana.Html);
            Assert.DoesNotContain("name=\"txtNombre\"", ana.Html);

            Navegador nadie = Entrar(" \t  ");
            Assert.Contains("name=\"txtNombre\"", nadie.Html);
            Assert.DoesNotContain("name=\"txtMensaje\"", nadie.Html);
        }

        [Fact]
        public void Mensajes_PorBotonYPorCallback_LleganBajoUnEncabezado()
        {
            Navegador ana = Entrar("  Ana \t Ruiz ");
            ana.Post("Chat.aspx", "txtMensaje", "<b>hola</b>", "btnEnviar", "Enviar");
            // Navegador keeps the page's Html and hidden fields after a __CALLBACKID post, so
            // later posts still use the chat page's fields.
            ana.Post("Chat.aspx", "txtMensaje", "por Enter", "__CALLBACKID", "ASPxCallback1", "__CALLBACKPARAM", "");

            string conversacion = Conversacion(ana);

            // Consecutive messages from one author share a single header.
            Assert.Single(Regex.Matches(conversacion, "<strong>Ana Ruiz</strong>"));
            // The message text is HTML-encoded, and every message ends in <br/>.
            Assert.Matches("(?s)&lt;b&gt;hola&lt;/b&gt;<br/>.*por Enter<br/>", conversacion);
        }

        [Fact]
        public void Moderador_SuRespuestaLlevaSuPropioEncabezado()
        {
            string nombre = Entorno.Nuevo("Visitante");
            Navegador visitante = Entrar(nombre);
            visitante.Post("Chat.aspx", "txtMensaje", "pregunta", "btnEnviar", "Enviar");

            ContactosDatos.csSql datos = Entorno.Datos();
            string nick = Entorno.Nuevo("Mod");
            int moderador = (int)datos.AccionesModeradores(0, "Moderador", "mod@chat.example", nick, "clave", 10, "", 1, 0, 0).Rows[0][0];
            // The visitor's name is unique, so the largest chatid joined to it is this visitor's
            // chat.
            int chat = int.Parse(Entorno.Psql("SELECT max(c.chatid) FROM chat.chats c JOIN chat.usuarios u USING (usuarioid) WHERE u.nombre = :'v1'", nombre));
            datos.AccionesChat(0, chat, Sala, 1, "respuesta", 0, moderador, 0);

            string conversacion = Conversacion(visitante);

            // The moderator's reply gets its own header with the nick, placed after the visitor's
            // message.
            Assert.Matches("(?s)<strong>" + nombre + "</strong><br/>\\s*pregunta<br/>.*<br/><strong>" + nick + "</strong><br/>\\s*respuesta<br/>", conversacion);
        }
    }
}
