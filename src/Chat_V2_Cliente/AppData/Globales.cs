using System.Web;

namespace Chat_V2_Cliente.AppData
{
    /// <summary>
    /// Static fields are shared by every request and every visitor in the application domain; the
    /// pages below keep per-visitor state in Session.
    /// </summary>
    public class Globales
    {
        public Globales()
        {
        }

        /// <summary>
        /// Variable global para el id del chat del usuario.
        /// </summary>
        public static int ChatID = 0;

        /// <summary>
        /// Variable globlal para el nombre del usuario.
        /// </summary>
        public static string NombreUsuario = "";
    }
}
