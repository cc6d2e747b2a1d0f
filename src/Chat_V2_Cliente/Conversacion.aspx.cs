/*
 * Renders the conversation for the session's chat ID and tracks when its length changes. Four
 * event handlers (two timers, two callbacks) all call CargarGrid, which does four things. It
 * reloads every message with AccionesChat action 1 and marks the user active with
 * AccionesUsuarios. It saves the row count and last message in session. It writes the rows as HTML
 * into Articulos. Page_Load runs before those events, so it compares the count saved by the
 * previous request with the last acknowledged total. The ChatID, NombreUsuario and sound session
 * keys are shared with the Chat page.
 */
using System;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data;

namespace Chat_V2_Cliente
{
    public partial class Conversacion : System.Web.UI.Page
    {
        private ContactosDatos.csSql datos = new ContactosDatos.csSql();

        int sala;

        protected void Page_Load(object sender, EventArgs e)
        {
            // First load zeroes both counters so the comparison below starts equal and the sound
            // flags start cleared.
            if (!IsPostBack) 
            {
                Session["TextoCliente"] = null;
                Session["TextoComparacionCliente"] = "";
                Session["LineasTotalesCliente"] = 0;
                Session["LineasActualesCliente"] = 0;
                Session["SonidoCliente"] = 0;
                Session["SonidoEfectuadoCliente"] = 0;
            }
            // Example: if the last refresh stored 5 rows and the total was 4, this branch runs
            // once and sets the total to 5; a later load still at 5 skips it.
            if (int.Parse(Session["LineasTotalesCliente"].ToString()) != int.Parse(Session["LineasActualesCliente"].ToString()))
            {
                // Chat's callback sets SonidoCliente to 1 and SonidoEfectuadoCliente to 0. After
                // either branch the pair becomes 0 and 2, so neither branch matches again until
                // another message goes through that callback.
                if (int.Parse(Session["SonidoCliente"].ToString()) == 1 && int.Parse(Session["SonidoEfectuadoCliente"].ToString()) <= 0)
                {
                    System.Reflection.Assembly asmCurrent = System.Reflection.Assembly.GetExecutingAssembly();
                    System.IO.Stream streamBike = asmCurrent.GetManifestResourceStream("Sonidos/Bike_Horn.wav");
                    System.Media.SoundPlayer myPlayer = new System.Media.SoundPlayer(streamBike);

                    myPlayer.SoundLocation = Server.MapPath("Sonidos/WindowsDing.wav");

                    Session["SonidoCliente"] = 0;
                    Session["SonidoEfectuadoCliente"] = 2;
                }
                else if (int.Parse(Session["SonidoCliente"].ToString()) == 2 && int.Parse(Session["SonidoEfectuadoCliente"].ToString()) <= 0)
                {
                    System.Reflection.Assembly asmCurrent = System.Reflection.Assembly.GetExecutingAssembly();
                    System.IO.Stream streamBike = asmCurrent.GetManifestResourceStream("Sonidos/Bike_Horn.wav");
                    System.Media.SoundPlayer myPlayer = new System.Media.SoundPlayer(streamBike);

                    myPlayer.SoundLocation = Server.MapPath("Sonidos/WindowsDing2.wav");

                    Session["SonidoCliente"] = 0;
                    Session["SonidoEfectuadoCliente"] = 2;
                }

                // The total is synced even when no sound branch matched, so each change in count
                // is handled only once.
                Session["LineasTotalesCliente"] = Session["LineasActualesCliente"];
            }
        }

