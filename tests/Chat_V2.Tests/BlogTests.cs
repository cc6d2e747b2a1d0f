/*
 * Checks csSql's blog calls against the database and mail setup that Entorno provides. Comments
 * stay hidden until an approver with the right password approves them, and the custom listing
 * leaves out answers that are not public. Likes and dislikes return running counts, and repeated
 * calls still work on a csSql from DatosDeUnaConexion. SendMailBlog must send an HTML mail with
 * escaped text, or return false and write the log when no server answers. xUnit builds a new
 * instance for each test, so each test draws its own random blog number, which keeps its comments
 * apart from rows left by other tests.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace Chat_V2.Tests
{
    /// <summary>
    /// Los comentarios del blog, su aprobación, los likes y el correo de aprobación de csSql.
    /// </summary>
    public class BlogTests
    {
        private readonly ContactosDatos.csSql datos = Entorno.Datos();
        private readonly int blog = new Random().Next(100000, 999999999);

        /// <summary>
        /// Reads the column as int in row order; a missing column or a DBNull value makes the cast
        /// throw, which fails the test.
        /// </summary>
        static int[] Ids(DataTable tabla, string columna)
        {
            return tabla.Rows.Cast<DataRow>().Select(r => (int)r[columna]).ToArray();
        }

        /// <summary>
        /// Un aprobador, dado de alta como lo hace el dueño del sitio; su contraseña es "clave".
        /// </summary>
        static string Aprobador()
        {
            // The user name goes to Entorno.Psql as v1 and is used in the SQL as :'v1'; the
            // password column is set to the plain text clave, which the approval calls below must
            // match.
            string usuario = Entorno.Nuevo("editor");
            Entorno.Psql("INSERT INTO blogaprobadores (usuario, password) VALUES (:'v1', 'clave')", usuario);
            return usuario;
        }

        [Fact]
        public void Comentarios_SoloSeMuestranAprobados()
        {
            string editor = Aprobador();
            int pregunta = datos.InsertComentarioPreg("Ana", "¿Cuándo abren?", blog);
            int respuesta = datos.InsertComentarioRespuesta(pregunta, "Luis", "A las nueve", blog, 0, true);

            // Before approval, the question and the answer are missing from all three listings.
            Assert.Empty(datos.GetComentariosByBlogID(blog).Tables[0].Rows);
            Assert.DoesNotContain(pregunta, Ids(datos.GetComentarios().Tables[0], "comentarioid"));
            Assert.Empty(datos.GetComentariosRespuestas(pregunta).Rows);

            // The second argument is true for a question id and false for an answer id in these
            // calls. A wrong password gives 0 and the right one gives 1.
            Assert.Equal(0, datos.AprobarComentario(pregunta, true, editor, "otra"));
            Assert.Equal(1, datos.AprobarComentario(pregunta, true, editor, "clave"));
            Assert.Equal(1, datos.AprobarComentario(respuesta, false, editor, "clave"));

            // GetComentarios and GetComentariosByBlogID hold questions in Tables[0] (comentarioid)
            // and answers in Tables[1] (respuestaid).
            DataSet todos = datos.GetComentarios();
            Assert.Contains(pregunta, Ids(todos.Tables[0], "comentarioid"));
            Assert.Contains(respuesta, Ids(todos.Tables[1], "respuestaid"));
            DataSet delBlog = datos.GetComentariosByBlogID(blog);
            Assert.Equal(new[] { pregunta }, Ids(delBlog.Tables[0], "comentarioid"));
            Assert.Equal(new[] { respuesta }, Ids(delBlog.Tables[1], "respuestaid"));
            Assert.Equal(new[] { respuesta }, Ids(datos.GetComentariosRespuestas(pregunta), "respuestaid"));

            // With 0 as its last argument, SiNoAprobarComentario withdraws the answer's approval,
            // so it disappears from the answers of the question; with a wrong password the call
            // gives 0 and changes nothing.
            Assert.Equal(1, datos.SiNoAprobarComentario(respuesta, false, editor, "clave", 0));
            Assert.Empty(datos.GetComentariosRespuestas(pregunta).Rows);
            Assert.Equal(0, datos.SiNoAprobarComentario(respuesta, false, editor, "otra", 1));
            // An id of 0 matches no comment, so the right password still gives 0.
            Assert.Equal(0, datos.AprobarComentario(0, true, editor, "clave"));
        }

        [Fact]
        public void ComentariosCustom_SoloRespuestasPublicadasParaTodos()
        {
            string editor = Aprobador();
            int pregunta = datos.InsertComentarioPreg("Ana", "Pregunta", blog);
            // Both answers pass 7 and differ only in the last argument: true appears in the custom
            // listing and false does not, while the plain listing shows both.
            int publica = datos.InsertComentarioRespuesta(pregunta, "Luis", "Para todos", blog, 7, true);
            int privada = datos.InsertComentarioRespuesta(pregunta, "Luis", "Solo para Ana", blog, 7, false);
            datos.AprobarComentario(pregunta, true, editor, "clave");
            datos.AprobarComentario(publica, false, editor, "clave");
            datos.AprobarComentario(privada, false, editor, "clave");

            Assert.Equal(new[] { publica }, Ids(datos.GetComentariosByBlogIDCustom(blog).Tables[1], "respuestaid"));
            Assert.Equal(new[] { publica, privada }, Ids(datos.GetComentariosByBlogID(blog).Tables[1], "respuestaid"));
        }

        [Fact]
        public void Likes_CuentanEnPreguntasYRespuestas()
        {
            int pregunta = datos.InsertComentarioPreg("Ana", "Pregunta", blog);
            int respuesta = datos.InsertComentarioRespuesta(pregunta, "Luis", "Respuesta", blog, 0, true);

            // Each id keeps separate like and dislike counts, and each call returns the new count:
            // two likes give 1 then 2, and a dislike on the same question starts again at 1.
            Assert.Equal(1, datos.InsertLikePregunta(pregunta));
            Assert.Equal(2, datos.InsertLikePregunta(pregunta));
            Assert.Equal(1, datos.InsertNoLikePregunta(pregunta));
            Assert.Equal(1, datos.InsertLikeRespuesta(respuesta));
            Assert.Equal(1, datos.InsertNoLikeRespuesta(respuesta));
            Assert.Equal(2, datos.InsertNoLikeRespuesta(respuesta));

            // For an id of 0, both calls give -1.
            Assert.Equal(-1, datos.InsertLikePregunta(0));
            Assert.Equal(-1, datos.InsertNoLikeRespuesta(0));
        }

        [Fact]
        public void ComentariosYLikes_DevuelvenLaConexionAlPool()
        {
            // The same calls run twice on this csSql; the test passes only if every call in the
            // second round still gets its connection and returns rows.
            ContactosDatos.csSql unaConexion = Entorno.DatosDeUnaConexion();

            for (int i = 0; i < 2; i++)
            {
                int pregunta = unaConexion.InsertComentarioPreg("Ana", "Pregunta", blog);
                Assert.True(unaConexion.InsertComentarioRespuesta(pregunta, "Luis", "Respuesta", blog, 0, true) > 0);
                Assert.Equal(1, unaConexion.InsertLikePregunta(pregunta));
            }
        }

        /// <summary>
        /// Sets only the mail fields on a new csSql; the data calls are not used through it.
        /// </summary>
        static ContactosDatos.csSql Correo(string servidor)
        {
            ContactosDatos.csSql correo = new ContactosDatos.csSql();
            correo.Server = servidor;
            correo.UserName = "blog";
            correo.Password = "clave";
            correo._emailTo = "editor@blog.example";
            correo._emailFrom = "Blog";
            correo._emailFromAddress = "blog@blog.example";
            correo._emailCC = "copia@blog.example";
            return correo;
        }

        [Fact]
        public void SendMailBlog_EntregaElCorreoHtml()
        {
            string marca = Entorno.Nuevo("m");
            string carpeta = Entorno.CarpetaSitio();

            Assert.True(Correo(System.Configuration.ConfigurationManager.AppSettings["smtp"])
                .SendMailBlog("http://blog.example/si?id=" + marca, "http://blog.example/no?id=" + marca, "José <Ana>", "Hola & " + marca, "ana@blog.example", carpeta));

            // Exactly one captured message on 25 must contain the ampersand of the fourth argument
            // escaped as &amp;. The recipient header lists the To and the CC address, the name is
            // HTML-escaped (é as &#233;, the angle brackets as &lt; and &gt;), and both links
            // appear as href values.
            string correo = Assert.Single(Entorno.Correos(25, "Hola &amp; " + marca));
            Assert.Contains("Content-Type: text/html", correo);
            Assert.Contains("X-RcptTo: editor@blog.example, copia@blog.example", correo);
            Assert.Contains("Jos&#233; &lt;Ana&gt;", correo);
            Assert.Contains("href=\"http://blog.example/si?id=" + marca + "\"", correo);
            Assert.Contains("href=\"http://blog.example/no?id=" + marca + "\"", correo);
        }

        [Fact]
        public void SendMailBlog_SinServidor_DevuelveFalseYEscribeElLog()
        {
            string carpeta = Entorno.CarpetaSitio();

            // Nada escucha en el puerto 25 de esta dirección del propio equipo.
            Assert.False(Correo("127.0.0.2").SendMailBlog("a", "b", "Ana", "Hola", "ana@blog.example", carpeta));

            // The failure leaves a line naming SendMailBlog in Error/Log.txt under the site folder
            // passed as the last argument.
            Assert.Contains("SendMailBlog", File.ReadAllText(Path.Combine(carpeta, "Error", "Log.txt")));
        }
    }
}
