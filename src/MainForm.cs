/*
 * Shows one record list at a time in a read-only grid. The name picked in the drop-down selects,
 * by position, a loader that returns a DataTable, and that table becomes the grid's data source.
 * The grid stays empty until the first pick.
 */
using System;
using System.Data;
using System.Windows.Forms;

/// <summary>
/// The main window: the user picks one of the program's record lists and the grid shows its rows,
/// each read by its class's own list call.
/// </summary>
public sealed class MainForm : Form
{
    /// <summary>
    /// ListNames and ListCalls are paired by index, 14 each. Keep them the same length and order,
    /// or a name loads another list's rows.
    /// </summary>
    private static readonly string[] ListNames =
    {
        "Catalog entries", "Truck-load details", "Item settings", "Process records", "Level entries",
        "Licences", "E-mail requests", "Members", "Products", "Reports", "Tickets", "Table queries",
        "Registrations", "Names"
    };

    private static readonly Func<DataTable>[] ListCalls =
    {
        Catalog.LoadAll, RecordItem.LoadTable, ItemSettings.LoadAllItems, RecordRepository2.LoadAllRecords,
        Record.GetAllEntries, License.LoadAll, RecordStore2.GetAllRecords, Member.LoadAll, Product.GetAllRows,
        Record2.GetAllEntries, Ticket.LoadAll, TableQueries.LoadAll, Registration.ListAll, NameLookup.GetAllNames
    };

    private readonly ComboBox lists = new ComboBox();
    private readonly DataGridView rows = new DataGridView();

    public MainForm()
    {
        Text = "Program";
        Width = 900;
        Height = 600;
        lists.Dock = DockStyle.Top;
        lists.DropDownStyle = ComboBoxStyle.DropDownList;
        lists.Items.AddRange(ListNames);
        // For example, picking "Licences" (index 5) runs License.LoadAll.
        lists.SelectedIndexChanged += (sender, e) => rows.DataSource = ListCalls[lists.SelectedIndex]();
        rows.Dock = DockStyle.Fill;
        rows.ReadOnly = true;
        // The grid is added before the combo box so that the Top-docked list is laid out first and
        // the Fill grid takes the space that is left.
        Controls.Add(rows);
        Controls.Add(lists);
    }
}
