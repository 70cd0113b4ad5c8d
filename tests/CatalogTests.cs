/*
 * Drives Catalog and RecordItem objects through Advance against the database shared by the
 * "database" collection, then reads each saved row back through the static finders and list
 * loaders. Advance inserts on its first call and updates after that. StandIn.WithDatabaseDown aims
 * the connection at a port where nothing listens, which forces a save to fail.
 * StandIn.ClosingErrorBoxes counts the modal boxes that failure opens. A RecordItem id also finds
 * a Catalog entry, so the two types read rows keyed by the same iTruckLoadID.
 */
using System.Data;
using System.Linq;
using Xunit;

/// <summary>
/// The collection shares one StandIn, and the assembly attribute turns off parallel runs, so no two
/// tests swap AppConfig.ConnectionString at once.
/// </summary>
[Collection("database")]
public sealed class CatalogTests
{
    [Fact]
    public void SavesUpdatesFindsAndListsAnEntry()
    {
        var entry = new Catalog();
        entry.SetLabel("Carrier");
        entry.SetCode("L-1");
        entry.SetWeight(2.5f);
        // The first Advance inserts and moves State to Populated, and GetKind returns the new id
        // typed as a CategoryKind.
        Assert.True(entry.Advance());
        Catalog.CategoryKind kind = entry.GetKind();
        Assert.Equal(Catalog.ItemMode.Populated, entry.State);
        // A second Advance on a Populated entry updates the same row, so FindByKind with the
        // unchanged kind reads back 3.5.
        entry.SetWeight(3.5f);
        Assert.True(entry.Advance());
        Catalog found = Catalog.FindByKind(kind);
        Assert.Equal("Carrier", found.GetLabel());
        Assert.Equal("L-1", found.GetCode());
        Assert.Equal(3.5f, found.GetWeight());
        Assert.Contains(Catalog.LoadAll().Rows.Cast<DataRow>(), row => (int)row["iTruckLoadID"] == (int)kind);
        // No id this high is made in a run, so the lookup finds no row and gives null.
        Assert.Null(Catalog.FindByKind((Catalog.CategoryKind)999999));
    }

    [Fact]
    public void AnInsertIsJudgedByItsIdNotByItsLabel()
    {
        var unnamed = new Catalog();
        // An entry with no label still saves, because the insert is judged by the id it returns.
        Assert.True(unnamed.Advance());
        Assert.NotNull(Catalog.FindByKind(unnamed.GetKind()));

        var lost = new Catalog();
        lost.SetLabel("Lost");
        // The insert fails here, so Advance gives false and leaves State at Null, and the next
        // call tries the insert again.
        StandIn.WithDatabaseDown(() => Assert.False(lost.Advance()));
        Assert.Equal(Catalog.ItemMode.Null, lost.State);
        Assert.True(lost.Advance());
        Assert.Equal("Lost", Catalog.FindByKind(lost.GetKind()).GetLabel());
    }

    [Fact]
    public void AnUpdateOfAMissingEntryFails()
    {
        // Giving an id to the constructor sends Advance down the update path, and with no such row
        // the update fails.
        var missing = new Catalog((Catalog.CategoryKind)999999, "None", "N", 0f);
        Assert.False(missing.Advance());
    }

    [Fact]
    public void SavesUpdatesLoadsAndListsTruckLoadDetails()
    {
        StandIn.WithoutErrorBoxes(() =>
        {
            var item = new RecordItem();
            item.SetLabel("P-9");
            item.SetRatio(0.25f);
            Assert.True(item.Advance());
            Assert.Equal(RecordItem.LoadStage.Saved, item.state);
            item.SetRatio(0.75f);
            Assert.True(item.Advance());
            RecordItem loaded = RecordItem.TryLoad(item.GetCode());
            Assert.Equal("P-9", loaded.GetLabel());
            Assert.Equal(0.75f, loaded.GetRatio());
            Assert.Contains(RecordItem.LoadTable().Rows.Cast<DataRow>(), row => (int)row["iTruckLoadID"] == item.GetCode());
            Assert.Null(RecordItem.TryLoad(999999));
            // An id made by RecordItem is expected to load as a Catalog entry with an empty label.
            Assert.Equal("", Catalog.FindByKind((Catalog.CategoryKind)item.GetCode()).GetLabel());
        });
    }

    [Fact]
    public void TruckLoadDetailsReportAFailedSaveInAnErrorBox()
    {
        var item = new RecordItem();
        int boxes = 0;
        // WithDatabaseDown wraps the box counter, so the bad connection string is in place the
        // whole time the timer runs; the single failed insert shows one box.
        StandIn.WithDatabaseDown(() => boxes = StandIn.ClosingErrorBoxes(() => Assert.False(item.Advance())));
        Assert.Equal(1, boxes);
        // After a failed insert the code stays -1 and the stage stays New.
        Assert.Equal(-1, item.GetCode());
        Assert.Equal(RecordItem.LoadStage.New, item.state);
    }
}
