/*
 * Checks the csSql methods that back the sites' forms against PostgreSQL. Each test either writes
 * through csSql and reads the row back with psql, or seeds rows with psql and reads them through
 * csSql. A unique marker from Entorno.Nuevo goes into every seeded value, so filters such as
 * StartsWith keep only this run's rows out of the shared tables. The last test runs the same
 * methods on a pool of one connection to show that each call returns its connection.
 */
using System.Configuration;
using System.Data;
using System.Linq;
using Xunit;

namespace Chat_V2.Tests
{
    /// <summary>
    /// Los formularios de los sitios en csSql: correo a Simitel, catálogo, promociones, contacto y
    /// registro de Simiclub.
    /// </summary>
    public class FormulariosTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test gets its own csSql.
        /// </summary>
        private readonly ContactosDatos.csSql datos = Entorno.Datos();

        /// <summary>
        /// ToString makes the comparisons independent of column type, and a DBNull becomes an empty
        /// string.
        /// </summary>
        static string[] Columna(DataTable tabla, string columna)
        {
            return tabla.Rows.Cast<DataRow>().Select(r => r[columna].ToString()).ToArray();
        }

        [Fact]
        public void InsertCorreoToSimitel_DevuelveOkYGuarda()
        {
            string email = Entorno.Nuevo("ana") + "@simitel.example";

            Assert.Equal("Ok", datos.InsertCorreoToSimitel("Ana", email, "Dudas", "inicio", "¿Tienen envío?"));

            // concat_ws drops nulls instead of leaving an empty slot between the bars. The
            // accented text must also come back unchanged.
            Assert.Equal("Ana|Dudas|inicio|¿Tienen envío?", Entorno.Psql("SELECT concat_ws('|', nombre, asunto, paginaorigen, comentarios) FROM correos WHERE email = :'v1'", email));
        }

        [Fact]
        public void GetCatalogosProductos_BuscaPorParteDeUnaPalabraSinImportarMayusculas()
        {
            string marca = Entorno.Nuevo("x");
            // The marker is appended to the related words of two rows and put in front of the
            // third row's name.
            Entorno.Psql("INSERT INTO catalogoproductos (nombre, palabrasrelacionadas) VALUES ('Jarabe', 'tos, gripa' || :'v1'), ('Crema', 'piel' || :'v1'), (:'v1' || 'Pomada', 'golpes')", marca);

            // Upper-case "RIPA"+marker is found inside 'gripa'+marker of the first row only. The
            // search is therefore a case-insensitive substring match on palabrasrelacionadas.
            Assert.Equal(new[] { "Jarabe" }, Columna(datos.GetCatalogosProductos("RIPA" + marca.ToUpper()), "nombre"));
            // Marker+"pom" matches only the third row, through its name, so the search also covers
            // nombre.
            Assert.Equal(new[] { marca + "Pomada" }, Columna(datos.GetCatalogosProductos(marca.ToUpper() + "pom"), "nombre"));
        }

        [Fact]
        public void GetImgsPromos_SoloLasActivasEnOrden()
        {
            string marca = Entorno.Nuevo("promo");
            Entorno.Psql("INSERT INTO imgpromos (imagen, url, orden, activo) VALUES (:'v1' || '-b', '', 2, true), (:'v1' || '-a', '', 1, true), (:'v1' || '-c', '', 0, false)", marca);

            // The result comes back as a then b, sorted by orden. The inactive c is left out even
            // though its orden of 0 is the lowest.
            Assert.Equal(new[] { marca + "-a", marca + "-b" }, Columna(datos.GetImgsPromos(), "imagen").Where(i => i.StartsWith(marca)));
        }

        [Fact]
        public void InsertContacto_DevuelveElNuevoId()
        {
            int id = datos.InsertContacto("Ana", "Ruiz", "ana@contacto.example", "5555", "Cita", "Quiero una cita");

            Assert.True(id > 0);
            // The pagina column gets a fixed value that the method sets itself; no argument
            // supplies it.
            Assert.Equal("Ana|Ruiz|Quiero una cita|GreenCarpet", Entorno.Psql("SELECT concat_ws('|', nombre, apellidos, mensaje, pagina) FROM contactos WHERE id = :'v1'", id));
        }

