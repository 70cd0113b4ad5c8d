using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Security;
using System.Windows.Forms;

/// <summary>
/// Data access for the License table, under the names License calls. A SqlException is written to
/// the event log and shown in a message box, then turned into -1, false or an empty table.
/// </summary>
public sealed class LicenseStore
{
    /// <summary>
    /// Inserts a licence and returns its new serial, or -1 when the insert fails.
    /// </summary>
    public static int Insert(int duration, int regionId, int tierId, DateTime issued, DateTime expires, string holder, float score, bool active, byte kind, int attempts)
    {
        SqlCommand command = Command("INSERT INTO License (Duration, RegionId, TierId, Issued, Expires, Holder, Score, Active, Kind, Attempts) VALUES (@Duration, @RegionId, @TierId, @Issued, @Expires, @Holder, @Score, @Active, @Kind, @Attempts);SELECT SCOPE_IDENTITY()");
        AddValues(command, duration, regionId, tierId, issued, expires, holder, score, active, kind, attempts);
        return Scalar(command);
    }

    /// <summary>
    /// Updates the licence of this serial; true only when a row changed.
    /// </summary>
    public static bool Update(int duration, int serial, int regionId, int tierId, DateTime issued, DateTime expires, string holder, float score, bool active, byte kind, int attempts)
    {
        SqlCommand command = Command("UPDATE License SET Duration = @Duration, RegionId = @RegionId, TierId = @TierId, Issued = @Issued, Expires = @Expires, Holder = @Holder, Score = @Score, Active = @Active, Kind = @Kind, Attempts = @Attempts WHERE Serial = @Serial");
        command.Parameters.AddWithValue("@Serial", serial);
        AddValues(command, duration, regionId, tierId, issued, expires, holder, score, active, kind, attempts);
        return NonQuery(command);
    }

    /// <summary>
    /// Reads one licence; the ref arguments are written only when it is found.
    /// </summary>
    public static bool TryLoad(int serial, ref int duration, ref int regionId, ref int tierId, ref DateTime issued, ref DateTime expires, ref string holder, ref float score, ref bool active, ref byte kind, ref int attempts)
    {
        bool ret = false;
        SqlCommand command = Command("SELECT Duration, RegionId, TierId, Issued, Expires, Holder, Score, Active, Kind, Attempts FROM License WHERE Serial = @Serial");
        command.Parameters.AddWithValue("@Serial", serial);
        using (command.Connection)
        using (command)
        {
            try
            {
                command.Connection.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        ret = true;
                        duration = (int)reader["Duration"];
                        regionId = (int)reader["RegionId"];
                        tierId = (int)reader["TierId"];
                        issued = (DateTime)reader["Issued"];
                        expires = (DateTime)reader["Expires"];
                        holder = (string)reader["Holder"];
                        score = Convert.ToSingle(reader["Score"]);
                        active = (bool)reader["Active"];
                        kind = (byte)reader["Kind"];
                        attempts = (int)reader["Attempts"];
                    }
                }
            }
            catch (SqlException ex)
            {
                Report(ex);
            }
        }
        return ret;
    }

    public static DataTable LoadAll()
    {
        return Table(Command("SELECT * FROM License"));
    }

    /// <summary>
    /// The licences of a region (RegionId).
    /// </summary>
    public static DataTable LoadForRegion(int regionId)
    {
        SqlCommand command = Command("SELECT * FROM License WHERE RegionId = @RegionId");
        command.Parameters.AddWithValue("@RegionId", regionId);
        return Table(command);
    }

    /// <summary>
    /// The serial of the licence whose Duration is a process record of this page code and whose
    /// TierId is this group, or -1 when there is none.
    /// </summary>
    public static int FindSerial(int pageCode, int tierId)
    {
        SqlCommand command = Command("SELECT l.Serial FROM License l INNER JOIN Scores s ON s.identificador = l.Duration WHERE s.idusuario = @PageCode AND l.TierId = @TierId");
        command.Parameters.AddWithValue("@PageCode", pageCode);
        command.Parameters.AddWithValue("@TierId", tierId);
        return Scalar(command);
    }

    /// <summary>
    /// Marks the licence inactive once its successor is saved; true when a row changed.
    /// </summary>
    public static bool Deactivate(int serial)
    {
        SqlCommand command = Command("UPDATE License SET Active = 0 WHERE Serial = @Serial");
        command.Parameters.AddWithValue("@Serial", serial);
        return NonQuery(command);
    }

    private static SqlCommand Command(string sql)
    {
        return new SqlCommand(sql, new SqlConnection(AppConfig.ConnectionString));
    }

    private static void AddValues(SqlCommand command, int duration, int regionId, int tierId, DateTime issued, DateTime expires, string holder, float score, bool active, byte kind, int attempts)
    {
        command.Parameters.AddWithValue("@Duration", duration);
        command.Parameters.AddWithValue("@RegionId", regionId);
        command.Parameters.AddWithValue("@TierId", tierId);
        command.Parameters.AddWithValue("@Issued", issued);
        command.Parameters.AddWithValue("@Expires", expires);
        command.Parameters.AddWithValue("@Holder", holder);
        command.Parameters.AddWithValue("@Score", score);
        command.Parameters.AddWithValue("@Active", active);
        command.Parameters.AddWithValue("@Kind", kind);
        command.Parameters.AddWithValue("@Attempts", attempts);
    }

    /// <summary>
    /// The first column of the first row as an int, or -1 when there is none or the command fails.
    /// </summary>
    private static int Scalar(SqlCommand command)
    {
        int r = -1;
        using (command.Connection)
        using (command)
        {
            try
            {
                command.Connection.Open();
                object result = command.ExecuteScalar();
                int value = 0;
                if (result != null && int.TryParse(result.ToString(), out value))
                {
                    r = value;
                }
            }
            catch (SqlException ex)
            {
                Report(ex);
            }
        }
        return r;
    }

    /// <summary>
    /// True only when at least one row changed; false for no row or a failed command.
    /// </summary>
    private static bool NonQuery(SqlCommand command)
    {
        int n = 0;
        using (command.Connection)
        using (command)
        {
            try
            {
                command.Connection.Open();
                n = command.ExecuteNonQuery();
            }
            catch (SqlException ex)
            {
                Report(ex);
            }
        }
        return n > 0;
    }

    /// <summary>
    /// An empty table with no columns both when no rows match and when the command fails.
    /// </summary>
    private static DataTable Table(SqlCommand command)
    {
        DataTable table = new DataTable();
        using (command.Connection)
        using (command)
        {
            try
            {
                command.Connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    if (reader.HasRows)
                    {
                        table.Load(reader);
                    }
                }
            }
            catch (SqlException ex)
            {
                Report(ex);
            }
        }
        return table;
    }

    private static void Report(SqlException ex)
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
    }
}