        private void CargarGrid()
        {
            // Config reads, parsing the session chat ID and both data calls sit inside the try. A
            // failure in any of them ends the refresh with nothing added to Articulos.
            try
            {
                datos.csBd = ConfigurationManager.AppSettings["csChat"].ToString();
                sala = int.Parse(ConfigurationManager.AppSettings["SalaChat"].ToString());

                //Se reciben los datos de la conversación
                DataSet dsConversacion = datos.AccionesChat(1, int.Parse(Session["ChatID"].ToString()), sala, 0, "", 0, 0, 0);

                //Mantiene activo al usuario
                datos.AccionesUsuarios(0, int.Parse(Session["ChatID"].ToString()), 0);

                // The last row is read only when there is one, so an empty conversation still
                // stores its line count of 0 and renders nothing.
                if (dsConversacion.Tables[0].Rows.Count > 0)
                {
                    Session["TextoCliente"] = dsConversacion.Tables[0].Rows[dsConversacion.Tables[0].Rows.Count - 1][1].ToString();
                }
                // Stored on every refresh, including 0 for an empty result, so the next request's
                // Page_Load sees the latest count.
                Session["LineasActualesCliente"] = dsConversacion.Tables[0].Rows.Count;

                if (dsConversacion.Tables[0].Rows.Count > 0)
                {
                    //Se ingresan los datos de la base al html que se agrega al div articulos
                    StringBuilder sb = new StringBuilder("");

                    sb.Clear();

                    sb.AppendLine(String.Format("-------------------------------- \n" + DateTime.Now.ToShortDateString() + " <br/>"));
                    sb.AppendLine(String.Format("Bienvenido {0}<br/> ", CodificarTexto(Session["NombreUsuario"].ToString())));
                    sb.AppendLine(String.Format("--------------------------------<br/>"));
                    sb.AppendLine(String.Format("<asp:UpdatePanel ID=\"UpPanMsgGood\" runat=\"server\"><ContentTemplate>"));
                    sb.AppendLine(String.Format("<div id=\"responsecontainer\">"));
                    sb.AppendLine(String.Format("<table style=\"width:95%;\">"));

                    // Each row is read with the sender in column 0 and the message text in column
                    // 1.
                    for (int i = 0; i < dsConversacion.Tables[0].Rows.Count; i++)
                    {
                        sb.AppendLine(String.Format("<tr>"));
                        sb.AppendLine(String.Format("<td><FONT FACE=\"Geneva, Arial\" SIZE=2>"));
                        // The sender is shown only when it differs from the previous row. Senders
                        // A, A, B give A's name once over two messages, then a blank line and B's
                        // name.
                        if (i == 0)
                        {
                            sb.AppendLine(String.Format("<strong>{0}</strong><br/>", CodificarTexto(dsConversacion.Tables[0].Rows[i][0].ToString())));
                        }
                        else if ((dsConversacion.Tables[0].Rows[i][0].ToString() != dsConversacion.Tables[0].Rows[i - 1][0].ToString()))
                        {
                            sb.AppendLine(String.Format("<br/><strong>{0}</strong><br/>", CodificarTexto(dsConversacion.Tables[0].Rows[i][0].ToString())));
                        }
                        sb.AppendLine(String.Format("{0}<br/>", CodificarTexto(dsConversacion.Tables[0].Rows[i][1].ToString())));
                        sb.AppendLine(String.Format("</FONT></td>"));
                        sb.AppendLine(String.Format("</tr>"));
                    }

                    sb.AppendLine(String.Format("</table>"));
                    sb.AppendLine(String.Format("</div>"));
                    sb.AppendLine(String.Format("</ContentTemplate><Triggers><asp:PostBackTrigger ControlID=\"controlID\" /></Triggers></asp:UpdatePanel>"));
                    sb.Replace("Se a terminado la conversación", "Se ha terminado la conversación");

                    HtmlGenericControl containerElement = new HtmlGenericControl("span");

                    containerElement.InnerHtml += sb.ToString();
                    Articulos.Controls.Add(containerElement);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Applies the phrase correction first, then HTML-encodes so angle brackets and ampersands
        /// in names and messages display as text rather than markup.
        /// </summary>
        private static string CodificarTexto(string texto)
        {
            return HttpUtility.HtmlEncode(texto.Replace("Se a terminado la conversación", "Se ha terminado la conversación"));
        }

        /// <summary>
        /// Both callback handlers only rebuild the conversation and ignore their arguments.
        /// </summary>
        protected void ASPxCallback1_Callback(object source, DevExpress.Web.ASPxCallback.CallbackEventArgs e)
        {
            CargarGrid();
        }

        protected void timerGvChat_Tick(object sender, EventArgs e)
        {
            CargarGrid();
        }

        protected void lbChat_Callback(object sender, DevExpress.Web.ASPxClasses.CallbackEventArgsBase e)
        {
            CargarGrid();
        }

        /// <summary>
        /// Timer ticks likewise rebuild the conversation, and this is also what keeps the user
        /// marked active.
        /// </summary>
        protected void Timer1_Tick(object sender, EventArgs e)
        {
            CargarGrid();
        }
    }
}
