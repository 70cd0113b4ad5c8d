/*
 * Reads and writes a second set of records in SQL Server, with a fresh connection from
 * AppConfig.ConnectionString on each call and one parameterised command whose text and parameter
 * names come from ResourceStrings.lz. A failure is reported only as a console line carrying the
 * exception message, with no event log entry or dialog, and the method then returns false, -1 or
 * an empty table. Nullable link columns use -1 on the C# side: a DBNull sub-account id is read as
 * -1, and a next-goods id of -1 is written as DBNull.
 */
using System;
using System.Data;
using System.Data.SqlClient;

public sealed class SqlDataAccess
{
    /// <summary>
    /// Only the first row is read, and the ref arguments change only when it exists. The
    /// non-nullable columns are cast directly, so a DBNull in any of them throws
    /// InvalidCastException past the SqlException handler.
    /// </summary>
    public static bool TryGetRecord(int id, ref int userId, ref int gameSequence, ref DateTime period, ref float fee,
        ref int kind, ref bool categoryLimit, ref int subAccountId)
    {
        var result = false;

        using (var c = new SqlConnection(AppConfig.ConnectionString))
        {
            using (var cmd = new SqlCommand(ResourceStrings.lz(1103513230), c))
            {
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103513212), id);

                try
                {
                    c.Open();

                    using (var reader = cmd.ExecuteReader())
                    {
                        var found = reader.Read();

                        if (found)
                        {
                            result = true;

                            userId = (int)reader[ResourceStrings.lz(1103513107)];
                            gameSequence = (int)reader[ResourceStrings.lz(1103514496)];
                            period = (DateTime)reader[ResourceStrings.lz(1103513090)];
                            kind = (int)reader[ResourceStrings.lz(1103522587)];
                            // Convert.ToSingle accepts whatever numeric type the column holds,
                            // such as decimal or double, where a direct (float) cast from object
                            // would throw InvalidCastException.
                            fee = Convert.ToSingle(reader[ResourceStrings.lz(1103522666)]);
                            categoryLimit = (bool)reader[ResourceStrings.lz(1103513148)];

                            // The column may be NULL, and -1 stands in for it, so callers cannot
                            // tell a NULL from a stored -1.
                            var dbNull = reader[ResourceStrings.lz(1103513133)] == DBNull.Value;
                            if (dbNull)
                                subAccountId = -1;
                            else
                                subAccountId = (int)reader[ResourceStrings.lz(1103513133)];
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                catch (SqlException ex)
                {
                    Console.WriteLine(ResourceStrings.lz(1103524010) + ex.Message);
                    result = false;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Looks a row up by both id and user id. Unlike TryGetRecord, the user id is an input here,
    /// and the game sequence is read from a different column.
    /// </summary>
    public static bool TryGetRecordByCode(int id, int userId, ref int gameSequence, ref DateTime period, ref float fee, ref int kind,
        ref bool categoryLimit, ref int subAccountId)
    {
        var result = false;

        using (var c = new SqlConnection(AppConfig.ConnectionString))
        {
            using (var cmd = new SqlCommand(ResourceStrings.lz(1103518159), c))
            {
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103513601), id);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103514732), userId);

                try
                {
                    c.Open();

                    using (var reader = cmd.ExecuteReader())
                    {
                        var found = reader.Read();

                        if (found)
                        {
                            result = true;

                            gameSequence = (int)reader[ResourceStrings.lz(1103517966)];
                            period = (DateTime)reader[ResourceStrings.lz(1103513090)];
                            fee = Convert.ToSingle(reader[ResourceStrings.lz(1103522666)]);
                            kind = (int)reader[ResourceStrings.lz(1103522587)];
                            categoryLimit = (bool)reader[ResourceStrings.lz(1103513148)];

                            var dbNull = reader[ResourceStrings.lz(1103513133)] == DBNull.Value;
                            if (dbNull)
                                subAccountId = -1;
                            else
                                subAccountId = (int)reader[ResourceStrings.lz(1103513133)];
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
                catch (SqlException ex)
                {
                    Console.WriteLine(ResourceStrings.lz(1103524010) + ex.Message);
                    result = false;
                }
            }
        }

        return result;
    }

    public static DataTable LoadAll()
    {
        // Returned empty, never null, when there are no rows or the query fails.
        var result = new DataTable();

        using (var c = new SqlConnection(AppConfig.ConnectionString))
        {
            using (var cmd = new SqlCommand(ResourceStrings.lz(1103517990), c))
            {
                try
                {
                    c.Open();

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                            result.Load(reader);
                    }
                }
                catch (SqlException ex)
                {
                    Console.WriteLine(ResourceStrings.lz(1103524010) + ex.Message);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Uses the same two parameter names as TryGetRecordByCode but returns every matching row as a
    /// table.
    /// </summary>
    public static DataTable LoadFiltered(int goodsId, int userId)
    {
        var result = new DataTable();

        using (var c = new SqlConnection(AppConfig.ConnectionString))
        {
            using (var cmd = new SqlCommand(ResourceStrings.lz(1103517836), c))
            {
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103513601), goodsId);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103514732), userId);

                try
                {
                    c.Open();

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            result.Load(reader);
                        }
                    }
                }
                catch (SqlException ex)
                {
                    Console.WriteLine(ResourceStrings.lz(1103524010) + ex.Message);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Returns the new row's id, taken from the first column of the first result row, or -1 on
    /// failure.
    /// </summary>
    public static int InsertRecord(int userId, int goodsId, DateTime period, float fee, int createWay, int nextGoodsId)
    {
        var ret = -1;

        using (var c = new SqlConnection(AppConfig.ConnectionString))
        {
            using (var cmd = new SqlCommand(ResourceStrings.lz(1103518688), c))
            {
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103514732), userId);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103513601), goodsId);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103518437), period);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103525670), fee);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103521619), createWay);

                // -1 means there is no next item, so the parameter is sent as DBNull and the
                // column stores NULL rather than -1.
                if (nextGoodsId == -1)
                    cmd.Parameters.AddWithValue(ResourceStrings.lz(1103518366), DBNull.Value);
                else
                    cmd.Parameters.AddWithValue(ResourceStrings.lz(1103518366), nextGoodsId);

                try
                {
                    c.Open();

                    var result = cmd.ExecuteScalar();

                    var orderId = 0;
                    // A null, DBNull or non-integer result leaves ret at -1, and a scalar of 15
                    // becomes 15.
                    var success = result != null && int.TryParse(result.ToString(), out orderId);

                    if (success)
                        ret = orderId;
                }
                catch (SqlException ex)
                {
                    Console.WriteLine(ResourceStrings.lz(1103524010) + ex.Message);
                }
            }
        }

        return ret;
    }

    /// <summary>
    /// Unlike InsertRecord, this also writes categoryLimit. It returns true only when the command
    /// reports at least one affected row.
    /// </summary>
    public static bool UpdateRecord(int id, int userId, int goodsId, DateTime period, float fee, int createWay,
        bool categoryLimit, int nextGoodsId)
    {
        var result = 0;

        using (var c = new SqlConnection(AppConfig.ConnectionString))
        {
            using (var cmd = new SqlCommand(ResourceStrings.lz(1103518399), c))
            {
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103513212), id);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103514732), userId);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103513601), goodsId);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103518437), period);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103525670), fee);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103521619), createWay);
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103519115), categoryLimit);

                if (nextGoodsId == -1)
                    cmd.Parameters.AddWithValue(ResourceStrings.lz(1103518366), DBNull.Value);
                else
                    cmd.Parameters.AddWithValue(ResourceStrings.lz(1103518366), nextGoodsId);

                try
                {
                    c.Open();

                    result = cmd.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    Console.WriteLine(ResourceStrings.lz(1103524010) + ex.Message);
                    // The early return makes a SQL error report false without reaching the
                    // affected-row check.
                    return false;
                }
            }
        }

        return result > 0;
    }

    /// <summary>
    /// Runs a scalar query keyed by id and returns its integer result, or -1 when nothing comes
    /// back or the result does not parse.
    /// </summary>
    public static int FindIdByKey(int id)
    {
        var result = -1;

        using (var c = new SqlConnection(AppConfig.ConnectionString))
        {
            using (var cmd = new SqlCommand(ResourceStrings.lz(1103519163), c))
            {
                cmd.Parameters.AddWithValue(ResourceStrings.lz(1103513212), id);

                try
                {
                    c.Open();

                    var ret = cmd.ExecuteScalar();

                    var value = 0;
                    var success = ret != null && int.TryParse(ret.ToString(), out value);

                    if (success)
                        result = value;
                }
                catch (Exception ex)
                {
                    // This handler catches every exception, not only SqlException, so any failure
                    // to open or run the command ends in -1 and a console line.
                    Console.WriteLine(ResourceStrings.lz(1103524010) + ex.Message);
                }
            }
        }

        return result;
    }
}
