/*
 * Covers the boletín calls of csSql, one test for each. The catalog calls share an insert, list
 * and update pattern that Catalogo runs through a lambda mapping its four arguments onto each
 * call's own parameters. The link calls attach entities, rubros, types and sexes to one
 * newsletter, and the tests check that listing one newsletter leaves out rows added to another.
 * AccionesEnvioBoletin filters test subscribers inserted with psql. SendMailBoletin fills
 * placeholders in a template file and sends the mail, or writes a log named after the subject when
 * the file is missing.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace Chat_V2.Tests
{
    /// <summary>
    /// El panel del boletín en csSql: un caso por llamada.
    /// </summary>
    public class BoletinTests
    {
        private readonly ContactosDatos.csSql datos = Entorno.Datos();

        /// <summary>
        /// The cast throws on a missing id column or a DBNull value, which fails the test.
        /// </summary>
        static int[] Ids(DataTable tabla)
        {
            return tabla.Rows.Cast<DataRow>().Select(r => (int)r["id"]).ToArray();
        }

        /// <summary>
        /// accion(Accion, texto, Eliminado, ID): 0 inserta, 1 lista sin los eliminados y 2
        /// actualiza.
        /// </summary>
        static void Catalogo(Func<int, string, int, int, DataTable> accion, string columna)
        {
            // Entorno.Nuevo gives the text, so the row found below is the one this run inserted.
            string texto = Entorno.Nuevo("t");
            int id = (int)accion(0, texto, 0, 0).Rows[0]["id"];
            Assert.Contains(id, Ids(accion(1, "", 0, 0)));

            // Action 2 with Eliminado 1 must return the updated row with the new text, and that
            // row must then drop out of the listing from action 1.
            DataRow actualizada = accion(2, texto + "b", 1, id).Rows[0];
            Assert.Equal(id, actualizada["id"]);
            Assert.Equal(texto + "b", actualizada[columna]);
            Assert.DoesNotContain(id, Ids(accion(1, "", 0, 0)));
        }

        int NuevoBoletin()
        {
            // Inserts a newsletter and returns its new id, which the link tests below use as their
            // newsletter.
            return (int)datos.AccionesBoletin(0, 1, "Boletín", new DateTime(2026, 1, 2), 1, 1, 18, 60, 1, 0, 0).Rows[0]["id"];
        }

        [Fact]
        public void AccionesRubros() { Catalogo((a, t, e, id) => datos.AccionesRubros(a, t, "R1", 1, e, id), "nombre"); }

        [Fact]
        public void AccionesClaveRedireccion() { Catalogo((a, t, e, id) => datos.AccionesClaveRedireccion(a, "http://sitio.example", t, 1, e, id), "clave"); }

        [Fact]
        public void AccionesPreview() { Catalogo((a, t, e, id) => datos.AccionesPreview(a, "Vista", t, 1, e, id), "archivo"); }

        [Fact]
        public void AccionesHTML() { Catalogo((a, t, e, id) => datos.AccionesHTML(a, t, "b1.htm", 1, e, id), "nombre"); }

        [Fact]
        public void AccionesTipo() { Catalogo((a, t, e, id) => datos.AccionesTipo(a, t, "T1", 1, e, id), "nombre"); }

        [Fact]
        public void AccionesEntidad() { Catalogo((a, t, e, id) => datos.AccionesEntidad(a, 1, 14, t, 1, e, id), "entidad"); }

        [Fact]
        public void AccionesBoletin()
        {
            Catalogo((a, t, e, id) => datos.AccionesBoletin(a, 1, t, new DateTime(2026, 3, 4, 10, 30, 0), 2, 3, 18, 60, 1, e, id), "asunto");

            // The date carries a time of 10:30, and fechaenvio must come back with that time, not
            // just the day.
            DataRow boletin = datos.AccionesBoletin(0, 1, "Fecha", new DateTime(2026, 3, 4, 10, 30, 0), 2, 3, 18, 60, 1, 0, 0).Rows[0];
            Assert.Equal(new DateTime(2026, 3, 4, 10, 30, 0), boletin["fechaenvio"]);
        }

        [Fact]
        public void Acciones_DevuelvenLaConexionAlPool()
        {
            ContactosDatos.csSql unaConexion = Entorno.DatosDeUnaConexion();

            for (int i = 0; i < 2; i++)
            {
                Assert.Single(unaConexion.AccionesBoletin(0, 1, "Boletín", new DateTime(2026, 1, 2), 1, 1, 18, 60, 1, 0, 0).Rows);
                Assert.Single(unaConexion.AccionesRubros(0, Entorno.Nuevo("r"), "R1", 1, 0, 0).Rows);
            }
        }

        [Fact]
        public void AccionesEntidadBoletin()
        {
            // Entities 14 and 15 go to one newsletter and 16 to the other, so listing the first
            // must give 14 then 15 and not 16.
            int uno = NuevoBoletin(), otro = NuevoBoletin();
            datos.AccionesEntidadBoletin(0, uno, 14, 1, 0);
            datos.AccionesEntidadBoletin(0, uno, 15, 1, 0);
            datos.AccionesEntidadBoletin(0, otro, 16, 1, 0);

            Assert.Equal(new[] { 14, 15 }, datos.AccionesEntidadBoletin(1, uno, 0, 0, 0).Rows.Cast<DataRow>().Select(r => (int)r["entidadid"]));
        }

        [Fact]
        public void AccionesRubroBoletin()
        {
            int uno = NuevoBoletin(), otro = NuevoBoletin();
            datos.AccionesRubroBoletin(0, uno, 3, 1, 0);
            datos.AccionesRubroBoletin(0, otro, 4, 1, 0);

            Assert.Equal(new[] { 3 }, datos.AccionesRubroBoletin(1, uno, 0, 0, 0).Rows.Cast<DataRow>().Select(r => (int)r["rubroid"]));
        }

        [Fact]
        public void AccionesTipoBoletin()
        {
            int uno = NuevoBoletin(), otro = NuevoBoletin();
            // The last argument is 2 for type 7 and 1 for type 8, and the listing must give 8
            // before 7, ordered by that value and not by insertion.
            datos.AccionesTipoBoletin(0, uno, 7, 1, 0, 2);
            datos.AccionesTipoBoletin(0, uno, 8, 1, 0, 1);
            datos.AccionesTipoBoletin(0, otro, 9, 1, 0, 0);

            Assert.Equal(new[] { 8, 7 }, datos.AccionesTipoBoletin(1, uno, 0, 0, 0, 0).Rows.Cast<DataRow>().Select(r => (int)r["tipoid"]));
        }

        [Fact]
        public void AccionesSexoBoletin()
        {
            int uno = NuevoBoletin(), otro = NuevoBoletin();
            // The first newsletter gets masculino 1, statusm 1, femenino 0 and statusf 0; the
            // other gets the opposite. Only the first one's single row must come back, with 1, 1,
            // 0, 0.
            datos.AccionesSexoBoletin(0, uno, 1, 1, 0, 0, 0);
            datos.AccionesSexoBoletin(0, otro, 0, 0, 1, 1, 0);

            DataRow sexo = datos.AccionesSexoBoletin(1, uno, 0, 0, 0, 0, 0).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { 1, 1, 0, 0 }, new[] { sexo["masculino"], sexo["statusm"], sexo["femenino"], sexo["statusf"] });
        }

        [Fact]
        public void AccionesHistorico()
        {
            int boletin = NuevoBoletin();

            datos.AccionesHistorico(0, boletin);

            // The history row for the newsletter must carry a fecha less than a minute before now.
            DataRow envio = datos.AccionesHistorico(1, boletin).Rows.Cast<DataRow>().Single();
            Assert.True(DateTime.Now - (DateTime)envio["fecha"] < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void AccionesEnvioBoletin()
        {
            string marca = Entorno.Nuevo("s");
            int estado = new Random().Next(100000, 999999999);
            // Six subscribers named with the same prefix; Entorno.Psql binds the prefix as v1 and
            // the random entity number as v2. OtroEstado gets entity v2 + 1, OtroRubro rubro 3,
            // SinDiabetes diabetes 0 and Mayor age 70, so each one fails exactly one filter of the
            // first query.
            Entorno.Psql("INSERT INTO boletin.suscriptores (nombre, email, entidadid, rubroid, sexo, diabetes, edad) VALUES" +
                "(:'v1' || 'Ana', 'ana@x.example', :'v2', 1, 'F', 1, 30)," +
                "(:'v1' || 'Luis', 'luis@x.example', :'v2', 2, 'M', 1, 40)," +
                "(:'v1' || 'OtroEstado', 'o@x.example', :'v2' + 1, 1, 'F', 1, 30)," +
                "(:'v1' || 'OtroRubro', 'r@x.example', :'v2', 3, 'F', 1, 30)," +
                "(:'v1' || 'SinDiabetes', 'd@x.example', :'v2', 1, 'F', 0, 30)," +
                "(:'v1' || 'Mayor', 'm@x.example', :'v2', 1, 'F', 1, 70)", marca, estado);

            // The first query asks for entities estado and estado + 2, rubros 1 and 2, sexes M and
            // F, diabetes 1 and ages 18 to 65. This leaves Ana and Luis. The second asks for
            // entity estado, rubros 1 to 3, F only and diabetes 0, and must give Ana, OtroRubro
            // and SinDiabetes. So diabetes 0 does not exclude those with diabetes 1, and Mayor
            // still falls out by age.
            DataTable todos = datos.AccionesEnvioBoletin(estado + ", " + (estado + 2), "1,2", "M, F", 1, 18, 65);
            DataTable mujeres = datos.AccionesEnvioBoletin(estado.ToString(), "1,2,3", "F", 0, 18, 65);

            // The first two columns must be nombre and email, in that order.
            Assert.Equal(new[] { "nombre", "email" }, todos.Columns.Cast<DataColumn>().Take(2).Select(c => c.ColumnName));
            Assert.Equal(new[] { marca + "Ana", marca + "Luis" }, todos.Rows.Cast<DataRow>().Select(r => (string)r["nombre"]));
            Assert.Equal(new[] { marca + "Ana", marca + "OtroRubro", marca + "SinDiabetes" }, mujeres.Rows.Cast<DataRow>().Select(r => (string)r["nombre"]));
        }

        /// <summary>
        /// Sets only the boletín mail fields: the server from the smtp app setting, the sender name
        /// and address, and the CC.
        /// </summary>
        static ContactosDatos.csSql Correo()
        {
            ContactosDatos.csSql correo = new ContactosDatos.csSql();
            correo.ServerBoletin = ConfigurationManager.AppSettings["smtp"];
            correo._emailFromBoletin = "Boletín";
            correo._emailFromAddressBoletin = "boletin@sitio.example";
            correo._emailCCBoletin = "copia@sitio.example";
            return correo;
        }

        [Fact]
        public void SendMailBoletin_EntregaElHtmlAlDestinatario()
        {
            string marca = Entorno.Nuevo("b");
            string carpeta = Entorno.CarpetaSitio();
            // The template uses @Nombre, @Email and @Fecha. The check below expects the name
            // HTML-escaped, the address inserted as is, and the date starting with a digit.
            File.WriteAllText(Path.Combine(carpeta, "b1.htm"), "<p>Hola @Nombre, " + marca + " @Email @Fecha</p>");

            Assert.True(Correo().SendMailBoletin("b1.htm", "Ana & Luis", "ana@x.example", carpeta, "Promo " + marca));

            // Exactly one message captured on 587 must contain the marker. Its recipient header
            // must list the addressee and the CC.
            string correo = Assert.Single(Entorno.Correos(587, marca));
            Assert.Contains("Subject: Promo " + marca, correo);
            Assert.Contains("X-RcptTo: ana@x.example, copia@sitio.example", correo);
            Assert.Matches("<p>Hola Ana &amp; Luis, " + marca + " ana@x.example \\d", correo);
        }

        [Fact]
        public void SendMailBoletin_SinArchivo_EnviaYEscribeElLogDelAsunto()
        {
            string marca = Entorno.Nuevo("b");
            string carpeta = Entorno.CarpetaSitio();

            // A missing template file still gives true and a sent message. A file named after the
            // subject is then written in the Error folder under the site folder.
            Assert.True(Correo().SendMailBoletin("no-existe.htm", "Ana", "ana@x.example", carpeta, "Promo " + marca));

            Assert.Single(Entorno.Correos(587, "Subject: Promo " + marca));
            Assert.True(File.Exists(Path.Combine(carpeta, "Error", "Promo " + marca + ".txt")));
        }
    }
}
