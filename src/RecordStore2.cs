/*
 * Reads and writes email request rows through stored procedures in SQL Server, with one static
 * method per operation. Each call opens its own SqlConnection from AppConfig.ConnectionString,
 * runs a single procedure and disposes the command and connection in finally, so no state is
 * shared between calls and they can be made in any order. The two loaders return values through
 * ref parameters and a success flag, and the writers return a new id or a row-count test. A
 * SqlException is handled the same way everywhere: it is written to the event log, shown in a
 * message box, and turned into a failure value. Any other exception reaches the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Security;
using System.Windows.Forms;
using BELTERIO.Common;


public sealed class RecordStore2
{

    /// <summary>
    /// Ref parameters are written only when a row is found, so on false the caller's values are
    /// left as they were. Only the first row returned is read.
    /// </summary>
    public static bool TryLoadById(Int32 EmailId, ref String Recipients, ref String Subject, ref String AttachmentPaths, ref String Body,
                         ref String Key, ref DateTime? CompleteDate, ref Int16? Attempts, ref String Error, ref String CreatedBy,
                         ref String ModifiedBy, ref Int32? TransferId, ref String Notes)
    {
        Boolean Success = false;

        // The connection and command are created outside try so that finally can dispose them. An
        // exception thrown by this constructor itself, such as from a malformed connection string,
        // is not caught here.
        SqlConnection cn = new SqlConnection(AppConfig.ConnectionString);
        SqlCommand cmd = new SqlCommand("uspEmail_GetEmail", cn);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@EmailId", EmailId);

        try
        {
            cn.Open();
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                // When no row matches, Read returns false and Success stays false, which looks the
                // same to the caller as a database error.
                if (dr.Read())
                {
                    Success = true;
                    // These direct casts need the column to hold a non-NULL value of exactly that
                    // type. A DBNull or a different type throws InvalidCastException, which the
                    // SqlException handler does not catch. Only AttachmentPaths, ModifiedBy and
                    // Notes are tested for DBNull.
                    Recipients = (String)dr["Recipients"];
                    Subject = (String)dr["Subject"];
                    Body = (String)dr["Body"];
                    Key = (String)dr["Key"];
                    CompleteDate = (DateTime)dr["CompleteDate"];
                    // Unboxing to byte only works if the column comes back as a byte, which is SQL
                    // tinyint. The byte is then widened to Int16. For example, a stored 3 unboxes
                    // as byte 3 and is assigned as Int16 3.
                    Attempts = (byte)dr["Attempts"];
                    Error = (String)dr["Error"];
                    CreatedBy = (String)dr["CreatedBy"];
                    // A NULL attachment list is returned as a C# null, which overwrites any value
                    // the caller passed in.
                    AttachmentPaths = dr["AttachmentPaths"] == DBNull.Value ? null : (String)dr["AttachmentPaths"];
                    ModifiedBy = dr["ModifiedBy"] == DBNull.Value ? null : (String)dr["ModifiedBy"];
                    TransferId = (Int32)dr["TransferId"];
                    // Unlike the two fields above, Notes is left unchanged on NULL rather than set
                    // to null. A caller that passes "draft" gets "draft" back for a row whose
                    // Notes column is NULL.
                    if (dr["Notes"] != DBNull.Value)
                    {
                        Notes = (String)dr["Notes"];
                    }
                }
                else
                {
                    Success = false;
                }
            }
        }
        catch (SqlException ex)
        {
            try
            {
                // If the source is missing it is created before the write. Creating a source needs
                // elevated rights, which is why this block catches SecurityException.
                if (!EventLog.SourceExists(AppConfig.EventSourceName))
                {
                    EventLog.CreateEventSource(AppConfig.EventSourceName, SystemEventLog.EventLogName);
                }

                EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
            }
            catch (SecurityException)
            {
                // Without administrative rights there is no event log entry; the error is still shown.
            }
            // The message box is shown after the logging attempt, so the user sees the error even
            // when logging fails.
            MessageBox.Show(CommonErrMsgs.SQLMSG + ex.Message, CommonErrMsgs.SQLMSG001, MessageBoxButtons.OK, MessageBoxIcon.Error);
            Success = false;
        }
        finally
        {
            // Disposing the connection also closes it. The reader has already been disposed by its
            // using block, before the connection it depends on.
            cmd.Dispose();
            cn.Dispose();
        }

        return Success;
    }




    public static bool TryLoadByCode(String Key, ref Int32? EmailId, ref String Recipients, ref String Subject, ref String AttachmentPaths,
                         ref String Body, ref DateTime? CompleteDate, ref Int16? Attempts, ref String Error,
                         ref String CreatedBy, ref String ModifiedBy, ref Int32? TransferId, ref String Notes)
    {
        Boolean Success = false;

        SqlConnection cn = new SqlConnection(AppConfig.ConnectionString);
        SqlCommand cmd = new SqlCommand("uspEmail_GetEmail", cn);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@Key", Key);

        try
        {
            cn.Open();
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                if (dr.Read())
                {
                    Success = true;
                    // Every column read here follows the same rules as in TryLoadById: a direct
                    // cast needs a non-NULL value of that exact type, and Attempts must be a
                    // tinyint.
                    EmailId = (Int32)dr["EmailId"];
                    Recipients = (String)dr["Recipients"];
                    Subject = (String)dr["Subject"];
                    AttachmentPaths = dr["AttachmentPaths"] == DBNull.Value ? null : (String)dr["AttachmentPaths"];
                    Body = (String)dr["Body"];
                    CompleteDate = (DateTime)dr["CompleteDate"];
                    Attempts = (byte)dr["Attempts"];
                    Error = (String)dr["Error"];
                    CreatedBy = (String)dr["CreatedBy"];
                    ModifiedBy = dr["ModifiedBy"] == DBNull.Value ? null : (String)dr["ModifiedBy"];
                    TransferId = (Int32)dr["TransferId"];
                    // As in TryLoadById, a NULL Notes column keeps the caller's existing value.
                    if (dr["Notes"] != DBNull.Value)
                    {
                        Notes = (String)dr["Notes"];
                    }
                }
                else
                {
                    Success = false;
                }
            }
        }
        catch (SqlException ex)
        {
            try
            {
                if (!EventLog.SourceExists(AppConfig.EventSourceName))
                {
                    EventLog.CreateEventSource(AppConfig.EventSourceName, SystemEventLog.EventLogName);
                }

                EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
            }
            catch (SecurityException)
            {
                // Without administrative rights there is no event log entry; the error is still shown.
            }
            MessageBox.Show(CommonErrMsgs.SQLMSG + ex.Message, CommonErrMsgs.SQLMSG001, MessageBoxButtons.OK, MessageBoxIcon.Error);
            Success = false;
        }
        finally
        {
            cmd.Dispose();
            cn.Dispose();
        }

        return Success;
    }




    /// <summary>
    /// Returns the id produced by the insert procedure, or -1 when the insert fails or no integer
    /// id comes back.
    /// </summary>
    public static Int32 InsertRecord(String Recipients, String Subject, String AttachmentPaths, String Body, String Key,
                                  DateTime CompleteDate, Int16 Attempts, String Error, String CreatedBy, String ModifiedBy,
                                  Int32 TransferId, String Notes)
    {
        Int32 NewEmailId = -1;

        SqlConnection cn = new SqlConnection(AppConfig.ConnectionString);
        SqlCommand cmd = new SqlCommand("uspEmail_tAddEmail", cn);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@Recipients", Recipients);
        cmd.Parameters.AddWithValue("@Subject", Subject);
        // A null string is replaced with DBNull so the procedure receives SQL NULL. Error, Body
        // and the other unguarded strings are passed exactly as given.
        cmd.Parameters.AddWithValue("@AttachmentPaths", AttachmentPaths == null ? (Object)DBNull.Value : AttachmentPaths);
        cmd.Parameters.AddWithValue("@Body", Body);
        cmd.Parameters.AddWithValue("@Key", Key);
        cmd.Parameters.AddWithValue("@CompleteDate", CompleteDate);
        cmd.Parameters.AddWithValue("@Attempts", Attempts);
        cmd.Parameters.AddWithValue("@Error", Error);
        cmd.Parameters.AddWithValue("@CreatedBy", CreatedBy);
        cmd.Parameters.AddWithValue("@ModifiedBy", ModifiedBy == null ? (Object)DBNull.Value : ModifiedBy);
        cmd.Parameters.AddWithValue("@TransferId", TransferId);
        cmd.Parameters.AddWithValue("@Notes", Notes == null ? (Object)DBNull.Value : Notes);

        try
        {
            cn.Open();
            // ExecuteScalar returns the first column of the first row that the procedure selects,
            // or null if it selects no rows.
            Object ret = cmd.ExecuteScalar();
            int NewId;
            // Going through ToString accepts any numeric type. For example, a decimal 42 gives
            // "42", which parses to 42. A DBNull becomes "", TryParse fails and -1 is kept. A
            // value above Int32.MaxValue also fails to parse and leaves -1.
            if (ret != null && Int32.TryParse(ret.ToString(), out NewId))
            {
                NewEmailId = NewId;
            }
        }
        catch (SqlException ex)
        {
            try
            {
                if (!EventLog.SourceExists(AppConfig.EventSourceName))
                {
                    EventLog.CreateEventSource(AppConfig.EventSourceName, SystemEventLog.EventLogName);
                }

                EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
            }
            catch (SecurityException)
            {
                // Without administrative rights there is no event log entry; the error is still shown.
            }
            // NewEmailId is still -1 here, so a failed insert returns -1.
            MessageBox.Show(CommonErrMsgs.SQLMSG + ex.Message, CommonErrMsgs.SQLMSG001, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            cmd.Dispose();
            cn.Dispose();
        }

        return NewEmailId;
    }
    
    

    /// <summary>
    /// Sends every column, keyed by EmailId. Null AttachmentPaths, ModifiedBy and Notes are sent as
    /// SQL NULL, and other values are sent as given.
    /// </summary>
    public static Boolean UpdateRecord(Int32 EmailId, String Recipients, String Subject, String AttachmentPaths, String Body, String Key,
                                  DateTime CompleteDate, Int16 Attempts, String Error, String CreatedBy, String ModifiedBy,
                                  Int32 TransferId, String Notes)
    {
        int ReturnVal = 0;

        SqlConnection cn = new SqlConnection(AppConfig.ConnectionString);
        SqlCommand cmd = new SqlCommand("uspEmail_tUpdateEmail", cn);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@EmailId", EmailId);
        cmd.Parameters.AddWithValue("@Recipients", Recipients);
        cmd.Parameters.AddWithValue("@Subject", Subject);
        cmd.Parameters.AddWithValue("@AttachmentPaths", AttachmentPaths == null ? (Object)DBNull.Value : AttachmentPaths);
        cmd.Parameters.AddWithValue("@Body", Body);
        cmd.Parameters.AddWithValue("@Key", Key);
        cmd.Parameters.AddWithValue("@CompleteDate", CompleteDate);
        cmd.Parameters.AddWithValue("@Attempts", Attempts);
        cmd.Parameters.AddWithValue("@Error", Error);
        cmd.Parameters.AddWithValue("@CreatedBy", CreatedBy);
        cmd.Parameters.AddWithValue("@ModifiedBy", ModifiedBy == null ? (Object)DBNull.Value : ModifiedBy);
        cmd.Parameters.AddWithValue("@TransferId", TransferId);
        cmd.Parameters.AddWithValue("@Notes", Notes == null ? (Object)DBNull.Value : Notes);

        try
        {
            cn.Open();
            // ExecuteNonQuery returns the number of rows affected. If the procedure turns row
            // counts off, it returns -1, and this method then reports false even when the update
            // succeeded.
            ReturnVal = cmd.ExecuteNonQuery();
        }
        catch (SqlException ex)
        {
            try
            {
                if (!EventLog.SourceExists(AppConfig.EventSourceName))
                {
                    EventLog.CreateEventSource(AppConfig.EventSourceName, SystemEventLog.EventLogName);
                }

                EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
            }
            catch (SecurityException)
            {
                // Without administrative rights there is no event log entry; the error is still shown.
            }
            MessageBox.Show(CommonErrMsgs.SQLMSG + ex.Message, CommonErrMsgs.SQLMSG001, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            cmd.Dispose();
            cn.Dispose();
        }

        // False covers three cases: no matching row, a SqlException (ReturnVal stays 0), and a -1
        // row count.
        return ReturnVal > 0;
    }
    
    

    /// <summary>
    /// Returns whatever rows the procedure selects. No parameters are sent, and the method name
    /// does not narrow the result.
    /// </summary>
    public static DataTable GetAllRecords()
    {
        DataTable dt = new DataTable();

        SqlConnection cn = new SqlConnection(AppConfig.ConnectionString);
        SqlCommand cmd = new SqlCommand("uspEmail_GetUnprocessedEmailRequests", cn);
        cmd.CommandType = CommandType.StoredProcedure;

        try
        {
            cn.Open();
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                // With no rows, Load is skipped, so the table comes back with no columns at all,
                // not just no rows. A caller that reads columns by name must check Rows.Count
                // first. A SqlException gives the same empty table.
                if (dr.HasRows)
                {
                    dt.Load(dr);
                }
            }
        }
        catch (SqlException ex)
        {
            try
            {
                if (!EventLog.SourceExists(AppConfig.EventSourceName))
                {
                    EventLog.CreateEventSource(AppConfig.EventSourceName, SystemEventLog.EventLogName);
                }

                EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
            }
            catch (SecurityException)
            {
                // Without administrative rights there is no event log entry; the error is still shown.
            }
            MessageBox.Show(CommonErrMsgs.SQLMSG + ex.Message, CommonErrMsgs.SQLMSG001, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            cmd.Dispose();
            cn.Dispose();
        }

        return dt;
    }



    /// <summary>
    /// Success is judged from the row count in the same way as UpdateRecord. An id that is not
    /// found, an error, or row counts turned off all return false.
    /// </summary>
    public static Boolean DeleteById(Int32 EmailId)
    {
        int ReturnVal = 0;

        SqlConnection cn = new SqlConnection(AppConfig.ConnectionString);
        SqlCommand cmd = new SqlCommand("uspEmail_tDeleteEmail", cn);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@EmailId", EmailId);

        try
        {
            cn.Open();
            ReturnVal = cmd.ExecuteNonQuery();
        }
        catch (SqlException ex)
        {
            try
            {
                if (!EventLog.SourceExists(AppConfig.EventSourceName))
                {
                    EventLog.CreateEventSource(AppConfig.EventSourceName, SystemEventLog.EventLogName);
                }

                EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
            }
            catch (SecurityException)
            {
                // Without administrative rights there is no event log entry; the error is still shown.
            }
            MessageBox.Show(CommonErrMsgs.SQLMSG + ex.Message, CommonErrMsgs.SQLMSG001, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
            cmd.Dispose();
            cn.Dispose();
        }

        return ReturnVal > 0;
    }




    /// <summary>
    /// Existence is judged only by whether the procedure returns any row, whatever that row
    /// contains.
    /// </summary>
    public static Boolean ExistsById(Int32 EmailId)
    {
        Boolean Exists = false;

        SqlConnection cn = new SqlConnection(AppConfig.ConnectionString);
        SqlCommand cmd = new SqlCommand("uspEmail_EmailIdExists", cn);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@EmailId", EmailId);

        try
        {
            cn.Open();
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                // The procedure must return no rows for a missing id. A procedure that always
                // returns one row holding a flag such as 0 would be read as true.
                Exists = dr.HasRows;
            }
        }
        catch (SqlException ex)
        {
            try
            {
                if (!EventLog.SourceExists(AppConfig.EventSourceName))
                {
                    EventLog.CreateEventSource(AppConfig.EventSourceName, SystemEventLog.EventLogName);
                }

                EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
            }
            catch (SecurityException)
            {
                // Without administrative rights there is no event log entry; the error is still shown.
            }
            MessageBox.Show(CommonErrMsgs.SQLMSG + ex.Message, CommonErrMsgs.SQLMSG001, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // A database error reports false, the same as an id that is not there.
            Exists = false;
        }
        finally
        {
            cmd.Dispose();
            cn.Dispose();
        }

        return Exists;
    }




    /// <summary>
    /// Works the same way as ExistsById but looks up the Key through a separate procedure. A row
    /// returned means true, and no rows or a SqlException mean false.
    /// </summary>
    public static Boolean ExistsByCode(String Key)
    {
        Boolean Exists = false;

        SqlConnection cn = new SqlConnection(AppConfig.ConnectionString);
        SqlCommand cmd = new SqlCommand("uspEmail_KeyExists", cn);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@Key", Key);

        try
        {
            cn.Open();
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                // The reader is never advanced. HasRows alone decides the result, so only whether
                // a row exists matters, not how many rows there are or what they hold.
                Exists = dr.HasRows;
            }
        }
        catch (SqlException ex)
        {
            try
            {
                if (!EventLog.SourceExists(AppConfig.EventSourceName))
                {
                    EventLog.CreateEventSource(AppConfig.EventSourceName, SystemEventLog.EventLogName);
                }

                EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
            }
            catch (SecurityException)
            {
                // Without administrative rights there is no event log entry; the error is still shown.
            }
            MessageBox.Show(CommonErrMsgs.SQLMSG + ex.Message, CommonErrMsgs.SQLMSG001, MessageBoxButtons.OK, MessageBoxIcon.Error);
            Exists = false;
        }
        finally
        {
            cmd.Dispose();
            cn.Dispose();
        }

        return Exists;
    }
}
