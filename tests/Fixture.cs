using System;
using System.IO;
using System.Linq;
using System.Net;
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

    /// <summary>
    /// Runs the call while a WinForms timer closes each error box it opens; gives how many it closed.
    /// </summary>
    public static int ClosingErrorBoxes(Action call)
    {
        int closed = 0;
        using (var timer = new Timer { Interval = 200 })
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
