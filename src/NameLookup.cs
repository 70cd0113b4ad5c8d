/*
 * Looks up one name by numeric id, one id by name, or every row. Each call opens and disposes its
 * own SqlConnection from AppConfig.ConnectionString and runs one parameterized command whose SQL
 * text, parameter name and column name come from ResourceStrings.Get. All three methods handle a
 * SqlException the same way. They try to write it to the Windows event log under
 * AppConfig.EventSourceName, creating that source first if needed, then show a modal error box and
 * return a not-found or empty result. No state is kept between calls.
 */
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Security;
using System.Windows.Forms;

public sealed class NameLookup
{
    /// <summary>
    /// Returns true and overwrites name only when the query yields a row. When there is no row, or
    /// a SqlException occurs, name keeps the caller's value, so check the result before using it.
    /// Only the first row is read, so with duplicate matches the first one the server returns wins.
    /// </summary>
    public static bool TryGetNameById(int id, ref string name)
    {
       bool found = false;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103520551), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103520508), id);
               try
               {
                    // Open sits inside the try, so a failure to connect that is reported as a
                    // SqlException goes through the log-and-show path instead of reaching the
                    // caller.
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                         found = true;
                            // The direct cast needs a non-null text column. A DBNull value throws
                            // InvalidCastException, which the SqlException handler does not catch.
                            name = (string)reader[ResourceStrings.Get(1103520491)];
                        }
            else
            {
               found = false;
            }
            }
               }
               catch (SqlException ex)
               {
                     try
                     {
                         // CreateEventSource rejects a source that already exists, so the
                         // existence check must come first.
                         if (!EventLog.SourceExists(AppConfig.EventSourceName))
                         {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.Get(1103522613));
                         }
                         EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                     }
                     catch (SecurityException)
                     {
                         // Without administrative rights there is no event log entry; the error is still shown.
                     }
                     // The box is modal, so the calling thread waits here until the user closes
                     // it, and only then is false returned.
                     MessageBox.Show(ResourceStrings.Get(1103522595) + ex.Message, ResourceStrings.Get(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    found = false;
               }
            }
            return found;
        }
    }

    /// <summary>
    /// Works the same way as TryGetNameById. The id is set only on a hit and is left as passed on a
    /// miss or an error. The column read must hold a non-null int, or the cast throws.
    /// </summary>
    public static bool TryGetIdByName(string name, ref int id)
   {
       bool found = false;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103520409), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103520346), name);
               try
               {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                         found = true;
                            id = (int)reader[ResourceStrings.Get(1103520375)];
                        }
            else
            {
               found = false;
            }
            }
               }
               catch (SqlException ex)
               {
                     try
                     {
                         if (!EventLog.SourceExists(AppConfig.EventSourceName))
                         {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.Get(1103522613));
                         }
                         EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                     }
                     catch (SecurityException)
                     {
                         // Without administrative rights there is no event log entry; the error is still shown.
                     }
                     MessageBox.Show(ResourceStrings.Get(1103522595) + ex.Message, ResourceStrings.Get(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    found = false;
               }
            }
            return found;
        }
    }

    /// <summary>
    /// Never returns null. On a SqlException, or when the query returns nothing, the result is a
    /// new empty DataTable.
    /// </summary>
    public static DataTable GetAllNames()
   {
       DataTable table = new DataTable();
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103520359), connection))
            {
                try
               {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // When the query returns no rows, Load is skipped, so the table has no
                        // columns at all rather than the result's column schema with zero rows.
                        if (reader.HasRows)
                     {
                        table.Load(reader);
                     }
                    }
               }
               catch (SqlException ex)
               {
                     try
                     {
                         if (!EventLog.SourceExists(AppConfig.EventSourceName))
                         {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.Get(1103522613));
                         }
                         EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                     }
                     catch (SecurityException)
                     {
                         // Without administrative rights there is no event log entry; the error is still shown.
                     }
                     MessageBox.Show(ResourceStrings.Get(1103522595) + ex.Message, ResourceStrings.Get(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
               }
            }
            return table;
        }
    }
}