        [Fact]
        public void SendMailContacto_EntregaElCorreoHtml()
        {
            string marca = Entorno.Nuevo("m");
            ContactosDatos.csSql correo = new ContactosDatos.csSql();
            // The server comes from the smtp setting. The To, CC and From fields must all be set
            // before sending.
            correo.Server = ConfigurationManager.AppSettings["smtp"];
            correo._emailTo = "ventas@sitio.example";
            correo._emailFrom = "Sitio";
            correo._emailFromAddress = "sitio@sitio.example";
            correo._emailCC = "copia@sitio.example";

            // A fresh site folder gives the method its templates and the Error folder. True means
            // the message was sent.
            Assert.True(correo.SendMailContacto("Ana", "Ruiz & Cía", "ana@sitio.example", "5555", "Cita " + marca, "<Hola>", Entorno.CarpetaSitio()));

            // The subject carries the marker, so exactly one message on port 25 should match.
            string recibido = Assert.Single(Entorno.Correos(25, "Cita " + marca));
            Assert.Contains("Content-Type: text/html", recibido);
            // Both the To address and the CC address appear as recipients.
            Assert.Contains("X-RcptTo: ventas@sitio.example, copia@sitio.example", recibido);
            Assert.Contains("Datos de contacto desde GreenCarpet", recibido);
            // Values are HTML-encoded before they go into the template: & becomes &amp; and í
            // becomes &#237;.
            Assert.Contains("Ana Ruiz &amp; C&#237;a", recibido);
            Assert.Contains("&lt;Hola&gt;", recibido);
            Assert.Contains("5555", recibido);
        }

        [Fact]
        public void EstadosYMunicipios_SoloLosDelEstado()
        {
            string estado = Entorno.Nuevo("Estado");
            Entorno.Psql("INSERT INTO estados (nombre) VALUES (:'v1'), (:'v1' || 'Otro');" +
                "INSERT INTO municipios (estadoid, nombre) SELECT e.id, m FROM estados e, unnest(ARRAY['Norte', 'Centro']) m WHERE e.nombre = :'v1';" +
                "INSERT INTO municipios (estadoid, nombre) SELECT e.id, 'Sur' FROM estados e WHERE e.nombre = :'v1' || 'Otro'", estado);

            Assert.Equal(new[] { estado, estado + "Otro" }, Columna(datos.getEstados(), "nombre").Where(n => n.StartsWith(estado)));
            // Only the named state's towns come back, sorted by name (Centro before Norte, though
            // Norte was inserted first). The Otro state shares the prefix, so the match is by the
            // exact name.
            Assert.Equal(new[] { "Centro", "Norte" }, Columna(datos.getMunicipios(estado), "nombre"));
        }

        [Fact]
        public void RegSimiclub_DaUnCodigoNuevoYNadaParaUnEmailRepetido()
        {
            string email = Entorno.Nuevo("ana") + "@simiclub.example";

            string codigo = datos.RegSimiclub("Ana", "Ruiz", "Pérez", email, 30, "F", "5555", "Celular", "Jalisco", "Radio", "Zapopan");
            string otro = datos.RegSimiclub("Luis", "Ruiz", "Pérez", "otro" + email, 31, "M", "5556", "Casa", "Jalisco", "TV", "Zapopan");

            Assert.NotEqual("", codigo);
            Assert.NotEqual(codigo, otro);
            // A second registration with the same email returns an empty string instead of
            // throwing.
            Assert.Equal("", datos.RegSimiclub("Ana", "Ruiz", "Pérez", email, 30, "F", "5555", "Celular", "Jalisco", "Radio", "Zapopan"));
            // The returned code is the stored codigobarra. Rows saved through this method are
            // marked WEB as their capture source.
            Assert.Equal("WEB", Entorno.Psql("SELECT origencaptura FROM pacientes WHERE codigobarra = :'v1'", codigo));
        }

        [Fact]
        public void Formularios_DevuelvenLaConexionAlPool()
        {
            ContactosDatos.csSql unaConexion = Entorno.DatosDeUnaConexion();
            string marca = Entorno.Nuevo("x");
            Entorno.Psql("INSERT INTO catalogoproductos (nombre, palabrasrelacionadas) VALUES ('Jarabe', :'v1')", marca);

            // The loop runs twice because the pool holds one connection. If any call kept it, the
            // next call would wait three seconds and fail.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal("Ok", unaConexion.InsertCorreoToSimitel("Ana", Entorno.Nuevo("ana") + "@simitel.example", "Dudas", "inicio", "Hola"));
                Assert.Equal(new[] { "Jarabe" }, Columna(unaConexion.GetCatalogosProductos(marca), "nombre"));
                Assert.NotEqual("", unaConexion.RegSimiclub("Ana", "Ruiz", "Pérez", Entorno.Nuevo("ana") + "@simiclub.example", 30, "F", "5555", "Celular", "Jalisco", "Radio", "Zapopan"));
            }
        }
    }
}
