using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Chat_V2.Tests
{
    /// <summary>
    /// Lo que arranca iniciar.sh, como lo usan las pruebas: csSql contra el stand-in de SQL
    /// Server, PostgreSQL por psql (para lo que el dueño del sitio escribe a mano) y los correos.
    /// </summary>
    static class Entorno
    {
        public static ContactosDatos.csSql Datos()
        {
            ContactosDatos.csSql datos = new ContactosDatos.csSql();
            datos.csBd = ConfigurationManager.AppSettings["csChat"];
            return datos;
        }

        /// <summary>
        /// csSql con un pool propio de una sola conexión: si una llamada no la devuelve, la
        /// siguiente espera tres segundos y falla.
        /// </summary>
        public static ContactosDatos.csSql DatosDeUnaConexion()
        {
            ContactosDatos.csSql datos = Datos();
            datos.csBd += ";Max Pool Size=1;Connect Timeout=3;Application Name=" + Nuevo("pool");
            return datos;
        }

        /// <summary>
        /// Ejecuta SQL con psql y devuelve lo que imprime; los valores llegan como :'v1', :'v2'...
        /// </summary>
        public static string Psql(string sql, params object[] valores)
        {
            StringBuilder argumentos = new StringBuilder("-X -q -At -v ON_ERROR_STOP=1 " + ConfigurationManager.AppSettings["pgChat"]);
            for (int i = 0; i < valores.Length; i++)
            {
                argumentos.Append(" -v \"v" + (i + 1) + "=" + valores[i] + "\"");
            }
            ProcessStartInfo info = new ProcessStartInfo("psql", argumentos.ToString());
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process psql = Process.Start(info))
            {
                psql.StandardInput.Write(sql);
                psql.StandardInput.Close();
                string salida = psql.StandardOutput.ReadToEnd();
                string error = psql.StandardError.ReadToEnd();
                psql.WaitForExit();
                if (psql.ExitCode != 0)
                {
                    throw new InvalidOperationException(error);
                }
                return salida.Trim();
            }
        }

        public static string Nuevo(string prefijo)
        {
            return prefijo + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Carpeta de un sitio con las plantillas de correo de ContactosDatos y su carpeta Error.
        /// </summary>
        public static string CarpetaSitio()
        {
            string carpeta = Path.Combine(Path.GetTempPath(), Nuevo("sitio"));
            Directory.CreateDirectory(Path.Combine(carpeta, "Error"));
            foreach (string plantilla in Directory.GetFiles(Path.Combine(Raiz, "src", "ContactosDatos"), "*.htm"))
            {
                File.Copy(plantilla, Path.Combine(carpeta, Path.GetFileName(plantilla)));
            }
            return carpeta;
        }

        public static string Raiz
        {
            get
            {
                string carpeta = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(carpeta, "Chat_V2.sln")))
                {
                    carpeta = Path.GetDirectoryName(carpeta.TrimEnd('/'));
                }
                return carpeta;
            }
        }

        /// <summary>
        /// Los correos que recibió el servidor SMTP del puerto y que contienen el texto.
        /// </summary>
        public static List<string> Correos(int puerto, string texto)
        {
            string carpeta = Path.Combine(Raiz, ".run", "correo" + puerto, "new");
            return Directory.GetFiles(carpeta).Select(File.ReadAllText).Where(c => c.Contains(texto)).ToList();
        }
    }

    /// <summary>
    /// Un navegador mínimo: guarda la cookie de sesión y envía los formularios de las páginas.
    /// </summary>
    class Navegador
    {
        private readonly CookieContainer cookies = new CookieContainer();
        private readonly string sitio = ConfigurationManager.AppSettings["sitio"];
        private Dictionary<string, string> campos = new Dictionary<string, string>();

        public string Html { get; private set; }

        public string Get(string pagina)
        {
            return Pedir(pagina, null);
        }

        /// <summary>
        /// Envía el formulario de la última página pedida, con los campos ocultos que trajo.
        /// </summary>
        public string Post(string pagina, params string[] nombresValores)
        {
            Dictionary<string, string> datos = new Dictionary<string, string>(campos);
            for (int i = 0; i < nombresValores.Length; i += 2)
            {
                datos[nombresValores[i]] = nombresValores[i + 1];
            }
            return Pedir(pagina, string.Join("&", datos.Select(d => d.Key + "=" + Uri.EscapeDataString(d.Value))));
        }

        private string Pedir(string pagina, string formulario)
        {
            HttpWebRequest pedido = (HttpWebRequest)WebRequest.Create(sitio + pagina);
            pedido.CookieContainer = cookies;
            if (formulario != null)
            {
                pedido.Method = "POST";
                pedido.ContentType = "application/x-www-form-urlencoded";
                byte[] cuerpo = Encoding.UTF8.GetBytes(formulario);
                using (Stream s = pedido.GetRequestStream())
                {
                    s.Write(cuerpo, 0, cuerpo.Length);
                }
            }
            using (WebResponse respuesta = pedido.GetResponse())
            using (StreamReader lector = new StreamReader(respuesta.GetResponseStream()))
            {
                string html = lector.ReadToEnd();
                if (formulario == null || !formulario.Contains("__CALLBACKID"))
                {
                    Html = html;
                    campos = Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"")
                        .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
                }
                return html;
            }
        }
    }
}
