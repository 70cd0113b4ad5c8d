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
    public static int ir(int cmpID, int brachID, int rmID, DateTime rmDate, DateTime regTm, string rmNme, float rmCost, bool staffOK, byte rmSts, int plgHit)
    {
        SqlCommand cmdd = Command("INSERT INTO License (Duration, RegionId, TierId, Issued, Expires, Holder, Score, Active, Kind, Attempts) VALUES (@Duration, @RegionId, @TierId, @Issued, @Expires, @Holder, @Score, @Active, @Kind, @Attempts);SELECT SCOPE_IDENTITY()");
        AddValues(cmdd, cmpID, brachID, rmID, rmDate, regTm, rmNme, rmCost, staffOK, rmSts, plgHit);
        return Scalar(cmdd);
    }

    /// <summary>
    /// Updates the licence of this serial; true only when a row changed.
    /// </summary>
    public static bool ir(int cmpID, int serverID, int brachID, int rmID, DateTime rmDate, DateTime regTm, string rmNme, float rmCost, bool staffOK, byte rmSts, int plgHit)
    {
        SqlCommand cmdd = Command("UPDATE License SET Duration = @Duration, RegionId = @RegionId, TierId = @TierId, Issued = @Issued, Expires = @Expires, Holder = @Holder, Score = @Score, Active = @Active, Kind = @Kind, Attempts = @Attempts WHERE Serial = @Serial");
        cmdd.Parameters.AddWithValue("@Serial", (object)serverID);
        AddValues(cmdd, cmpID, brachID, rmID, rmDate, regTm, rmNme, rmCost, staffOK, rmSts, plgHit);
        return NonQuery(cmdd);
    }

    /// <summary>
    /// Reads one licence; the ref arguments are written only when it is found.
    /// </summary>
    public static bool ir(int serverID, ref int cmpID, ref int brachID, ref int rmID, ref DateTime rmDate, ref DateTime regTm, ref string rmNme, ref float rmCost, ref bool staffOK, ref byte rmSts, ref int plgHit)
    {
        bool ret = false;
        SqlCommand cmdd = Command("SELECT Duration, RegionId, TierId, Issued, Expires, Holder, Score, Active, Kind, Attempts FROM License WHERE Serial = @Serial");
        cmdd.Parameters.AddWithValue("@Serial", (object)serverID);
        using (cmdd.Connection)
        using (cmdd)
        {
            try
            {
                cmdd.Connection.Open();
                using (SqlDataReader dr = cmdd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        ret = true;
                        cmpID = (int)dr["Duration"];
                        brachID = (int)dr["RegionId"];
                        rmID = (int)dr["TierId"];
                        rmDate = (DateTime)dr["Issued"];
                        regTm = (DateTime)dr["Expires"];
                        rmNme = (string)dr["Holder"];
                        rmCost = Convert.ToSingle(dr["Score"]);
                        staffOK = (bool)dr["Active"];
                        rmSts = (byte)dr["Kind"];
                        plgHit = (int)dr["Attempts"];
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

    public static DataTable ir()
    {
        return Table(Command("SELECT * FROM License"));
    }

    /// <summary>
    /// The licences of a region (RegionId).
    /// </summary>
    public static DataTable ir(int brachID)
    {
        SqlCommand cmdd = Command("SELECT * FROM License WHERE RegionId = @RegionId");
        cmdd.Parameters.AddWithValue("@RegionId", (object)brachID);
        return Table(cmdd);
    }

    /// <summary>
    /// The serial of the licence whose Duration is a process record of this page code and whose
    /// TierId is this group, or -1 when there is none.
    /// </summary>
    public static int ir(int pageCode, int rmID)
    {
        SqlCommand cmdd = Command("SELECT l.Serial FROM License l INNER JOIN Scores s ON s.identificador = l.Duration WHERE s.idusuario = @PageCode AND l.TierId = @TierId");
        cmdd.Parameters.AddWithValue("@PageCode", (object)pageCode);
        cmdd.Parameters.AddWithValue("@TierId", (object)rmID);
        return Scalar(cmdd);
    }

    /// <summary>
    /// Marks the licence inactive once its successor is saved; true when a row changed.
    /// </summary>
    public static bool ro(int serverID)
    {
        SqlCommand cmdd = Command("UPDATE License SET Active = 0 WHERE Serial = @Serial");
        cmdd.Parameters.AddWithValue("@Serial", (object)serverID);
        return NonQuery(cmdd);
    }

    private static SqlCommand Command(string sql)
    {
        return new SqlCommand(sql, new SqlConnection(AppConfig.ConnectionString));
    }

    private static void AddValues(SqlCommand cmdd, int cmpID, int brachID, int rmID, DateTime rmDate, DateTime regTm, string rmNme, float rmCost, bool staffOK, byte rmSts, int plgHit)
    {
        cmdd.Parameters.AddWithValue("@Duration", (object)cmpID);
        cmdd.Parameters.AddWithValue("@RegionId", (object)brachID);
        cmdd.Parameters.AddWithValue("@TierId", (object)rmID);
        cmdd.Parameters.AddWithValue("@Issued", (object)rmDate);
        cmdd.Parameters.AddWithValue("@Expires", (object)regTm);
        cmdd.Parameters.AddWithValue("@Holder", (object)rmNme);
        cmdd.Parameters.AddWithValue("@Score", (object)rmCost);
        cmdd.Parameters.AddWithValue("@Active", (object)staffOK);
        cmdd.Parameters.AddWithValue("@Kind", (object)rmSts);
        cmdd.Parameters.AddWithValue("@Attempts", (object)plgHit);
    }

    /// <summary>
    /// The first column of the first row as an int, or -1 when there is none or the command fails.
    /// </summary>
    private static int Scalar(SqlCommand cmdd)
    {
        int r = -1;
        using (cmdd.Connection)
        using (cmdd)
        {
            try
            {
                cmdd.Connection.Open();
                object result = cmdd.ExecuteScalar();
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
    private static bool NonQuery(SqlCommand cmdd)
    {
        int n = 0;
        using (cmdd.Connection)
        using (cmdd)
        {
            try
            {
                cmdd.Connection.Open();
                n = cmdd.ExecuteNonQuery();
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
    private static DataTable Table(SqlCommand cmdd)
    {
        DataTable dt = new DataTable();
        using (cmdd.Connection)
        using (cmdd)
        {
            try
            {
                cmdd.Connection.Open();
                using (var dr = cmdd.ExecuteReader())
                {
                    if (dr.HasRows)
                    {
                        dt.Load(dr);
                    }
                }
            }
            catch (SqlException ex)
            {
                Report(ex);
            }
        }
        return dt;
    }

    private static void Report(SqlException ex)
    {
        try
        {
            bool noSource = !EventLog.SourceExists(AppConfig.EventSourceName);
            if (noSource)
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
