/*
 * Drives the main window against a shared database: the chosen list fills the grid, a failing list
 * leaves it usable for later choices, and a failing count shows one error box.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// Sharing this xUnit collection keeps these tests from running in parallel with other database
/// tests.
/// </summary>
[Collection("database")]
public sealed class StartTests
{
    [Fact]
    public void MainWindowOffersTheListsAndShowsTheChosenOne()
    {
        // The entry must be saved before the window opens, so the catalog list can show it.
        var entry = new Catalog();
        entry.SetLabel("Shown");
        Assert.True(entry.Advance());
        using (var window = new MainForm())
        {
            window.Show();
            ComboBox lists = window.Controls.OfType<ComboBox>().Single();
            DataGridView rows = window.Controls.OfType<DataGridView>().Single();
            Assert.Equal(14, lists.Items.Count);
            lists.SelectedIndex = lists.Items.IndexOf("Catalog entries");
            Assert.Contains(((DataTable)rows.DataSource).Rows.Cast<DataRow>(), row => (string)row["cArrierName"] == "Shown");

            // A list whose SQL is hidden fails through its own error box; the window stays usable.
            Assert.Equal(1, StandIn.ClosingErrorBoxes(() => lists.SelectedIndex = lists.Items.IndexOf("Reports")));
            Assert.Empty(((DataTable)rows.DataSource).Rows);
            lists.SelectedIndex = lists.Items.IndexOf("Truck-load details");
            Assert.NotEmpty(((DataTable)rows.DataSource).Rows);
        }
    }

    [Fact]
    public void TheTableQueriesCountFailsThroughItsErrorBox()
    {
        int count = 0;
        Assert.Equal(1, StandIn.ClosingErrorBoxes(() => count = TableQueries.GetCount(1)));
        // The failed count comes back as -1 rather than throwing.
        Assert.Equal(-1, count);
    }
}
