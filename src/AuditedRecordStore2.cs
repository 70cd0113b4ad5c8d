/*
 * Reads, lists, inserts and updates rows through SQL Server, where each method opens its own
 * connection from AppConfig.ConnectionString and runs one command text taken from AppConfig.
 * Values go in as named parameters. Results come back as ref outputs, a DataTable, a new ID or a
 * success flag. Database errors are caught inside each method, written to the Windows event log if
 * that is allowed, and then shown in a modal error dialog. After that the method returns its
 * default result instead of throwing, so callers only see false, -1 or an empty table. The methods
 * share no state and can be called in any order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Diagnostics;
using System.Security;

public sealed class AuditedRecordStore2
{

    /// <summary>
    /// Returns true only when the query yields a row. The ref arguments are left unchanged when no
    /// row is found or a SqlException occurs, so callers should seed them with their own fallback
    /// values.
    /// </summary>
    public static Boolean TryGetDetails(int iTruckLoadID, ref string sPermisionLicence, ref float fTarra)
    {
        Boolean bResult = false;

        using (SqlConnection cn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cm = new SqlCommand(AppConfig.sSelectPermisionTarraTruckLoad, cn))
            {
                cm.Parameters.AddWithValue("@iTruckLoadID", iTruckLoadID);
                try
                {
                    cn.Open();

                    using (SqlDataReader dr = cm.ExecuteReader()) // try a finally
                    {
                        // Only the first row is read, and any further rows matched by the query
                        // are ignored.
                        if (dr.Read())
                        {
                            bResult = true;

                            sPermisionLicence = (string)dr["PermisionLicence"];
                            // Convert.ToSingle accepts any numeric column type, for example a
                            // decimal 12.5 in the column becomes 12.5f.
                            fTarra = Convert.ToSingle(dr["fTarra"]);
                        }
                        else
                            bResult = false;
                    }

                }
                catch (SqlException e)
                {
                    // Create the source, if it does not already exist.
                    try
                    {
                        if (!EventLog.SourceExists(AppConfig.EventSourceName))
                        {
                            // Registering a source needs administrative rights. When those are
                            // missing, the SecurityException is swallowed below, so logging never
                            // stops the dialog from appearing.
                            EventLog.CreateEventSource(AppConfig.EventSourceName, "MyNewLog");
                        }

                        // Write an error entry to the event log.    
                        EventLog.WriteEntry(AppConfig.EventSourceName, e.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }

                    // MessageBox.Show blocks the calling thread until the user closes the dialog.
                    // Afterwards bResult is still false, so the method reports failure.
                    MessageBox.Show("fnGetTruckLoadInfo ,  SqlException Error! Message=" + e.Message, AppConfig.EventSourceName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        return bResult;
    }

    /// <summary>
    /// Returns a new DataTable every time. It has no columns and no rows both when the query
    /// matches nothing and when a SqlException occurred, so callers cannot tell the two apart.
    /// </summary>
    public static System.Data.DataTable GetAllDetails()
    {
        System.Data.DataTable dt = new System.Data.DataTable();
        using (SqlConnection cn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cm = new SqlCommand(AppConfig.sSelectPermisionTarraTruckLoadAll, cn))
            {

                try
                {
                    cn.Open();

                    SqlDataReader dr = cm.ExecuteReader();
                    // When there are no rows, Load is skipped, which is why the empty result
                    // carries no column schema either.
                    if (dr.HasRows)
                    {
                        dt.Load(dr);
                    }
                }
                catch (SqlException e)
                {
                    // Create the source, if it does not already exist.
                    try
                    {
                        if (!EventLog.SourceExists(AppConfig.EventSourceName))
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, "MyNewLog");
                        }

                        // Write an error entry to the event log.    
                        EventLog.WriteEntry(AppConfig.EventSourceName, e.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }

                    MessageBox.Show("fnGetTruckLoadInfo ,  SqlException Error! Message=" + e.Message, AppConfig.EventSourceName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        return dt;
    }

    /// <summary>
    /// Returns the value in the first column of the first row produced by the insert command,
    /// parsed as an int, or -1 otherwise.
    /// </summary>
    public static int InsertDetail(string sPermisionLicence, 
                                   float fTarra)
    {
        int iResult = -1;

        using (SqlConnection cn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cm = new SqlCommand(AppConfig.sfnInsertTruckInQueue, cn))
            {
                cm.Parameters.AddWithValue("@PermisionLicence", sPermisionLicence);
                cm.Parameters.AddWithValue("@fTarra", fTarra);

                try
                {
                    cn.Open();

                    // ExecuteScalar gives null when no row comes back. A DBNull value turns into
                    // an empty string, which TryParse rejects, so both cases keep -1. A returned
                    // value of 42 becomes "42" and then 42.
                    object oResult = cm.ExecuteScalar();
                    int intResult;
                    if (oResult != null && Int32.TryParse(oResult.ToString(), out intResult))
                    {
                        iResult = intResult;
                    }
                }
                catch (SqlException e)
                {
                    // Create the source, if it does not already exist.
                    try
                    {
                        if (!EventLog.SourceExists(AppConfig.EventSourceName))
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName, "MyNewLog");
                        }

                        // Write an error entry to the event log.    
                        EventLog.WriteEntry(AppConfig.EventSourceName, e.Message, EventLogEntryType.Error);
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }

                    MessageBox.Show("fnGetTruckLoadInfo ,  SqlException Error! Message=" + e.Message, AppConfig.EventSourceName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        return iResult;
    }

    /// <summary>
    /// Catches every Exception, not only SqlException, so errors such as a failed connection open
    /// are also logged and shown rather than thrown.
    /// </summary>
    public static  Boolean UpdateDetail(int iTruckLoadID,  string sPermisionLicence, float fTarra)
    {
        Boolean bResult = false;
        int iAffectedRows = 0;

        using (SqlConnection cn = new SqlConnection(AppConfig.ConnectionString))
        {
            using (SqlCommand cm = new SqlCommand(AppConfig.sUpdatePermisionTarraIn, cn))
            {
                // musím použíst parametry pdle jména v atabulce..
                cm.Parameters.AddWithValue("@iTruckLoadID", iTruckLoadID);
                cm.Parameters.AddWithValue("@PermisionLicence", sPermisionLicence);
                cm.Parameters.AddWithValue("@fTarra", fTarra);

                try
                {
                    cn.Open();

                    iAffectedRows = cm.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    // Create the source, if it does not already exist.
                    try
                    {
                        if (!EventLog.SourceExists(AppConfig.EventSourceName))
                        {
                            EventLog.CreateEventSource(AppConfig.EventSourceName,"MyNewLog");
                        }

                        // Write an error entry to the event log.    
                        EventLog.WriteEntry(AppConfig.EventSourceName, e.Message , EventLogEntryType.Error );
                    }
                    catch (SecurityException)
                    {
                        // Without administrative rights there is no event log entry; the error is still shown.
                    }
                        
                        MessageBox.Show("fnGetTruckLoadInfo ,  SqlException Error! Message=" + e.Message, AppConfig.EventSourceName , MessageBoxButtons.OK, MessageBoxIcon.Error);

                    bResult = false;
                }
            }
        }

        // The result depends only on the affected row count. It stays 0 when an exception
        // interrupted ExecuteNonQuery, and it is also 0 when no row matched iTruckLoadID. In both
        // cases the method returns false.
        bResult = (iAffectedRows > 0) ? true : false;

        return bResult;
    }
}
