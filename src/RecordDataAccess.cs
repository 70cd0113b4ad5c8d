/*
 * Static data access for rows carrying id, code, name, key and active values. Every method opens
 * and disposes its own SqlConnection from AppConfig.ConnectionString and runs one parameterized
 * command whose SQL text, parameter names and column names come from ResourceStrings.Get by
 * number. Lookups fill ref parameters and return whether a row was found, and InsertAndGetId
 * returns the new id or -1. Writes return whether any row changed, and the existence checks return
 * whether the query produced rows. Errors are printed to the console with a shared prefix and
 * turned into false, -1 or an empty table instead of being thrown.
 */
using System.Data;
using System.Data.SqlClient;
using System;

public sealed class RecordDataAccess
{
    /// <summary>
    /// On a hit, the four ref parameters are overwritten from the first row. On a miss or a
    /// SqlException none are touched, so only the return value tells the cases apart. Each cast
    /// needs a non-null column of the matching type: int, string, and bit for bool. A DBNull or any
    /// other type throws InvalidCastException, which is not caught here.
    /// </summary>
    public static bool TryGetById(int id, ref int code, ref string name, ref string key, ref bool isActive)
    {
       bool found = false;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103516261), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103516212), id);
               try
               {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                         found = true;
                            code = (int)reader[ResourceStrings.Get(1103526129)];
                            name = (string)reader[ResourceStrings.Get(1103516198)];
                            key = (string)reader[ResourceStrings.Get(1103517143)];
                            isActive = (bool)reader[ResourceStrings.Get(1103526455)];
                        }
            else
            {
               found = false;
            }
            }
               }
               catch (SqlException ex)
               {
                // Only the exception message is printed, with no stack trace, and the error
                // becomes a false result just like a miss.
                Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
                    found = false;
               }
            }
            return found;
        }
    }

    /// <summary>
    /// Same shape as TryGetById but keyed on code. It returns the id in place of the code and reads
    /// name, key and the active flag with the same resource ids.
    /// </summary>
    public static bool TryGetByCode(int code, ref int id, ref string name, ref string key, ref bool isActive)
   {
       bool found = false;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103517144), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103526057), code);
               try
               {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                         found = true;
                            id = (int)reader[ResourceStrings.Get(1103517075)];
                            name = (string)reader[ResourceStrings.Get(1103516198)];
                            key = (string)reader[ResourceStrings.Get(1103517143)];
                            isActive = (bool)reader[ResourceStrings.Get(1103526455)];
                        }
            else
            {
               found = false;
            }
            }
               }
               catch (SqlException ex)
               {
                Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
                    found = false;
               }
            }
            return found;
        }
    }

    /// <summary>
    /// name and key are both search inputs and outputs. They are bound as parameters before the
    /// query runs, then on a hit replaced by the stored values, so the caller's variables end up
    /// holding what the row contains.
    /// </summary>
    public static bool TryGetByNameAndKey(ref string name, ref string key, ref int id, ref int code, ref bool isActive)
   {
       bool found = false;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103517062), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103517001), name);
               command.Parameters.AddWithValue(ResourceStrings.Get(1103517049), key);
               try
               {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                         found = true;
                            id = (int)reader[ResourceStrings.Get(1103517075)];
                            code = (int)reader[ResourceStrings.Get(1103526129)];
                            name = (string)reader[ResourceStrings.Get(1103516198)];
                            // Each ref write takes effect at once. If a later cast throws, the
                            // earlier parameters have already been changed while the later ones
                            // have not.
                            key = (string)reader[ResourceStrings.Get(1103517143)];
                            isActive = (bool)reader[ResourceStrings.Get(1103526455)];
                        }
            else
            {
               found = false;
            }
            }
               }
               catch (SqlException ex)
               {
                Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
                    found = false;
               }
            }
            return found;
        }
    }

    public static int InsertAndGetId(int code, string name, string key, bool isActive)
    {
       int newId = -1;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103517033), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103526057), code);
               command.Parameters.AddWithValue(ResourceStrings.Get(1103516850), name);
               command.Parameters.AddWithValue(ResourceStrings.Get(1103517049), key);
               command.Parameters.AddWithValue(ResourceStrings.Get(1103527639), isActive);
               try
               {
                    connection.Open();
                    object result = command.ExecuteScalar();
                    int insertedId;
                    // Parsing the text form accepts any scalar whose text is an integer, so a
                    // boxed int or long of 42 both give 42. A null result (no rows) or DBNull
                    // (empty text) fails the check and leaves -1, just as a SqlException does.
                    if ((result != null) && (int.TryParse(result.ToString(), out insertedId)))
                    {
                        newId = insertedId;
                    }
               }
               catch (SqlException ex)
               {
                // There is no early return here. newId is still -1, so falling through returns -1.
                Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
               }
            }
            return newId;
        }
    }

    /// <summary>
    /// Sends the code, name, key and active flag for the row with the given id.
    /// </summary>
    public static bool UpdateRecord(int id, int code, string name, string key, bool isActive)
   {
       int rowsAffected = 0;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103516834), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103526057), code);
               command.Parameters.AddWithValue(ResourceStrings.Get(1103516850), name);
               command.Parameters.AddWithValue(ResourceStrings.Get(1103517049), key);
               command.Parameters.AddWithValue(ResourceStrings.Get(1103527639), isActive);
               command.Parameters.AddWithValue(ResourceStrings.Get(1103516212), id);
               try
               {
                    connection.Open();
                    // ExecuteNonQuery returns the count of rows the statement reports as changed.
                    // For example, one matching id gives 1 and a true result.
                    rowsAffected = command.ExecuteNonQuery();
               }
               catch (SqlException ex)
               {
                Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
                    // Returns false straight away. A missing id also gives false, so the result
                    // cannot tell an error from a missing row.
                    return false;
               }
            }
            return rowsAffected > 0;
        }
    }

    public static DataTable GetAllRecords()
   {
       DataTable table = new DataTable();
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103517644), connection))
            {
                try
               {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // With no rows, Load is skipped and the returned table has no columns. It
                        // is never null, even after an error.
                        if (reader.HasRows)
                     {
                        table.Load(reader);
                     }
                    }
               }
               catch (SqlException ex)
               {
                Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
               }
            }
            return table;
        }
    }

    /// <summary>
    /// Returns true when at least one row was affected. An unknown id and a SqlException both leave
    /// rowsAffected at 0 and give false.
    /// </summary>
    public static bool DeleteById(int id)
   {
       int rowsAffected = 0;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103517487), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103516212), id);
               try
               {
                    connection.Open();
                    rowsAffected = command.ExecuteNonQuery();
               }
               catch (SqlException ex)
               {
                Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
               }
            }
            return rowsAffected > 0;
        }
    }

    public static bool ContainsId(int id)
   {
       bool exists = false;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103517332), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103516212), id);
               try
               {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // HasRows is read without calling Read, so an existing row is detected
                        // without fetching any of its values.
                        exists = reader.HasRows;
                    }
               }
               catch (SqlException ex)
               {
                Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
                    exists = false;
               }
            }
            return exists;
        }
    }

    /// <summary>
    /// The same existence test keyed on name. No match and a SqlException both return false.
    /// </summary>
    public static bool ContainsName(string name)
   {
       bool exists = false;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103517357), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103516850), name);
               try
               {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        exists = reader.HasRows;
                    }
               }
               catch (SqlException ex)
               {
                Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
                    exists = false;
               }
            }
            return exists;
        }
    }

    /// <summary>
    /// Runs the same command and parameter as ContainsIdStrict but catches every exception type.
    /// Failures such as an InvalidOperationException from Open are therefore printed and return
    /// false instead of reaching the caller.
    /// </summary>
    public static bool ContainsIdLogged(int code)
   {
       bool exists = false;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103517282), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103526057), code);
               try
               {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        exists = reader.HasRows;
                    }
               }
               catch (Exception ex)
               {
                Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
                    exists = false;
               }
            }
            return exists;
        }
    }

    /// <summary>
    /// Catches only SqlException, so any other exception from opening or executing propagates to
    /// the caller.
    /// </summary>
    public static bool ContainsIdStrict(int code)
   {
       bool exists = false;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103517282), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103526057), code);
               try
               {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        exists = reader.HasRows;
                    }
               }
               catch (SqlException ex)
               {
                Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
                    exists = false;
               }
            }
            return exists;
        }
    }

    /// <summary>
    /// Binds only the id and the name. Returns false on a SqlException or when no row was affected.
    /// </summary>
    public static bool UpdateNameById(int id, string name)
    {
       int rowsAffected = 0;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103517223), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103516212), id);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103516850), name);
               try
               {
                    connection.Open();
                    rowsAffected = command.ExecuteNonQuery();
               }
               catch (SqlException ex)
               {
                Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
                    return false;
               }
            }
            return rowsAffected > 0;
        }
    }
}
