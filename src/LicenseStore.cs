using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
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
        int r = -1;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand("INSERT INTO License (Duration, RegionId, TierId, Issued, Expires, Holder, Score, Active, Kind, Attempts) VALUES (@Duration, @RegionId, @TierId, @Issued, @Expires, @Holder, @Score, @Active, @Kind, @Attempts);SELECT SCOPE_IDENTITY()", cnn))
            {
                AddValues(cmdd, cmpID, brachID, rmID, rmDate, regTm, rmNme, rmCost, staffOK, rmSts, plgHit);
                try
                {
                    cnn.Open();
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
        }
        return r;
    }

    /// <summary>
    /// Updates the licence of this serial; true only when a row changed.
    /// </summary>
    public static bool ir(int cmpID, int serverID, int brachID, int rmID, DateTime rmDate, DateTime regTm, string rmNme, float rmCost, bool staffOK, byte rmSts, int plgHit)
    {
        int n = 0;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand("UPDATE License SET Duration = @Duration, RegionId = @RegionId, TierId = @TierId, Issued = @Issued, Expires = @Expires, Holder = @Holder, Score = @Score, Active = @Active, Kind = @Kind, Attempts = @Attempts WHERE Serial = @Serial", cnn))
            {
                cmdd.Parameters.AddWithValue("@Serial", (object)serverID);
                AddValues(cmdd, cmpID, brachID, rmID, rmDate, regTm, rmNme, rmCost, staffOK, rmSts, plgHit);
                try
                {
                    cnn.Open();
                    n = cmdd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    Report(ex);
                    return false;
                }
            }
        }
        return n > 0;
    }

    /// <summary>
    /// Reads one licence; the ref arguments are written only when it is found.
    /// </summary>
    public static bool ir(int serverID, ref int cmpID, ref int brachID, ref int rmID, ref DateTime rmDate, ref DateTime regTm, ref string rmNme, ref float rmCost, ref bool staffOK, ref byte rmSts, ref int plgHit)
    {
        bool ret = false;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand("SELECT Duration, RegionId, TierId, Issued, Expires, Holder, Score, Active, Kind, Attempts FROM License WHERE Serial = @Serial", cnn))
            {
                cmdd.Parameters.AddWithValue("@Serial", (object)serverID);
                try
                {
                    cnn.Open();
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
                    ret = false;
                }
            }
        }
        return ret;
    }

    public static DataTable ir()
    {
        return Table("SELECT * FROM License", -1);
    }

    /// <summary>
    /// The licences of a region (RegionId).
    /// </summary>
    public static DataTable ir(int brachID)
    {
        return Table("SELECT * FROM License WHERE RegionId = @RegionId", brachID);
    }

    /// <summary>
    /// The serial of the licence whose Duration is a process record of this page code and whose
    /// TierId is this group, or -1 when there is none.
    /// </summary>
    public static int ir(int pageCode, int rmID)
    {
        int r = -1;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand("SELECT l.Serial FROM License l INNER JOIN Scores s ON s.identificador = l.Duration WHERE s.idusuario = @PageCode AND l.TierId = @TierId", cnn))
            {
                cmdd.Parameters.AddWithValue("@PageCode", (object)pageCode);
                cmdd.Parameters.AddWithValue("@TierId", (object)rmID);
                try
                {
                    cnn.Open();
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
        }
        return r;
    }

    /// <summary>
    /// Marks the licence inactive once its successor is saved; true when a row changed.
    /// </summary>
    public static bool ro(int serverID)
    {
        int n = 0;
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand("UPDATE License SET Active = 0 WHERE Serial = @Serial", cnn))
            {
                cmdd.Parameters.AddWithValue("@Serial", (object)serverID);
                try
                {
                    cnn.Open();
                    n = cmdd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    Report(ex);
                    return false;
                }
            }
        }
        return n > 0;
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

    private static DataTable Table(string sql, int brachID)
    {
        DataTable dt = new DataTable();
        using (SqlConnection cnn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cmdd = new SqlCommand(sql, cnn))
            {
                cmdd.Parameters.AddWithValue("@RegionId", (object)brachID);
                try
                {
                    cnn.Open();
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
        }
        return dt;
    }

    private static void Report(SqlException ex)
    {
        bool noSource = !EventLog.SourceExists(AppConfig.EventSourceName);
        if (noSource)
        {
            EventLog.CreateEventSource(AppConfig.EventSourceName, ResourceStrings.lz(1103522613));
        }
        EventLog.WriteEntry(AppConfig.EventSourceName, ex.Message, EventLogEntryType.Error);
        MessageBox.Show(ResourceStrings.lz(1103522595) + ex.Message, ResourceStrings.lz(1103522480), MessageBoxButtons.OK, MessageBoxIcon.Hand);
    }
}
