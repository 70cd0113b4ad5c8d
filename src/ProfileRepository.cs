/*
 * Reads and writes rows of the Usuario table through SqlClient. Each method opens and closes its
 * own connection from AppConfig.ConnectionString, so no state is shared between calls and they can
 * be called in any order. Reads hand results back through ref parameters plus a bool, inserts
 * return the new identity or -1, and updates return whether any row changed. A SqlException is
 * written to the console and turned into false, -1 or an empty table, so callers see a failure the
 * same way as a missing row. Other exceptions, such as a failed cast, are not caught here and
 * reach the caller.
 */
using System;
using System.Data;         // PARA CONSULTAR DATOS EN DataSet
using System.Data.SqlClient;    // PARA CONSULTAR DATOS EN SQL SERVER

    public sealed class ProfileRepository
    {
        /// <summary>
        /// Looks up one user by identificador. The ref arguments change only when a row is found,
        /// so on false they keep whatever values the caller passed in.
        /// </summary>
        public static bool ReadProfile(int identificador, ref string nombreUsuario, ref string apellidoUsuario,
               ref byte sexo, ref byte edad, ref float porcentaje)
        {
            bool devolver = false;

            using (SqlConnection con = new SqlConnection(AppConfig.ConnectionString))
            using (SqlCommand comando = new SqlCommand(
                       @"SELECT nombreusuario,apellidousuario,sexo,edad,nroplantaspordefecto 
                                  FROM Usuario WHERE identificador =@identificador"
                        , con))
            {
                comando.Parameters.AddWithValue("@identificador", identificador);

                try
                {
                    con.Open();

                    using (SqlDataReader dr = comando.ExecuteReader())
                    {

                        bool tieneFilas = dr.Read();

                        if (tieneFilas)
                        {
                            devolver = true;

                            // The direct casts need each column to hold a non-null value of
                            // exactly that .NET type, so sexo and edad must arrive as byte.
                            // Convert.ToSingle instead accepts any numeric column type for
                            // nroplantaspordefecto.
                            nombreUsuario = (string)dr["nombreusuario"];
                            apellidoUsuario = (string)dr["apellidousuario"];
                            sexo = (byte)dr["sexo"];
                            edad = (byte)dr["edad"];
                            porcentaje = Convert.ToSingle(dr["nroplantaspordefecto"]);
                        }
                        else
                        {
                            devolver = false;
                        }
                    }

                }
                catch (SqlException error)
                {

                    Console.WriteLine("ERROR:" + error.Message);

                    devolver = false;
                }



            }




            return devolver;


        }

        /// <summary>
        /// Does the same read keyed on the log column, and returns the row's identificador instead
        /// of taking it as input.
        /// </summary>
        public static bool ReadProfileByName(string log, ref int identificador, ref string apellidoUsuario,
               ref byte sexo, ref byte edad, ref float porcentaje)
        {
            bool devolver = false;

            using (SqlConnection con = new SqlConnection(AppConfig.ConnectionString))
            using (SqlCommand comando = new SqlCommand(
                       @"SELECT identificador,nombreusuario,apellidousuario,sexo,edad,nroplantaspordefecto 
                                  FROM Usuario WHERE log =@log"
                        , con))
            {
                comando.Parameters.AddWithValue("@log", log);

                try
                {
                    con.Open();

                    using (SqlDataReader dr = comando.ExecuteReader())
                    {

                        // If several rows share the same log, only the first one read is used.
                        // With no ORDER BY, the server decides which row comes first.
                        bool tieneFilas = dr.Read();

                        if (tieneFilas)
                        {
                            devolver = true;
                            identificador = (int)dr["identificador"];
                            apellidoUsuario = (string)dr["apellidousuario"];
                            sexo = (byte)dr["sexo"];
                            edad = (byte)dr["edad"];
                            porcentaje = Convert.ToSingle(dr["nroplantaspordefecto"]);
                        }
                        else
                        {
                            devolver = false;
                        }
                    }

                }
                catch (SqlException error)
                {

                    Console.WriteLine("ERROR:" + error.Message);

                    devolver = false;
                }



            }




            return devolver;

        }



		public static DataTable LoadAllProfiles(){

			DataTable tabla = new DataTable();
			using (SqlConnection con = new SqlConnection(AppConfig.ConnectionString))
			using(SqlCommand comando = new SqlCommand("SELECT * FROM Usuario" ,con)){

				try{
					con.Open();

					SqlDataReader dr = comando.ExecuteReader();

					// When the query returns no rows, Load is skipped, so the table comes back
					// with no columns at all rather than the Usuario columns with zero rows.
					// Callers must not assume column names exist on an empty result.
					bool filas = dr.HasRows;
					if (filas){
						tabla.Load(dr);
					}

                    dr.Close();

				}catch(SqlException error){

                    Console.WriteLine("ERROR:" + error.Message);
				}



			}
			
			return tabla;
			
		}



        public static int InsertProfile(string log,
            string nombreUsuario,
            byte sexo,
            byte edad,
            float porcentaje)
        {

            // Stays -1 for a failed insert or for an identity that cannot be read back as an int.
            int identificador = -1;
            SqlConnection con = new SqlConnection(AppConfig.ConnectionString);

            // The INSERT and SELECT SCOPE_IDENTITY() run as one batch on the same connection, so
            // ExecuteScalar returns the identity generated by this insert and not one from another
            // session.
            SqlCommand comando = new SqlCommand(
                        @"INSERT INTO Usuario (nombreusuario,sexo,edad,nroplantaspordefecto,log) 
                                VALUES(@nombreUsuario,
                                        @sexo,@edad,@porcentaje,@log);SELECT SCOPE_IDENTITY()"
                                , con);
            comando.Parameters.AddWithValue("@log", log);
            comando.Parameters.AddWithValue("@nombreUsuario", nombreUsuario);
            comando.Parameters.AddWithValue("@sexo", sexo);
            comando.Parameters.AddWithValue("@edad", edad);
            comando.Parameters.AddWithValue("@porcentaje", porcentaje);

            object valor;
            try
            {
                con.Open();

                valor = comando.ExecuteScalar();

                int valorParse = 0;
                // SCOPE_IDENTITY() comes back as a decimal, such as 42, whose text "42" parses to
                // 42. A DBNull gives empty text and fails the parse, as does any value above
                // int.MaxValue; both leave -1.
                bool correcto = valor != null && int.TryParse(valor.ToString(), out valorParse);

                if (correcto)
                {
                    identificador = valorParse;

                }

            }
            catch (SqlException error)
            {
                Console.WriteLine("ERROR:" + error.Message);

                identificador = -1;
            }
            finally
            {
                // Disposing in finally releases the command and connection on every path,
                // including when the insert throws.
                comando.Dispose();
                con.Dispose();
            }


            return identificador;


        }//Guardar Usuarios

        /// <summary>
        /// Overwrites every listed column of the row with the given identificador, log included.
        /// </summary>
        public static bool UpdateProfile(
            int identificador,
			string log,
            string nombreUsuario,
            byte sexo,
            byte edad,
            float porcentaje)
        {

            SqlConnection con = new SqlConnection(AppConfig.ConnectionString);

            SqlCommand comando = new SqlCommand(
                @"UPDATE Usuario SET 
                            nombreusuario = @nombreUsuario ,
                            sexo = @sexo, edad = @edad , nroplantaspordefecto = @porcentaje ,log = @log


                             where identificador = @identificador    
                        "
                , con);

            comando.Parameters.AddWithValue("@identificador", identificador);
			comando.Parameters.AddWithValue("@log", log);
            comando.Parameters.AddWithValue("@nombreUsuario", nombreUsuario);
            comando.Parameters.AddWithValue("@sexo", sexo);
            comando.Parameters.AddWithValue("@edad", edad);
            comando.Parameters.AddWithValue("@porcentaje", porcentaje);

            int nroFilas = 0;
            try
            {
                con.Open();

                nroFilas = comando.ExecuteNonQuery();

            }
            catch (SqlException error)
            {
                Console.WriteLine("ERROR:" + error.Message);
            }
            finally
            {
                comando.Dispose();
                con.Dispose();
            }

            // Zero rows covers both an unknown identificador and a caught SqlException, since
            // nroFilas keeps its initial 0 when ExecuteNonQuery never returns.
            bool correcto = nroFilas > 0;

			return correcto;

        }//Actualizar Usuarios

    }
