/*
 * Gives a web front end one class for its database and mail work. Each database method opens a
 * fresh connection from the csBd connection string, runs one named stored procedure with
 * parameters built from its arguments, and returns a DataTable, a DataSet, an output id or a
 * status. The mail methods load an HTML template from a project folder, put encoded form values
 * into its placeholders and send it over SMTP, using server and address fields the caller sets
 * beforehand. Most failures become empty results, -1 or false, and the mail paths write the stack
 * trace to a text file under an Error folder. No connection or command outlives a call, so the
 * public fields are the only state shared between calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;
using System.Net.Mail;
using System.IO;

namespace ContactosDatos
{
    public class csSql
    {
        /// <summary>
        /// These are the SMTP host and login for the blog-approval and contact mails. SendMailBlog
        /// and SendMailContacto copy them into locals at send time, so a change takes effect on the
        /// next send.
        /// </summary>
        public string Server;
        public string UserName;
        public string Password;
        /// <summary>
        /// _emailTo becomes the single To address, and _emailCC is added as Bcc rather than Cc in
        /// those two mails. Each must be a non-empty address: MailAddressCollection.Add throws on
        /// null or empty, and the send then reports false.
        /// </summary>
        public string _emailTo;
        public string _emailFrom;
        /// <summary>
        /// _emailFromAddress is the sender address and _emailFrom its display name, and the two are
        /// combined into one MailAddress. A null or malformed address throws before anything is
        /// sent.
        /// </summary>
        public string _emailFromAddress;
        public string _emailReplyTo;
        public string _emailCC;

        /// <summary>
        /// This is a separate SMTP host and login used only by SendMailBoletin, which also fixes
        /// the port at 587. The other mail methods keep SmtpClient's default port.
        /// </summary>
        public string ServerBoletin;
        public string UserNameBoletin;
        public string PasswordBoletin;
        public string _emailToBoletin;
        /// <summary>
        /// These are the sender display name and address for newsletter mails. The recipient comes
        /// from the email argument instead of a field, and _emailCCBoletin is added as Bcc with the
        /// same non-empty requirement.
        /// </summary>
        public string _emailFromBoletin;
        public string _emailFromAddressBoletin;
        public string _emailReplyToBoletin;
        public string _emailCCBoletin;

        /// <summary>
        /// Every database method reads this connection string. Each call builds a new SqlConnection
        /// from it, so it must be set before the first call, and changing it between calls affects
        /// only later calls.
        /// </summary>
        public string csBd { get; set; }

        /// <summary>
        /// The constructor does no setup. Every field and csBd start null and must be assigned by
        /// the caller.
        /// </summary>
        public csSql() { }

        /// <summary>
        /// Runs the insert procedure and reports the outcome as text. It returns "Ok" only when
        /// ExecuteNonQuery reports exactly one affected row, an empty string for any other count,
        /// and the exception message on failure. For example, 1 row gives "Ok", while 0 rows, 2
        /// rows or -1 (what SqlClient returns when the procedure turns off row counts) all give "".
        /// Callers must therefore compare against "Ok" rather than test for an empty string.
        /// </summary>
        public string InsertCorreoToSimitel(string Nombre, string Email, string Asunto, string PagOrigen, string Comentarios)
        {
            string retorno = "";
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                // The using declaration above disposes the connection when the try block is left,
                // on both the normal path and the exception path.
                SqlCommand command = new SqlCommand("storedproceduredInsertaDatos", conexion);
                command.CommandType = CommandType.StoredProcedure;

                // No SqlDbType is set, so SqlClient infers the type from each value: strings go as
                // NVarChar. A null argument leaves Value null, which SqlClient does not send, so
                // either the procedure's default applies or the call fails into the catch.
                SqlParameter _Nombre = new SqlParameter();
                _Nombre.ParameterName = "@Nombre";
                _Nombre.Value = Nombre;

                SqlParameter _Email = new SqlParameter();
                _Email.ParameterName = "@Email";
                _Email.Value = Email;

                SqlParameter _Asunto = new SqlParameter();
                _Asunto.ParameterName = "@Asunto";
                _Asunto.Value = Asunto;

                SqlParameter _PagOrigen = new SqlParameter();
                // The argument PagOrigen maps to a parameter named @PaginaOrigen. Stored procedure
                // parameters are matched by name, so the names, not the Add order, must agree with
                // the procedure.
                _PagOrigen.ParameterName = "@PaginaOrigen";
                _PagOrigen.Value = PagOrigen;

                SqlParameter _Comentarios = new SqlParameter();
                _Comentarios.ParameterName = "@Comentarios";
                _Comentarios.Value = Comentarios;

                command.Parameters.Add(_Nombre);
                command.Parameters.Add(_Email);
                command.Parameters.Add(_Asunto);
                command.Parameters.Add(_PagOrigen);
                command.Parameters.Add(_Comentarios);


                conexion.Open();

                int correcto = 0;
                correcto=command.ExecuteNonQuery();

                // Any count other than exactly 1 leaves retorno as the empty string it started
                // with.
                if(correcto==1)
                {
                    retorno="Ok";
                }
                                              
            }
            catch (Exception ex)
            {
                // Only the message text is kept. The stack trace is not logged here, unlike the
                // mail paths.
                retorno = ex.Message;
            }

            return retorno;
        }

        /// <summary>
        /// Fills a table from the catalogue procedure filtered by the given word. Any failure
        /// returns a new DataTable with no columns. A successful query that matches nothing still
        /// carries the result's columns, so Columns.Count is the only way a caller can tell the two
        /// apart.
        /// </summary>
        public DataTable GetCatalogosProductos(string palabraRelacionada)
        {

            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("consultarCatalogoProductos", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _palabra = new SqlParameter();
                _palabra.ParameterName = "@palabraRelacionada";
                _palabra.Value = palabraRelacionada;                

                command.Parameters.Add(_palabra);

                // The connection is already open when Fill runs, so Fill leaves it open and the
                // using declaration closes it afterwards. Had it been closed, Fill would open and
                // close it itself.
                conexion.Open();
                DataTable dtb = new DataTable();
                // Filling a DataTable loads only the first result set. Any further result sets
                // from the procedure are ignored.
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }
            
        }

        /// <summary>
        /// Returns the rows of the promo-image procedure, which takes no parameters. On any error
        /// it returns a column-less empty DataTable, the same convention as GetCatalogosProductos.
        /// </summary>
        public DataTable GetImgsPromos()
        {

            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("SpGetImgPromoAlratorClub", conexion);
                command.CommandType = CommandType.StoredProcedure;              
                
                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public int InsertComentarioPreg(string nombre, string comentario, int BlogId)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("SpInsertaBlogComentarioPreg", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _nombre = new SqlParameter();
                _nombre.ParameterName = "@Nombre";
                _nombre.Value = nombre;

                SqlParameter _comentario = new SqlParameter();
                _comentario.ParameterName = "@Comentario";
                _comentario.Value = comentario;

                SqlParameter _BlogId = new SqlParameter();
                _BlogId.ParameterName = "@BlogID";
                // BlogId is boxed as an int, so it is sent as SqlDbType.Int.
                _BlogId.Value = BlogId;
                
                command.Parameters.Add(_nombre);
                command.Parameters.Add(_comentario);
                command.Parameters.Add(_BlogId);                                
                // The output parameter needs an explicit Int type because it has no input value to
                // infer a type from. The server fills in its Value only when ExecuteNonQuery
                // completes.
                command.Parameters.Add("@id", SqlDbType.Int).Direction = ParameterDirection.Output;

                conexion.Open();
                int correcto = 0;
                // The affected-row count is discarded, so success is judged only from the output
                // parameter read next.
                command.ExecuteNonQuery();
                // @id must be read after ExecuteNonQuery. Before execution its Value is null, and
                // calling ToString on it would throw NullReferenceException, which would also end
                // in -1.
                correcto = int.Parse(command.Parameters["@id"].Value.ToString());

                return correcto;
            }
            catch (Exception)
            {
                return -1;
            }

        }

        public int InsertComentarioRespuesta(int ComentarioID, string nombre, string comentario, int BlogId, int UsuarioRespondeID, bool PubGeneral)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("SpInsertaBlogComentarioResp", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _comentarioID = new SqlParameter();
                _comentarioID.ParameterName = "@ComentarioID";
                _comentarioID.Value = ComentarioID;

                SqlParameter _nombre = new SqlParameter();
                _nombre.ParameterName = "@Nombre";
                _nombre.Value = nombre;

                SqlParameter _comentario = new SqlParameter();
                _comentario.ParameterName = "@Comentario";
                _comentario.Value = comentario;

                SqlParameter _BlogId = new SqlParameter();
                _BlogId.ParameterName = "@BlogID";
                _BlogId.Value = BlogId;

                SqlParameter _usuario = new SqlParameter();
                _usuario.ParameterName = "UsuarioRespondeID";
                _usuario.Value = UsuarioRespondeID;

                SqlParameter _Pub = new SqlParameter();
                _Pub.ParameterName = "PubGeneral";
                // The bool is sent as a SqlDbType.Bit value, 1 for true and 0 for false.
                _Pub.Value = PubGeneral;

                command.Parameters.Add(_comentarioID);
                command.Parameters.Add(_nombre);
                command.Parameters.Add(_comentario);
                command.Parameters.Add(_BlogId);
                command.Parameters.Add(_usuario);
                command.Parameters.Add(_Pub);
                command.Parameters.Add("@id", SqlDbType.Int).Direction = ParameterDirection.Output;

                conexion.Open();
                int correcto = 0;
                command.ExecuteNonQuery();
                correcto = int.Parse(command.Parameters["@id"].Value.ToString());

                return correcto;
            }
            catch (Exception)
            {
                return -1;
            }

        }

        /// <summary>
        /// Fills a DataSet from the comments procedure. Each result set becomes its own table,
        /// named Table, Table1, Table2 and so on, so callers must index tables in the order the
        /// procedure emits them. On error the DataSet has no tables at all, and a caller reading
        /// Tables[0] would throw.
        /// </summary>
        public DataSet GetComentarios()
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("spGetBlogComentarios", conexion);
                command.CommandType = CommandType.StoredProcedure;

                conexion.Open();
                DataSet dtb = new DataSet();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataSet();
            }

        }

        /// <summary>
        /// Returns the replies to one comment as a single table, taken from the first result set
        /// only. A column-less empty table signals an error.
        /// </summary>
        public DataTable GetComentariosRespuestas(int ComentarioID)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("spGetComentariosRespuestas", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _comentarioID = new SqlParameter();
                _comentarioID.ParameterName = "@ComentarioID";
                _comentarioID.Value = ComentarioID;

                command.Parameters.Add(_comentarioID);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public int AprobarComentario(int ComID, bool Nuevo, string User, string Password)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("SpApruebaComentario", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _ComentarioID = new SqlParameter();
                _ComentarioID.ParameterName = "@ComentarioID";
                _ComentarioID.Value = ComID;

                SqlParameter _Nuevo = new SqlParameter();
                _Nuevo.ParameterName = "@Nuevo";
                _Nuevo.Value = Nuevo;

                SqlParameter _User = new SqlParameter();
                _User.ParameterName = "@User";
                _User.Value = User;

                SqlParameter _Password = new SqlParameter();
                _Password.ParameterName = "@Password";
                _Password.Value = Password;

                command.Parameters.Add(_ComentarioID);
                command.Parameters.Add(_Nuevo);
                command.Parameters.Add(_User);
                command.Parameters.Add(_Password);                
                command.Parameters.Add("@Aprobo", SqlDbType.Int).Direction = ParameterDirection.Output;

                conexion.Open();
                // This -1 starting value never reaches the return. Either int.Parse overwrites it,
                // or an exception jumps to the catch, which returns its own -1.
                int correcto = -1;
                command.ExecuteNonQuery();
                correcto = int.Parse(command.Parameters["@Aprobo"].Value.ToString());

                return correcto;
            }
            catch (Exception)
            {
                return -1;
            }

        }

        public int SiNoAprobarComentario(int ComID, bool Nuevo, string User, string Password, int Aprobar)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("SpSiNoApruebaComentario", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _ComentarioID = new SqlParameter();
                _ComentarioID.ParameterName = "@ComentarioID";
                _ComentarioID.Value = ComID;

                SqlParameter _Nuevo = new SqlParameter();
                _Nuevo.ParameterName = "@Nuevo";
                _Nuevo.Value = Nuevo;

                SqlParameter _User = new SqlParameter();
                _User.ParameterName = "@User";
                _User.Value = User;

                SqlParameter _Password = new SqlParameter();
                _Password.ParameterName = "@Password";
                _Password.Value = Password;

                SqlParameter _Aprobacion = new SqlParameter();
                _Aprobacion.ParameterName = "@Aprobacion";
                _Aprobacion.Value = Aprobar;

                command.Parameters.Add(_ComentarioID);
                command.Parameters.Add(_Nuevo);
                command.Parameters.Add(_User);
                command.Parameters.Add(_Password);
                command.Parameters.Add(_Aprobacion);
                command.Parameters.Add("@Aprobo", SqlDbType.Int).Direction = ParameterDirection.Output;

                conexion.Open();
                int correcto = -1;
                command.ExecuteNonQuery();
                correcto = int.Parse(command.Parameters["@Aprobo"].Value.ToString());

                return correcto;
            }
            catch (Exception)
            {
                return -1;
            }

        }

        /// <summary>
        /// Builds the approval mail from the EmailBlog.htm template and sends it through the
        /// configured SMTP server. It returns true only when Send finishes without throwing. Any
        /// exception from the addresses, the body build or the send is logged with CreateLog and
        /// turns into false. A missing template does not fail the send: GetBodyFile logs and
        /// returns "", so a mail with an empty body goes out and this still returns true.
        /// </summary>
        public bool SendMailBlog(string linkAprobar, string linkDesAprobar, string Nombre, string Mensaje, string email, string rutaProyecto)
        {
            MailMessage mailObj;
            string SmtpServer, UserName, Password;            
            string _fromAdd;
            string _fromName;
            // The flag starts as true and is set to true again after Send, so only the catch path
            // changes it.
            bool _SendResult = true;

            try
            {
                mailObj = new MailMessage();
                // The fields are copied to locals at call time. The locals UserName and Password
                // hide the fields of the same name, which is why the fields are read through this.
                SmtpServer = Server;
                UserName = this.UserName;
                Password = this.Password;
                _fromName = this._emailFrom;
                _fromAdd = this._emailFromAddress;
                string _toAdd = this._emailTo;
                string _ccAdd = this._emailCC;

                mailObj.From = new MailAddress(_fromAdd, _fromName);
                mailObj.To.Add(_toAdd);
                // _emailCC is added as Bcc, so that recipient does not appear to the To recipient.
                mailObj.Bcc.Add(_ccAdd);
                mailObj.Subject = "Aprobar Comentario - GreenCarpet";

                // DateTime.Now.ToString() uses the current thread culture, so the date text in the
                // mail follows the server's regional settings, such as day-first or month-first
                // order.
                mailObj.Body = GetBodyFile(linkAprobar, linkDesAprobar, Nombre, Mensaje, DateTime.Now.ToString(), email, rutaProyecto);
                mailObj.IsBodyHtml = true;

                using SmtpClient smtp = new SmtpClient();
                // No port is set, so SmtpClient's default port 25 applies. The using declaration
                // disposes the client, closing its connection, when the try block ends.
                smtp.Host = SmtpServer;
                smtp.Credentials = new NetworkCredential(UserName, Password);
                smtp.Send(mailObj);
                _SendResult = true;
            }
            catch (Exception ex)
            {
                // Only the stack trace is logged, not the message or the exception type. CreateLog
                // has no catch of its own, so if the Error folder is missing its exception escapes
                // this catch, and the caller gets an exception instead of false.
                CreateLog(ex.StackTrace, rutaProyecto);
                _SendResult = false;
            }

            return _SendResult;
        }

        public string GetBodyFile(string linkAprobar, string linkDesAprobar, string Nombre, string Mensaje, string Fecha, string email, string rutaProy)
        {
            String Body = "";
            try
            {
                string _filePath = "";
                // The path is joined with a backslash, so rutaProy is expected without a trailing
                // separator. For example, rutaProy "D:\web" gives "D:\web\EmailBlog.htm".
                _filePath = rutaProy + "\\EmailBlog.htm";

                // StreamReader detects the encoding from a byte order mark and otherwise reads the
                // file as UTF-8.
                StreamReader reader = new StreamReader(_filePath);
                Body = reader.ReadToEnd();
                reader.Close();
            }
            catch (Exception ex)
            {
                // After a read failure Body is still "", so the Replace chain below runs on an
                // empty string and the method returns "" instead of throwing.
                CreateLog(ex.StackTrace, rutaProy);
            }

            // The replacements run one after another on the growing string. A message that itself
            // contains "@Nombre" therefore has that text replaced by the name in the next step. A
            // null value encodes to null, and Replace with a null replacement deletes the
            // placeholder.
            return Body.Replace("@Mensaje", WebUtility.HtmlEncode(Mensaje)).Replace("@Nombre", WebUtility.HtmlEncode(Nombre)).Replace("@Fecha", WebUtility.HtmlEncode(Fecha)).Replace("@linkAprobar", linkAprobar).Replace("@linkDesAprobar", linkDesAprobar).Replace("@Email", WebUtility.HtmlEncode(email));
        }

        public int InsertContacto(string Nombre, string Apellidos, string email, string Telefono, string Asunto, string Mensaje)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("SpInsertaContacto", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _Nombre = new SqlParameter();
                _Nombre.ParameterName = "@Nombre";
                _Nombre.Value = Nombre;

                SqlParameter _Apellidos = new SqlParameter();
                _Apellidos.ParameterName = "@Apellidos";
                _Apellidos.Value = Apellidos;

                SqlParameter _email = new SqlParameter();
                _email.ParameterName = "@email";
                _email.Value = email;

                SqlParameter _Telefono = new SqlParameter();
                _Telefono.ParameterName = "@Telefono";
                _Telefono.Value = Telefono;

                SqlParameter _Asunto = new SqlParameter();
                _Asunto.ParameterName = "@Asunto";
                _Asunto.Value = Asunto;

                SqlParameter _Mensaje = new SqlParameter();
                _Mensaje.ParameterName = "@Mensaje";
                _Mensaje.Value = Mensaje;

                SqlParameter _Pagina = new SqlParameter();
                _Pagina.ParameterName = "@Pagina";
                // This is the same literal that GetBodyFileContacto puts into @Pagina in the mail,
                // so the stored and mailed page names match.
                _Pagina.Value = "GreenCarpet";

                command.Parameters.Add(_Nombre);
                command.Parameters.Add(_Apellidos);
                command.Parameters.Add(_email);
                command.Parameters.Add(_Telefono);
                command.Parameters.Add(_Asunto);
                command.Parameters.Add(_Mensaje);
                command.Parameters.Add(_Pagina);                
                command.Parameters.Add("@id", SqlDbType.Int).Direction = ParameterDirection.Output;

                conexion.Open();
                int correcto = 0;
                command.ExecuteNonQuery();
                correcto = int.Parse(command.Parameters["@id"].Value.ToString());

                return correcto;
            }
            catch (Exception)
            {
                return -1;
            }

        }

        /// <summary>
        /// Sends the contact form to the configured To and Bcc addresses using the
        /// EmailContacto.htm template. The flow, return value and logging match SendMailBlog; only
        /// the subject and the body builder differ, and a missing template again sends an empty
        /// body and returns true.
        /// </summary>
        public bool SendMailContacto(string Nombre, string Apellidos, string email, string Telefono, string Asunto, string Mensaje, string rutaProyecto)
        {
            MailMessage mailObj;
            string SmtpServer, UserName, Password;
            string _fromAdd;
            string _fromName;
            bool _SendResult = true;

            try
            {
                mailObj = new MailMessage();
                SmtpServer = Server;
                UserName = this.UserName;
                Password = this.Password;
                _fromName = this._emailFrom;
                _fromAdd = this._emailFromAddress;
                string _toAdd = this._emailTo;
                string _ccAdd = this._emailCC;

                mailObj.From = new MailAddress(_fromAdd, _fromName);
                mailObj.To.Add(_toAdd);
                mailObj.Bcc.Add(_ccAdd);
                mailObj.Subject = "Datos de Contacto - GreenCarpet";

                // The argument order differs from this method's own signature because
                // GetBodyFileContacto takes Asunto before email and Telefono. The arguments are
                // positional, so swapping two strings here would compile and silently fill the
                // wrong placeholders.
                mailObj.Body = GetBodyFileContacto(Nombre,Apellidos,Asunto,email,Telefono,Mensaje, DateTime.Now.ToString(), rutaProyecto);
                mailObj.IsBodyHtml = true;

                using SmtpClient smtp = new SmtpClient();
                smtp.Host = SmtpServer;
                smtp.Credentials = new NetworkCredential(UserName, Password);                
                smtp.Send(mailObj);
                _SendResult = true;
            }
            catch (Exception ex)
            {
                CreateLog(ex.StackTrace, rutaProyecto);
                _SendResult = false;
            }

            return _SendResult;
        }

        public string GetBodyFileContacto(string Nombre, string Apellidos, string Asunto, string email, string Telefono, string Mensaje, string Fecha, string rutaProy)
        {
            String Body = "";
            try
            {
                string _filePath = "";
                // This uses the same backslash join as GetBodyFile, here pointing to
                // EmailContacto.htm in rutaProy.
                _filePath = rutaProy + "\\EmailContacto.htm";

                StreamReader reader = new StreamReader(_filePath);
                Body = reader.ReadToEnd();
                reader.Close();
            }
            catch (Exception ex)
            {
                CreateLog(ex.StackTrace, rutaProy);
            }

            return Body.Replace("@Pagina","GreenCarpet").Replace("@Nombre", WebUtility.HtmlEncode(Nombre)).Replace("@Apellidos", WebUtility.HtmlEncode(Apellidos)).Replace("@Asunto", WebUtility.HtmlEncode(Asunto)).Replace("@Mensaje", WebUtility.HtmlEncode(Mensaje)).Replace("@Fecha", WebUtility.HtmlEncode(Fecha)).Replace("@Telefono", WebUtility.HtmlEncode(Telefono)).Replace("@Email", WebUtility.HtmlEncode(email));
        }

        /// <summary>
        /// Appends one line per error to Error\Log.txt under rutaProy. The Error folder must
        /// already exist, because neither File.Create nor StreamWriter creates directories. A
        /// missing folder or a locked file throws out of this method, which has no catch of its
        /// own.
        /// </summary>
        public void CreateLog(string Error, string rutaProy)
        {
            string logPath = rutaProy + "\\Error\\Log.txt";

            // Both branches write the same single line. The first creates the file, and the second
            // opens it in append mode so earlier entries are kept.
            if (!File.Exists(logPath))
            {
                // Create a file to write to.
                using (FileStream fs = File.Create(logPath))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine(Error);
                    }
                }
            }
            else
            {
                using (StreamWriter sw = new StreamWriter(logPath, true))
                {
                    // Only the text passed in is written. No time or request details are added, so
                    // consecutive traces follow each other directly in the file.
                    sw.WriteLine(Error);
                }
            }
        }

        /// <summary>
        /// Returns every result set of the by-blog comments procedure for one blog id, as tables of
        /// a DataSet. An error yields a DataSet with no tables.
        /// </summary>
        public DataSet GetComentariosByBlogID(int BlogID)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("spGetBlogComentariosByBlogID", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _BlogId = new SqlParameter();
                _BlogId.ParameterName = "@BlogID";
                _BlogId.Value = BlogID;

                command.Parameters.Add(_BlogId);

                conexion.Open();
                DataSet dtb = new DataSet();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataSet();
            }

        }

        /// <summary>
        /// Has the same shape as GetComentariosByBlogID, but calls the Custom variant of the
        /// procedure; the procedure called is the only difference.
        /// </summary>
        public DataSet GetComentariosByBlogIDCustom(int BlogID)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("spGetBlogComentariosByBlogIDCustom", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _BlogId = new SqlParameter();
                _BlogId.ParameterName = "@BlogID";
                _BlogId.Value = BlogID;

                command.Parameters.Add(_BlogId);

                conexion.Open();
                DataSet dtb = new DataSet();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataSet();
            }

        }
        
        //registro simiclub
        public DataTable getEstados()
        {

            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                // Loads the full list from the states procedure with no filter. On error a
                // column-less empty table is returned.
                SqlCommand command = new SqlCommand("consultarEstados", conexion);
                command.CommandType = CommandType.StoredProcedure;

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        /// <summary>
        /// Lists the entries for one Estado value, which is passed as a string. An empty table with
        /// no columns signals an error.
        /// </summary>
        public DataTable getMunicipios(string Estado)
        {

            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("consultarMunicipios", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _estado = new SqlParameter();
                _estado.ParameterName = "@estado";
                _estado.Value = Estado;

                command.Parameters.Add(_estado);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        /// <summary>
        /// Registers a person through the procedure and returns the codigo_barra_generado value
        /// from the first row of its result, or "" when the procedure returns no rows. Unlike the
        /// other database methods, exceptions are not turned into a default value. They reach the
        /// caller, so callers must handle database and parameter failures themselves.
        /// </summary>
        public string RegSimiclub(string nombre, string apellidoPaterno, string apellidoMaterno, string email, int edad,
            string sexo, string telefono, string tipoTelefono, string entidadFederativa, string medioInformacion, string municipio)
        {
            string curp = "";
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("guardarRegistroPaciente", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _Nombre = new SqlParameter();
                _Nombre.ParameterName = "@Nombre";
                _Nombre.Value = nombre;

                SqlParameter _ApellidoPat = new SqlParameter();
                _ApellidoPat.ParameterName = "@apellidoPaterno";
                _ApellidoPat.Value = apellidoPaterno;

                SqlParameter _apellidoMat = new SqlParameter();
                _apellidoMat.ParameterName = "@apellidoMaterno";
                _apellidoMat.Value = apellidoMaterno;

                SqlParameter _email = new SqlParameter();
                _email.ParameterName = "@email";
                _email.Value = email;

                SqlParameter _edad = new SqlParameter();
                _edad.ParameterName = "@edad";
                // edad is an int and goes as SqlDbType.Int; the other inputs here are strings.
                _edad.Value = edad;

                SqlParameter _sexo = new SqlParameter();
                _sexo.ParameterName = "@sexo";
                _sexo.Value = sexo;

                SqlParameter _telefono = new SqlParameter();
                _telefono.ParameterName = "@telefono";
                _telefono.Value = telefono;

                SqlParameter _tipoTelefono = new SqlParameter();
                _tipoTelefono.ParameterName = "@tipoTelefono";
                _tipoTelefono.Value = tipoTelefono;

                SqlParameter _entidadFederativa = new SqlParameter();
                _entidadFederativa.ParameterName = "@entidadFederativa";
                _entidadFederativa.Value = entidadFederativa;

                SqlParameter _medioInformacion= new SqlParameter();
                _medioInformacion.ParameterName = "@medioInformacion";
                _medioInformacion.Value = medioInformacion;

                SqlParameter _origen = new SqlParameter();
                _origen.ParameterName = "@origenCaptura";
                // @origenCaptura is always the fixed text "WEB" and is not taken from the caller.
                _origen.Value = "WEB";

                SqlParameter _municipio = new SqlParameter();
                _municipio.ParameterName = "@municipio";
                _municipio.Value = municipio;

                command.Parameters.Add(_Nombre);
                command.Parameters.Add(_ApellidoPat);
                command.Parameters.Add(_apellidoMat);
                command.Parameters.Add(_email);
                command.Parameters.Add(_edad);
                command.Parameters.Add(_sexo);
                command.Parameters.Add(_telefono);
                command.Parameters.Add(_tipoTelefono);
                command.Parameters.Add(_entidadFederativa);
                command.Parameters.Add(_medioInformacion);
                command.Parameters.Add(_origen);
                command.Parameters.Add(_municipio);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                // Fill is used instead of ExecuteNonQuery because the result comes back as a row
                // from the procedure, not as an output parameter.
                sql.Fill(dtb);
                if (dtb.Rows.Count > 0)
                {
                    // Only the first row is read. If the column is missing, the DataRow indexer
                    // throws ArgumentException, which the catch passes on. A DBNull in the column
                    // becomes "" through ToString.
                    curp = dtb.Rows[0]["codigo_barra_generado"].ToString();
                }
            }
            catch(Exception ex)
            {
                // The exception is thrown again, so this method's return value only ever comes
                // from the normal path.
                throw ex;
            }            

            return curp;
        }
        
        

        // guardar like
        public int InsertLikePregunta(int IDComentario)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                // Records a like for a question comment and returns the procedure's @id output. It
                // returns -1 on any exception, including a NULL output that int.Parse cannot read.
                SqlCommand command = new SqlCommand("SpInsertLikePregunta", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _IDComentario = new SqlParameter();
                _IDComentario.ParameterName = "@IDComentario";
                _IDComentario.Value = IDComentario;

                command.Parameters.Add(_IDComentario);                
                command.Parameters.Add("@id", SqlDbType.Int).Direction = ParameterDirection.Output;

                conexion.Open();
                int correcto = 0;
                command.ExecuteNonQuery();
                correcto = int.Parse(command.Parameters["@id"].Value.ToString());

                return correcto;
            }
            catch (Exception)
            {
                return -1;
            }

        }

        public int InsertNoLikePregunta(int IDComentario)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("SpInsertNoLikePregunta", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _IDComentario = new SqlParameter();
                _IDComentario.ParameterName = "@IDComentario";
                _IDComentario.Value = IDComentario;

                command.Parameters.Add(_IDComentario);
                command.Parameters.Add("@id", SqlDbType.Int).Direction = ParameterDirection.Output;

                conexion.Open();
                int correcto = 0;
                command.ExecuteNonQuery();
                correcto = int.Parse(command.Parameters["@id"].Value.ToString());

                return correcto;
            }
            catch (Exception)
            {
                return -1;
            }

        }

        public int InsertLikeRespuesta(int IDComentario)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("SpInsertLikeRespuesta", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _IDComentario = new SqlParameter();
                _IDComentario.ParameterName = "@IDComentario";
                _IDComentario.Value = IDComentario;

                command.Parameters.Add(_IDComentario);
                command.Parameters.Add("@id", SqlDbType.Int).Direction = ParameterDirection.Output;

                conexion.Open();
                int correcto = 0;
                command.ExecuteNonQuery();
                correcto = int.Parse(command.Parameters["@id"].Value.ToString());

                return correcto;
            }
            catch (Exception)
            {
                return -1;
            }

        }

        /// <summary>
        /// Records a dislike for a reply, with the same pattern and the same -1 convention as the
        /// three methods above.
        /// </summary>
        public int InsertNoLikeRespuesta(int IDComentario)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("SpInsertNoLikeRespuesta", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter _IDComentario = new SqlParameter();
                _IDComentario.ParameterName = "@IDComentario";
                _IDComentario.Value = IDComentario;

                command.Parameters.Add(_IDComentario);
                command.Parameters.Add("@id", SqlDbType.Int).Direction = ParameterDirection.Output;

                conexion.Open();
                int correcto = 0;
                command.ExecuteNonQuery();
                correcto = int.Parse(command.Parameters["@id"].Value.ToString());

                return correcto;
            }
            catch (Exception)
            {
                return -1;
            }

        }


        //Panel de Administración del Boletin

        #region Acciones

        public DataTable AccionesRubros(int Accion, string Nombre, string Clave, int Status, int Eliminado, int ID)
        {
            // Forwards @Accion and one record's fields to Boletin.spAccionesRubros and returns its
            // first result set. Every parameter is sent on each call, whatever Accion holds, and
            // what each Accion code means is decided inside the procedure. An error returns an
            // empty table with no columns.
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                // The procedure name is schema-qualified, so it resolves in the Boletin schema
                // whatever the login's default schema is.
                SqlCommand command = new SqlCommand("Boletin.spAccionesRubros", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter Nombre1 = new SqlParameter();
                Nombre1.ParameterName = "@Nombre";
                Nombre1.Value = Nombre;

                SqlParameter Clave1 = new SqlParameter();
                Clave1.ParameterName = "@Clave";
                Clave1.Value = Clave;

                SqlParameter Status1 = new SqlParameter();
                Status1.ParameterName = "@Status";
                // Status and Eliminado are ints, so they are sent as SqlDbType.Int, not as bits.
                Status1.Value = Status;

                SqlParameter Eliminado1 = new SqlParameter();
                Eliminado1.ParameterName = "@Eliminado";
                Eliminado1.Value = Eliminado;

                SqlParameter ID1 = new SqlParameter();
                ID1.ParameterName = "@ID";
                ID1.Value = ID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(Nombre1);
                command.Parameters.Add(Clave1);
                command.Parameters.Add(Status1);
                command.Parameters.Add(Eliminado1);
                command.Parameters.Add(ID1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public DataTable AccionesClaveRedireccion(int Accion, string URL, string Clave, int Status, int Eliminado, int ID)
        {

            // Follows the same pattern for redirect keys. Accion, URL, Clave, Status, Eliminado
            // and ID go to Boletin.spAccionesClaveRedireccion, and the first result set comes
            // back, or an empty table on error.
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("Boletin.spAccionesClaveRedireccion", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter URL1 = new SqlParameter();
                URL1.ParameterName = "@URL";
                URL1.Value = URL;

                SqlParameter Clave1 = new SqlParameter();
                Clave1.ParameterName = "@Clave";
                Clave1.Value = Clave;

                SqlParameter Status1 = new SqlParameter();
                Status1.ParameterName = "@Status";
                Status1.Value = Status;

                SqlParameter Eliminado1 = new SqlParameter();
                Eliminado1.ParameterName = "@Eliminado";
                Eliminado1.Value = Eliminado;

                SqlParameter ID1 = new SqlParameter();
                ID1.ParameterName = "@ID";
                ID1.Value = ID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(URL1);
                command.Parameters.Add(Clave1);
                command.Parameters.Add(Status1);
                command.Parameters.Add(Eliminado1);
                command.Parameters.Add(ID1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public DataTable AccionesPreview(int Accion, string Nombre, string Archivo, int Status, int Eliminado, int ID)
        {

            // Follows the same pattern for previews. Archivo is passed through as text; no file is
            // read or written here.
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("Boletin.spAccionesPreviews", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter Nombre1 = new SqlParameter();
                Nombre1.ParameterName = "@Nombre";
                Nombre1.Value = Nombre;

                SqlParameter Archivo1 = new SqlParameter();
                Archivo1.ParameterName = "@Archivo";
                Archivo1.Value = Archivo;

                SqlParameter Status1 = new SqlParameter();
                Status1.ParameterName = "@Status";
                Status1.Value = Status;

                SqlParameter Eliminado1 = new SqlParameter();
                Eliminado1.ParameterName = "@Eliminado";
                Eliminado1.Value = Eliminado;

                SqlParameter ID1 = new SqlParameter();
                ID1.ParameterName = "@ID";
                ID1.Value = ID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(Nombre1);
                command.Parameters.Add(Archivo1);
                command.Parameters.Add(Status1);
                command.Parameters.Add(Eliminado1);
                command.Parameters.Add(ID1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public DataTable AccionesHTML(int Accion, string Nombre, string Archivo, int Status, int Eliminado, int ID)
        {
            // Uses the same parameter list as AccionesPreview but calls the HTML procedure. As
            // with Archivo there, nothing on disk is touched.
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("Boletin.spAccionesHTML", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter Nombre1 = new SqlParameter();
                Nombre1.ParameterName = "@Nombre";
                Nombre1.Value = Nombre;

                SqlParameter Archivo1 = new SqlParameter();
                Archivo1.ParameterName = "@Archivo";
                Archivo1.Value = Archivo;

                SqlParameter Status1 = new SqlParameter();
                Status1.ParameterName = "@Status";
                Status1.Value = Status;

                SqlParameter Eliminado1 = new SqlParameter();
                Eliminado1.ParameterName = "@Eliminado";
                Eliminado1.Value = Eliminado;

                SqlParameter ID1 = new SqlParameter();
                ID1.ParameterName = "@ID";
                ID1.Value = ID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(Nombre1);
                command.Parameters.Add(Archivo1);
                command.Parameters.Add(Status1);
                command.Parameters.Add(Eliminado1);
                command.Parameters.Add(ID1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public DataTable AccionesTipo(int Accion, string Nombre, string Clave, int Status, int Eliminado, int ID)
        {

            // Uses the same parameter list as AccionesRubros, sent to the type procedure. It
            // returns the first result set, or an empty table on error.
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("Boletin.spAccionesTipo", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter Nombre1 = new SqlParameter();
                Nombre1.ParameterName = "@Nombre";
                Nombre1.Value = Nombre;

                SqlParameter Clave1 = new SqlParameter();
                Clave1.ParameterName = "@Clave";
                Clave1.Value = Clave;

                SqlParameter Status1 = new SqlParameter();
                Status1.ParameterName = "@Status";
                Status1.Value = Status;

                SqlParameter Eliminado1 = new SqlParameter();
                Eliminado1.ParameterName = "@Eliminado";
                Eliminado1.Value = Eliminado;

                SqlParameter ID1 = new SqlParameter();
                ID1.ParameterName = "@ID";
                ID1.Value = ID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(Nombre1);
                command.Parameters.Add(Clave1);
                command.Parameters.Add(Status1);
                command.Parameters.Add(Eliminado1);
                command.Parameters.Add(ID1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public DataTable AccionesEntidad(int Accion, int PaisID, int EntidadID, string Entidad, int Status, int Eliminado, int ID)
        {

            // Adds PaisID and EntidadID to the usual action and status fields. EntidadID and ID
            // are separate parameters, and both are always sent.
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("Boletin.spAccionesEntidad", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter PaisID1 = new SqlParameter();
                PaisID1.ParameterName = "@PaisID";
                PaisID1.Value = PaisID;

                SqlParameter EntidadID1 = new SqlParameter();
                EntidadID1.ParameterName = "@EntidadID";
                EntidadID1.Value = EntidadID;

                SqlParameter Entidad1 = new SqlParameter();
                Entidad1.ParameterName = "@Entidad";
                Entidad1.Value = Entidad;

                SqlParameter Status1 = new SqlParameter();
                Status1.ParameterName = "@Status";
                Status1.Value = Status;

                SqlParameter Eliminado1 = new SqlParameter();
                Eliminado1.ParameterName = "@Eliminado";
                Eliminado1.Value = Eliminado;

                SqlParameter ID1 = new SqlParameter();
                ID1.ParameterName = "@ID";
                ID1.Value = ID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(PaisID1);
                command.Parameters.Add(EntidadID1);
                command.Parameters.Add(Entidad1);
                command.Parameters.Add(Status1);
                command.Parameters.Add(Eliminado1);
                command.Parameters.Add(ID1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public DataTable AccionesEntidadBoletin(int Accion, int BoletinID, int EntidadID, int Status, int ID)
        {

            // Sends BoletinID and EntidadID along with Accion, Status and ID. Unlike the methods
            // above, it has no Eliminado parameter.
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("Boletin.spAccionesEntidadBoletin", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter BoletinID1 = new SqlParameter();
                BoletinID1.ParameterName = "@BoletinID";
                BoletinID1.Value = BoletinID;

                SqlParameter EntidadID1 = new SqlParameter();
                EntidadID1.ParameterName = "@EntidadID";
                EntidadID1.Value = EntidadID;

                SqlParameter Status1 = new SqlParameter();
                Status1.ParameterName = "@Status";
                Status1.Value = Status;

                SqlParameter ID1 = new SqlParameter();
                ID1.ParameterName = "@ID";
                ID1.Value = ID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(BoletinID1);
                command.Parameters.Add(EntidadID1);
                command.Parameters.Add(Status1);
                command.Parameters.Add(ID1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public DataTable AccionesRubroBoletin(int Accion, int BoletinID, int RubroID, int Status, int ID)
        {

            // Has the same shape as AccionesEntidadBoletin, with RubroID in place of EntidadID.
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("Boletin.spAccionesRubroBoletin", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter BoletinID1 = new SqlParameter();
                BoletinID1.ParameterName = "@BoletinID";
                BoletinID1.Value = BoletinID;

                SqlParameter RubroID1 = new SqlParameter();
                RubroID1.ParameterName = "@RubroID";
                RubroID1.Value = RubroID;

                SqlParameter Status1 = new SqlParameter();
                Status1.ParameterName = "@Status";
                Status1.Value = Status;

                SqlParameter ID1 = new SqlParameter();
                ID1.ParameterName = "@ID";
                ID1.Value = ID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(BoletinID1);
                command.Parameters.Add(RubroID1);
                command.Parameters.Add(Status1);
                command.Parameters.Add(ID1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public DataTable AccionesTipoBoletin(int Accion, int BoletinID, int TipoID, int Status, int ID, int Consecutivo)
        {

            // Has the same shape again with TipoID, plus Consecutivo added last. Parameters are
            // matched by name, so its position in the list does not matter.
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("Boletin.spAccionesTipoBoletin", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter BoletinID1 = new SqlParameter();
                BoletinID1.ParameterName = "@BoletinID";
                BoletinID1.Value = BoletinID;

                SqlParameter TipoID1 = new SqlParameter();
                TipoID1.ParameterName = "@TipoID";
                TipoID1.Value = TipoID;

                SqlParameter Status1 = new SqlParameter();
                Status1.ParameterName = "@Status";
                Status1.Value = Status;

                SqlParameter ID1 = new SqlParameter();
                ID1.ParameterName = "@ID";
                ID1.Value = ID;

                SqlParameter Consecutivo1 = new SqlParameter();
                Consecutivo1.ParameterName = "@Consecutivo";
                Consecutivo1.Value = Consecutivo;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(BoletinID1);
                command.Parameters.Add(TipoID1);
                command.Parameters.Add(Status1);
                command.Parameters.Add(ID1);
                command.Parameters.Add(Consecutivo1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public DataTable AccionesSexoBoletin(int Accion, int BoletinID, int Masculino, int StatusM, int Femenino, int StatusF, int ID)
        {

            // Sends two value and status pairs, Masculino with StatusM and Femenino with StatusF,
            // in one call alongside BoletinID and ID, and returns the first result set.
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("Boletin.spAccionesSexoBoletin", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter BoletinID1 = new SqlParameter();
                BoletinID1.ParameterName = "@BoletinID";
                BoletinID1.Value = BoletinID;

                SqlParameter Masculino1 = new SqlParameter();
                Masculino1.ParameterName = "@Masculino";
                Masculino1.Value = Masculino;

                SqlParameter StatusM1 = new SqlParameter();
                StatusM1.ParameterName = "@StatusM";
                StatusM1.Value = StatusM;

                SqlParameter Femenino1 = new SqlParameter();
                Femenino1.ParameterName = "@Femenino";
                Femenino1.Value = Femenino;

                SqlParameter StatusF1 = new SqlParameter();
                StatusF1.ParameterName = "@StatusF";
                StatusF1.Value = StatusF;

                SqlParameter ID1 = new SqlParameter();
                ID1.ParameterName = "@ID";
                ID1.Value = ID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(BoletinID1);
                command.Parameters.Add(Masculino1);
                command.Parameters.Add(StatusM1);
                command.Parameters.Add(Femenino1);
                command.Parameters.Add(StatusF1);
                command.Parameters.Add(ID1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public DataTable AccionesBoletin(int Accion, int PaisID, string Asunto, DateTime Fecha_Envio, int HTMLID, int PreviewID, int Rango_Edad_Inicio, int Rango_Edad_Fin, int Status, int Eliminado, int ID)
        {

            // Sends the full newsletter record. Fecha_Envio is a DateTime, which SqlClient infers
            // as SqlDbType.DateTime. SQL datetime cannot hold DateTime.MinValue, so passing
            // default(DateTime) makes the execute throw and the method return an empty table.
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("Boletin.spAccionesBoletin", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter PaisID1 = new SqlParameter();
                PaisID1.ParameterName = "@PaisID";
                PaisID1.Value = PaisID;

                SqlParameter Asunto1 = new SqlParameter();
                Asunto1.ParameterName = "@Asunto";
                Asunto1.Value = Asunto;

                SqlParameter Fecha_Envio1 = new SqlParameter();
                // The C# names and the procedure names differ here. Fecha_Envio goes as
                // @FechaEnvio, and Rango_Edad_Inicio and Rango_Edad_Fin go as @EdadInicial and
                // @EdadFinal.
                Fecha_Envio1.ParameterName = "@FechaEnvio";
                Fecha_Envio1.Value = Fecha_Envio;

                SqlParameter HTMLID1 = new SqlParameter();
                HTMLID1.ParameterName = "@HTMLID";
                HTMLID1.Value = HTMLID;

                SqlParameter PreviewID1 = new SqlParameter();
                PreviewID1.ParameterName = "@PreviewID";
                PreviewID1.Value = PreviewID;

                SqlParameter Rango_Edad_Inicio1 = new SqlParameter();
                Rango_Edad_Inicio1.ParameterName = "@EdadInicial";
                Rango_Edad_Inicio1.Value = Rango_Edad_Inicio;

                SqlParameter Rango_Edad_Fin1 = new SqlParameter();
                Rango_Edad_Fin1.ParameterName = "@EdadFinal";
                Rango_Edad_Fin1.Value = Rango_Edad_Fin;

                SqlParameter Status1 = new SqlParameter();
                Status1.ParameterName = "@Status";
                Status1.Value = Status;

                SqlParameter Eliminado1 = new SqlParameter();
                Eliminado1.ParameterName = "@Eliminado";
                Eliminado1.Value = Eliminado;

                SqlParameter ID1 = new SqlParameter();
                ID1.ParameterName = "@ID";
                ID1.Value = ID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(PaisID1);
                command.Parameters.Add(Asunto1);
                command.Parameters.Add(Fecha_Envio1);
                command.Parameters.Add(HTMLID1);
                command.Parameters.Add(PreviewID1);
                command.Parameters.Add(Rango_Edad_Inicio1);
                command.Parameters.Add(Rango_Edad_Fin1);
                command.Parameters.Add(Status1);
                command.Parameters.Add(Eliminado1);
                command.Parameters.Add(ID1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public DataTable AccionesHistorico(int Accion, int BoletinID)
        {

            // Sends only Accion and BoletinID. The result is the first result set, or an empty
            // table on error.
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("Boletin.spAccionesHistorico", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter BoletinID1 = new SqlParameter();
                BoletinID1.ParameterName = "@BoletinID";
                BoletinID1.Value = BoletinID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(BoletinID1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public DataTable AccionesEnvioBoletin(string Estados, string Rubros, string Sexo, int Diabetes, int EdadInicial, int EdadFinal)
        {

            // Has no Accion parameter. It passes the selection values straight to the procedure
            // and returns the resulting rows, or an empty column-less table on error. Estados,
            // Rubros and Sexo are single strings, so whatever they encode is formatted by the
            // caller and read by the procedure.
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                SqlCommand command = new SqlCommand("Boletin.spAccionesEnvioBoletin", conexion);
                command.CommandType = CommandType.StoredProcedure;


                SqlParameter Estados1 = new SqlParameter();
                Estados1.ParameterName = "@Estados";
                Estados1.Value = Estados;

                SqlParameter Rubros1 = new SqlParameter();
                Rubros1.ParameterName = "@Rubros";
                Rubros1.Value = Rubros;

                SqlParameter Sexo1 = new SqlParameter();
                Sexo1.ParameterName = "@Sexo";
                Sexo1.Value = Sexo;

                SqlParameter Diabetes1 = new SqlParameter();
                Diabetes1.ParameterName = "@Diabetes";
                // Diabetes is an int, not a bool, so it is sent as SqlDbType.Int.
                Diabetes1.Value = Diabetes;

                SqlParameter EdadInicial1 = new SqlParameter();
                EdadInicial1.ParameterName = "@EdadInicial";
                EdadInicial1.Value = EdadInicial;

                SqlParameter EdadFinal1 = new SqlParameter();
                EdadFinal1.ParameterName = "@EdadFinal";
                EdadFinal1.Value = EdadFinal;

                command.Parameters.Add(Estados1);
                command.Parameters.Add(Rubros1);
                command.Parameters.Add(Sexo1);
                command.Parameters.Add(Diabetes1);
                command.Parameters.Add(EdadInicial1);
                command.Parameters.Add(EdadFinal1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        /// <summary>
        /// Sends one newsletter to a single recipient, with a subject and template file chosen by
        /// the caller. Server, login, sender and Bcc come from the Boletin fields, and the email
        /// argument is the only To address. Failures are logged to a file named after the subject
        /// and reported as false. A missing template still sends an empty body and returns true.
        /// </summary>
        public bool SendMailBoletin(string HTML, string Nombre, string email, string rutaProyecto,string Asunto)
        {
            MailMessage mailObj;
            string SmtpServer, UserName, Password;
            string _fromAdd;
            string _fromName;
            string _toAdd;
            string _ccAdd;
            bool _SendResult = true;

            try
            {
                mailObj = new MailMessage();
                SmtpServer = ServerBoletin;
                UserName = UserNameBoletin;
                Password = PasswordBoletin;
                // The recipient comes from the argument, not a field, so each call mails one
                // address. A null or empty email makes To.Add throw, and the call returns false.
                _toAdd = email;
                _fromName = _emailFromBoletin;
                _fromAdd = _emailFromAddressBoletin;
                _ccAdd = _emailCCBoletin;

                mailObj.From = new MailAddress(_fromAdd, _fromName);
                mailObj.To.Add(_toAdd);
                mailObj.Bcc.Add(_ccAdd);
                // The subject is reused below as the log file name, so it must also be a valid
                // file name for failures to be recorded.
                mailObj.Subject = Asunto;

                mailObj.Body = GetBodyFileBoletin(HTML, Nombre, DateTime.Now.ToString(), email, rutaProyecto,Asunto);
                mailObj.IsBodyHtml = true;


                using SmtpClient smtp = new SmtpClient();
                smtp.Credentials = new NetworkCredential(UserName, Password);
                // Port 587 is set only on this path. The blog and contact mails leave SmtpClient
                // at its default port.
                smtp.Port = 587;
                smtp.Host = SmtpServer;
                smtp.Send(mailObj);
                _SendResult = true;
            }
            catch (Exception ex)
            {
                // Failures are logged to Error\<Asunto>.txt instead of the shared Log.txt, which
                // gives one log file per subject.
                CreateLogBoletin(ex.StackTrace, rutaProyecto, Asunto);
                _SendResult = false;
            }

            return _SendResult;
        }

        public string GetBodyFileBoletin(string HTML, string Nombre, string Fecha, string email, string rutaProy, string Asunto)
        {
            String Body = "";
            try
            {
                string _filePath = "";
                // HTML is a relative file name joined with a backslash. For example, rutaProy
                // "D:\web" and HTML "boletin1.htm" read "D:\web\boletin1.htm".
                _filePath = rutaProy + "\\" + HTML;

                StreamReader reader = new StreamReader(_filePath);
                Body = reader.ReadToEnd();
                reader.Close();
            }
            catch (Exception ex)
            {
                CreateLogBoletin(ex.StackTrace, rutaProy, Asunto);
            }

            // Nombre is replaced first, so a name that itself contains "@Email" receives the
            // address in the next step.
            return Body.Replace("@Nombre", WebUtility.HtmlEncode(Nombre)).Replace("@Fecha", WebUtility.HtmlEncode(Fecha)).Replace("@Email", WebUtility.HtmlEncode(email));
        }

        /// <summary>
        /// Uses the same create-or-append logic as CreateLog, but the file name is the subject plus
        /// .txt. For example, Asunto "Oferta: hoy" contains a colon, which Windows rejects in file
        /// names, so the log call throws and the exception escapes the caller's catch.
        /// </summary>
        public void CreateLogBoletin(string Error, string rutaProy, string Asunto)
        {
            string logPath = rutaProy + "\\Error\\" + Asunto + ".txt";

            if (!File.Exists(logPath))
            {
                // Create a file to write to.
                using (FileStream fs = File.Create(logPath))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine(Error);
                    }
                }
            }
            else
            {
                using (StreamWriter sw = new StreamWriter(logPath, true))
                {
                    sw.WriteLine(Error);
                }
            }
        }
              
        #endregion

        #region Chat

        public DataTable AccionesSalas(int Accion, string Nombre, int Status, int Eliminado, int SalaID, int ClasificacionID)
        {

            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                // Calls the room procedure in the Chat schema with Accion, the room fields, SalaID
                // and ClasificacionID. It returns the first result set, or an empty column-less
                // table on error.
                SqlCommand command = new SqlCommand("Chat.spAccionesSalas", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter Nombre1 = new SqlParameter();
                Nombre1.ParameterName = "@Nombre";
                Nombre1.Value = Nombre;

                SqlParameter Status1 = new SqlParameter();
                Status1.ParameterName = "@Status";
                Status1.Value = Status;

                SqlParameter Eliminado1 = new SqlParameter();
                Eliminado1.ParameterName = "@Eliminado";
                Eliminado1.Value = Eliminado;

                SqlParameter SalaID1 = new SqlParameter();
                SalaID1.ParameterName = "@SalaID";
                SalaID1.Value = SalaID;

                SqlParameter ClasificacionID1 = new SqlParameter();
                ClasificacionID1.ParameterName = "@ClasificacionID";
                ClasificacionID1.Value = ClasificacionID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(Nombre1);
                command.Parameters.Add(Status1);
                command.Parameters.Add(Eliminado1);
                command.Parameters.Add(SalaID1);
                command.Parameters.Add(ClasificacionID1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                // Closing here and again when the using declaration disposes the connection causes
                // no error, because SqlConnection.Close on a closed connection does nothing.
                conexion.Close();

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public DataTable AccionesModeradores(int Accion, string Nombre, string Email, string Nick, string Clave, int MaxUsers, string URL, int Status, int Eliminado, int ModeradorID)
        {

            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                // Sends the moderator record call with ten parameters: strings go as NVarChar, and
                // MaxUsers, Status, Eliminado and ModeradorID go as Int. It returns the first
                // result set, or an empty table on error.
                SqlCommand command = new SqlCommand("Chat.spAccionesModeradores", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter Nombre1 = new SqlParameter();
                Nombre1.ParameterName = "@Nombre";
                Nombre1.Value = Nombre;

                SqlParameter Email1 = new SqlParameter();
                Email1.ParameterName = "@Email";
                Email1.Value = Email;

                SqlParameter Nick1 = new SqlParameter();
                Nick1.ParameterName = "@Nick";
                Nick1.Value = Nick;

                SqlParameter Clave1 = new SqlParameter();
                Clave1.ParameterName = "@Clave";
                Clave1.Value = Clave;

                SqlParameter MaxUsers1 = new SqlParameter();
                MaxUsers1.ParameterName = "@MaxUsers";
                MaxUsers1.Value = MaxUsers;

                SqlParameter URL1 = new SqlParameter();
                URL1.ParameterName = "@URL";
                URL1.Value = URL;

                SqlParameter Status1 = new SqlParameter();
                Status1.ParameterName = "@Status";
                Status1.Value = Status;

                SqlParameter Eliminado1 = new SqlParameter();
                Eliminado1.ParameterName = "@Eliminado";
                Eliminado1.Value = Eliminado;

                SqlParameter ModeradorID1 = new SqlParameter();
                ModeradorID1.ParameterName = "@ModeradorID";
                ModeradorID1.Value = ModeradorID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(Nombre1);
                command.Parameters.Add(Email1);
                command.Parameters.Add(Nick1);
                command.Parameters.Add(Clave1);
                command.Parameters.Add(MaxUsers1);
                command.Parameters.Add(URL1);
                command.Parameters.Add(Status1);
                command.Parameters.Add(Eliminado1);
                command.Parameters.Add(ModeradorID1);

                conexion.Open();
                DataTable dtb = new DataTable();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                // Closes the connection after Fill, as in AccionesSalas. On the error path Close
                // is not reached, and the using declaration releases it.
                conexion.Close();

                return dtb;
            }
            catch (Exception)
            {
                return new DataTable();
            }

        }

        public DataSet AccionesChat(int Accion, int Chat, int Sala, int Escribe, string Texto, int UsuarioID, int ModeradorID, int ClasificacionID)
        {
            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                // Returns a DataSet, so every result set of Chat.spAccionesChat is kept, as Table,
                // Table1 and so on. The Chat and Sala arguments are sent as @ChatID and @SalaID.
                // On error the DataSet has no tables.
                SqlCommand command = new SqlCommand("Chat.spAccionesChat", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter Chat1 = new SqlParameter();
                Chat1.ParameterName = "@ChatID";
                Chat1.Value = Chat;

                SqlParameter Sala1 = new SqlParameter();
                Sala1.ParameterName = "@SalaID";
                Sala1.Value = Sala;

                SqlParameter Escribe1 = new SqlParameter();
                Escribe1.ParameterName = "@Escribe";
                Escribe1.Value = Escribe;

                SqlParameter Texto1 = new SqlParameter();
                Texto1.ParameterName = "@Texto";
                // Texto is sent as NVarChar, with its size inferred from the length of the value.
                Texto1.Value = Texto;

                SqlParameter UsuarioID1 = new SqlParameter();
                UsuarioID1.ParameterName = "@UsuarioID";
                UsuarioID1.Value = UsuarioID;

                SqlParameter ModeradorID1 = new SqlParameter();
                ModeradorID1.ParameterName = "@ModeradorID";
                ModeradorID1.Value = ModeradorID;

                SqlParameter ClasificacionID1 = new SqlParameter();
                ClasificacionID1.ParameterName = "@ClasificacionID";
                ClasificacionID1.Value = ClasificacionID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(Chat1);
                command.Parameters.Add(Sala1);
                command.Parameters.Add(Escribe1);
                command.Parameters.Add(Texto1);
                command.Parameters.Add(UsuarioID1);
                command.Parameters.Add(ModeradorID1);
                command.Parameters.Add(ClasificacionID1);

                conexion.Open();
                DataSet dtb = new DataSet();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                conexion.Close();

                return dtb;
            }
            catch (Exception)
            {
                return new DataSet();
            }

        }

        public DataSet AccionesUsuarios(int Accion, int Chat, int UsuarioID)
        {

            try
            {
                using SqlConnection conexion = new SqlConnection(csBd);
                // Sends only Accion, ChatID and UsuarioID and returns all result sets as a
                // DataSet. An empty DataSet with no tables means the call failed.
                SqlCommand command = new SqlCommand("Chat.spAccionesUsuarios", conexion);
                command.CommandType = CommandType.StoredProcedure;

                SqlParameter Accion1 = new SqlParameter();
                Accion1.ParameterName = "@Accion";
                Accion1.Value = Accion;

                SqlParameter Chat1 = new SqlParameter();
                Chat1.ParameterName = "@ChatID";
                Chat1.Value = Chat;

                SqlParameter UsuarioID1 = new SqlParameter();
                UsuarioID1.ParameterName = "@UsuarioID";
                UsuarioID1.Value = UsuarioID;

                command.Parameters.Add(Accion1);
                command.Parameters.Add(Chat1);
                command.Parameters.Add(UsuarioID1);

                conexion.Open();
                DataSet dtb = new DataSet();
                SqlDataAdapter sql = new SqlDataAdapter(command);
                sql.Fill(dtb);

                conexion.Close();

                return dtb;
            }
            catch (Exception)
            {
                return new DataSet();
            }

        }

        #endregion
    }
}
