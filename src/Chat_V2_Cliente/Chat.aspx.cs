/*
 * Lets a visitor join the configured chat room and post messages to it. btnRegistrar_Click
 * collapses runs of spaces and tabs in the typed name. It then looks the name up with AccionesChat
 * action 2 in the SalaChat room. On a match it stores the chat ID and name in session and swaps
 * Panel1 for Panel2. Both send paths call AccionesChat action 0 with that session chat ID, so
 * registration must come first. The callback path also sets the sound flags read by
 * Conversacion.Page_Load.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.Data;

namespace Chat_V2_Cliente
{
    public partial class Chat : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // A fresh GET clears the stored name, so each new load of the page asks for
            // registration again.
            if (!IsPostBack) 
            {
                Panel2.Visible = false;
                Session["NombreUsuario"] = null;
            }
            // Panel visibility is kept in view state, so after registration every postback puts
            // the cursor back in the message box.
            if (Panel2.Visible)
            {
                txtMensaje.Focus();
            }
        }

        private ContactosDatos.csSql datos = new ContactosDatos.csSql();

        int sala;

        protected void btnRegistrar_Click(object sender, EventArgs e)
        {
            if (Session["NombreUsuario"] == null)
            {
                // Example: " x \t  y " splits into empty pieces plus "x" and "y", and the loop
                // rebuilds it as "x y".
                String[] partes = txtNombre.Text.Split(new Char[] { ' ', '\t' });

                String nombreCorrecto = "";

                foreach (String nombreParte in partes)
                {
                    // Empty pieces from repeated separators are skipped.
                    if (nombreParte == "")
                    {
                        continue;
                    }

                    if (nombreCorrecto == "")
                    {
                        nombreCorrecto = nombreParte;
                    }
                    else
                    {
                        nombreCorrecto = nombreCorrecto + " " + nombreParte;
                    }
                }

                // Writing the normalized name back makes the lookup and the session use the same
                // form the user sees.
                txtNombre.Text = nombreCorrecto;

                if (txtNombre.Text != "")
                {
                    datos.csBd = ConfigurationManager.AppSettings["csChat"].ToString();
                    sala = int.Parse(ConfigurationManager.AppSettings["SalaChat"].ToString());

                    //Se valida si el nombre existe y si pertenece a la sala
                    DataSet dsUsuario = datos.AccionesChat(2, 1, sala, 0, txtNombre.Text, 0, 0, 0);
                    // With no matching row nothing changes and Panel1 stays up for another try.
                    if (dsUsuario.Tables[0].Rows.Count > 0)
                    {
                        // Column 1 of the first row is kept as a string chat ID; the send handlers
                        // parse it back to int.
                        Session["ChatID"] = dsUsuario.Tables[0].Rows[0][1].ToString();
                        Session["NombreUsuario"] = txtNombre.Text;
                        Session["NumChats"] = 0;

                        Panel2.Visible = true;
                        Panel1.Visible = false;
                    }
                }
            }
            else
            {
                // The name is already registered in this session, so only the panels are switched.
                Panel2.Visible = true;
                Panel1.Visible = false;
            }
        }

        protected void btnEnviar_Click(object sender, EventArgs e)
        {
            if (txtMensaje.Text != "")
            {
                datos.csBd = ConfigurationManager.AppSettings["csChat"].ToString();
                sala = int.Parse(ConfigurationManager.AppSettings["SalaChat"].ToString());

                // Session["ChatID"] must already be set by btnRegistrar_Click, since it is read
                // and parsed here without a check.
                datos.AccionesChat(0, int.Parse(Session["ChatID"].ToString()), sala, 0, txtMensaje.Text, 0, 0, 0);

                txtMensaje.Text = "";
                txtMensaje.Focus();
            }
        }

        protected void ASPxCallback1_Callback(object source, DevExpress.Web.ASPxCallback.CallbackEventArgs e)
        {
            if (txtMensaje.Text != "")
            {
                datos.csBd = ConfigurationManager.AppSettings["csChat"].ToString();
                sala = int.Parse(ConfigurationManager.AppSettings["SalaChat"].ToString());

                datos.AccionesChat(0, int.Parse(Session["ChatID"].ToString()), sala, 0, txtMensaje.Text, 0, 0, 0);

                // Conversacion.Page_Load reads this pair; 1 and 0 let its first sound branch run
                // once.
                Session["SonidoCliente"] = 1;
                Session["SonidoEfectuadoCliente"] = 0;

                txtMensaje.Text = "";
                txtMensaje.Focus();
            }
        }
    }
}
