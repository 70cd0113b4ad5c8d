/*
 * Reads and writes rows of one record type in SQL Server. Each method opens its own SqlConnection
 * from AppConfig.ConnectionString and runs one command whose text and parameter names come from
 * ResourceStrings.lz. Connection, command and reader are disposed through nested using blocks. All
 * members are static, so no state is kept between calls and calls need no particular order. Each
 * method catches only SqlException: it writes the message to the Windows event log, shows it in a
 * modal MessageBox and returns a failure value (false, -1 or an empty DataTable) instead of
 * rethrowing, while any other exception reaches the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient; // Required for SQL connectivity
using System.Diagnostics;
using System.Security;
using System.Windows.Forms;

public sealed class DataAccess
{

    /// <summary>
    /// Instances carry nothing, since every operation is a static method, so there is no reason to
    /// construct one.
    /// </summary>
    public DataAccess()
    {
    }
    /// <summary>
    /// Finds one row by id and copies its columns into the ref arguments, returning true only when
    /// the reader yields a row. When no row matches, or the command fails with a SqlException, the
    /// ref arguments are left as the caller passed them, so callers must check the return value
    /// before using them.
    /// </summary>
    public static bool LoadRecord(int id, ref int ownerId, ref DateTime createdAt, ref float amount, ref int rank, ref bool active, ref DateTime pairedAt, ref int pairId, ref int activityZone)
    {
        bool ret = false;
        // A fresh connection per call, closed by the using block even when a non-SQL exception
        // escapes the try below.
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            // The id goes in as a parameter; it is never placed in the command text.
            using (SqlCommand cmdd = new SqlCommand(ResourceStrings.lz(1103520293), cnn))
            {
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521253), id);
                try
                {
                    // Open is inside the try so that an unreachable server is reported through the
                    // same log-and-message path as a failing query.
                    cnn.Open();
                    // The reader's using block is nested inside the connection's, so the reader is
                    // disposed before the connection closes.
                    using (SqlDataReader dr = cmdd.ExecuteReader())
                    {
                        // Only the first row is read; any further rows the query returns are
                        // ignored.
                        if (dr.Read())
                        {
                            ret = true;
                            // These unboxing casts need the exact stored type; a DBNull here or in
                            // the next four columns throws InvalidCastException, which the handler
                            // below does not catch, and ref arguments assigned before it keep
                            // their new values.
                            ownerId = (int)dr[ResourceStrings.lz(1103521173)];
                            createdAt = (DateTime)dr[ResourceStrings.lz(1103521157)];
                            // Convert.ToSingle accepts any numeric column type, so a decimal 12.50
                            // arrives as 12.5f, unlike the direct casts around it.
                            amount = Convert.ToSingle(dr[ResourceStrings.lz(1103521204)]);
                            rank = (int)dr[ResourceStrings.lz(1103522587)];
                            active = (bool)dr[ResourceStrings.lz(1103521189)];
                            // DBNull is tested before casting because unboxing DBNull.Value to
                            // DateTime would throw; callers see DateTime.MaxValue for a NULL in
                            // this column.
                            if (dr[ResourceStrings.lz(1103521108)] == DBNull.Value)
                            {
                                pairedAt = DateTime.MaxValue;
                            }
                            else
                            {
                                pairedAt = (DateTime)dr[ResourceStrings.lz(1103521108)];
                            }
                            // -1 is what callers get for a NULL pair id, so a stored -1 cannot be
                            // told apart from NULL.
                            if (dr[ResourceStrings.lz(1103521090)] == DBNull.Value)
                            {
                                pairId = -1;
                            }
                            else
                            {
                                pairId = (int)dr[ResourceStrings.lz(1103521090)];
                            }
                            // Same sentinel rule as the pair id: NULL becomes -1.
                            if (dr[ResourceStrings.lz(1103521147)] == DBNull.Value)
                            {
                                activityZone = -1;
                            }
                            else
                            {
                                activityZone = (int)dr[ResourceStrings.lz(1103521147)];
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                }
                catch (SqlException ex)
                {
                    try
                    {
                        // CreateEventSource throws if the source is already registered, so it runs
                        // only when SourceExists reports the source missing; the new source goes
                        // under the log name from ResourceStrings.lz.
                        if (!EventLog.SourceExists(AppConfig.EventSourceName))
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
                        }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    // The modal box holds the calling thread until the user closes it, and only
                    // then does the method go on to return false.
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    ret = false;
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// The same read as LoadRecord, keyed by ownerId instead of id, with the row's id returned
    /// through a ref argument. It uses the same column names and the same DateTime.MaxValue and -1
    /// sentinels for the three nullable columns. When several rows match, only the first one the
    /// reader returns is used, and with no match the ref arguments stay unchanged.
    /// </summary>
    public static bool LoadRecordByCode(int ownerId, ref int id, ref DateTime createdAt, ref float amount, ref int rank, ref bool active, ref DateTime pairedAt, ref int pairId, ref int activityZone)
    {
        bool ret = false;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand(ResourceStrings.lz(1103521040), cnn))
            {
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521009), ownerId);
                try
                {
                    cnn.Open();
                    using (SqlDataReader dr = cmdd.ExecuteReader())
                    {
                        if (dr.Read())
                        {
                            ret = true;
                            // Only this column differs from LoadRecord; the rest are read under
                            // the same names.
                            id = (int)dr[ResourceStrings.lz(1103520992)];
                            createdAt = (DateTime)dr[ResourceStrings.lz(1103521157)];
                            amount = Convert.ToSingle(dr[ResourceStrings.lz(1103521204)]);
                            rank = (int)dr[ResourceStrings.lz(1103522587)];
                            active = (bool)dr[ResourceStrings.lz(1103521189)];
                            if (dr[ResourceStrings.lz(1103521108)] == DBNull.Value)
                            {
                                pairedAt = DateTime.MaxValue;
                            }
                            else
                            {
                                pairedAt = (DateTime)dr[ResourceStrings.lz(1103521108)];
                            }
                            if (dr[ResourceStrings.lz(1103521090)] == DBNull.Value)
                            {
                                pairId = -1;
                            }
                            else
                            {
                                pairId = (int)dr[ResourceStrings.lz(1103521090)];
                            }
                            if (dr[ResourceStrings.lz(1103521147)] == DBNull.Value)
                            {
                                activityZone = -1;
                            }
                            else
                            {
                                activityZone = (int)dr[ResourceStrings.lz(1103521147)];
                            }
                        }
                        else
                        {
                            ret = false;
                        }
                    }
                }
                catch (SqlException ex)
                {
                    try
                    {
                        if (!EventLog.SourceExists(AppConfig.EventSourceName))
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
                        }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    ret = false;
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// Returns every row the query yields as a DataTable. With no rows, or after a SqlException,
    /// the table comes back empty and without columns, because Load is the only step that creates
    /// the schema, so callers that index columns by name must check Rows.Count or Columns first.
    /// </summary>
    public static DataTable ListAll()
    {
        DataTable dt = new DataTable();
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand(ResourceStrings.lz(1103520913), cnn))
            {
                try
                {
                    cnn.Open();
                    using (var dr = cmdd.ExecuteReader())
                    {
                        // HasRows lets an empty result skip Load, which also means no column
                        // schema is copied in that case.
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
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
                        }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    // No failure flag is set here; the caller only gets the empty table.
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }
        return dt;
    }
    /// <summary>
    /// Inserts a row from the four values and returns the single value the command yields, as an
    /// int. The value goes through ToString and int.TryParse, so a boxed int 42 or an integral
    /// decimal 42 both give 42. A null result, a DBNull (whose text is empty) or a SqlException
    /// leave -1.
    /// </summary>
    public static int InsertRecord(int ownerId, DateTime createdAt, float amount, int rank)
    {
        int r = -1;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {

            using (SqlCommand cmdd = new SqlCommand(ResourceStrings.lz(1103520856), cnn))
            {
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521009), ownerId);
                // AddWithValue infers the SQL type from the .NET value, so createdAt goes as a
                // date-time and the float amount as a real.
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521717), createdAt);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521699), amount);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521619), rank);
                try
                {
                    cnn.Open();
                    object result = cmdd.ExecuteScalar();
                    int value = 0;
                    // ExecuteScalar returns null when the command yields no row at all, and that
                    // case is checked before the value is parsed.
                    if (result != null && int.TryParse(result.ToString(), out value))
                    {
                        r = value;
                    }
                }
                catch (SqlException ex)
                {
                    try
                    {
                        if (!EventLog.SourceExists(AppConfig.EventSourceName))
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
                        }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    // r stays -1 after a failure, the same value returned when the scalar cannot
                    // be parsed, so the caller cannot tell the two apart.
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }
        return r;
    }
    /// <summary>
    /// Rewrites ownerId, createdAt, amount and rank on the row with the given id and returns true
    /// when the server reports at least one affected row. A SqlException returns false straight
    /// from the catch. A count of 0 (no matching id) also gives false, as does the -1 that
    /// ExecuteNonQuery reports when the server does not return row counts.
    /// </summary>
    public static bool UpdateRecord(int id, int ownerId, DateTime createdAt, float amount, int rank)
    {
        int n = 0;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand(ResourceStrings.lz(1103521612), cnn))
            {
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521433), id);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521009), ownerId);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521717), createdAt);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521699), amount);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521619), rank);
                try
                {
                    cnn.Open();
                    n = cmdd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    try
                    {
                        if (!EventLog.SourceExists(AppConfig.EventSourceName))
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
                        }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
        }
        return n > 0;
    }
    /// <summary>
    /// Writes staffID and recordId against the row with the given id, together with a timestamp,
    /// and returns true only when at least one row is affected. It returns false when no row
    /// matches or on a SqlException.
    /// </summary>
    public static bool UpdateStatus(int id, int staffID, int recordId)
    {
        int n = 0;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand(ResourceStrings.lz(1103521456), cnn))
            {
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521253), id);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103526343), staffID);
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103526399), recordId);
                // DateTime.Now is local machine time, not UTC, and is read while the parameters
                // are built, before the connection is opened.
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103526291), DateTime.Now);
                try
                {
                    cnn.Open();
                    n = cmdd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    try
                    {
                        if (!EventLog.SourceExists(AppConfig.EventSourceName))
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
                        }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
        }
        return n > 0;
    }
    /// <summary>
    /// Runs a scalar query for id and turns the value into a bool with Convert.ToBoolean. A numeric
    /// 0 gives false and any other number gives true. A null result (no row) or a SqlException
    /// leaves false.
    /// </summary>
    public static bool RecordExists(int id)
    {
        bool ret = false;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand(ResourceStrings.lz(1103526272), cnn))
            {
                cmdd.Parameters.AddWithValue(ResourceStrings.lz(1103521009), id);
                try
                {
                    cnn.Open();
                    object result = cmdd.ExecuteScalar();
                    if (result != null)
                    {
                        // A bool value converts directly; a string value must read True or False,
                        // or Convert.ToBoolean throws FormatException, which is not caught here.
                        ret = Convert.ToBoolean(result);
                    }
                }
                catch (SqlException ex)
                {
                    try
                    {
                        if (!EventLog.SourceExists(AppConfig.EventSourceName))
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
                        }
                        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                    // ret is still false at this point, so a failing query looks the same to the
                    // caller as a missing record.
                    MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }
        return ret;
    }
}
