using System;
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// Static data access for truck load rows; every call opens and disposes its own connection, so
/// callers share no state.
/// </summary>
public sealed class RecordStore
{
    /// <summary>
    /// dohledá záznam truckload dle jeho ID v tabulce TruckLoad
    /// </summary>
    /// <param name="iTruckLoadID">ID hledaného záznamu truckload</param>
    /// <param name="sCArrierName">název přívěsu hledaného záznamu truckload</param>
    /// <param name="sPermisionLicence">povolení/licence hledaného záznamu truckload</param>
    /// <param name="fTarra">tara hledaného záznamu truckload</param>
    /// <returns>true, pokud existuje hledaný truckload, jinak false - pokud false - nenalezen nebo chyba při hledání</returns>
    public static Boolean TryGetRecord(int iTruckLoadID, ref string sCArrierName, ref string sPermisionLicence, ref float fTarra)
    {
        // Starts false so a SqlException or a missing row both report "not found"; the ref outputs
        // keep the caller's values in either case.
        Boolean bResult = false;

        using (SqlConnection cn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cm = new SqlCommand(AppConfig.sSelectTruckLoadInfo, cn))
            { cm.Parameters.AddWithValue("@iTruckLoadID", iTruckLoadID);
                try
                {
                    cn.Open();

                    using (SqlDataReader dr = cm.ExecuteReader())
                    {
                        // Only the first row is read; any further rows matching the ID are
                        // ignored.
                        if (dr.Read())
                        {
                            bResult = true;

                            // Direct casts throw InvalidCastException on a DBNull column, and the
                            // catch below handles only SqlException, so a null carrier name or
                            // licence escapes to the caller.
                            sCArrierName = (string)dr["cArrierName"];
                            sPermisionLicence = (string)dr["PermisionLicence"];
                            // Convert.ToSingle accepts any numeric column type (real, float,
                            // decimal), so the tare column need not be exactly a SQL real.
                            fTarra = Convert.ToSingle(dr["fTarra"]);
                        }
                        else
                            bResult = false;
                    }
                }
                catch (SqlException e)
                {
                    Console.WriteLine("fnGetTruckLoadInfo ,  SqlException Error! Message=" + e.Message);
                    bResult = false;
                }
            }
        }
        return bResult;
    }

    /// <summary>
    /// Returns an empty DataTable with no columns both when no rows match and when the query fails,
    /// so callers cannot tell the two apart.
    /// </summary>
    public static System.Data.DataTable GetAllRecords()
    {
        System.Data.DataTable dt = new System.Data.DataTable();
        using (SqlConnection cn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cm = new SqlCommand(AppConfig.sSelectTruckLoadInfoAll, cn))
            {

                try
                {
                    cn.Open();

                    using (SqlDataReader dr = cm.ExecuteReader())
                    {
                        // Without rows, Load is skipped, which is why the empty result also lacks
                        // a schema.
                        if (dr.HasRows)
                        {
                            dt.Load(dr);
                        }
                    }
                }
                catch (SqlException e)
                {
                    Console.WriteLine("fnGetTruckLoadInfo ,  SqlException Error! Message=" + e.Message);
                }
            }
        }
        return dt;
    }

    /// <summary>
    /// vkládání záznamu o truckload do tabulky TruckLoad
    /// </summary>
    /// <param name="sCarrierName">název přívěsu</param>
    /// <param name="sPermisionLicence">povolení/licence</param>
    /// <param name="fTarra">tara přívěsu</param>
    /// <returns> v kladném případě ID daného záznamu, jinak -1</returns>
    public static int InsertRecord(string sCarrierName, string sPermisionLicence, float fTarra)
    {
        // -1 means "no ID": returned on a SqlException, on a null scalar, or when the scalar does
        // not parse as an Int32.
        int iResult = -1;

        using (SqlConnection cn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cm = new SqlCommand(AppConfig.sInsertTruckLoadInfo, cn))
            {
                // musím použíst parametry pdle jména v atabulce..
                cm.Parameters.AddWithValue("@cArrierName", sCarrierName);
                cm.Parameters.AddWithValue("@PermisionLicence", sPermisionLicence);
                cm.Parameters.AddWithValue("@fTarra", fTarra);

                try
                {
                    cn.Open();

                    // https://msdn.microsoft.com/en-us/library/system.data.sqlclient.sqlcommand.executescalar(v=vs.110).aspx
                    object oResult = cm.ExecuteScalar();
                    int intResult;
                    // Parsing via ToString accepts an int, a decimal without fraction (e.g. 42) or
                    // a numeric string; a value like 42.5 fails TryParse and leaves -1.
                    if (oResult != null && Int32.TryParse(oResult.ToString(), out intResult))
                    {
                        iResult = intResult;
                    }
                }
                catch (SqlException e)
                {
                    Console.WriteLine("fnGetTruckLoadInfo ,  SqlException Error! Message=" + e.Message);
                }
            }
        }

        return iResult;
    }

    /// <summary>
    /// upravuje existující záznam o truckload v tabulce TruckLoad
    /// </summary>
    /// <param name="iTruckLoadID">truck load ID of existing RECORD, TO BE UPDATED</param>
    /// <param name="sCarrierName">new carrier name</param>
    /// <param name="sPermisionLicence">nowe permistion licence</param>
    /// <param name="fTarra">new tara</param>
    /// <returns> 
    /// true, when updated successfully, 
    /// false, when not or when Exception during handling,
    ///</returns>
    public static Boolean UpdateRecord(int iTruckLoadID, string sCarrierName, string sPermisionLicence, float fTarra)
    {
        // The value set here and in the catch is overwritten below; the result depends only on the
        // affected row count.
        Boolean bResult = false;
        int iAffectedRows = 0;

        using (SqlConnection cn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cm = new SqlCommand(AppConfig.sUpdateTruckLoadInfo, cn))
            {
                // musím použíst parametry pdle jména v atabulce..
                cm.Parameters.AddWithValue("@iTruckLoadID", iTruckLoadID);
                cm.Parameters.AddWithValue("@cArrierName", sCarrierName);
                cm.Parameters.AddWithValue("@PermisionLicence", sPermisionLicence);
                cm.Parameters.AddWithValue("@fTarra", fTarra);

                try
                {
                    cn.Open();

                    iAffectedRows = cm.ExecuteNonQuery();
                }
                catch (SqlException e)
                {
                    Console.WriteLine("fnGetTruckLoadInfo ,  SqlException Error! Message=" + e.Message);
                    bResult = false;
                }
            }
        }

        // Zero affected rows (unknown ID or a failed command) gives false; more than one row also
        // counts as success.
        bResult = (iAffectedRows > 0) ? true : false;

        return bResult;
    }
}
