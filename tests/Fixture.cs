using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the database stand-in once, on a free port with a new database file, and points the
/// program at it.
/// </summary>
public sealed class StandIn
{
    public StandIn()
    {
        string file = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N") + ".db");
        var listener = SqlServerStandIn.Server.Start(0, file, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql"));
        AppConfig.ConnectionString = "Data Source=127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port + ";User ID=tests;Password=tests;Encrypt=false";
    }

    private static int lastCode = 100000;

    /// <summary>
    /// A page code of its own for each test, far above the record ids that rule marks use as idusuario.
    /// </summary>
    public static int NewCode()
    {
        return Interlocked.Increment(ref lastCode);
    }

    /// <summary>
    /// Runs the call with the program pointed at a port where no database listens.
    /// </summary>
    public static void WithDatabaseDown(Action call)
    {
        string connectionString = AppConfig.ConnectionString;
        AppConfig.ConnectionString = "Data Source=127.0.0.1,1;User ID=tests;Password=tests;Encrypt=false;Connect Timeout=2";
        try
        {
            call();
        }
        finally
        {
            AppConfig.ConnectionString = connectionString;
        }
    }

    /// <summary>
    /// Runs one statement of the test's own against the stand-in.
    /// </summary>
    public static void Execute(string sql, params object[] values)
    {
        using (var connection = new SqlConnection(AppConfig.ConnectionString))
        using (var command = new SqlCommand(sql, connection))
        {
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            connection.Open();
            command.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Runs a call that must show no error box; one that does fails instead of waiting for a click.
    /// </summary>
    public static void WithoutErrorBoxes(Action call)
    {
        Assert.Equal(0, ClosingErrorBoxes(call));
    }

    /// <summary>
    /// Runs the call while a WinForms timer closes each error box it opens; gives how many it closed.
    /// </summary>
    public static int ClosingErrorBoxes(Action call)
    {
        int closed = 0;
        using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
        {
            timer.Tick += (sender, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList())
                {
                    box.Close();
                    closed++;
                }
            };
            timer.Start();
            call();
        }
        return closed;
    }
}

[CollectionDefinition("database")]
public sealed class DatabaseCollection : ICollectionFixture<StandIn>
{
}
