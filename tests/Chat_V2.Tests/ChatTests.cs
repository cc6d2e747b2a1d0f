/*
 * Exercises the chat methods of csSql with the same arguments the pages pass. Each Acciones method
 * takes an action code first: the tests use 0 to create, 1 to list and 2 to update rooms and
 * moderators, and for chats 2 registers a visitor, 0 writes a message and 1 reads the
 * conversation. Names come from Entorno.Nuevo, so rows from different runs in the shared database
 * stay apart. Results are checked through the returned tables, or through psql where no method
 * reads them back.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace Chat_V2.Tests
{
    /// <summary>
    /// La región Chat de csSql, llamada como la llaman las páginas.
    /// </summary>
    public class ChatTests
    {
        /// <summary>
        /// Room that the registration calls use; registering in it must return a row, so it has to
        /// exist and be active.
        /// </summary>
        const int Sala = 1;

        /// <summary>
        /// The (int) cast throws on any other column type, so these checks also pin each id column
        /// to Int32.
        /// </summary>
        static int[] Ids(DataTable tabla, string columna)
        {
            return tabla.Rows.Cast<DataRow>().Select(r => (int)r[columna]).ToArray();
        }

        [Fact]
        public void AccionesSalas_CreaListaYActualiza()
        {
            ContactosDatos.csSql datos = Entorno.Datos();
            string nombre = Entorno.Nuevo("Sala");

            int id = (int)datos.AccionesSalas(0, nombre, 1, 0, 0, 3).Rows[0]["salaid"];
            Assert.Contains(id, Ids(datos.AccionesSalas(1, "", 0, 0, 0, 0), "salaid"));

            // The room id goes in the fifth argument. The other arguments land in the row's
            // columns in order, as the ItemArray check below shows.
            DataRow actualizada = datos.AccionesSalas(2, nombre + "b", 0, 1, id, 4).Rows[0];
            Assert.Equal(new object[] { id, nombre + "b", 0, 1, 4 }, actualizada.ItemArray);
            // The update changed the third value from 1 to 0, and the list then leaves the room
            // out, so action 1 returns only rooms with that value set.
            Assert.DoesNotContain(id, Ids(datos.AccionesSalas(1, "", 0, 0, 0, 0), "salaid"));
        }

        [Fact]
        public void AccionesModeradores_CreaListaYActualiza()
        {
            ContactosDatos.csSql datos = Entorno.Datos();
            string nick = Entorno.Nuevo("Nick");

            int id = (int)datos.AccionesModeradores(0, "Luis", "luis@chat.example", nick, "clave", 5, "http://chat.example", 1, 0, 0).Rows[0]["moderadorid"];
            Assert.Contains(id, Ids(datos.AccionesModeradores(1, "", "", "", "", 0, "", 0, 0, 0), "moderadorid"));

            DataRow actualizado = datos.AccionesModeradores(2, "Luis B", "b@chat.example", nick + "b", "otra", 8, "u", 0, 1, id).Rows[0];
            Assert.Equal(new object[] { id, "Luis B", "b@chat.example", nick + "b", "otra", 8, "u", 0, 1 }, actualizado.ItemArray);
            // Setting the eighth value from 1 to 0 removes the moderator from the list, the same
            // way it removes rooms.
            Assert.DoesNotContain(id, Ids(datos.AccionesModeradores(1, "", "", "", "", 0, "", 0, 0, 0), "moderadorid"));
        }

        [Fact]
        public void AccionesChat_RegistraEscribeYLeeLaConversacion()
        {
            ContactosDatos.csSql datos = Entorno.Datos();
            string nombre = Entorno.Nuevo("Ana");
            string nick = Entorno.Nuevo("Mod");
            int moderador = (int)datos.AccionesModeradores(0, "Luis", "luis@chat.example", nick, "clave", 5, "", 1, 0, 0).Rows[0][0];

            // Registration returns the new chat id in column 1 of the first table. It is read as
            // text and parsed, so the column's type does not matter here.
            int chat = int.Parse(datos.AccionesChat(2, 0, Sala, 0, nombre, 0, 0, 0).Tables[0].Rows[0][1].ToString());
            datos.AccionesChat(0, chat, Sala, 0, "primero", 0, 0, 0);
            datos.AccionesChat(0, chat, Sala, 0, "segundo", 0, 0, 0);
            // A 1 in the fourth argument plus the moderator id makes the reader show the
            // moderator's nick instead of the visitor's name.
            datos.AccionesChat(0, chat, Sala, 1, "del moderador", 0, moderador, 0);

            // Column 0 is the author and column 1 the text, returned in the order the messages
            // were written.
            DataTable conversacion = datos.AccionesChat(1, chat, Sala, 0, "", 0, 0, 0).Tables[0];
            Assert.Equal(new[] { nombre + ": primero", nombre + ": segundo", nick + ": del moderador" },
                conversacion.Rows.Cast<DataRow>().Select(r => r[0] + ": " + r[1]));
        }

        [Fact]
        public void AccionesChat_SalaInexistenteOInactiva_NoDaFila()
        {
            ContactosDatos.csSql datos = Entorno.Datos();
            int inactiva = (int)datos.AccionesSalas(0, Entorno.Nuevo("Sala"), 0, 0, 0, 0).Rows[0]["salaid"];

            // The offset of 1000 points past the room just created. Both a missing room and an
            // inactive one give an empty table rather than an error.
            Assert.Empty(datos.AccionesChat(2, 0, inactiva + 1000, 0, "Ana", 0, 0, 0).Tables[0].Rows);
            Assert.Empty(datos.AccionesChat(2, 0, inactiva, 0, "Ana", 0, 0, 0).Tables[0].Rows);
        }

        [Fact]
        public void AccionesUsuarios_MarcaActivoAlVisitante()
        {
            ContactosDatos.csSql datos = Entorno.Datos();
            string nombre = Entorno.Nuevo("Ana");
            int chat = int.Parse(datos.AccionesChat(2, 0, Sala, 0, nombre, 0, 0, 0).Tables[0].Rows[0][1].ToString());
            // Pushing activo back a day makes the refresh in the next call visible.
            Entorno.Psql("UPDATE chat.usuarios SET activo = now() - interval '1 day' WHERE nombre = :'v1'", nombre);

            datos.AccionesUsuarios(0, chat, 0);

            // With -At, psql prints a boolean as t or f.
            Assert.Equal("t", Entorno.Psql("SELECT activo > now() - interval '1 minute' FROM chat.usuarios WHERE nombre = :'v1'", nombre));
        }
    }
}
