/*
 * Reads and writes report rows in SQL Server. Each method opens its own connection from
 * AppConfig.ConnectionString and runs one parameterised command whose text and parameter names
 * come from ResourceStrings.lz. Only SqlException is handled: the message goes to the Windows
 * event log when the process is allowed to write there, then appears in an error dialog, and the
 * method falls back to its failure value (false, -1 or an empty table). The two TryGet methods
 * report through ref arguments and a bool, the insert returns the new id, and the update returns
 * whether any row changed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Security;
using System.Windows.Forms;

public sealed class ReportDataAccess
{
    /// <summary>
    /// Reads only the first matching row, and assigns the ref arguments only when a row is found,
    /// so otherwise they keep the caller's values. The casts expect non-null int and DateTime
    /// columns, and an InvalidCastException from a DBNull value is not a SqlException, so it leaves
    /// the method.
    /// </summary>
    public static bool TryGetReportById(int orderId, ref int userId, ref int gameSequence, ref DateTime period)
    {
        var result = false;

        using (var c = new SqlConnection(AppConfig.ConnectionString))
        {
            using (var cmd = new SqlCommand(ResourceStrings.lz(1103526152), c))
            {
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103526081), orderId);

                try
                {
                    c.Open();

                    using (var reader = cmd.ExecuteReader())
                    {
                        var found = reader.Read();

                        if (found)
                        {
                            result = true;

                            userId = (int)reader[ResourceStrings.lz(1103526129)];
                            gameSequence = (int)reader[ResourceStrings.lz(1103522587)];
                            period = (DateTime)reader[ResourceStrings.lz(1103526114)];
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                catch (SqlException ex)
                {
                    try
                    {
                        // The source is created on first use under the log named by the resource
                        // string, and then the exception message is written as an Error entry.
                        var success = !EventLog.SourceExists(AppConfig.EventSourceName);
                        if (success) { EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613)); }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    // The dialog is modal, so the method returns only after the user closes it.
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    result = false;
                }
                finally
                {
                    // The using block disposes the connection too, and closing here releases it
                    // even when the reader or the handler throws.
                    c.Close();
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Has the same shape as TryGetReportById but uses a different query and parameter and reads
    /// the user id from a different column. The ref arguments change only on a match.
    /// </summary>
    public static bool TryGetReportByCode(int id, ref int userId, ref int gameSequence, ref DateTime period)
    {
        var result = false;

        using (var c = new SqlConnection(AppConfig.ConnectionString))
        {
            using (var cmd = new SqlCommand(ResourceStrings.lz(1103526032), c))
            {
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103526057), id);

                try
                {
                    c.Open();

                    using (var reader = cmd.ExecuteReader())
                    {
                        var found = reader.Read();

                        if (found)
                        {
                            result = true;

                            userId = (int)reader[ResourceStrings.lz(1103525977)];
                            gameSequence = (int)reader[ResourceStrings.lz(1103522587)];
                            period = (DateTime)reader[ResourceStrings.lz(1103526114)];
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                catch (SqlException ex)
                {
                    try
                    {
                        var success = !EventLog.SourceExists(AppConfig.EventSourceName);
                        if (success) { EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613)); }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    result = false;
                }
            }
        }

        return result;
    }

    public static DataTable LoadAllReports()
    {
        // Returned even when the query yields no rows or fails, so callers get an empty table
        // rather than null.
        var retQuest = new DataTable();

        using (var c = new SqlConnection(AppConfig.ConnectionString))
        {
            using (var cmd = new SqlCommand(ResourceStrings.lz(1103525962), c))
            {
                try
                {
                    c.Open();

                    using (var reader = cmd.ExecuteReader())
                    {
                        // Load is skipped for an empty result, so the table then has no columns as
                        // well as no rows.
                        if (reader.HasRows)
                        {
                            retQuest.Load(reader);
                        }
                    }
                }
                catch (SqlException ex)
                {
                    try
                    {
                        var success = !EventLog.SourceExists(AppConfig.EventSourceName);
                        if (success) { EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613)); }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        return retQuest;
    }

    /// <summary>
    /// Returns the first column of the first row the insert command yields as the new id, or -1.
    /// </summary>
    public static int InsertReport(int gameSequence, int userId)
    {
        var result = -1;

        using (var c = new SqlConnection(AppConfig.ConnectionString))
        {
            using (var cmd = new SqlCommand(ResourceStrings.lz(1103525895), c))
            {
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103526057), gameSequence);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103521619), userId);
                // The timestamp comes from the local clock at call time, not from the caller.
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103526833), DateTime.Now);

                try
                {
                    c.Open();

                    var ret = cmd.ExecuteScalar();

                    var orderId = 0;
                    // A null result, a DBNull (whose text is empty) or any text that is not an int
                    // leaves result at -1. A scalar of 42 prints as "42" and is returned as 42.
                    var success = ret != null && int.TryParse(ret.ToString(), out orderId);

                    if (success)
                        result = orderId;
                }
                catch (SqlException ex)
                {
                    try
                    {
                        var success = !EventLog.SourceExists(AppConfig.EventSourceName);
                        if (success) { EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613)); }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns true when at least one row changed. Zero affected rows, as with an unknown order id,
    /// yields false just as an error does.
    /// </summary>
    public static bool UpdateReport(int orderId, int gameSequence, int userId)
    {
        var affectedRows = 0;

        using (var c = new SqlConnection(AppConfig.ConnectionString))
        {
            using (var cmd = new SqlCommand(ResourceStrings.lz(1103526830), c))
            {
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103526081), orderId);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103526057), gameSequence);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103521619), userId);

                try
                {
                    c.Open();

                    affectedRows = cmd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    try
                    {
                        var success = !EventLog.SourceExists(AppConfig.EventSourceName);
                        if (success) { EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613)); }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    // Returning here skips the affected-row check below.
                    return false;
                }
            }
        }

        var result = affectedRows > 0;

        return result;
    }
}
