/*
 * Stores and queries rows of the Scores table. Single rows are read by idusuario or by
 * identificador, inserts return the generated identity, updates and deletes report whether any row
 * was affected, and several helpers test for or look up rows by idusuario and nroJuego. The class
 * has no fields: each method builds its own command and connection, so calls can come in any
 * order. Every method that queries directly shares the same failure path: it writes the
 * SqlException message to the Windows event log, registering the event source first if it is
 * missing, and then shows that message in a modal message box. PairExists is the only method that
 * delegates, reusing the -1 result of FindPairId.
 */
using System;
using System.Data;         // PARA CONSULTAR DATOS EN DataSet
using System.Data.SqlClient;    // PARA CONSULTAR DATOS EN SQL SERVER

using System.Diagnostics;  // PARA ESCRIIBIR EN EL EVENTVIEWER
using System.Security;

using System.Windows.Forms;

    /// <summary>
    /// Data access for the Scores table. Every method opens its own connection from
    /// AppConfig.ConnectionString and closes it before returning. SqlException is caught, logged to the
    /// event log, shown in a message box, and turned into a false, -1 or empty result, so callers
    /// cannot tell a failure apart from "no row".
    /// </summary>
    public sealed class RecordRepository2
    {

        /// <summary>
        /// Reads the first Scores row for a user into the ref arguments. They are left untouched
        /// when no row matches or when a SqlException is caught.
        /// </summary>
        public static bool ReadRecord(int idUsuario, ref int identificador, ref DateTime fecha, ref int puntaje,
            ref byte nivel, ref DateTime tiempo, ref float movimientos, ref int nroJuego)
        {

            bool devolver = false;

            using (SqlConnection con = new SqlConnection(AppConfig.ConnectionString))
            using (SqlCommand comando = new SqlCommand(
                       @"SELECT identificador,fecha,puntaje,nivel,tiempo,
                                movimientos,nroJuego 
                                  FROM Scores WHERE idusuario =@idUsuario"
                        , con))
            {
                comando.Parameters.AddWithValue("@idUsuario", idUsuario);

                try
                {
                    con.Open();

                    SqlDataReader dr = comando.ExecuteReader();

                    // If several rows carry this idusuario, only the first one read is used.
                    // Without ORDER BY, the server picks which row comes first.
                    bool tieneFilas = dr.Read();

                    if (tieneFilas)
                    {
                        devolver = true;

                        // The casts require non-null values of exactly these types, so nivel must
                        // be byte and fecha and tiempo must be DateTime. movimientos goes through
                        // Convert.ToSingle and may be any numeric type.
                        identificador = (int)dr["identificador"];
                        fecha = (DateTime)dr["fecha"];
                        puntaje = (int)dr["puntaje"];
                        nivel = (byte)dr["nivel"];
                        tiempo = (DateTime)dr["tiempo"];
                        movimientos = Convert.ToSingle(dr["movimientos"]);
                        nroJuego = (int)dr["nroJuego"];

                    }
                    else
                    {
                        devolver = false;
                    }



                }
                catch (SqlException error)
                {

                    try
                    {
                        // The source must be registered before WriteEntry can use it. Checking
                        // first means creation is attempted only while the source is missing; once
                        // it exists, later errors skip straight to writing.
                        bool existeFuenteEventos = EventLog.SourceExists(AppConfig.EventSourceName);

                        if (!existeFuenteEventos)
                        {
                            // Registering the source also binds it to the named log, so every
                            // later entry from this source lands in that log.
                            EventLog.CreateEventSource(AppConfig.EventSourceName, "NERR  LOG");
                        }

                        // The entry carries only the exception message, so the stack trace and
                        // error number are not kept. The message box below shows that same text.
                        EventLog.WriteEntry(AppConfig.EventSourceName, error.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }


                    // MessageBox.Show is modal, so the method returns only after the user closes
                    // the dialog, whether or not the event log write succeeded.
                    MessageBox.Show("ERROR:" + error.Message, "NERR",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                    devolver = false;
                }



            }




            return devolver;


        }


        /// <summary>
        /// Same as ReadRecord, but finds the row by its identificador and hands back its idusuario.
        /// </summary>
        public static bool ReadRecordById(int identificador, ref int idUsuario, ref DateTime fecha, ref int puntaje,
            ref byte nivel, ref DateTime tiempo, ref float movimientos, ref int nroJuego)
        {

            bool devolver = false;

            using (SqlConnection con = new SqlConnection(AppConfig.ConnectionString))
            using (SqlCommand comando = new SqlCommand(
                       @"SELECT idusuario,fecha,puntaje,nivel,tiempo,
                                movimientos,nroJuego 
                                  FROM Scores WHERE identificador =@identificador"
                        , con))
            {
                comando.Parameters.AddWithValue("@identificador", identificador);

                try
                {
                    con.Open();

                    using (SqlDataReader dr = comando.ExecuteReader())
                    {
                        // The result of Read doubles as the return value: it is true only when a
                        // row with this identificador exists.
                        devolver = dr.Read();

                        if (devolver)
                        {
                            idUsuario = (int)dr["idusuario"];
                            fecha = (DateTime)dr["fecha"];
                            puntaje = (int)dr["puntaje"];
                            nivel = (byte)dr["nivel"];
                            tiempo = (DateTime)dr["tiempo"];
                            movimientos = Convert.ToSingle(dr["movimientos"]);
                            nroJuego = (int)dr["nroJuego"];
                        }
                    }
                }
                catch (SqlException error)
                {
                    try
                    {
                        bool existeFuenteEventos = EventLog.SourceExists(AppConfig.EventSourceName);

                        if (!existeFuenteEventos)
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, "NERR  LOG");
                        }

                        EventLog.WriteEntry(AppConfig.EventSourceName, error.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }

                    MessageBox.Show("ERROR:" + error.Message, "NERR",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                    devolver = false;
                }
            }

            return devolver;
        }


		public static DataTable LoadAllRecords(){

			DataTable tabla = new DataTable();
			using (SqlConnection con = new SqlConnection(AppConfig.ConnectionString))
			using(SqlCommand comando = new SqlCommand("SELECT * FROM Scores" ,con)){

				try{
					con.Open();

					SqlDataReader dr = comando.ExecuteReader();

					// When no rows come back, Load is skipped, so the returned table has no
					// columns at all. After a SqlException the same empty table is returned, never
					// null.
					bool filas = dr.HasRows;
					if (filas){
						tabla.Load(dr);
					}

                    dr.Close();
                
				}catch(SqlException error){

                    try
                    {
                        bool existeFuenteEventos = EventLog.SourceExists(AppConfig.EventSourceName);

                        if(!existeFuenteEventos){
                            EventLog.CreateEventSource(AppConfig.EventSourceName,"NERR  LOG");
                        }

                        EventLog.WriteEntry(AppConfig.EventSourceName,error.Message,EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }


                    MessageBox.Show("ERROR:"+error.Message,"NERR",
                        MessageBoxButtons.OK,MessageBoxIcon.Error);
				}



			}
			
			return tabla;
		}




        /// <summary>
        /// Inserts one score row and returns its new identificador, or -1 when the insert fails or
        /// the identity cannot be read.
        /// </summary>
        public static int InsertRecord(
            int idUsuario,
            DateTime fecha,
            int puntaje,
            byte nivel,
            DateTime tiempo,
            float movimientos,
            int nroJuego   
            ){

            int identificador = -1;
            SqlConnection con = new SqlConnection(AppConfig.ConnectionString);

            // Running SELECT SCOPE_IDENTITY() in the same batch returns the identity created by
            // this INSERT, not one produced in another session.
            SqlCommand comando = new SqlCommand(
                @"INSERT INTO Scores (idusuario,fecha,puntaje,nivel,tiempo,movimientos,nrojuego)
                                VALUES (@idUsuario,@fecha,@puntaje,@nivel,@tiempo,@movimientos,@nrojuego);SELECT SCOPE_IDENTITY()"
                ,con);

            comando.Parameters.AddWithValue("@idUsuario", idUsuario);
            comando.Parameters.AddWithValue("@fecha", fecha);
            comando.Parameters.AddWithValue("@puntaje", puntaje);
            comando.Parameters.AddWithValue("@nivel", nivel);
            comando.Parameters.AddWithValue("@tiempo", tiempo);
            comando.Parameters.AddWithValue("@movimientos", movimientos);
            comando.Parameters.AddWithValue("@nrojuego", nroJuego);

            object valor;
            try
            {
                con.Open();

                // ExecuteScalar reads the first column of the first row returned. The INSERT
                // itself returns no rows, so that value is the SCOPE_IDENTITY() result.
                valor = comando.ExecuteScalar();

                int valorParse = 0;
                // SCOPE_IDENTITY() yields a decimal, for example 57, whose text "57" parses to 57.
                // DBNull text is empty and values above int.MaxValue fail the parse; both keep -1.
                bool correcto = valor != null && int.TryParse(valor.ToString(), out valorParse);

                if (correcto)
                {
                    identificador= valorParse;
                          
                }

            }
            catch (SqlException error)
            {
                try
                {
                    bool existeFuenteEventos = EventLog.SourceExists(AppConfig.EventSourceName);

                    if (!existeFuenteEventos)
                    {
                        EventLog.CreateEventSource(AppConfig.EventSourceName, "NERR  LOG");
                    }

                    EventLog.WriteEntry(AppConfig.EventSourceName, error.Message, EventLogEntryType.Error);
                }
                catch (SecurityException)
                {
                    // Without administrative rights there is no event log entry; the error is still shown.
                }
              

                MessageBox.Show("ERROR:" + error.Message, "NERR",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

            }
            finally
            {
                // Disposal happens in finally, so the connection is released on success, on a
                // caught SqlException and on any other exception.
                comando.Dispose();
                con.Dispose();
            }



            return identificador;

        }//Guardar Scores


        /// <summary>
        /// Rewrites every column of the row chosen by identificador, including idusuario, so an
        /// update can move a row to another user.
        /// </summary>
        public static bool UpdateRecord(
            int identificador,
            int idusuario,
            DateTime fecha,
            int puntaje,
            byte nivel,
            DateTime tiempo,
            float movimientos,
            int nroJuego)
        {

            bool correcto = false;
            SqlConnection con = new SqlConnection(AppConfig.ConnectionString);

            SqlCommand comando = new SqlCommand(
                @"UPDATE Scores SET 
                            idusuario=@idUsuario,fecha=@fecha,puntaje=@puntaje,nivel=@nivel,
                            tiempo=@tiempo,movimientos=@movimientos,nrojuego=@nrojuego
                           WHERE identificador=@identificador"
                    , con);

            comando.Parameters.AddWithValue("@identificador", identificador);
            comando.Parameters.AddWithValue("@idUsuario", idusuario);
            comando.Parameters.AddWithValue("@fecha", fecha);
            comando.Parameters.AddWithValue("@puntaje", puntaje);
            comando.Parameters.AddWithValue("@nivel", nivel);
            comando.Parameters.AddWithValue("@tiempo", tiempo);
            comando.Parameters.AddWithValue("@movimientos", movimientos);
            comando.Parameters.AddWithValue("@nrojuego", nroJuego);


            int nroFilas = 0;

            try
            {
                con.Open();

                // ExecuteNonQuery returns the number of rows the UPDATE touched, which is 0 when
                // no row has this identificador.
                nroFilas = comando.ExecuteNonQuery();

            }
            catch (SqlException error)
            {
                try
                {
                    bool existeFuenteEventos = EventLog.SourceExists(AppConfig.EventSourceName);

                    if (!existeFuenteEventos)
                    {
                        EventLog.CreateEventSource(AppConfig.EventSourceName, "NERR  LOG");
                    }

                    EventLog.WriteEntry(AppConfig.EventSourceName, error.Message, EventLogEntryType.Error);
                }
                catch (SecurityException)
                {
                    // Without administrative rights there is no event log entry; the error is still shown.
                }

               

                MessageBox.Show("ERROR:" + error.Message, "NERR",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                // This false is overwritten below, but nroFilas is still 0 at that point, so the
                // final result stays false.
                correcto = false;

            }
            finally
            {
                comando.Dispose();
                con.Dispose();
            }

            // True when at least one row changed. An unknown identificador gives 0 and therefore
            // false, the same result as a failure.
            correcto = nroFilas > 0;

           return correcto;

        }//Actualizar Scores


        /// <summary>
        /// Deletes every Scores row of a user, not a single record. For example, a user with three
        /// rows gives nroFilas 3 and true, while a user with none gives false.
        /// </summary>
        public static bool DeleteRecord(int idUsuario){

            int nroFilas = 0;
            SqlConnection con = new SqlConnection(AppConfig.ConnectionString);

            SqlCommand comando = new SqlCommand(
                        @"DELETE FROM Scores WHERE idUsuario = @idUsuario"
                        ,con);

            comando.Parameters.AddWithValue("@idUsuario", idUsuario);
            try
            {
                con.Open();

                nroFilas = comando.ExecuteNonQuery();

            }
            catch (SqlException error)
            {
                try
                {
                    bool existeFuenteEventos = EventLog.SourceExists(AppConfig.EventSourceName);

                    if (!existeFuenteEventos)
                    {
                        EventLog.CreateEventSource(AppConfig.EventSourceName, "NERR  LOG");
                    }

                    EventLog.WriteEntry(AppConfig.EventSourceName, error.Message, EventLogEntryType.Error);
                }
                catch (SecurityException)
                {
                    // Without administrative rights there is no event log entry; the error is still shown.
                }



                MessageBox.Show("ERROR:" + error.Message, "NERR",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                comando.Dispose();
                con.Dispose();
            }

			return (nroFilas > 0);

        }

        /// <summary>
        /// Reports whether the user has any Scores row at all, whatever its nroJuego.
        /// </summary>
        public static bool RecordExists(int idUsuario)
        {
            bool existe = false;

            using (SqlConnection con = new SqlConnection(AppConfig.ConnectionString))
            using (SqlCommand comando = new SqlCommand(
                        @"SELECT identificador 
                                  FROM Scores WHERE idusuario =@idUsuario"
                        , con))
            {
                comando.Parameters.AddWithValue("@idUsuario", idUsuario);


                try
                {
                    con.Open();

                    using (SqlDataReader dr = comando.ExecuteReader())
                    {
                        // HasRows answers the question without calling Read.
                        existe = dr.HasRows;
                    }
                }
                catch (SqlException error)
                {

                    try
                    {
                        bool existeFuenteEventos = EventLog.SourceExists(AppConfig.EventSourceName);

                        if (!existeFuenteEventos)
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, "NERR  LOG");
                        }

                        EventLog.WriteEntry(AppConfig.EventSourceName, error.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }


                    MessageBox.Show("ERROR:" + error.Message, "NERR",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);


                    existe = false;
                }



            }


            return existe;

        }//ExisteScorePorUsuario


        /// <summary>
        /// Returns the identificador of the row matching both idUsuario and nroJuego, or -1 when
        /// none matches or the query fails.
        /// </summary>
        public static int FindPairId(int idUsuario, int nroJuego)
        {
            // Stays -1 unless a matching row's identificador parses as an int.
            int identificador_long = -1;

            using (SqlConnection con = new SqlConnection(AppConfig.ConnectionString))
            using (SqlCommand comando = new SqlCommand(
                    @"SELECT identificador 
                        FROM Scores 
                           WHERE idUsuario=@idUsuario and nroJuego=@nroJuego"
                    , con))
            {
                comando.Parameters.AddWithValue("@idUsuario", idUsuario);
                comando.Parameters.AddWithValue("@nroJuego", nroJuego);

                object valor;

                try
                {
                    con.Open();

                    // ExecuteScalar takes the first column of the first row and returns null when
                    // there is no row, which keeps -1. If several rows match, the first one
                    // returned wins.
                    valor = comando.ExecuteScalar();

                    int valorParse = 0;
                    bool tieneFilas = valor != null && int.TryParse(valor.ToString(), out valorParse);

                    if (tieneFilas)
                    {

                        identificador_long = valorParse;


                    }

                }
                catch (SqlException error)
                {
                    try
                    {
                        bool existeFuenteEventos = EventLog.SourceExists(AppConfig.EventSourceName);

                        if (!existeFuenteEventos)
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, "NERR  LOG");
                        }

                        EventLog.WriteEntry(AppConfig.EventSourceName, error.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }


                    MessageBox.Show("ERROR:" + error.Message, "NERR",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            return identificador_long;
        }


        /// <summary>
        /// Relies on -1 as the "not found" value of FindPairId, so a query error also reads as
        /// false, after the error has already been shown to the user.
        /// </summary>
        public static bool PairExists(int idUsuario,int nroJuego){

            return FindPairId(idUsuario, nroJuego) != -1;
        }//NroJuegoTerminado



        /// <summary>
        /// Returns the highest puntaje stored for this idUsuario and nroJuego. For example, rows
        /// with puntaje 120 and 340 give 340. COALESCE turns the NULL that MAX returns for no
        /// matching rows into 0, so no match gives 0, and -1 appears only after a caught error or a
        /// failed parse.
        /// </summary>
        public static int LookupId(int idUsuario, int nroJuego, int identificador)
        {
            int identificador_int = -1;
                
            using (SqlConnection con = new SqlConnection(AppConfig.ConnectionString))
            using (SqlCommand comando = new SqlCommand(
                    @"SELECT COALESCE(MAX(puntaje),0) AS puntaje
                        FROM Scores 
                           WHERE idUsuario=@idUsuario and nroJuego=@nroJuego"
                    , con))
            {
                comando.Parameters.AddWithValue("@idUsuario", idUsuario);
                comando.Parameters.AddWithValue("@nroJuego", nroJuego);
                comando.Parameters.AddWithValue("@identificador", identificador);

                object valor;
                try
                {
                    con.Open();

                    valor = comando.ExecuteScalar();
                              
                    int valorParse = 0;
                    // An aggregate without GROUP BY always yields exactly one row, so on success
                    // valor is not null and its text, such as "340", parses directly.
                    bool correcto = valor != null && int.TryParse(valor.ToString(), out valorParse);

                    if (correcto)
                    {
                        identificador_int = valorParse;

                    }
                   


                }
                catch (SqlException error)
                {
                    try
                    {
                        bool existeFuenteEventos = EventLog.SourceExists(AppConfig.EventSourceName);

                        if (!existeFuenteEventos)
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, "NERR  LOG");
                        }

                        EventLog.WriteEntry(AppConfig.EventSourceName, error.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }


                    MessageBox.Show("ERROR:" + error.Message, "NERR",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    // Closing in finally ends the connection on both the success and error paths,
                    // before the using statement disposes it.
                    con.Close();
                }
            }

            return identificador_int;
        }


        /// <summary>
        /// Inserts a row holding only idusuario, valor and tiempo. The other Scores columns receive
        /// whatever the table supplies for columns left out of an INSERT.
        /// </summary>
        public static bool InsertTimestamped(int idUsuario, short valor)
        {
            int nroFilas = 0;

            using (SqlConnection con = new SqlConnection(AppConfig.ConnectionString))
            using (SqlCommand comando = new SqlCommand(
                        @"INSERT INTO Scores (idusuario,valor,tiempo)
                                VALUES (@idUsuario,@valor,@tiempo)"
                        , con))
            {
                comando.Parameters.AddWithValue("@idUsuario", idUsuario);
                comando.Parameters.AddWithValue("@valor", valor);
                // DateTime.Now is the local clock of the machine running this code, not the
                // database server's time.
                comando.Parameters.AddWithValue("@tiempo", DateTime.Now);

                try
                {
                    con.Open();

                    nroFilas = comando.ExecuteNonQuery();

                }
                catch (SqlException error)
                {
                    try
                    {
                        bool existeFuenteEventos = EventLog.SourceExists(AppConfig.EventSourceName);

                        if (!existeFuenteEventos)
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, "NERR  LOG");
                        }

                        EventLog.WriteEntry(AppConfig.EventSourceName, error.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }


                    MessageBox.Show("ERROR:" + error.Message, "NERR",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // True when the insert added a row. A caught SqlException leaves nroFilas at 0 and
            // gives false.
            return (nroFilas > 0);
        }



    }
