/*
 * EntryRules wraps each Level stored procedure in its own static method. Each method opens a fresh
 * connection from AppConfig.ConnectionString, makes a single call and disposes everything before
 * returning, so AppConfig.ConnectionString must be assigned before any call. No state is kept
 * between calls. Only SqlException is caught: it is written to the console and turned into the
 * method's failure value (false, -1, 0 or an empty table). Any other exception, such as a failed
 * cast of a returned column, reaches the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;

public sealed class EntryRules
{
    /// <summary>
    /// Reads only the first row of dbo.Level_Exists. On success, sideLength and maxTime receive
    /// that row's columns; otherwise they keep the caller's values and false is returned.
    /// </summary>
    public static bool FindRecord(int levelID, ref int sideLength, ref int maxTime)
    {
        bool success = false;
        using (var connection = new SqlConnection(AppConfig.ConnectionString))
        using (var command = new SqlCommand("dbo.Level_Exists", connection))
        {
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@levelID", levelID);

            try
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    // Loads reader pointer with each line
                    bool found = reader.Read();
                    if (found)
                    {
                        success = true;
                        // The direct casts need int columns. A NULL or any other type throws
                        // InvalidCastException, which the SqlException handler does not catch.
                        sideLength = (int)reader["sideLength"];
                        maxTime = (int)reader["maxTime"];
                    }
                    else
                    {
                        success = false;
                    }
                }
            }
            catch (SqlException e)
            {
                // The error goes to the console only; the caller sees nothing but the false
                // result.
                Console.WriteLine("Error on Stored Procedure: " + e.Message);
                success = false;
            }
        }
        return success;
    }

    public static bool FindRecordByCode(int levelCode, ref int sideLength, ref int maxTime)
    {
        bool success = false;
        using (var connection = new SqlConnection(AppConfig.ConnectionString))
        using (var command = new SqlCommand("dbo.Level_ExistsByName", connection))
        {
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@levelName", levelCode);

            try
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    // Loads reader pointer with each line
                    bool found = reader.Read();
                    if (found)
                    {
                        success = true;
                        sideLength = (int)reader["sideLength"];
                        maxTime = (int)reader["maxTime"];
                    }
                    else
                    {
                        success = false;
                    }
                }
            }
            catch (SqlException e)
            {
                Console.WriteLine("Error on Stored Procedure: " + e.Message);
                success = false;
            }
        }
        return success;
    }

    /// <summary>
    /// Fills a table from dbo.Level_GetList; the table's columns are taken from the reader's
    /// schema.
    /// </summary>
    public static DataTable LoadAllRecords()
    {
        DataTable table = new DataTable();
        using (var connection = new SqlConnection(AppConfig.ConnectionString))
        using (var command = new SqlCommand("dbo.Level_GetList", connection))
        {
            command.CommandType = CommandType.StoredProcedure;
            try
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    // With no rows, Load is skipped, so the returned table has no columns as well
                    // as no rows. Callers get the same empty table after a SqlException.
                    if (reader.HasRows)
                    {
                        table.Load(reader);
                    }
                }
            }
            catch (SqlException e)
            {
                Console.WriteLine("Error on Stored Procedure: " + e.Message);
            }
        }
        return table;
    }

    // Adds new Level into the database, returns its id if successful, -1 otherwise
    public static int InsertReturningId(int sideLength, int maxTime)
    {
        // Stays -1 on a SqlException, on a null scalar, or on text that does not parse as an int.
        int success = -1;
        using (var connection = new SqlConnection(AppConfig.ConnectionString))
        using (var command = new SqlCommand("dbo.Level_Add", connection))
        {
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("sideLength", sideLength);
            command.Parameters.AddWithValue("maxTime", maxTime);

            try
            {
                connection.Open();
                // ExecuteScalar returns the first column of the first row, or null when there are
                // no rows.
                object obj = command.ExecuteScalar();
                int res = 0;
                // The scalar is parsed from its text. An identity returned as a numeric 42 becomes
                // 42, while 3000000000 overflows int.TryParse and leaves -1.
                bool validSQLoutputType = (obj != null) && int.TryParse(obj.ToString(), out res);
                if (validSQLoutputType)
                {
                    success = res;
                }
            }
            catch (SqlException e)
            {
                Console.WriteLine("Error on Stored Procedure: " + e.Message);
            }
        }
        return success;
    }

    // Updates a Level in the database, returns true if successful, false otherwise
    public static bool UpdateRecord(int levelID, int sideLength, int maxTime)
    {
        using (var connection = new SqlConnection(AppConfig.ConnectionString))
        using (var command = new SqlCommand("dbo.Level_Update", connection))
        {
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@levelID", levelID);
            command.Parameters.AddWithValue("sideLength", sideLength);
            command.Parameters.AddWithValue("maxTime", maxTime);

            int rowsAffected = 0;
            try
            {
                connection.Open();
                rowsAffected = command.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                Console.WriteLine("Error on Stored Procedure: " + e.Message);
                // Returning here still disposes the command and the connection through the using
                // blocks.
                return false;
            }
            // True only when the procedure reports at least one affected row; an id that matches
            // nothing gives 0 and therefore false.
            return (rowsAffected > 0);
        }
    }

    // Deletes a chosen Level in the database, returns true if successful, false otherwise
    public static bool DeleteRecord(int LevelID)
    {
        // Left at 0 when the call throws, so a SqlException and a missing id both give false.
        int rowsAffected = 0;
        using (var connection = new SqlConnection(AppConfig.ConnectionString))
        using (var command = new SqlCommand("dbo.Level_Delete", connection))
        {
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@levelID", LevelID);

            try
            {
                connection.Open();
                rowsAffected = command.ExecuteNonQuery();
            }
            catch (SqlException e)
            {
                Console.WriteLine("Error on Stored Procedure: " + e.Message);
            }
        }
        return (rowsAffected > 0);
    }

    /// <summary>
    /// Returns the first column of dbo.Level_GetFlag's first row as a bool, defaulting to false.
    /// </summary>
    public static bool GetBoolScalar(int levelID, int value)
    {
        bool result = false;
        using (var connection = new SqlConnection(AppConfig.ConnectionString))
        using (var command = new SqlCommand("dbo.Level_GetFlag", connection))
        {
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@levelID", levelID);
            command.Parameters.AddWithValue("@value", value);

            try
            {
                connection.Open();
                object obj = command.ExecuteScalar();
                bool res = false;
                // bool.TryParse reads only "True" or "False" text. A bit column (a boxed bool)
                // parses, but an int 1 becomes "1" and the result stays false.
                bool validSQLoutputType = (obj != null) && bool.TryParse(obj.ToString(), out res);
                if (validSQLoutputType)
                {
                    result = res;
                }
            }
            catch (SqlException e)
            {
                Console.WriteLine("Error on Stored Procedure: " + e.Message);
            }
        }
        return result;
    }

    /// <summary>
    /// Counts as found whenever ExecuteScalar returns a non-null object. With no rows it returns
    /// null, giving false. A NULL in the first column comes back as DBNull.Value and still gives
    /// true.
    /// </summary>
    public static bool RecordExists(int levelID, int value)
    {
        bool success = false;
        using (var connection = new SqlConnection(AppConfig.ConnectionString))
        using (var command = new SqlCommand("dbo.Level_RecordExists", connection))
        {
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@levelID", levelID);
            command.Parameters.AddWithValue("@value", value);

            try
            {
                connection.Open();
                object obj = command.ExecuteScalar();
                bool found = (obj != null);
                if (found)
                {
                    success = true;
                }
            }
            catch (SqlException e)
            {
                Console.WriteLine("Error on Stored Procedure: " + e.Message);
            }
        }
        return success;
    }

    public static byte GetByteScalar(int levelID, int value)
    {
        byte result = 0;
        using (var connection = new SqlConnection(AppConfig.ConnectionString))
        using (var command = new SqlCommand("dbo.Level_GetByte", connection))
        {
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@levelID", levelID);
            command.Parameters.AddWithValue("@value", value);

            try
            {
                connection.Open();
                object obj = command.ExecuteScalar();
                byte res = 0;
                // byte.TryParse accepts only 0 to 255. A scalar of 200 returns 200, while 256 or
                // -1 fails and leaves 0, the same value an error or a missing row produces.
                bool validSQLoutputType = (obj != null) && byte.TryParse(obj.ToString(), out res);
                if (validSQLoutputType)
                {
                    result = res;
                }
            }
            catch (SqlException e)
            {
                Console.WriteLine("Error on Stored Procedure: " + e.Message);
            }
        }
        return result;
    }

    /// <summary>
    /// Same existence test as RecordExists, run against dbo.Level_HasMatch.
    /// </summary>
    public static bool HasMatch(int levelID, int value)
    {
        bool success = false;
        using (var connection = new SqlConnection(AppConfig.ConnectionString))
        using (var command = new SqlCommand("dbo.Level_HasMatch", connection))
        {
            command.CommandType = CommandType.StoredProcedure;
            command.Parameters.AddWithValue("@levelID", levelID);
            command.Parameters.AddWithValue("@value", value);

            try
            {
                connection.Open();
                object obj = command.ExecuteScalar();
                bool found = (obj != null);
                if (found)
                {
                    success = true;
                }
            }
            catch (SqlException e)
            {
                Console.WriteLine("Error on Stored Procedure: " + e.Message);
            }
        }
        return success;
    }
}
