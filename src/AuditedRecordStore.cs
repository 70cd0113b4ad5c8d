/*
 * Reads and writes records in a SQL Server database through ADO.NET, with one static method per
 * operation and no state shared between calls. Each method opens its own connection from
 * AppConfig.ConnectionString and disposes the connection, command and reader through using blocks;
 * query text and parameter and column names come from ResourceStrings.Get. Every method handles
 * SqlException the same way: it writes the message to the Windows event log under
 * AppConfig.EventSourceName, shows a modal error box, and returns a failure value of false, an
 * empty DataTable or -1. Exceptions of other types, such as InvalidCastException from the column
 * casts, are not caught and reach the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Security;
using System.Windows.Forms;

/// <summary>
/// All members are static, so the public constructor yields an instance with nothing to hold or set
/// up.
/// </summary>
public sealed class AuditedRecordStore
{
    public AuditedRecordStore()
    {
    }

    /// <summary>
    /// Returns true only when the query yields a row. When no row comes back, or a SqlException is
    /// thrown before the row is read, the ref arguments keep whatever values the caller passed in.
    /// </summary>
    public static bool LoadRecordDetails(int recordId, ref int ownerId, ref int memberId, ref int itemId, ref DateTime startDate, ref DateTime endDate, ref bool active, ref int userId)
    {
        bool result = false;

        // Construction happens outside the try block, but Open is called inside it, so a failure
        // to connect is reported through the same SqlException path as a failed query.
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103526623), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103526590), recordId);
                try
                {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // Only the first row is read; any further rows the query returns are
                        // ignored.
                        if (reader.Read())
                        {
                            result = true;
                            // These direct casts throw InvalidCastException when a column holds
                            // NULL or a different type, and the SqlException handler below does
                            // not catch that exception.
                            ownerId = (int)reader[ResourceStrings.Get(1103526480)];
                            memberId = (int)reader[ResourceStrings.Get(1103525977)];
                            itemId = (int)reader[ResourceStrings.Get(1103526476)];
                            startDate = (DateTime)reader[ResourceStrings.Get(1103526508)];
                            endDate = (DateTime)reader[ResourceStrings.Get(1103526428)];
                            active = (bool)reader[ResourceStrings.Get(1103526455)];
                            userId = (int)reader[ResourceStrings.Get(1103525977)];
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                catch (SqlException ex)
                {
                    // Logging has its own try block, so a failure to reach the event log still
                    // lets the error box appear and the failure value be returned.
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
                    // MessageBox.Show is modal and blocks the calling thread until the user closes
                    // the box, so callers on a background thread stall here on every database
                    // error.
                    MessageBox.Show(ResourceStrings.Get(1103522595) + ex.Message, ResourceStrings.Get(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    // Resets the result so that an error raised after result was set to true still
                    // returns false.
                    result = false;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Returns a new DataTable holding every row the query yields, or an empty table with no rows
    /// and no columns when the result is empty or a database error occurs.
    /// </summary>
    public static DataTable ListAllRecords()
    {
        DataTable table = new DataTable();
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103526456), connection))
            {
                try
                {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
                        // When the result has no rows, Load is skipped and the table gets no
                        // columns, so callers that index columns by name must first check
                        // Rows.Count.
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
        }
        return table;
    }

    /// <summary>
    /// Works like ListAllRecords but passes memberId as the query's single parameter; an empty
    /// table means either no match or a logged error.
    /// </summary>
    public static DataTable ListRecordsFor(int memberId)
    {
        DataTable table = new DataTable();
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103527276), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103526081), memberId);
                try
                {
                    connection.Open();
                    using (SqlDataReader reader = command.ExecuteReader())
                    {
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
        }
        return table;
    }

    /// <summary>
    /// Sends all seven values as parameters and returns the first column of the first row the
    /// command yields, read as an int; the result is -1 when nothing usable comes back or the
    /// insert fails.
    /// </summary>
    public static int InsertRecord(int ownerId, int memberId, int itemId, DateTime startDate, DateTime endDate, bool active, int userId)
    {
        int newId = -1;

        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103527000), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103522786), ownerId);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103526081), memberId);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103527791), itemId);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103527694), startDate);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103527741), endDate);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103527639), active);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103521619), userId);
                try
                {
                    connection.Open();
                    object scalar = command.ExecuteScalar();
                    int parsed;
                    // ExecuteScalar gives null when no row comes back. DBNull turns into an empty
                    // string that fails TryParse. For example, an integer 42 becomes "42" and then
                    // 42, while null or DBNull leave newId at -1.
                    if (scalar != null && Int32.TryParse(scalar.ToString(), out parsed))
                    {
                        newId = parsed;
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
        }
        return newId;
    }

    /// <summary>
    /// Returns true only when the statement changes at least one row; a recordId that matches
    /// nothing returns false without any error box.
    /// </summary>
    public static bool UpdateRecord(int recordId, int ownerId, int memberId, int itemId, DateTime startDate, DateTime endDate, bool active, int userId)
    {
        int affected = 0;

        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103527623), connection))
            {
                // The recordId parameter shares its resource name with the one used by
                // LoadRecordDetails, so both queries must keep using that parameter name.
                command.Parameters.AddWithValue(ResourceStrings.Get(1103526590), recordId);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103522786), ownerId);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103526081), memberId);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103527791), itemId);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103527694), startDate);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103527741), endDate);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103527639), active);
                command.Parameters.AddWithValue(ResourceStrings.Get(1103521619), userId);
                try
                {
                    connection.Open();
                    affected = command.ExecuteNonQuery();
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
                    // Returning from inside the using blocks still disposes the command and the
                    // connection.
                    return false;
                }
            }
        }
        // ExecuteNonQuery's count can be affected by triggers or NOCOUNT settings on the server,
        // so true here depends on the server reporting changed rows.
        return affected > 0;
    }

    /// <summary>
    /// Returns the first column of the first row matching memberId, or -1 when there is no match or
    /// a database error occurs. If several rows match, only the first one the server returns is
    /// used.
    /// </summary>
    public static int FindRecordId(int memberId)
    {
        int recordId = -1;
        using (SqlConnection connection = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand command = new SqlCommand(ResourceStrings.Get(1103527467), connection))
            {
                command.Parameters.AddWithValue(ResourceStrings.Get(1103526081), memberId);
                try
                {
                    connection.Open();
                    object scalar = command.ExecuteScalar();
                    int parsed;
                    // The same parsing rule as in InsertRecord applies, so an id stored as -1
                    // cannot be told apart from no match.
                    if (scalar != null && Int32.TryParse(scalar.ToString(), out parsed))
                    {
                        recordId = parsed;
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
        }
        return recordId;
    }
}
