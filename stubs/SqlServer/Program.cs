// Stand-in para SQL Server: no es SQL Server. Habla la parte de TDS 7.4 que usa
// System.Data.SqlClient para las llamadas de csSql (prelogin sin cifrado, login7 y RPC de
// procedimientos almacenados) y pasa cada procedimiento a una función de PostgreSQL por Npgsql,
// como dice ../../src/ContactosDatos/BaseDatos.sql.
//
// Uso: dotnet SqlServer.dll <dirección:puerto> <cadena de conexión de PostgreSQL>
using System.Net;
using System.Net.Sockets;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace SqlServer
{
    /// <summary>
    /// Un parámetro de la llamada RPC, tal como lo envió el cliente.
    /// </summary>
    class Parametro
    {
        public string Nombre;
        public bool Salida;
        public byte Tipo;
        public object Valor;
    }

    /// <summary>
    /// Un conjunto de resultados: sus columnas y sus filas.
    /// </summary>
    class Conjunto
    {
        public List<string> Columnas = new List<string>();
        public List<Type> Tipos = new List<Type>();
        public List<object[]> Filas = new List<object[]>();
    }

    static class Program
    {
        static readonly byte[] Intercalacion = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static NpgsqlDataSource fuente;

        static async Task Main(string[] args)
        {
            string[] direccion = args[0].Split(':');
            fuente = NpgsqlDataSource.Create(args[1]);

            TcpListener escucha = new TcpListener(IPAddress.Parse(direccion[0]), int.Parse(direccion[1]));
            escucha.Start();
            Console.WriteLine("Stand-in de SQL Server en " + args[0]);

            while (true)
            {
                TcpClient cliente = await escucha.AcceptTcpClientAsync();
                _ = Task.Run(() => Atender(cliente));
            }
        }

        static async Task Atender(TcpClient cliente)
        {
            using (cliente)
            {
                NetworkStream red = cliente.GetStream();
                try
                {
                    while (true)
                    {
                        var (tipo, datos) = await LeerMensaje(red);
                        if (datos == null)
                        {
                            break;
                        }

                        byte[] respuesta;
                        switch (tipo)
                        {
                            case 0x12: respuesta = Prelogin(); break;
                            case 0x10: respuesta = Login(); break;
                            case 0x03: respuesta = await Rpc(datos); break;
                            case 0x06: respuesta = Done(0xFD, 0x0020, 0); break;
                            // Any other message type, such as a SQL batch that SQL Server would
                            // run, gets an error and a DONE with the error bit here.
                            default:
                                var error = new MemoryStream();
                                Error(error, "Solo se atienden llamadas a procedimientos almacenados.");
                                error.Write(Done(0xFD, 0x0002, 0));
                                respuesta = error.ToArray();
                                break;
                        }
                        await EnviarMensaje(red, respuesta);
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        #region Paquetes

        static async Task<(byte, byte[])> LeerMensaje(NetworkStream red)
        {
            var mensaje = new MemoryStream();
            byte tipo = 0;
            byte[] cabecera = new byte[8];
            while (true)
            {
                if (!await LeerExacto(red, cabecera))
                {
                    return (0, null);
                }
                tipo = cabecera[0];
                int largo = (cabecera[2] << 8) | cabecera[3];
                byte[] cuerpo = new byte[largo - 8];
                if (!await LeerExacto(red, cuerpo))
                {
                    return (0, null);
                }
                mensaje.Write(cuerpo);
                if ((cabecera[1] & 0x01) != 0)
                {
                    return (tipo, mensaje.ToArray());
                }
            }
        }

        static async Task<bool> LeerExacto(NetworkStream red, byte[] bufer)
        {
            int leidos = 0;
            while (leidos < bufer.Length)
            {
                int n = await red.ReadAsync(bufer, leidos, bufer.Length - leidos);
                if (n == 0)
                {
                    return false;
                }
                leidos += n;
            }
            return true;
        }

        static async Task EnviarMensaje(NetworkStream red, byte[] datos)
        {
            const int maximo = 4096 - 8;
            byte numero = 1;
            int inicio = 0;
            do
            {
                int n = Math.Min(maximo, datos.Length - inicio);
                bool ultimo = inicio + n >= datos.Length;
                byte[] paquete = new byte[n + 8];
                paquete[0] = 0x04;
                paquete[1] = (byte)(ultimo ? 0x01 : 0x00);
                paquete[2] = (byte)((n + 8) >> 8);
                paquete[3] = (byte)(n + 8);
                paquete[6] = numero++;
                Array.Copy(datos, inicio, paquete, 8, n);
                await red.WriteAsync(paquete);
                inicio += n;
            }
            while (inicio < datos.Length);
        }

        #endregion

        #region Prelogin y login

        static byte[] Prelogin()
        {
            // VERSION, ENCRYPTION (2: no se admite cifrado), INSTOPT y MARS.
            byte[][] opciones = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] claves = { 0x00, 0x01, 0x02, 0x04 };
            var s = new MemoryStream();
            int desplazamiento = opciones.Length * 5 + 1;
            for (int i = 0; i < opciones.Length; i++)
            {
                s.WriteByte(claves[i]);
                s.WriteByte((byte)(desplazamiento >> 8));
                s.WriteByte((byte)desplazamiento);
                s.WriteByte(0);
                s.WriteByte((byte)opciones[i].Length);
                desplazamiento += opciones[i].Length;
            }
            s.WriteByte(0xFF);
            foreach (byte[] o in opciones)
            {
                s.Write(o);
            }
            return s.ToArray();
        }

        /// <summary>
        /// Login answers any login message without reading it, so every user name and password is
        /// accepted and the reply always names the database Chat. SQL Server checks the
        /// credentials, sends an error on a failed login and switches to the database the client
        /// asked for.
        /// </summary>
        static byte[] Login()
        {
            var s = new MemoryStream();

            // ENVCHANGE: base de datos (1) e intercalación (7), que SqlClient usa para los textos.
            var cambio = new MemoryStream();
            cambio.WriteByte(1);
            BVarChar(cambio, "Chat");
            BVarChar(cambio, "master");
            Token(s, 0xE3, cambio.ToArray());

            cambio = new MemoryStream();
            cambio.WriteByte(7);
            cambio.WriteByte((byte)Intercalacion.Length);
            cambio.Write(Intercalacion);
            cambio.WriteByte(0);
            Token(s, 0xE3, cambio.ToArray());

            // LOGINACK: interfaz T-SQL, TDS 7.4 y la versión del servidor.
            var ack = new MemoryStream();
            ack.WriteByte(1);
            ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            BVarChar(ack, "SqlServer stand-in");
            ack.Write(new byte[] { 16, 0, 0, 0 });
            Token(s, 0xAD, ack.ToArray());

            s.Write(Done(0xFD, 0, 0));
            return s.ToArray();
        }

        #endregion

        #region RPC

        static async Task<byte[]> Rpc(byte[] d)
        {
            var r = new Lector(d);
            // ALL_HEADERS: su largo total va en los primeros cuatro bytes.
            r.Posicion = BitConverter.ToInt32(d, 0);

            string procedimiento = r.Texto(r.UInt16());
            r.UInt16();

            var s = new MemoryStream();
            try
            {
                var parametros = new List<Parametro>();
                while (r.Posicion < d.Length && d[r.Posicion] != 0x80 && d[r.Posicion] != 0xFF)
                {
                    parametros.Add(LeerParametro(r));
                }

                List<Conjunto> conjuntos = await Llamar(procedimiento, parametros);
                var salidas = parametros.Where(p => p.Salida).ToList();
                // When there are OUTPUT parameters, they take their values from the first row of
                // the first result set. Each is matched by column name without the @, and that set
                // is then not sent. A parameter with no matching column, or a set with no row,
                // comes back as NULL. SQL Server returns the values the procedure assigned.
                if (salidas.Count > 0 && conjuntos.Count > 0)
                {
                    // La fila de la función da los valores de los parámetros OUTPUT.
                    Conjunto c = conjuntos[0];
                    conjuntos.RemoveAt(0);
                    foreach (Parametro p in salidas)
                    {
                        int columna = c.Columnas.FindIndex(n => n.Equals(p.Nombre.TrimStart('@'), StringComparison.OrdinalIgnoreCase));
                        p.Valor = c.Filas.Count > 0 && columna >= 0 ? c.Filas[0][columna] : null;
                    }
                }
                foreach (Conjunto c in conjuntos)
                {
                    EscribirConjunto(s, c);
                }

                // The return status is always 0 here; SQL Server sends the value the procedure
                // returned.
                s.WriteByte(0x79);
                s.Write(BitConverter.GetBytes(0));
                for (int i = 0; i < parametros.Count; i++)
                {
                    if (parametros[i].Salida)
                    {
                        EscribirSalida(s, i, parametros[i]);
                    }
                }
                s.Write(Done(0xFE, 0, 0));
            }
            catch (Exception ex)
            {
                // Llega a SqlClient como SqlException.
                s = new MemoryStream();
                Error(s, ex.Message);
                s.Write(Done(0xFE, 0x0002, 0));
            }
            return s.ToArray();
        }

        static Parametro LeerParametro(Lector r)
        {
            var p = new Parametro();
            p.Nombre = r.Texto(r.Byte());
            p.Salida = (r.Byte() & 0x01) != 0;
            p.Tipo = r.Byte();
            // Only the int, bit, datetime and nvarchar parameter types are read. Any other type
            // throws NotSupportedException, which Rpc turns into an error for the whole call,
            // whereas SQL Server accepts all of its types.
            switch (p.Tipo)
            {
                case 0x26:
                case 0x68:
                case 0x6F:
                    {
                        r.Byte();
                        int largo = r.Byte();
                        byte[] v = r.Bytes(largo);
                        if (largo == 0)
                        {
                            break;
                        }
                        if (p.Tipo == 0x26)
                        {
                            p.Valor = BitConverter.ToInt32(v);
                        }
                        else if (p.Tipo == 0x68)
                        {
                            p.Valor = v[0] != 0;
                        }
                        else
                        {
                            p.Valor = new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) / 0.3));
                        }
                        break;
                    }
                case 0xE7:
                    {
                        int maximo = r.UInt16();
                        r.Bytes(5);
                        if (maximo == 0xFFFF)
                        {
                            // PLP: largo total de 8 bytes y trozos con su largo, hasta uno de 0.
                            ulong total = r.UInt64();
                            if (total == ulong.MaxValue)
                            {
                                break;
                            }
                            var texto = new MemoryStream();
                            uint trozo;
                            while ((trozo = r.UInt32()) != 0)
                            {
                                texto.Write(r.Bytes((int)trozo));
                            }
                            p.Valor = Encoding.Unicode.GetString(texto.ToArray());
                        }
                        else
                        {
                            int largo = r.UInt16();
                            if (largo != 0xFFFF)
                            {
                                p.Valor = Encoding.Unicode.GetString(r.Bytes(largo));
                            }
                        }
                        break;
                    }
                default:
                    throw new NotSupportedException("Tipo TDS no admitido: 0x" + p.Tipo.ToString("X2"));
            }
            return p;
        }

        /// <summary>
        /// Llama a la función de PostgreSQL del procedimiento, con los parámetros de entrada por
        /// nombre, y devuelve sus conjuntos de resultados.
        /// </summary>
        static async Task<List<Conjunto>> Llamar(string procedimiento, List<Parametro> parametros)
        {
            string[] partes = procedimiento.Split('.').Select(x => x.Trim('[', ']').ToLowerInvariant()).ToArray();
            string esquema = partes.Length > 1 ? partes[partes.Length - 2] : "public";
            string funcion = partes[partes.Length - 1];

            await using NpgsqlConnection con = await fuente.OpenConnectionAsync();
            await using NpgsqlTransaction tr = await con.BeginTransactionAsync();
            var cmd = new NpgsqlCommand("", con, tr);
            var argumentos = new List<string>();
            foreach (Parametro p in parametros.Where(x => !x.Salida))
            {
                cmd.Parameters.Add(new NpgsqlParameter { Value = p.Valor ?? DBNull.Value, NpgsqlDbType = TipoPg(p) });
                argumentos.Add(Identificador(p.Nombre.TrimStart('@').ToLowerInvariant()) + " => $" + cmd.Parameters.Count);
            }
            cmd.CommandText = "SELECT * FROM " + Identificador(esquema) + "." + Identificador(funcion) + "(" + string.Join(", ", argumentos) + ")";

            var conjuntos = new List<Conjunto>();
            var cursores = new List<string>();
            await using (NpgsqlDataReader lector = await cmd.ExecuteReaderAsync())
            {
                string tipo = lector.FieldCount == 1 ? lector.GetDataTypeName(0) : "";
                if (tipo == "refcursor")
                {
                    while (await lector.ReadAsync())
                    {
                        cursores.Add(lector.GetString(0));
                    }
                }
                else if (tipo != "void")
                {
                    conjuntos.Add(await LeerConjunto(lector));
                }
            }
            foreach (string cursor in cursores)
            {
                await using var fetch = new NpgsqlCommand("FETCH ALL FROM " + Identificador(cursor), con, tr);
                await using NpgsqlDataReader lector = await fetch.ExecuteReaderAsync();
                conjuntos.Add(await LeerConjunto(lector));
            }
            await tr.CommitAsync();
            return conjuntos;
        }

        static async Task<Conjunto> LeerConjunto(NpgsqlDataReader lector)
        {
            var c = new Conjunto();
            for (int i = 0; i < lector.FieldCount; i++)
            {
                c.Columnas.Add(lector.GetName(i));
                Type t = lector.GetFieldType(i);
                // Any column type other than int, bool and DateTime is turned into text and sent
                // as nvarchar(max). So a bigint or numeric column reaches SqlClient as a string,
                // unlike SQL Server, which sends the column's own type.
                c.Tipos.Add(t == typeof(int) || t == typeof(bool) || t == typeof(DateTime) ? t : typeof(string));
            }
            while (await lector.ReadAsync())
            {
                object[] fila = new object[lector.FieldCount];
                for (int i = 0; i < fila.Length; i++)
                {
                    object v = lector.IsDBNull(i) ? null : lector.GetValue(i);
                    Type t = c.Tipos[i];
                    fila[i] = v == null || t != typeof(string) ? v : Convert.ToString(v);
                }
                c.Filas.Add(fila);
            }
            return c;
        }

        static NpgsqlDbType TipoPg(Parametro p)
        {
            switch (p.Tipo)
            {
                case 0x26: return NpgsqlDbType.Integer;
                case 0x68: return NpgsqlDbType.Boolean;
                case 0x6F: return NpgsqlDbType.Timestamp;
                default: return NpgsqlDbType.Text;
            }
        }

        static string Identificador(string nombre)
        {
            return "\"" + nombre.Replace("\"", "\"\"") + "\"";
        }

        #endregion

        #region Respuesta

        static void EscribirConjunto(MemoryStream s, Conjunto c)
        {
            // COLMETADATA
            s.WriteByte(0x81);
            s.Write(BitConverter.GetBytes((ushort)c.Columnas.Count));
            for (int i = 0; i < c.Columnas.Count; i++)
            {
                s.Write(BitConverter.GetBytes(0u));
                s.Write(BitConverter.GetBytes((ushort)0x0001));
                s.Write(InfoTipo(c.Tipos[i]));
                BVarChar(s, c.Columnas[i]);
            }
            foreach (object[] fila in c.Filas)
            {
                s.WriteByte(0xD1);
                for (int i = 0; i < fila.Length; i++)
                {
                    Valor(s, c.Tipos[i], fila[i]);
                }
            }
            // DONEINPROC con la cuenta de filas (DONE_MORE | DONE_COUNT).
            s.Write(Done(0xFF, 0x0011, c.Filas.Count));
        }

        static void EscribirSalida(MemoryStream s, int ordinal, Parametro p)
        {
            // RETURNVALUE con el tipo que envió el cliente.
            s.WriteByte(0xAC);
            s.Write(BitConverter.GetBytes((ushort)ordinal));
            BVarChar(s, p.Nombre);
            s.WriteByte(0x01);
            s.Write(BitConverter.GetBytes(0u));
            s.Write(BitConverter.GetBytes((ushort)0x0001));
            Type t = p.Tipo == 0x26 ? typeof(int) : p.Tipo == 0x68 ? typeof(bool) : p.Tipo == 0x6F ? typeof(DateTime) : typeof(string);
            s.Write(InfoTipo(t));
            Valor(s, t, p.Valor == null ? null : t == typeof(string) ? Convert.ToString(p.Valor) : Convert.ChangeType(p.Valor, t));
        }

        static byte[] InfoTipo(Type t)
        {
            if (t == typeof(int)) return new byte[] { 0x26, 4 };
            if (t == typeof(bool)) return new byte[] { 0x68, 1 };
            if (t == typeof(DateTime)) return new byte[] { 0x6F, 8 };
            // nvarchar(max)
            return new byte[] { 0xE7, 0xFF, 0xFF }.Concat(Intercalacion).ToArray();
        }

        static void Valor(MemoryStream s, Type t, object v)
        {
            if (t == typeof(string))
            {
                if (v == null)
                {
                    s.Write(BitConverter.GetBytes(ulong.MaxValue));
                    return;
                }
                byte[] texto = Encoding.Unicode.GetBytes((string)v);
                s.Write(BitConverter.GetBytes((ulong)texto.Length));
                if (texto.Length > 0)
                {
                    s.Write(BitConverter.GetBytes((uint)texto.Length));
                    s.Write(texto);
                }
                s.Write(BitConverter.GetBytes(0u));
                return;
            }
            if (v == null)
            {
                s.WriteByte(0);
                return;
            }
            byte[] b;
            if (t == typeof(int)) b = BitConverter.GetBytes((int)v);
            else if (t == typeof(bool)) b = new byte[] { (byte)((bool)v ? 1 : 0) };
            else
            {
                // datetime: días desde 1900-01-01 y trescientosavos de segundo.
                DateTime f = (DateTime)v;
                long tercios = (long)Math.Round(f.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0));
                int dias = (f.Date - new DateTime(1900, 1, 1)).Days;
                if (tercios >= 300L * 86400)
                {
                    tercios -= 300L * 86400;
                    dias++;
                }
                b = BitConverter.GetBytes(dias).Concat(BitConverter.GetBytes((uint)tercios)).ToArray();
            }
            s.WriteByte((byte)b.Length);
            s.Write(b);
        }

        static byte[] Done(byte token, ushort estado, long filas)
        {
            var s = new MemoryStream();
            s.WriteByte(token);
            s.Write(BitConverter.GetBytes(estado));
            s.Write(BitConverter.GetBytes((ushort)0));
            s.Write(BitConverter.GetBytes(filas));
            return s.ToArray();
        }

        static void Error(MemoryStream s, string mensaje)
        {
            var e = new MemoryStream();
            e.Write(BitConverter.GetBytes(50000));
            e.WriteByte(1);
            e.WriteByte(16);
            e.Write(BitConverter.GetBytes((ushort)mensaje.Length));
            e.Write(Encoding.Unicode.GetBytes(mensaje));
            BVarChar(e, "");
            BVarChar(e, "");
            e.Write(BitConverter.GetBytes(1));
            Token(s, 0xAA, e.ToArray());
        }

        static void Token(MemoryStream s, byte token, byte[] datos)
        {
            s.WriteByte(token);
            s.Write(BitConverter.GetBytes((ushort)datos.Length));
            s.Write(datos);
        }

        static void BVarChar(MemoryStream s, string texto)
        {
            s.WriteByte((byte)texto.Length);
            s.Write(Encoding.Unicode.GetBytes(texto));
        }

        #endregion
    }

    /// <summary>
    /// Lee en orden los valores de un mensaje TDS (little-endian).
    /// </summary>
    class Lector
    {
        private readonly byte[] datos;
        public int Posicion;

        public Lector(byte[] datos)
        {
            this.datos = datos;
        }

        public byte[] Bytes(int n)
        {
            byte[] b = new byte[n];
            Array.Copy(datos, Posicion, b, 0, n);
            Posicion += n;
            return b;
        }

        public byte Byte() { return Bytes(1)[0]; }
        public ushort UInt16() { return BitConverter.ToUInt16(Bytes(2)); }
        public uint UInt32() { return BitConverter.ToUInt32(Bytes(4)); }
        public ulong UInt64() { return BitConverter.ToUInt64(Bytes(8)); }
        public string Texto(int caracteres) { return Encoding.Unicode.GetString(Bytes(caracteres * 2)); }
    }
}
