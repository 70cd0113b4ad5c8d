/*
 * Static data access helpers that each open a fresh SqlConnection from AppConfig.ConnectionString
 * and run one command whose SQL text, parameter names and column names all come from
 * ResourceStrings.Get. The using blocks close the connection and command on every path, including
 * early returns. A SqlException is written to the console and turned into a failure value: false,
 * -1, an empty table or 0. Single-row reads report through a bool whether a row was found and
 * return the values through ref parameters. The calls share no state apart from the connection
 * string.
 */
using System;
using System.Data;
using System.Data.SqlClient;

public sealed class RecordRepository
{
    public RecordRepository()
    {
    }

    /// <summary>
    /// Reads only the first row. The ref outputs are assigned only when a row is read, so on no row
    /// they keep the caller's values. Only SqlException is caught, so a column whose value does not
    /// match the int or bool cast throws out of the method.
    /// </summary>
    public static bool ReadRecord(int recordId, ref int itemId, ref bool enabled, ref string note, ref int userId)
    {
        bool result = false;

        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103519072), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103519039), recordId);
                try
                {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            result = true;
                            itemId = (int)reader[ResourceStrings.Get(1103517966)];
                            enabled = (bool)reader[ResourceStrings.Get(1103519009)];
                            // A NULL note is turned into an empty string, so callers never get
                            // null back.
                            if (reader[ResourceStrings.Get(1103525214)] == DBNull.Value)
                            {
                                note = String.Empty;
                            }
                            else
                            {
                                note = (string)reader[ResourceStrings.Get(1103525214)];
                            }
                            userId = (int)reader[ResourceStrings.Get(1103522587)];
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                catch (SqlException ex)
                {
                    // The result is reset to false even if a row was already read, but any ref
                    // values written before the error are kept.
                    Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
                    result = false;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Same row mapping as ReadRecord, with a lookup by three keys; it also returns the record id,
    /// and only the first matching row is used.
    /// </summary>
    public static bool ReadRecordByKeys(int firstKey, int secondKey, int thirdKey, ref int recordId, ref int itemId, ref bool enabled, ref string note, ref int userId)
    {
        bool result = false;

        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103518928), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103526057), firstKey);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103520221), secondKey);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103514732), thirdKey);
                try
                {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            result = true;
                            recordId = (int)reader[ResourceStrings.Get(1103519557)];
                            itemId = (int)reader[ResourceStrings.Get(1103517966)];
                            enabled = (bool)reader[ResourceStrings.Get(1103519009)];
                            if (reader[ResourceStrings.Get(1103525214)] == DBNull.Value)
                            {
                                note = String.Empty;
                            }
                            else
                            {
                                note = (string)reader[ResourceStrings.Get(1103525214)];
                            }
                            userId = (int)reader[ResourceStrings.Get(1103522587)];
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                catch (SqlException ex)
                {
                    Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
                    result = false;
                }
            }
        }
        return result;
    }

    public static DataTable LoadAllRecords()
    {
        DataTable table = new DataTable();
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103519560), connection))
            {
                try
                {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Load is skipped when there are no rows, so an empty result, like an
                        // error, gives a table with no columns and no rows, and callers cannot
                        // tell the two apart.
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
        }
        return table;
    }

    public static int InsertRecordId(int itemId, bool enabled, string note, int userId)
    {
        int newId = -1;

        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103519518), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103513212), itemId);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103519336), enabled);
                // Both null and empty notes are stored as NULL; a null note fails the second test
                // and falls through to DBNull.
                if (note != String.Empty && note != null)
                {
                    command.Parameters.AddWithValue(ResourceStrings.Get(1103525683), note);
                }
                else
                {
                    command.Parameters.AddWithValue(ResourceStrings.Get(1103525683), DBNull.Value);
                }
                command.Parameters.AddWithValue(ResourceStrings.Get(1103521619), userId);
                try
                {
                    connection.Open();
                    // The scalar is parsed through its string form, so an integer or a whole
                    // decimal such as 42 both give 42. A null result, a DBNull (whose text is
                    // empty) or non-numeric text leaves the id at -1.
                    object scalar = command.ExecuteScalar();
                    int parsed;
                    if (scalar != null && Int32.TryParse(scalar.ToString(), out parsed))
                    {
                        newId = parsed;
                    }
                }
                catch (SqlException ex)
                {
                    Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
                }
            }
        }
        return newId;
    }

    public static bool ModifyRecord(int recordId, int itemId, bool enabled, string note, int userId)
    {
        int affected = 0;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103519238), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103519039), recordId);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103513212), itemId);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103519336), enabled);
                // Unlike InsertRecordId, an empty note is stored as an empty string; only a null
                // note is stored as NULL.
                command.Parameters.AddWithValue(ResourceStrings.Get(1103525683), (object)note ?? DBNull.Value);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103521619), userId);
                try
                {
                    connection.Open();
                    // The result is true only if at least one row changed, so an unknown record id
                    // gives false even though no error occurred.
                    affected = command.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
                    return false;
                }
            }
        }
        return affected > 0;
    }

    /// <summary>
    /// Returns 0 when no row is found, on NULL, on a value outside 0 to 255 (300, for example,
    /// fails Byte.TryParse), and on a SqlException, so a stored 0 looks the same as a failure.
    /// </summary>
    public static byte GetStatusCode(int recordId)
    {
        byte status = 0;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103515988), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103513601), recordId);
                try
                {
                    connection.Open();
                    object scalar = command.ExecuteScalar();
                    byte parsed;
                    if (scalar != null && Byte.TryParse(scalar.ToString(), out parsed))
                    {
                        status = parsed;
                    }
                }
                catch (SqlException ex)
                {
                    Console.WriteLine(ResourceStrings.Get(1103524010) + ex.Message);
                }
            }
        }
        return status;
    }
}
